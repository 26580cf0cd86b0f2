/*
 * Runs the turn signals, mirror cameras, neutral lamp, engine FSM flags and a cached local
 * velocity for the bike held in NSR50.JONNEZ. Start looks up each light, renderer, camera and FSM
 * by hierarchy path and switches the blinker glow off, so the public methods depend on Start
 * having run. Each public method except VeloTest starts a named coroutine, and VeloTest starts one
 * only when no refresh is pending. Bool fields keep the blinker, camera, lamp and velocity work
 * from running twice at once. The two blinker coroutines loop until stopped, while the others end
 * after one pass.
 */
using System.Collections;
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

namespace NSR50
{
    //This class inherits from MonoBehaviour (GameObject)
    public class nsr50_A : MonoBehaviour
    {
        //Variables
        private Light blinkerFL;
        private Light blinkerFR;
        private Light blinkerRL;
        private Light blinkerRR;
        private Renderer blinkerF;
        private Renderer blinkerR;
        /// <summary>
        /// True from the moment the mirror cameras switch on until 10 seconds after they switch
        /// off.
        /// </summary>
        private bool isCameraRunning = false;
        private GameObject camera_R;
        private GameObject camera_L;
        private Renderer lamp;
        private Rigidbody rigidbody;
        private Renderer chain_M;
        private GameObject blinker_SW;
        PlayMakerFSM EnginePlayMaker;
        
        /// <summary>
        /// Velocity in the bike's own axes, refreshed by veloTest. It stays Vector3.zero until the
        /// first refresh completes.
        /// </summary>
        public Vector3 locVelo;

        /// <summary>
        /// Set by blinkerLeftOn and blinkerRightOn after starting the coroutine, and read by the
        /// coroutine itself. A repeat call therefore starts a coroutine that exits at once and
        /// leaves the running one alone.
        /// </summary>
        public bool isBlinkerRightRunning = false;
        public bool isBlinkerLeftRunning = false;
        private bool canRefreshVelo = true;

        Drivetrain JonnezDrivetrain;
        private int CurrentGear;
        private bool isLamp_N_Running = false;

        public float FR;
        public float RR;

        void Start()
        {
            JonnezDrivetrain = NSR50.JONNEZ.GetComponent<Drivetrain>();

            blinkerFL = NSR50.JONNEZ.transform.Find("MESH/frame/upper_cowl(Clone)/upper_cowl2/blinker_FL").gameObject.GetComponent<Light>();
            // All four blinker lights start dark, and the blinker coroutines raise them later.
            blinkerFL.intensity = 0;
            blinkerFR = NSR50.JONNEZ.transform.Find("MESH/frame/upper_cowl(Clone)/upper_cowl2/blinker_FR").gameObject.GetComponent<Light>();
            blinkerFR.intensity = 0;
            blinkerRL = NSR50.JONNEZ.transform.Find("MESH/frame/ext(Clone)/blinker_RL").gameObject.GetComponent<Light>();
            blinkerRL.intensity = 0;
            blinkerRR = NSR50.JONNEZ.transform.Find("MESH/frame/ext(Clone)/blinker_RR").gameObject.GetComponent<Light>();
            blinkerRR.intensity = 0;

            blinkerF = NSR50.JONNEZ.transform.Find("MESH/frame/upper_cowl(Clone)/upper_cowl2").gameObject.GetComponent<Renderer>();
            blinkerR = NSR50.JONNEZ.transform.Find("MESH/fender").gameObject.GetComponent<Renderer>();

            // Material slots: on the cowl, 5 is left and 2 is right; on the fender, 4 is left and
            // 1 is right, matching the slots the blinker coroutines write. Renderer.materials
            // gives this renderer its own material instances, so these changes stay on it.
            blinkerF.materials[5].SetFloat("_Strength5", 0f);
            blinkerF.materials[2].SetFloat("_Strength5", 0f);
            blinkerR.materials[1].SetFloat("_Strength5", 0f);
            blinkerR.materials[4].SetFloat("_Strength5", 0f);

            camera_R = NSR50.JONNEZ.transform.Find("MESH/frame/upper_cowl(Clone)/mirror_R/Camera_R").gameObject;
            camera_L = NSR50.JONNEZ.transform.Find("MESH/frame/upper_cowl(Clone)/mirror_L/Camera_L").gameObject;

            lamp = NSR50.JONNEZ.transform.Find("MESH/frame/meter(Clone)").GetComponent<Renderer>();

            rigidbody = NSR50.JONNEZ.GetComponent<Rigidbody>();

            chain_M = NSR50.JONNEZ.transform.Find("LOD/Suspension/ForkRear/Pivot/chain").GetComponent<Renderer>();

            blinker_SW = NSR50.JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/fork_upper(Clone)/pivot/SW_blinker").gameObject;

            EnginePlayMaker = NSR50.JONNEZ.transform.Find("Starter").GetComponent<PlayMakerFSM>();
        }

        public void blinkerLeftOn()
        {
            // The left loop starts before the right one is stopped, so switching sides leaves only
            // one loop running.
            StartCoroutine("blinkerLeft");
            StopCoroutine("blinkerRight");

            isBlinkerLeftRunning = true;
        }

        public void blinkerRightOn()
        {
            StartCoroutine("blinkerRight");
            StopCoroutine("blinkerLeft");

            isBlinkerRightRunning = true;
        }

