/*
 * Clones the scene's "JONNEZ ES(Clone)" bike into a second, independent vehicle and keeps the
 * clone and its spawn pose in static fields. nsr50_SA does the one-time setup. It empties the
 * clone's load and save FSM actions and gives it its own copy of the GUI fuel gauge. It also
 * writes a new name into the FSM strings the clone uses to identify itself, and caches the
 * kickstand parts. resetcar reads those cached parts and the pose, so it can only run after
 * nsr50_SA has run.
 */
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

namespace NSR50
{
    /// <summary>
    /// Builds the NSR50 by cloning the live "JONNEZ ES(Clone)" object, so that object must exist in
    /// the scene before nsr50_SA runs.
    /// </summary>
    public class NSR50_SA
    {
        public static GameObject nsr50;
        public static Vector3 newpos;
        public static Quaternion newang;

        /// <summary>
        /// Kickstand FSM, collider and mesh are cached by nsr50_SA so resetcar can put the stand
        /// down without searching the hierarchy again.
        /// </summary>
        static PlayMakerFSM KickstandPlayMaker;
        static GameObject Kickstand_C;
        static GameObject Kickstand;

        public static void nsr50_SA()
        {
            // Spawn pose that resetcar teleports the clone to.
            newpos = new Vector3(-20.32845f, -0.3592157f, 2.248277f);
            newang = Quaternion.Euler(-0.001702353f, 358.9018f, 11.91211f);

            // GameObject.Find only returns active objects, so the source bike must also be active
            // at this point.
            nsr50 = Object.Instantiate(GameObject.Find("JONNEZ ES(Clone)"));
            nsr50.name = "NSR50(Clone)";
            nsr50.SetActive(true);
            nsr50.transform.Find("LOD").gameObject.SetActive(true);

            // Empties every action in each state named "Load game" or "Save game" across all FSMs
            // on the clone, so the copy does not run the source bike's load and save logic. The
            // states and their transitions stay in place.
            foreach (PlayMakerFSM fsm in nsr50.GetComponentsInChildren<PlayMakerFSM>().Where(fsm => fsm.FsmStates.Any(state => state.Name != null && (state.Name == "Load game" || state.Name == "Save game"))))
            {
                foreach (FsmState state in fsm.FsmStates.Where(state => state.Name == "Load game" || state.Name == "Save game"))
                {
                    state.Actions = new FsmStateAction[0];
                }
            }

            Transform fluidsParent = GameObject.Find("GUI/Indicators/Fluids").transform;

            // Copies the source bike's fuel gauge so the clone can show its own fuel level.
            GameObject gasolineCustom = Object.Instantiate(fluidsParent.Find("GasolineJonnez").gameObject);
            gasolineCustom.name = "GasolineNSR50";
            gasolineCustom.SetActive(true);

            // Child 1 carries the gauge FSM. Its Tank now points at the clone's FuelTank, and the
            // second operand of the FloatOperator in "State 1" is set to 7, the same value used as
            // MaxCapacity on the filler cap below. These index-based lookups and casts throw if
            // the FSM layout differs.
            gasolineCustom.transform.GetChild(1).GetComponent<PlayMakerFSM>().FsmVariables.FindFsmGameObject("Tank").Value = nsr50.transform.Find("FuelTank").gameObject;

            ((FloatOperator)gasolineCustom.transform.GetChild(1).GetComponent<PlayMakerFSM>().FsmStates.First(state => state.Name == "State 1").Actions[1]).float2 = 7f;

            // Deactivated so the new gauge stays hidden until something switches it on.
            gasolineCustom.SetActive(false);

            // Assigning parent keeps the world position, so local position and angles are zeroed
            // afterwards to line the gauge up under Fluids.
            gasolineCustom.transform.parent = fluidsParent;

            gasolineCustom.transform.localPosition = Vector3.zero;
            gasolineCustom.transform.localEulerAngles = Vector3.zero;

            // The clone's filler cap now drives the new gauge and limits filling to 7.
            nsr50.transform.Find("LOD/FuelFiller/OpenCap/CapTrigger_TwoStrokeFuel").GetComponent<PlayMakerFSM>().FsmVariables.FindFsmGameObject("GUI").Value = gasolineCustom;
            nsr50.transform.Find("LOD/FuelFiller/OpenCap/CapTrigger_TwoStrokeFuel").GetComponent<PlayMakerFSM>().FsmVariables.FindFsmFloat("MaxCapacity").Value = 7f;

            // The same string goes into the drive trigger's action 17 and into the dashboard
            // lights' comparison, so the lights' check matches the name the trigger sets. Changing
            // one without the other breaks that match.
            string objectName = "NSR50";
            ((SetStringValue)nsr50.transform.Find("LOD/PlayerTrigger/DriveTrigger").GetComponent<PlayMakerFSM>().FsmStates.First(state => state.Name == "Player in car").Actions[17]).stringValue = objectName;
            ((StringCompare)nsr50.transform.Find("LOD/Dashboard/Lights").GetComponent<PlayMakerFSM>().FsmStates.First(state => state.Name == "State 1").Actions[0]).compareTo = objectName;

            KickstandPlayMaker = nsr50.transform.Find("Kickstand").GetComponent<PlayMakerFSM>();

            Kickstand_C = nsr50.transform.Find("Colliders/Coll/StandPivot/Stand").gameObject;
            Kickstand = nsr50.transform.Find("LOD/StandPivot/StandMesh").gameObject;

        }

        public static void resetcar()
        {
            // When StandOn is false, this puts the stand down. It re-enables the collider and
            // turns the mesh to 105 degrees, then writes the FSM variables to the same down state
            // so the FSM and the visible stand agree.
            if (!KickstandPlayMaker.FsmVariables.FindFsmBool("StandOn").Value)
            {
                Kickstand_C.SetActive(true);
                Kickstand_C.transform.localPosition = new Vector3(0f, 0f, 0f);
                Kickstand.transform.localEulerAngles = new Vector3(0f, 0f, 105f);
                KickstandPlayMaker.FsmVariables.FindFsmBool("StandOn").Value = true;
                KickstandPlayMaker.FsmVariables.GetFsmFloat("Pos").Value = 0f;
                KickstandPlayMaker.FsmVariables.GetFsmFloat("RetractPos").Value = 0.15f;
                KickstandPlayMaker.FsmVariables.GetFsmFloat("Rot").Value = 105f;
                KickstandPlayMaker.FsmVariables.GetFsmFloat("StandRot").Value = 105f;
            }

            // Teleports to the pose from nsr50_SA whether or not the stand was already down.
            nsr50.transform.position = newpos;
            nsr50.transform.rotation = newang;
        }
    }
}