        public void blinkerOff()
        {
            // Stopping the loops leaves the lights at whatever level the last frame set, because
            // nothing resets intensity or material strength here.
            StopCoroutine("blinkerRight");
            StopCoroutine("blinkerLeft");

            isBlinkerRightRunning = false;
            isBlinkerLeftRunning = false;
        }

        private IEnumerator blinkerLeft()
        {
            if (isBlinkerLeftRunning) yield break;
            while (true)
            {
                // A sine remapped to 0..1 with a period of 2π/6, about 1.05 s. At Time.time 0 it
                // gives 0.5, so light intensity 1.5 out of a maximum of 3. The value is computed
                // before waiting for end of frame and applied after.
                float lightValue = Mathf.Sin(Time.time * 6) / 2 + 0.5f;
                yield return new WaitForEndOfFrame();
                blinkerFL.intensity = lightValue * 3;
                blinkerF.materials[5].SetFloat("_Strength5", lightValue);
                blinkerRL.intensity = lightValue * 3;
                blinkerR.materials[4].SetFloat("_Strength5", lightValue);
                // Meter slot 5 is written by both the left and the right loop.
                lamp.materials[5].SetFloat("_Strength5", lightValue);
            }

        }

        private IEnumerator blinkerRight()
        {
            if (isBlinkerRightRunning) yield break;
            while (true)
            {
                float lightValue = Mathf.Sin(Time.time * 6) / 2 + 0.5f;
                yield return new WaitForEndOfFrame();
                blinkerFR.intensity = lightValue * 3;
                blinkerF.materials[2].SetFloat("_Strength5", lightValue);
                blinkerRR.intensity = lightValue * 3;
                blinkerR.materials[1].SetFloat("_Strength5", lightValue);
                lamp.materials[5].SetFloat("_Strength5", lightValue);
            }

        }
        public void isCamera()
        {
            StartCoroutine("cameraOnOff");
        }

    
        
        IEnumerator cameraOnOff()
        {
            WaitForSeconds CamDelay = new WaitForSeconds(0.1f);
            WaitForSeconds CamDuration = new WaitForSeconds(10.0f);
            // A call during the 0.1 s on-time or the following 10 s returns at once, so the
            // cameras fire at most once per 10.1 s.
            if (isCameraRunning) yield break;
            isCameraRunning = true;
            // The mirror cameras are active for only 0.1 s per call.
            camera_L.SetActive(true);
            camera_R.SetActive(true);
            yield return CamDelay;
            camera_L.SetActive(false);
            camera_R.SetActive(false);
            yield return CamDuration;
            isCameraRunning = false;
        }

        //Enable engine
        public void enableEnginePlayMaker()
        {
            StartCoroutine("enableEnginePlayMaker2");
        }

        IEnumerator enableEnginePlayMaker2()
        {
            // Both flags are written before the first yield, that is, during the StartCoroutine
            // call itself. The wait afterwards only ends the coroutine.
            EnginePlayMaker.FsmVariables.FindFsmBool("Starting").Value = false;
            EnginePlayMaker.FsmVariables.FindFsmBool("ShutOff").Value = false;
            yield return new WaitForSeconds(0.1f);
        }

        //Disable engine
        public void disableEnginePlayMaker()
        {
            StartCoroutine("disableEnginePlayMaker2");
        }

        IEnumerator disableEnginePlayMaker2()
        {
            EnginePlayMaker.FsmVariables.FindFsmBool("Starting").Value = false;
            // Same as the enable path except that ShutOff is set to true.
            EnginePlayMaker.FsmVariables.FindFsmBool("ShutOff").Value = true;
            yield return new WaitForSeconds(0.1f);
        }

        //Neutral lamp
        public void lamp_N_On()
        {
            StartCoroutine("lamp_N");
        }

        private IEnumerator lamp_N()
        {
            // Skips the call while an earlier check is still waiting out its 0.25 s delay.
            if (isLamp_N_Running) yield break;
            isLamp_N_Running = true;

            // Gear 1 lights the lamp only if gear still reads 1 after 0.25 s, so passing through
            // gear 1 during a shift does not flash it. Any other gear turns the lamp off at once.
            // Gear 1 followed by a different gear leaves the lamp as it was.
            CurrentGear = JonnezDrivetrain.gear;
            if (CurrentGear == 1)
            {
                yield return new WaitForSeconds(0.25f);
                CurrentGear = JonnezDrivetrain.gear;
                if (CurrentGear == 1)
                {
                    // Clamp(1, 0, 1) yields 1, which is full brightness on meter slot 4.
                    lamp.materials[4].SetFloat("_Strength5", Mathf.Clamp(1, 0, 1));
                }
            }
            else
            {
                lamp.materials[4].SetFloat("_Strength5", 0f);
            }

            isLamp_N_Running = false;
        }

        public Vector3 VeloTest()
        {
            // Only one refresh is pending at a time. Calls in between return the previous value,
            // so the result can be up to about 0.1 s old.
            if (canRefreshVelo)
            {
                canRefreshVelo = false;
                StartCoroutine("veloTest");
            }
            return locVelo;
        }

        IEnumerator veloTest()
        {
            yield return new WaitForSeconds(0.1f);
            // InverseTransformDirection turns world-space velocity into the bike's local axes,
            // unaffected by scale. For example, a bike facing world +X and moving at 5 m/s along
            // +X gives (0, 0, 5).
            locVelo = NSR50.JONNEZ.transform.InverseTransformDirection(rigidbody.velocity);
            canRefreshVelo = true;
        }
    }
}
