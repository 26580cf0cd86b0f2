/*
 * Rebuilds the stock JONNEZ moped as a sport bike and then drives its added parts every frame.
 * OnLoad restores fuel, pose and fuel-tap state from g_nsr50.save. It then swaps meshes and
 * materials from an asset bundle, hides stock pieces, retunes the drivetrain, and caches the
 * objects, FSMs and renderers the per-frame code needs. Update forces wheel values, runs the sun,
 * blinker and settings logic, and calls isDistance, which runs the gauges, lights, chain, control
 * raycast and riding behaviour only while the player is within 3 units. Much state passes through
 * FSM variables (LightsOn, Starting, StandOn, PlayerCurrentVehicle) and through fields such as
 * ignition and blinker_P, which click handlers write and per-frame methods read.
 */
using MSCLoader;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using HutongGames.PlayMaker;

namespace NSR50
{
    /// <summary>
    /// MSCLoader calls OnLoad once per loaded save, then Update and OnGUI every frame and OnSave
    /// when the game saves. All state lives in instance fields except the static JONNEZ, so nothing
    /// here works before OnLoad has run.
    /// </summary>
    public class NSR50 : Mod
    {
        //mod boilerplate
        public override string ID => "g_NSR50_SA"; //Your mod ID (unique)
        public override string Name => "g_NSR50_SA"; //You mod name
        public override string Author => "garsavo"; //Your Username
        public override string Version => "1.4.5"; //Version
        /// <summary>
        /// Lets LoadAssets.LoadBundle and LoadAssets.LoadTexture in OnLoad read the bundle and the
        /// two PNG textures from this mod's assets folder.
        /// </summary>
        public override bool UseAssetsFolder => true;

        //mod settings
        public Settings Upper_Cowl = new Settings("cowl_U", "Upper Cowl", true);
        public Settings Lower_Cowl = new Settings("cowl_L", "Lower Cowl", true);
        public Settings Mirror_R = new Settings("mirror_R", "Mirror (Right)", true);
        public Settings Mirror_L = new Settings("mirror_L", "Mirror (Left)", true);
        public Settings Dirty = new Settings("Dirty", "Dirty", true);
        public Settings EngineStall = new Settings("EngineStall", "Engine Stall", true);
        public Settings EasyHandling = new Settings("EasyHandling", "Easy Handling", false);
        public Settings DiscoloredMirrorFix = new Settings("DiscoloredMirrorFix", "Discolored Mirror Fix", false);
        public Settings BeeDeath = new Settings("BeeDeath", "BeeDeath", true);

        /// <summary>
        /// These are polled by Switch, which isDistance calls only while the player is near and
        /// PlayerCurrentVehicle is NSR50, so the keys do nothing off the bike.
        /// </summary>
        private Keybind LightKey = new Keybind("HiBeam", "Headlight Hi/Lo", KeyCode.Comma);
        public Keybind BlinkerLeftKey = new Keybind("BlinkerLeft", "Blinker Left", KeyCode.Semicolon);
        public Keybind BlinkerRightKey = new Keybind("BlinkerRight", "Blinker Right", KeyCode.Colon);
        public Keybind HornKey = new Keybind("Horn", "Horn", KeyCode.Y);
        //gameobjects
        public static GameObject JONNEZ;
        AssetBundle ab;
        GameObject frame, engine, ext;
        GameObject meter;
        GameObject upper_cowl, lower_cowl;
        GameObject mirror_R, mirror_L;
        GameObject needle_tacho, needle_speed;
        /// <summary>
        /// Holds the last drivetrain rpm that TachoMeter read; only TachoMeter uses it.
        /// </summary>
        float CurrentRPM;
        GameObject fork_upper, fork_lower, rear_fork, rear_fender, chain;
        GameObject throttle, fender_f;
        GameObject tire, rim;
        GameObject tire2, rim2;
        GameObject no_rim, no_headlight, no_needle;
        GameObject crank;
        GameObject stand;
        GameObject fueltap, fuelcap, col, screen, plate;
        GameObject no_rack, no_rack2, no_seat, no_shock, no_column, no_lights, no_fuelcap, no_crank;
        GameObject no_brake, no_clutch;
        GameObject no_itemtrigger;
        /// <summary>
        /// Stock parts that OnLoad deactivates once, after the replacement meshes take their place.
        /// Update re-hides no_fuelcap every frame.
        /// </summary>
        List<GameObject> disable_objList;
        //texture
        Texture2D nsrTexture;
        Texture2D mirror0Texture, mirror1Texture, screen0Texture, screen1Texture;
        Texture2D lightHiTexture, lightLowTexture;
        Texture2D chain1Texture, chain2Texture, chain3Texture;
        Texture2D chain1nTexture, chain2nTexture, chain3nTexture;
        Texture2D plateTexture;

        GameObject headlight, taillight, meterlight, meterlight2;
        /// <summary>
        /// Stock FSMs whose variables carry shared state: LightsOn on LightPlayMaker, Starting on
        /// EnginePlayMaker, and StandOn on StandPlayMaker.
        /// </summary>
        PlayMakerFSM LightPlayMaker, EnginePlayMaker, StandPlayMaker;
        FsmBool isLightOn, isEngineOn;
        Light headlight2, taillight2;
        public Renderer lightF, lightR;
        AxisCarController JonnezAxisController;
        Drivetrain JonnezDrivetrain;
        Rigidbody rigidbody;
        /// <summary>
        /// Speed in km/h, written only by SpeedMeter. nsr50MODsetting and MotorcycleBehavior read
        /// it, so while the player is far away they keep using the last value measured nearby.
        /// </summary>
        float speed;
        GameObject sun;
        FsmFloat sunRotation;
        FsmFloat steerLimit;
        nsr50_A nsr50_A;
        GameObject camera_R, camera_L;
        GameObject player;
        FsmBool guiUse;
        FsmString guiInteraction;
        /// <summary>
        /// True while the control raycast has set the global GUI prompt. Raycast uses it to clear
        /// the prompt on the next frame.
        /// </summary>
        bool mouseOver;
        GameObject headlight1_SW, headlight2_SW;
        public GameObject blinker_SW;
        GameObject ignition_SW, horn_SW;
        /// <summary>
        /// Starts false, so the first press of the Hi/Lo key or switch sets high beam.
        /// </summary>
        bool hibeam;
        Animation anim_fuelcap;
        bool isFuelcapOpen;
        GameObject CapTrigger;
        Renderer rear_fender_M, meter_M, mirror_R_M, mirror_L_M;
        ReflectionProbe meter_R;
        Renderer chain_M;
        Axles[] JonnezAxels;
        Collider fuelcap_C;
        /// <summary>
        /// Running sum of rear-wheel angular velocity; chainTex_A turns it into a texture offset.
        /// It is never reset.
        /// </summary>
        float chainSpin;
        GameObject brake_lever, clutch_lever, brake_pedal;
        Animation pedal_down, pedal_kick;
        /// <summary>
        /// Both start false. crankOpen lets a left click kick-start only while the crank is folded
        /// out. ignition gates the lights, blinkers and Starting flag.
        /// </summary>
        bool crankOpen;
        bool ignition;
        GameObject starter;
        AudioSource moped_crank;
        AudioSource horn;
        Light blinkerFL, blinkerFR, blinkerRL, blinkerRR;
        Renderer blinkerF, lamp_B;
        bool isBlinkerLeft, isBlinkerRight;
        BoxCollider DriveTrigger;
        Material MirrorTest_R, MirrorTest_L;
        AudioSource soundBrakes;
        Wheel wheel_FR, wheel_FL, wheel_RR, wheel_RL;
        PlayMakerFSM DriveTriggerPlayMaker;
        GameObject itemPivot;
        Collider fueltap_c, kickstand_c;
        GameObject CoG;

        /// <summary>
        /// Nothing is reset here. OnLoad places the bike at NSR50_SA.newpos when no save data is
        /// returned.
        /// </summary>
        public override void OnNewGame()
        {
        }

        /// <summary>
        /// Order matters here. NSR50_SA.nsr50_SA() runs first, then the saved state is applied,
        /// then JONNEZ is found by name. Bundle objects must be instantiated before meshes and
        /// materials are copied from them. The clones must be parented before the "(Clone)" paths
        /// further down can be found.
        /// </summary>
        public override void OnLoad()
        {
            //old version check
            if (ModLoader.LoadedMods.Exists(x => x.ID == "g_NSR50"))
            {
                ModConsole.Warning("[NSR50_SA]: Found old version of files. Delete those files (g_NSR50.dll and g_NSR50 folder) to make it work properly.");
            }
            // The save restore below and the lookup of NSR50(Clone) both need the object that this
            // call sets up, so it must stay first.
            NSR50_SA.nsr50_SA();
            var data = SaveLoad.DeserializeSaveFile<SaveData>(this, "g_nsr50.save");
            if (data != null)
            {
                // Only entry 0 of the saved list is read, which matches OnSave writing a single
                // record. Rotation is rebuilt from the three stored Euler angles.
                NSR50_SA.nsr50.transform.Find("FuelTank").GetComponent<PlayMakerFSM>().FsmVariables.GetFsmFloat("FuelLevel").Value = data.save[0].fuel;
                NSR50_SA.nsr50.transform.position = data.save[0].pos;
                NSR50_SA.nsr50.transform.rotation = Quaternion.Euler(data.save[0].rotX, data.save[0].rotY, data.save[0].rotZ);
                // The saved tap value goes into both TapPos and FuelTapState so the two FSMs
                // agree. The handle mesh is then turned to match: 0 gives 270°, 1 gives 180°, and
                // any other value gives 90° about y.
                NSR50_SA.nsr50.transform.Find("FuelTank").GetComponent<PlayMakerFSM>().FsmVariables.GetFsmInt("TapPos").Value = data.save[0].fueltap;
                NSR50_SA.nsr50.transform.Find("LOD/Dashboard/FuelTap").GetComponent<PlayMakerFSM>().FsmVariables.GetFsmInt("FuelTapState").Value = data.save[0].fueltap;
                var tap = NSR50_SA.nsr50.transform.Find("LOD/Dashboard/FuelTapPivot/mesh").gameObject;
                int tapState = data.save[0].fueltap;
                if (tapState == 0)
                {
                    tap.transform.localEulerAngles = new Vector3(0, 270, 0);
                }
                else if (tapState == 1)
                {
                    tap.transform.localEulerAngles = new Vector3(0, 180, 0);
                }
                else
                {
                    tap.transform.localEulerAngles = new Vector3(0, 90, 0);
                }
            }
            else
            {
                // When the deserialised data is null, the bike goes to the NSR50_SA spawn pose.
                // The fuel level and tap stay as the FSMs start them.
                NSR50_SA.nsr50.transform.position = NSR50_SA.newpos;
                NSR50_SA.nsr50.transform.rotation = NSR50_SA.newang;
            }
            //init**************************************************
            JONNEZ = GameObject.Find("NSR50(Clone)");
            player = GameObject.Find("PLAYER");
            CoG = JONNEZ.transform.Find("CoG").gameObject;
            new GameObject("nsr50").AddComponent<nsr50_A>().transform.SetParent(JONNEZ.transform);
            nsr50_A = JONNEZ.transform.Find("nsr50").GetComponent<nsr50_A>();

            //AssetBundle read**************************************
            ab = LoadAssets.LoadBundle(this, "nsr50.unity3d");
            frame = ab.LoadAsset("frame.prefab") as GameObject;
            engine = ab.LoadAsset("engine.prefab") as GameObject;
            ext = ab.LoadAsset("ext.prefab") as GameObject;
            meter = ab.LoadAsset("meter.prefab") as GameObject;
            rear_fender = ab.LoadAsset("rear_fender.prefab") as GameObject;
            upper_cowl = ab.LoadAsset("upper_cowl.prefab") as GameObject;
            lower_cowl = ab.LoadAsset("lower_cowl.prefab") as GameObject;
            fork_upper = ab.LoadAsset("fork_upper.prefab") as GameObject;
            fork_lower = ab.LoadAsset("fork_lower.prefab") as GameObject;
            fender_f = ab.LoadAsset("fender_f.prefab") as GameObject;
            rear_fork = ab.LoadAsset("swingarm.prefab") as GameObject;
            chain = ab.LoadAsset("chain.prefab") as GameObject;
            plate = ab.LoadAsset("plate.prefab") as GameObject;
            tire = ab.LoadAsset("tire.prefab") as GameObject;
            rim = ab.LoadAsset("rim.prefab") as GameObject;
            tire2 = ab.LoadAsset("tire2.prefab") as GameObject;
            rim2 = ab.LoadAsset("rim2.prefab") as GameObject;
            stand = ab.LoadAsset("stand.prefab") as GameObject;
            throttle = ab.LoadAsset("throttle.prefab") as GameObject;
            fueltap = ab.LoadAsset("fuelcock.prefab") as GameObject;
            MirrorTest_R = ab.LoadAsset("nsr50_mirror_R_a.mat") as Material;
            MirrorTest_L = ab.LoadAsset("nsr50_mirror_L_a.mat") as Material;
            col = ab.LoadAsset("col.fbx") as GameObject;

            // Each assignment caches the stock object and queues it to be hidden. Find throws
            // through .gameObject if any path is missing, which stops the rest of OnLoad.
            disable_objList = new List<GameObject>();
            disable_objList.Add(no_rack = JONNEZ.transform.Find("MESH/rack").gameObject);
            disable_objList.Add(no_rack2 = JONNEZ.transform.Find("Colliders/Coll/rack").gameObject);
            disable_objList.Add(no_headlight = JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/Headlight").gameObject);
            disable_objList.Add(no_rim = JONNEZ.transform.Find("LOD/Suspension/ForkRear/Pivot/TirePivot/Pivot/rim 1").gameObject);
            disable_objList.Add(no_needle = JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/Gauge/Speedometer/Needle/needle").gameObject);
            disable_objList.Add(no_seat = JONNEZ.transform.Find("MESH/seat").gameObject);
            disable_objList.Add(no_shock = JONNEZ.transform.Find("MESH/shocks_rear").gameObject);
            disable_objList.Add(no_column = JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/Column").gameObject);
            disable_objList.Add(no_lights = JONNEZ.transform.Find("LOD/Dashboard/Lights").gameObject);
            disable_objList.Add(no_fuelcap = JONNEZ.transform.Find("LOD/FuelFiller/OpenCap/fuel_filler_cap").gameObject);
            disable_objList.Add(no_crank = JONNEZ.transform.Find("LOD/Crank/crank").gameObject);
            disable_objList.Add(no_brake = JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/Brake/Pivot/mesh").gameObject);
            disable_objList.Add(no_clutch = JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/Clutch/Pivot/mesh").gameObject);
            disable_objList.Add(no_itemtrigger = JONNEZ.transform.Find("ItemTrigger").gameObject);

            foreach (GameObject disable_obj in disable_objList)
            {
                disable_obj.SetActive(false);
            }
            // The mirror and screen textures come in clean/dirty pairs for DirtOff and DirtOn, the
            // light pair for setHibeam, and three chain textures with normal maps for chainTex2.
            mirror0Texture = ab.LoadAsset("UV_mirror_0.tga") as Texture2D;
            mirror1Texture = ab.LoadAsset("UV_mirror_1.tga") as Texture2D;
            screen0Texture = ab.LoadAsset("UV_screen_01.tga") as Texture2D;
            screen1Texture = ab.LoadAsset("UV_screen_02.tga") as Texture2D;
            lightHiTexture = ab.LoadAsset("nsr50_light.tga") as Texture2D;
            lightLowTexture = ab.LoadAsset("nsr50_light_low.tga") as Texture2D;
            chain1Texture = ab.LoadAsset("nsr50_chain.tga") as Texture2D;
            chain2Texture = ab.LoadAsset("nsr50_chain2.tga") as Texture2D;
            chain3Texture = ab.LoadAsset("nsr50_chain3.tga") as Texture2D;
            chain1nTexture = ab.LoadAsset("nsr50_chain_n.tga") as Texture2D;
            chain2nTexture = ab.LoadAsset("nsr50_chain2_n.tga") as Texture2D;
            chain3nTexture = ab.LoadAsset("nsr50_chain3_n.tga") as Texture2D;
            // These two PNGs come from the assets folder, not the bundle. They are applied as the
            // main texture of the cowlings and the plate.
            nsrTexture = LoadAssets.LoadTexture(this, "nsr50_cowling" + ".png");
            plateTexture = LoadAssets.LoadTexture(this, "nsr50_plate" + ".png");

            // Passing false releases the bundle but keeps the assets already loaded, so the
            // prefabs, materials and textures above stay usable.
            ab.Unload(false);
            //appliance*************************************
            frame = Object.Instantiate(frame);
            Object.Destroy(frame);
            engine = Object.Instantiate(engine);
            Object.Destroy(engine);
            rear_fender = Object.Instantiate(rear_fender);
            Object.Destroy(rear_fender);
            fork_lower = Object.Instantiate(fork_lower);
            Object.Destroy(fork_lower);
            fender_f = Object.Instantiate(fender_f);
            Object.Destroy(fender_f);
            rear_fork = Object.Instantiate(rear_fork);
            Object.Destroy(rear_fork);
            chain = Object.Instantiate(chain);
            Object.Destroy(chain);
            tire = Object.Instantiate(tire);
            Object.Destroy(tire);
            rim = Object.Instantiate(rim);
            Object.Destroy(rim);
            tire2 = Object.Instantiate(tire2);
            Object.Destroy(tire2);
            rim2 = Object.Instantiate(rim2);
            Object.Destroy(rim2);
            stand = Object.Instantiate(stand);
            Object.Destroy(stand);
            fueltap = Object.Instantiate(fueltap);
            Object.Destroy(fueltap);
            col = Object.Instantiate(col);
            Object.Destroy(col);
            throttle = Object.Instantiate(throttle);
            Object.Destroy(throttle);
            ext = Object.Instantiate(ext);
            meter = Object.Instantiate(meter);
            upper_cowl = Object.Instantiate(upper_cowl);
            lower_cowl = Object.Instantiate(lower_cowl);
            plate = Object.Instantiate(plate);
            fork_upper = Object.Instantiate(fork_upper);

            //mesh**************************************************
            JONNEZ.transform.Find("MESH/frame").GetComponent<MeshFilter>().sharedMesh = frame.GetComponentInChildren<MeshFilter>().sharedMesh;
            JONNEZ.transform.Find("MESH/engine").GetComponent<MeshFilter>().sharedMesh = engine.GetComponentInChildren<MeshFilter>().sharedMesh;
            JONNEZ.transform.Find("MESH/fender").GetComponent<MeshFilter>().sharedMesh = rear_fender.GetComponentInChildren<MeshFilter>().sharedMesh;
            JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/ForkFront/Pivot/fork").GetComponent<MeshFilter>().sharedMesh = fork_lower.GetComponentInChildren<MeshFilter>().sharedMesh;
            JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/ForkFront/Pivot/fender").GetComponent<MeshFilter>().sharedMesh = fender_f.GetComponentInChildren<MeshFilter>().sharedMesh;
            JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/ForkFront/Pivot/TirePivot/Pivot/tire_mesh").GetComponent<MeshFilter>().sharedMesh = tire.GetComponentInChildren<MeshFilter>().sharedMesh;
            JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/ForkFront/Pivot/TirePivot/Pivot/tire_mesh/rim").GetComponent<MeshFilter>().sharedMesh = rim.GetComponentInChildren<MeshFilter>().sharedMesh;
            JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/Throttle/Pivot/mesh").GetComponent<MeshFilter>().sharedMesh = throttle.GetComponentInChildren<MeshFilter>().sharedMesh;
            JONNEZ.transform.Find("LOD/Suspension/ForkRear/Pivot/fork").GetComponent<MeshFilter>().sharedMesh = rear_fork.GetComponentInChildren<MeshFilter>().sharedMesh;
            JONNEZ.transform.Find("LOD/Suspension/ForkRear/Pivot/chain").GetComponent<MeshFilter>().sharedMesh = chain.GetComponentInChildren<MeshFilter>().sharedMesh;
            JONNEZ.transform.Find("LOD/Suspension/ForkRear/Pivot/TirePivot/Pivot/tire_mesh").GetComponent<MeshFilter>().sharedMesh = tire2.GetComponentInChildren<MeshFilter>().sharedMesh;
            JONNEZ.transform.Find("LOD/Suspension/ForkRear/Pivot/TirePivot/Pivot/rim").GetComponent<MeshFilter>().sharedMesh = rim2.GetComponentInChildren<MeshFilter>().sharedMesh;
            JONNEZ.transform.Find("LOD/StandPivot/StandMesh").GetComponent<MeshFilter>().sharedMesh = stand.GetComponentInChildren<MeshFilter>().sharedMesh;
            JONNEZ.transform.Find("LOD/Dashboard/FuelTapPivot/mesh").GetComponent<MeshFilter>().sharedMesh = fueltap.GetComponentInChildren<MeshFilter>().sharedMesh;
            JONNEZ.transform.Find("Colliders/Coll").GetComponent<MeshCollider>().sharedMesh = col.GetComponentInChildren<MeshFilter>().mesh;

            //parent*************************************
            ext.transform.SetParent(JONNEZ.transform.Find("MESH/frame").transform);
            ext.transform.localPosition = new Vector3(0, 0, 0);
            ext.transform.localEulerAngles = new Vector3(0, 0, 0);
            ext.transform.localScale = new Vector3(1, 1, 1);
            meter.transform.SetParent(JONNEZ.transform.Find("MESH/frame").transform);
            meter.transform.localPosition = new Vector3(0, 0, 0);
            meter.transform.localEulerAngles = new Vector3(0, 0, 0);
            meter.transform.localScale = new Vector3(1, 1, 1);
            upper_cowl.transform.SetParent(JONNEZ.transform.Find("MESH/frame").transform);
            upper_cowl.transform.localPosition = new Vector3(0, 0, 0);
            upper_cowl.transform.localEulerAngles = new Vector3(0, 0, 0);
            upper_cowl.transform.localScale = new Vector3(1, 1, 1);
            lower_cowl.transform.SetParent(JONNEZ.transform.Find("MESH/frame").transform);
            lower_cowl.transform.localPosition = new Vector3(0, 0, 0);
            lower_cowl.transform.localEulerAngles = new Vector3(0, 0, 0);
            lower_cowl.transform.localScale = new Vector3(1, 1, 1);
            plate.transform.SetParent(JONNEZ.transform.Find("MESH/fender").transform);
            plate.transform.localPosition = new Vector3(0, 0, 0);
            plate.transform.localEulerAngles = new Vector3(0, 0, 0);
            plate.transform.localScale = new Vector3(1, 1, 1);
            fork_upper.transform.SetParent(JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot").transform);
            fork_upper.transform.localPosition = new Vector3(0, 0, 0);
            fork_upper.transform.localEulerAngles = new Vector3(0, 0, 270);
            fork_upper.transform.localScale = new Vector3(1, 1, 1);

            //position & scale
            JONNEZ.transform.Find("LOD/Dashboard/Lights").transform.localPosition = new Vector3(0.13f, 0.26f, 0.48013f);
            JONNEZ.transform.Find("LOD/Dashboard/Lights").transform.localScale = new Vector3(0, 0, 0);
            JONNEZ.transform.Find("LOD/Dashboard/Kickstand").transform.localPosition = new Vector3(0.11f, -0.12f, -0.035f);
            JONNEZ.transform.Find("LOD/Dashboard/Kickstart").transform.localPosition = new Vector3(-0.127f, -0.0785f, 0.1767f);
            JONNEZ.transform.Find("LOD/Dashboard/ShutOff").transform.localPosition = new Vector3(-0.114f, 0.267f, 0.473f);

            JONNEZ.transform.Find("LOD/Dashboard/Kickstand").transform.localPosition = new Vector3(0.11f, -0.12f, -0.035f);
            JONNEZ.transform.Find("LOD/Dashboard/Kickstand").transform.localPosition = new Vector3(0.11f, -0.12f, -0.035f);
            JONNEZ.transform.Find("LOD/Dashboard/FuelTap").transform.localPosition = new Vector3(0.08784f, -0.060492f, 0.26984f);

            // The matching materials are copied so each swapped mesh renders with the materials of
            // its bundle prefab. The fuel tap and chain also blend reflection probes.
            JONNEZ.transform.Find("MESH/frame").GetComponent<MeshRenderer>().sharedMaterials = frame.GetComponent<MeshRenderer>().sharedMaterials;
            JONNEZ.transform.Find("MESH/engine").GetComponent<MeshRenderer>().sharedMaterials = engine.GetComponent<MeshRenderer>().sharedMaterials;
            JONNEZ.transform.Find("MESH/fender").GetComponent<MeshRenderer>().sharedMaterials = rear_fender.GetComponent<MeshRenderer>().sharedMaterials;
            JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/ForkFront/Pivot/fender").GetComponent<MeshRenderer>().sharedMaterials = fender_f.GetComponent<MeshRenderer>().sharedMaterials;
            JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/ForkFront/Pivot/fork").GetComponent<MeshRenderer>().sharedMaterials = fork_lower.GetComponent<MeshRenderer>().sharedMaterials;
            JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/ForkFront/Pivot/TirePivot/Pivot/tire_mesh").GetComponent<MeshRenderer>().sharedMaterials = tire.GetComponent<MeshRenderer>().sharedMaterials;
            JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/ForkFront/Pivot/TirePivot/Pivot/tire_mesh/rim").GetComponent<MeshRenderer>().sharedMaterials = rim.GetComponent<MeshRenderer>().sharedMaterials;
            JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/Throttle/Pivot/mesh").GetComponent<MeshRenderer>().sharedMaterials = throttle.GetComponent<MeshRenderer>().sharedMaterials;
            JONNEZ.transform.Find("LOD/Suspension/ForkRear/Pivot/fork").GetComponent<MeshRenderer>().sharedMaterials = rear_fork.GetComponent<MeshRenderer>().sharedMaterials;
            JONNEZ.transform.Find("LOD/Suspension/ForkRear/Pivot/chain").GetComponent<MeshRenderer>().sharedMaterials = chain.GetComponent<MeshRenderer>().sharedMaterials;
            JONNEZ.transform.Find("LOD/Suspension/ForkRear/Pivot/TirePivot/Pivot/tire_mesh").GetComponent<MeshRenderer>().sharedMaterials = tire2.GetComponent<MeshRenderer>().sharedMaterials;
            JONNEZ.transform.Find("LOD/Suspension/ForkRear/Pivot/TirePivot/Pivot/rim").GetComponent<MeshRenderer>().sharedMaterials = rim2.GetComponent<MeshRenderer>().sharedMaterials;
            JONNEZ.transform.Find("LOD/StandPivot/StandMesh").GetComponent<MeshRenderer>().sharedMaterials = stand.GetComponent<MeshRenderer>().sharedMaterials;
            JONNEZ.transform.Find("LOD/Dashboard/FuelTapPivot/mesh").GetComponent<MeshRenderer>().sharedMaterials = fueltap.GetComponent<MeshRenderer>().sharedMaterials;
            JONNEZ.transform.Find("LOD/Dashboard/FuelTapPivot/mesh").GetComponent<MeshRenderer>().reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.BlendProbes;
            JONNEZ.transform.Find("LOD/Suspension/ForkRear/Pivot/chain").GetComponent<MeshRenderer>().reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.BlendProbes;

            // These transforms fit the stock suspension, steering, tyre pivots, exhaust, fuel
            // filler and stand to the new frame geometry. The front wheel z values set here are
            // replaced near the end of OnLoad.
            JONNEZ.transform.Find("LOD/Suspension").transform.localPosition = new Vector3(-0.0f, 0.0709542f, -0.1165480f);
            JONNEZ.transform.Find("LOD/Suspension/Steering").transform.localPosition = new Vector3(0.397444f, -0.0f, 0.295266f);
            JONNEZ.transform.Find("LOD/Suspension/Steering").transform.localEulerAngles = new Vector3(0.0f, 333.767639f, 90f);
            JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/ForkFront/Pivot/TirePivot").transform.localPosition = new Vector3(0.03179f, 0.0f, -0.424f);
            JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/ForkFront/Pivot/TirePivot/Pivot/tire_mesh/rim").transform.localEulerAngles = new Vector3(0.0f, 180f, 180f);
            JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/Throttle").transform.localPosition = new Vector3(0.158135f, -0.0257037f, 0.091648f);
            JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/Throttle").transform.localEulerAngles = new Vector3(0.0f, 188.0f, 323f);
            JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/Throttle").transform.localScale = new Vector3(1, -1, 1);
            JONNEZ.transform.Find("LOD/Suspension/ForkRear/Pivot/TirePivot").transform.localPosition = new Vector3(0.0f, 0f, 0.36465f);
            JONNEZ.transform.Find("LOD/Simulation/Exhaust/FromEngine").transform.localPosition = new Vector3(0.17395f, 0.2574f, -0.69596f);
            JONNEZ.transform.Find("LOD/Dashboard/FuelTapPivot").transform.localPosition = new Vector3(0.08784f, -0.060492f, 0.26984f);
            JONNEZ.transform.Find("LOD/Dashboard/FuelTapPivot").transform.localEulerAngles = new Vector3(0f, 0f, 90f);
            JONNEZ.transform.Find("LOD/Dashboard/FuelTapPivot").transform.localScale = new Vector3(1, 1, 1);
            JONNEZ.transform.Find("LOD/StandPivot").transform.localPosition = new Vector3(-0.099325f, -0.036413f, -0.12077f);
            JONNEZ.transform.Find("LOD/StandPivot").transform.localEulerAngles = new Vector3(32f, 90f, 270f);
            JONNEZ.transform.Find("LOD/StandPivot").transform.localScale = new Vector3(1, -1, -1);
            JONNEZ.transform.Find("LOD/FuelFiller").transform.localPosition = new Vector3(0, 0.4717f, -0.06088f);
            JONNEZ.transform.Find("LOD/FuelFiller").transform.localEulerAngles = new Vector3(0, 0, 0);
            JONNEZ.transform.Find("LOD/FuelFiller/OpenCap/fuel_filler_cap").transform.localEulerAngles = new Vector3(270, 0, 0);
            JONNEZ.transform.Find("LOD/FuelFiller/OpenCap/fuel_filler_cap").transform.localScale = new Vector3(1, 1, 1);
            JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/Throttle/Pivot/mesh").transform.localPosition = new Vector3(0, 0, 0);
            JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/Throttle/Pivot/mesh").transform.localEulerAngles = new Vector3(0, 90, 0);
            JONNEZ.transform.Find("Wheels/Moped_wheelFL").transform.localPosition = new Vector3(-0.02f, 0.0f, 0.4698f);
            JONNEZ.transform.Find("Wheels/Moped_wheelFR").transform.localPosition = new Vector3(0.02f, 0.0f, 0.4698f);
            JONNEZ.transform.Find("Wheels/Moped_wheelRL").transform.localPosition = new Vector3(-0.02f, 0.0f, -0.47435f);
            JONNEZ.transform.Find("Wheels/Moped_wheelRR").transform.localPosition = new Vector3(0.02f, 0.0f, -0.47435f);

            //renderer & rigidbody & light
            rigidbody = JONNEZ.GetComponent<Rigidbody>();
            JonnezDrivetrain = JONNEZ.GetComponent<Drivetrain>();
            JonnezAxels = JONNEZ.GetComponents<Axles>();
            headlight = JONNEZ.transform.Find("MESH/frame/upper_cowl(Clone)/upper_cowl2/headlight").gameObject;
            headlight.SetActive(false);
            taillight = JONNEZ.transform.Find("MESH/frame/ext(Clone)/taillight").gameObject;
            taillight.SetActive(true);
            meterlight = JONNEZ.transform.Find("MESH/frame/meter(Clone)/meter_light").gameObject;
            meterlight.SetActive(false);
            meterlight2 = JONNEZ.transform.Find("MESH/frame/meter(Clone)/meter_light2").gameObject;
            meterlight2.SetActive(false);
            LightPlayMaker = JONNEZ.transform.Find("LOD/Dashboard/Lights").GetComponent<PlayMakerFSM>();
            EnginePlayMaker = JONNEZ.transform.Find("Starter").GetComponent<PlayMakerFSM>();
            StandPlayMaker = JONNEZ.transform.Find("Kickstand").GetComponent<PlayMakerFSM>();
            JonnezAxisController = JONNEZ.GetComponent<AxisCarController>();
            headlight2 = headlight.gameObject.GetComponent<Light>();
            taillight2 = taillight.gameObject.GetComponent<Light>();
            taillight2.intensity = 0f;
            DriveTriggerPlayMaker = JONNEZ.transform.Find("LOD/PlayerTrigger/DriveTrigger").GetComponent<PlayMakerFSM>();

            // These paths run through fork_upper(Clone), the name Instantiate gave the kept clone,
            // so they only resolve after the parenting above.
            headlight2_SW = JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/fork_upper(Clone)/pivot/SW_light2").gameObject;
            headlight1_SW = JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/fork_upper(Clone)/pivot/SW_light1").gameObject;
            blinker_SW = JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/fork_upper(Clone)/pivot/SW_blinker").gameObject;
            ignition_SW = JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/fork_upper(Clone)/pivot/SW_ignition").gameObject;
            horn_SW = JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/fork_upper(Clone)/pivot/SW_horn").gameObject;
            fuelcap = JONNEZ.transform.Find("MESH/frame/ext(Clone)/fuel_cap/joint/fuel cap").gameObject;
            // Raycast disables fuelcap_C while the cap animation plays. fueltap_c and kickstand_c
            // are disabled by isDistance while the player holds an item.
            fuelcap_C = fuelcap.GetComponent<Collider>();
            fueltap_c = JONNEZ.transform.Find("LOD/Dashboard/FuelTap").GetComponent<Collider>();
            kickstand_c = JONNEZ.transform.Find("LOD/Dashboard/Kickstand").GetComponent<Collider>();
            // With these stock sphere colliders and the body collider disabled, the control
            // raycast cannot hit them. The shrunk DriveTrigger box sets where the player can
            // mount.
            JONNEZ.transform.Find("LOD/FuelFiller/OpenCap").GetComponent<SphereCollider>().enabled = false;
            JONNEZ.transform.Find("LOD/Dashboard/ShutOff").GetComponent<SphereCollider>().enabled = false;
            JONNEZ.transform.Find("LOD/Dashboard/Kickstart").GetComponent<SphereCollider>().enabled = false;
            JONNEZ.transform.Find("Colliders/Coll").GetComponent<Collider>().enabled = false;
            DriveTrigger = JONNEZ.transform.Find("LOD/PlayerTrigger/DriveTrigger").GetComponent<BoxCollider>();
            DriveTrigger.center = new Vector3(0f, 0f, -0.22f);
            DriveTrigger.size = new Vector3(0.1f, 0.1f, 0.25f);
            JONNEZ.transform.Find("LOD/Dashboard/Kickstand").GetComponent<SphereCollider>().radius = 0.15f;
            brake_lever = JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/fork_upper(Clone)/pivot/brake").gameObject;
            clutch_lever = JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/fork_upper(Clone)/pivot/clutch").gameObject;
            brake_pedal = JONNEZ.transform.Find("MESH/frame/ext(Clone)/pedal_brake").gameObject;
            crank = JONNEZ.transform.Find("MESH/frame/ext(Clone)/crank/crank/pedal_kick").gameObject;
            starter = JONNEZ.transform.Find("Starter").gameObject;

            //physics**************************************************************
            NSR50_SA.nsr50.transform.Find("FuelTank").GetComponent<PlayMakerFSM>().FsmVariables.GetFsmFloat("MaxCapacity").Value = 7;
            // Every Drivetrain on the bike gets the same tuning. The rev range runs from 1500 to
            // 12500, peak torque is at 7500 and peak power at 11000.
            foreach (Drivetrain dt in JONNEZ.GetComponents<Drivetrain>())
            {
                dt.maxPowerRPM = 11000;
                dt.maxTorqueRPM = 7500;
                dt.minRPM = 1500;
                dt.maxRPM = 12500;
                dt.engineInertia = 0.001f;
                dt.engineFrictionFactor = 0.2f;
                dt.maxPower = 8;
                dt.maxTorque = 7;
                dt.finalDriveRatio = 1;
                dt.revLimiterTime = 0.025f;
            }

            // The brake-squeal source is started silent. brakeNoise then changes only its volume,
            // so it never needs restarting.
            soundBrakes = JONNEZ.transform.Find("MESH/frame/ext(Clone)").GetComponent<AudioSource>();
            wheel_FR = JONNEZ.transform.Find("Wheels/Moped_wheelFR").GetComponent<Wheel>();
            wheel_FL = JONNEZ.transform.Find("Wheels/Moped_wheelFL").GetComponent<Wheel>();
            wheel_RR = JONNEZ.transform.Find("Wheels/Moped_wheelRR").GetComponent<Wheel>();
            wheel_RL = JONNEZ.transform.Find("Wheels/Moped_wheelRL").GetComponent<Wheel>();
            soundBrakes.Play();
            soundBrakes.volume = 0;
            soundBrakes.playOnAwake = true;

            // Index 0 is reverse, index 1 is neutral, and indices 2 to 7 are gears one to six, as
            // the inline labels mark.
            JonnezDrivetrain.gearRatios = new float[]
            {
            -100000f,    //R
            0,          // N
            37.2f,     //1st
            24.2f,     //2nd
            17.6f,     //3rd
            13.7f,     //4th
            11.2f,     //5th
            9f,        //6th
            };

            //second PlayMaker FSM setting*******************************************************
            foreach (PlayMakerFSM pmf in JONNEZ.GetComponents<PlayMakerFSM>())
                if (pmf.FsmName == "SteerLimit")
                {
                    steerLimit = pmf.FsmVariables.FindFsmFloat("MaxAngle");
                    steerLimit.Value = 30;
                    pmf.enabled = false;
                    break;
                }

            //particle color***************************************************
            JONNEZ.transform.Find("LOD/Simulation/Exhaust/FromEngine").GetComponent<ParticleRenderer>().materials[0].SetColor("_TintColor", new Color(0.25f, 0.25f, 0.25f, 1.0f));

            // showGUI is declared further down but is a field initialiser, so it already exists
            // here. Update polls it to toggle the debug window.
            Keybind.Add(this, LightKey);
            Keybind.Add(this, BlinkerLeftKey);
            Keybind.Add(this, BlinkerRightKey);
            Keybind.Add(this, HornKey);
            Keybind.Add(this, showGUI);
            screen = JONNEZ.transform.Find("MESH/frame/upper_cowl(Clone)/screen").gameObject;
            // These global GUI variables show the interaction prompt. Raycast sets and clears
            // them.
            guiUse = PlayMakerGlobals.Instance.Variables.FindFsmBool("GUIuse");
            guiInteraction = PlayMakerGlobals.Instance.Variables.FindFsmString("GUIinteraction");
            anim_fuelcap = JONNEZ.transform.Find("MESH/frame/ext(Clone)/fuel_cap").GetComponent<Animation>();
            pedal_down = JONNEZ.transform.Find("MESH/frame/ext(Clone)/pedal").GetComponent<Animation>();
            pedal_kick = JONNEZ.transform.Find("MESH/frame/ext(Clone)/crank").GetComponent<Animation>();
            CapTrigger = JONNEZ.transform.Find("LOD/FuelFiller/OpenCap/CapTrigger_TwoStrokeFuel").gameObject;
            mirror_L = JONNEZ.transform.Find("MESH/frame/upper_cowl(Clone)/mirror_L").gameObject;
            // The mirrors get a 2° yaw and unit scale. nsr50MODsetting toggles them, and DirtOn,
            // DirtOff and Sun change their slot-1 material.
            mirror_L.transform.localEulerAngles = new Vector3(0f, 2f, 0f);
            mirror_L.transform.localScale = new Vector3(1f, 1f, 1f);
            mirror_R = JONNEZ.transform.Find("MESH/frame/upper_cowl(Clone)/mirror_R").gameObject;
            mirror_R.transform.localEulerAngles = new Vector3(0f, 2f, 0f);
            mirror_R.transform.localScale = new Vector3(1f, 1f, 1f);
            camera_R = JONNEZ.transform.Find("MESH/frame/upper_cowl(Clone)/mirror_R/Camera_R").gameObject;
            camera_L = JONNEZ.transform.Find("MESH/frame/upper_cowl(Clone)/mirror_L/Camera_L").gameObject;
            needle_tacho = JONNEZ.transform.Find("MESH/frame/meter(Clone)/pivot/needle_tacho").gameObject;
            needle_tacho.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            needle_tacho.transform.localScale = new Vector3(1f, 1f, 1f);
            needle_speed = JONNEZ.transform.Find("MESH/frame/meter(Clone)/pivot/needle_speed").gameObject;
            needle_speed.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            needle_speed.transform.localScale = new Vector3(1f, 1f, 1f);
            // Sun() reads the sun FSM's Rotation every frame to dim the meter probe and the mirror
            // colour.
            sun = GameObject.Find("SUN/Pivot");
            sunRotation = sun.GetComponent<PlayMakerFSM>().FsmVariables.FindFsmFloat("Rotation");

            meter_R = meter.GetComponent<ReflectionProbe>();
            lightF = JONNEZ.transform.Find("MESH/frame/upper_cowl(Clone)/upper_cowl2").gameObject.GetComponent<Renderer>();
            rear_fender_M = JONNEZ.transform.Find("MESH/fender").GetComponent<Renderer>();
            meter_M = meter.GetComponent<Renderer>();
            mirror_R_M = mirror_R.GetComponent<Renderer>();
            mirror_L_M = mirror_L.GetComponent<Renderer>();
            chain_M = JONNEZ.transform.Find("LOD/Suspension/ForkRear/Pivot/chain").GetComponent<Renderer>();

            // blinkerF and lightF are the same upper_cowl2 renderer. Slot 4 is the headlight
            // emission, slot 5 the left blinker and slot 2 the right blinker. On the rear fender,
            // slot 4 is left and slot 1 is right, and slot 1 is also lit by Light() as the
            // tail/brake glow.
            blinkerF = JONNEZ.transform.Find("MESH/frame/upper_cowl(Clone)/upper_cowl2").gameObject.GetComponent<Renderer>();
            lamp_B = JONNEZ.transform.Find("MESH/frame/meter(Clone)").GetComponent<Renderer>();
            blinkerF.materials[5].SetFloat("_Strength5", 0f);
            blinkerF.materials[2].SetFloat("_Strength5", 0f);
            rear_fender_M.materials[1].SetFloat("_Strength5", 0f);
            rear_fender_M.materials[4].SetFloat("_Strength5", 0f);
            //**************************
            ignition_SW.transform.localEulerAngles = new Vector3(0, 0, -35);
            moped_crank = JONNEZ.transform.Find("Starter").GetComponent<AudioSource>();
            horn = JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/fork_upper(Clone)/horn").GetComponent<AudioSource>();
            // All four blinker lights start dark. blinkerLeftOff and blinkerRightOff return them
            // to 0.
            blinkerFL = JONNEZ.transform.Find("MESH/frame/upper_cowl(Clone)/upper_cowl2/blinker_FL").gameObject.GetComponent<Light>();
            blinkerFL.intensity = 0f;
            blinkerFR = JONNEZ.transform.Find("MESH/frame/upper_cowl(Clone)/upper_cowl2/blinker_FR").gameObject.GetComponent<Light>();
            blinkerFR.intensity = 0f;
            blinkerRL = JONNEZ.transform.Find("MESH/frame/ext(Clone)/blinker_RL").gameObject.GetComponent<Light>();
            blinkerRL.intensity = 0f;
            blinkerRR = JONNEZ.transform.Find("MESH/frame/ext(Clone)/blinker_RR").gameObject.GetComponent<Light>();
            blinkerRR.intensity = 0f;

            // The cowling PNG becomes the main texture of the cowls, ext, front fender and both
            // rims. Using .material gives each renderer its own material instance.
            upper_cowl.gameObject.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", nsrTexture);
            lower_cowl.gameObject.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", nsrTexture);
            ext.gameObject.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", nsrTexture);
            JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/ForkFront/Pivot/fender").GetComponent<MeshRenderer>().material.SetTexture("_MainTex", nsrTexture);
            JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/ForkFront/Pivot/TirePivot/Pivot/tire_mesh/rim").GetComponent<MeshRenderer>().materials[0].SetTexture("_MainTex", nsrTexture);
            JONNEZ.transform.Find("LOD/Suspension/ForkRear/Pivot/TirePivot/Pivot/rim").GetComponent<MeshRenderer>().materials[0].SetTexture("_MainTex", nsrTexture);

            plate.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", plateTexture);

            // Renderer.materials returns a copy of the array. Slot 1 is replaced in the copy, and
            // the copy is assigned back so the change reaches the renderer.
            if ((bool)DiscoloredMirrorFix.GetValue())
            {
                var materialsR = mirror_R_M.materials;
                materialsR[1] = MirrorTest_R;
                mirror_R_M.materials = materialsR;
                var materialsL = mirror_L_M.materials;
                materialsL[1] = MirrorTest_L;
                mirror_L_M.materials = materialsL;
            }
            // Only the first FSM on DriveTrigger whose name contains BeeDeath is changed. It is
            // enabled or disabled to match the setting.
            foreach (PlayMakerFSM pmf in DriveTriggerPlayMaker.GetComponents<PlayMakerFSM>())
            {
                if (pmf.FsmName.Contains("BeeDeath"))
                {
                    if (!(bool)BeeDeath.GetValue())
                    {
                        pmf.enabled = false;
                    }
                    else
                    {
                        pmf.enabled = true;
                    }
                    break;
                }
            }

            // Disables the first bike FSM whose name contains AutoClutch.
            foreach (PlayMakerFSM pmf in JONNEZ.GetComponents<PlayMakerFSM>())
            {
                if (pmf.FsmName.Contains("AutoClutch"))
                {
                    pmf.enabled = false;
                    break;
                }
            }
            // The right-aligned style is what guiWindow1 uses to put values at the right edge of
            // their label rects.
            style1 = new GUIStyle();
            style1.fontSize = 15;
            style1.normal.textColor = Color.white;
            style1.alignment = TextAnchor.MiddleRight;

            // These run last and so override earlier values. The front wheels end at z = 0.4698 +
            // 0.0417995 = 0.5115995, which replaces the 0.4698 set above.
            JONNEZ.transform.Find("MESH").transform.localPosition = new Vector3(-0.0f, 0.266f, -0.037f);
            JONNEZ.transform.Find("LOD").transform.localPosition = new Vector3(-0.0f, -0.03f, -0f);
            JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot/ForkFront").transform.localPosition = new Vector3(0,0,0.03f);
            JONNEZ.transform.Find("Wheels/Moped_wheelFL").transform.localPosition = new Vector3(-0.02f, 0.0f, 0.4698f+0.0417995f);
            JONNEZ.transform.Find("Wheels/Moped_wheelFR").transform.localPosition = new Vector3(0.02f, 0.0f, 0.4698f+0.0417995f);

            // HasChild() counts this pivot's children to tell whether the player holds an item.
            itemPivot = GameObject.Find("PLAYER/Pivot/AnimPivot/Camera/FPSCamera/1Hand_Assemble/ItemPivot");
        }
        

        /// <summary>
        /// The reset button comes first. The two reload-only options carry their own notice,
        /// because OnLoad is the only place that reads them.
        /// </summary>
        public override void ModSettings()
        {
            Settings.AddButton(this, ResetButton);
            Settings.AddHeader(this, "Basic Setting");
            Settings.AddCheckBox(this, Upper_Cowl);
            Settings.AddCheckBox(this, Lower_Cowl);
            Settings.AddCheckBox(this, Mirror_R);
            Settings.AddCheckBox(this, Mirror_L);
            Settings.AddCheckBox(this, Dirty);
            Settings.AddCheckBox(this, EngineStall);
            Settings.AddCheckBox(this, EasyHandling);
            Settings.AddHeader(this, "");
            Settings.AddCheckBox(this, BeeDeath);
            Settings.AddText(this, "Changes apply only after reloading save.");
            Settings.AddHeader(this, "");
            Settings.AddText(this, "If you have no error, you don't need to enable this.");
            Settings.AddCheckBox(this, DiscoloredMirrorFix);
            Settings.AddText(this, "Changes apply only after reloading save.");
        }

        /// <summary>
        /// Writes a single record with fuel level, position, the three Euler angles and
        /// FuelTapState. OnLoad reads it back as entry 0.
        /// </summary>
        public override void OnSave()
        {
            SaveData save = new SaveData();
            SaveDataList savelist = new SaveDataList();
            savelist.fuel = NSR50_SA.nsr50.transform.Find("FuelTank").GetComponent<PlayMakerFSM>().FsmVariables.GetFsmFloat("FuelLevel").Value;
            savelist.pos = NSR50_SA.nsr50.transform.position;
            savelist.rotX = NSR50_SA.nsr50.transform.rotation.eulerAngles.x;
            savelist.rotY = NSR50_SA.nsr50.transform.rotation.eulerAngles.y;
            savelist.rotZ = NSR50_SA.nsr50.transform.rotation.eulerAngles.z;
            savelist.fueltap = NSR50_SA.nsr50.transform.Find("LOD/Dashboard/FuelTap").GetComponent<PlayMakerFSM>().FsmVariables.GetFsmInt("FuelTapState").Value;

            save.save.Add(savelist);

            SaveLoad.SerializeSaveFile<SaveData>(this, save, "g_nsr50.save");
        }

        /// <summary>
        /// guiShow is toggled by GuiShow when the showGUI key is pressed. guiBox1 is rebuilt on
        /// every OnGUI call at x 1, y 350, size 680×200.
        /// </summary>
        bool guiShow;
        Rect guiBox1;
        GUIStyle style1;
        public override void OnGUI()
        {
            if (guiShow)
            {
                guiBox1 = new Rect(1f, 350f, 680f, 200f);
                GUI.Window(1, guiBox1, guiWindow1, "");
            }
        }
        /// <summary>
        /// Writes the tipping threshold 8 + speed / 20 into action 2 of the Tipping2 FSM's "State
        /// 1", in the same way as MotorcycleBehavior. It then shows the helper's VeloTest x, the
        /// floored speed and that threshold. First throws if that FSM or state is missing.
        /// </summary>
        public void guiWindow1(int windowId)
        {
            FsmFloat tipThreshold = (JONNEZ.transform.Find("LOD/Simulation/Tipping").GetComponents<PlayMakerFSM>()
                .First(f => f.FsmName == "Tipping2").FsmStates
                .First(state => state.Name == "State 1").Actions[2] as HutongGames.PlayMaker.Actions.FloatCompare).float2 = 8f + speed / 20f;

            GUI.Label(new Rect(10, 10, 30, 20), "X: ");
            GUI.Label(new Rect(10, 10, 100, 20), nsr50_A.VeloTest().x.ToString("f6"), style1);
            GUI.Label(new Rect(10, 30, 30, 20), "Speed: ");
            GUI.Label(new Rect(10, 30, 100, 20), Mathf.Floor(speed).ToString(), style1);

            GUI.Label(new Rect(10, 50, 100, 20), tipThreshold.Value.ToString("f6"), style1);


            GUI.DragWindow();
        }

        /// <summary>
        /// Takes an object and returns true when it has at least one child. The parameterless
        /// overload further down checks itemPivot.
        /// </summary>
        private bool HasChild(GameObject gameObject)
        {
            return 0 < gameObject.transform.childCount;
        }

        ///Mod Settings**********************************************************
        bool isDirtyOn = true;
        /// <summary>
        /// Runs every frame from Update. Visibility settings are applied directly. Dirt changes
        /// only when the checkbox differs from isDirtyOn, so the costly material pass runs once per
        /// toggle. Angular drag follows the current speed.
        /// </summary>
        void nsr50MODsetting()
        {
            bool upperCowlOn = (bool)Upper_Cowl.GetValue();
            bool lowerCowlOn = (bool)Lower_Cowl.GetValue();
            bool mirrorROn = (bool)Mirror_R.GetValue();
            bool mirrorLOn = (bool)Mirror_L.GetValue();
            bool dirtyOn = (bool)Dirty.GetValue();
            bool engineStallOn = (bool)EngineStall.GetValue();
            bool easyHandlingOn = (bool)EasyHandling.GetValue();

            upper_cowl.gameObject.SetActive(upperCowlOn);
            // With the maintenance-stand mod present and anything attached under its front pivot,
            // the lower cowl is forced off and the setting itself is set to false. The lower cowl
            // then stays off after the stand is removed until the player re-enables it.
            if (ModLoader.IsModPresent("g_maintenance_stand"))
            {
                if (HasChild(JONNEZ.transform.Find("MESH/frame/pivot2/maintenance_stand_front3").gameObject))
                {
                    Lower_Cowl.Value = false;
                    lower_cowl.gameObject.SetActive(false);
                }
                else
                {
                    lower_cowl.gameObject.SetActive(lowerCowlOn);
                }
            }
            else
            {
                lower_cowl.gameObject.SetActive(lowerCowlOn);
            }
            mirror_R.gameObject.SetActive(mirrorROn);
            mirror_L.gameObject.SetActive(mirrorLOn);
            // isDirtyOn starts true and nothing is applied at load. With Dirty off, the first
            // frame therefore runs DirtOff, and with it on the loaded materials are left as they
            // are.
            if (dirtyOn != isDirtyOn)
            {
                if (dirtyOn)
                {
                    DirtOn(); isDirtyOn = true;
                }
                else
                {
                    DirtOff(); isDirtyOn = false;
                }
            }
            // With stalling disabled, canStall follows the Starting flag through
            // DisableEngineStall rather than being forced false.
            if (!engineStallOn)
            {
                DisableEngineStall();
            }
            else
            {
                JonnezDrivetrain.canStall = true;
            }
            // The term speed / 3.6 converts km/h back to m/s. At 36 km/h, easy handling gives 6 +
            // 10 × 0.1 = 7, and the drag reaches its cap of 9 at 108 km/h. The normal range is 4
            // to 7 along the same slope.
            if (easyHandlingOn)
            {
                rigidbody.angularDrag = Mathf.Clamp(6 + (speed / 3.6f) * 0.1f, 6, 9);
            }
            else
            {
                rigidbody.angularDrag = Mathf.Clamp(4 + (speed / 3.6f) * 0.1f, 4, 7);
            }
        }

        ///dashboard*******************************************************
        float blinker_P = 1;
        /// <summary>
        /// Light() reads LightsOn once per call. With ignition on, the lights follow the switch and
        /// the brake raises the rear glow. With ignition off, the lights stay dark while the switch
        /// still shows its position. The rear fender slot-1 glow and the taillight intensity are
        /// written at the end.
        /// </summary>
        private void Light()
        {
            isLightOn = LightPlayMaker.FsmVariables.FindFsmBool("LightsOn").Value;

            float me = 0f; //meter
            float rl = 0f;
            float tl = 0f;

            //light********************
            if (ignition)
            {
                if (isLightOn.Value)
                {
                    headlight1_SW.transform.localEulerAngles = new Vector3(-15.0f, 0f, 0f);
                    LightOn();
                    rl = 0.5f;
                    tl = 1f;
                }
                else
                {
                    LightOff();
                    headlight1_SW.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                }
                // Braking overrides the running-light values: the rear glow goes from 0.5 (or 0)
                // to 1.5 and the taillight from 1 (or 0) to 3, whether or not the lights are on.
                if (JonnezAxisController.brakeKey)
                {
                    rl = 1.5f;
                    tl = 3f;
                }
            }
            else
            {
                if (isLightOn.Value)
                {
                    headlight1_SW.transform.localEulerAngles = new Vector3(-15.0f, 0f, 0f);
                }
                else
                {
                    headlight1_SW.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                }
                LightOff();
                rl = 0f;
                tl = 0f;
            }
            // blinkerRightOff also zeroes this rear fender slot. In Update, Blinker runs before
            // isDistance, so this write comes later in the same frame.
            rear_fender_M.materials[1].SetFloat("_Strength5", Mathf.Clamp(me + rl, 0f, 1.5f));
            taillight2.intensity = Mathf.Clamp(me + tl, 0f, 6f);
        }

        /// <summary>
        /// LightOn and LightOff change the same objects and emission slots in opposite directions.
        /// LightOn sets headlight emission 1 even when high beam is on, and setHibeam's 1.5 holds
        /// only until the next Light() call.
        /// </summary>
        void LightOn()
        {
            headlight.SetActive(true);
            meterlight.SetActive(true);
            meterlight2.SetActive(true);
            lightF.materials[4].SetFloat("_Strength5", 1f);
            meter_M.materials[2].SetFloat("_Strength5", 0.3f);
        }
        void LightOff()
        {
            headlight.SetActive(false);
            meterlight.SetActive(false);
            meterlight2.SetActive(false);
            lightF.materials[4].SetFloat("_Strength5", 0f);
            meter_M.materials[2].SetFloat("_Strength5", 0f);
        }

        /// <summary>
        /// The needle turns 0.0138° per rpm, capped at 207°. At 7500 rpm it sits at 103.5°, and the
        /// cap is reached at 15000 rpm.
        /// </summary>
        void TachoMeter()
        {
            CurrentRPM = JonnezDrivetrain.rpm;
            needle_tacho.transform.localEulerAngles = new Vector3(0, 0, Mathf.Clamp(CurrentRPM * 0.0138f, 0, 207));
        }

        /// <summary>
        /// Velocity magnitude in m/s is turned into km/h and stored in speed for the other methods.
        /// The needle turns 1.8° per km/h up to 243°. For example, 10 m/s is 36 km/h and gives
        /// 64.8°, and the cap is reached at 135 km/h.
        /// </summary>
        void SpeedMeter()
        {
            speed = rigidbody.velocity.magnitude * 3.6f;           
            needle_speed.transform.localEulerAngles = new Vector3(0, 0, Mathf.Clamp(speed * 1.8f, 0, 243));
        }

        /// <summary>
        /// DirtOn switches the mirrors to the dirty blend texture and the screen to the dirty
        /// texture. It then sets four shader floats on every material of every renderer under the
        /// bike. Reading renderer.materials gives each renderer its own material instances.
        /// </summary>
        void DirtOn()
        {
            mirror_R.GetComponent<MeshRenderer>().materials[1].SetTexture("_BlendTex", mirror1Texture);
            mirror_L.GetComponent<MeshRenderer>().materials[1].SetTexture("_BlendTex", mirror1Texture);
            screen.GetComponent<MeshRenderer>().materials[0].SetTexture("_MainTex", screen1Texture);

            foreach (Renderer renderer in JONNEZ.GetComponentsInChildren<Transform>().SelectMany((Transform x) => x.transform.gameObject.GetComponents<Renderer>()))
            {
                foreach (Material material in renderer.materials)
                {
                    material.SetFloat("_BumpScale", 0.2f);
                    material.SetFloat("_Strength2", 1f);
                    material.SetFloat("_Strength6", 1f);
                    material.SetFloat("_Strength3", 0.5f);
                }
            }
        }
        /// <summary>
        /// DirtOff is the inverse of DirtOn: clean textures, with bump scale and strengths 2 and 6
        /// halved. Strength 3 stays at 0.5 in both.
        /// </summary>
        void DirtOff()
        {
            mirror_R.GetComponent<MeshRenderer>().materials[1].SetTexture("_BlendTex", mirror0Texture);
            mirror_L.GetComponent<MeshRenderer>().materials[1].SetTexture("_BlendTex", mirror0Texture);
            screen.GetComponent<MeshRenderer>().materials[0].SetTexture("_MainTex", screen0Texture);

            foreach (Renderer renderer in JONNEZ.GetComponentsInChildren<Transform>().SelectMany((Transform x) => x.transform.gameObject.GetComponents<Renderer>()))
            {
                foreach (Material material in renderer.materials)
                {
                    material.SetFloat("_BumpScale", 0.1f);
                    material.SetFloat("_Strength2", 0.5f);
                    material.SetFloat("_Strength6", 0.5f);
                    material.SetFloat("_Strength3", 0.5f);
                }
            }

        }

        /// <summary>
        /// The brightness is |1 − rotation / 180|. Rotation 0 gives 1, 90 gives 0.5, 180 gives 0
        /// and 270 gives 0.5 again. It drives the meter reflection probe and the RGB of both
        /// mirrors' slot-1 colour.
        /// </summary>
        void Sun()
        {
            float result = Mathf.Abs(1f - sunRotation.Value / 180);
            meter_R.intensity = result;
            mirror_R_M.materials[1].SetColor("_Color", new Color(result, result, result, 255));
            mirror_L_M.materials[1].SetColor("_Color", new Color(result, result, result, 255));
        }
        /// <summary>
        /// Each call flips hibeam. High beam aims the headlight at 90° yaw with range 100 and spot
        /// 70, and low beam at 115° with range 50 and spot 60. The emission texture, emission
        /// strength and switch tilt change with it.
        /// </summary>
        void setHibeam()
        {
            MasterAudio.PlaySound3DAndForget("CarFoley", headlight2_SW.transform, false, 0.4f, null, 0f, "dash_button");
            if (!hibeam)
            {
                lightF.materials[4].SetFloat("_Strength5", 1.5f);
                lightF.materials[4].SetTexture("_EmissionTex", lightHiTexture);
                headlight.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
                headlight2.range = 100f;
                headlight2.intensity = 3f;
                headlight2.spotAngle = 70f;
                headlight2_SW.transform.localEulerAngles = new Vector3(-20f, 0f, 0f);
                hibeam = true;
            }
            else
            {
                lightF.materials[4].SetFloat("_Strength5", 1.25f);
                lightF.materials[4].SetTexture("_EmissionTex", lightLowTexture);
                headlight.transform.localEulerAngles = new Vector3(0f, 115f, 0f);
                headlight2.range = 50f;
                headlight2.intensity = 3f;
                headlight2.spotAngle = 60f;
                headlight2_SW.transform.localEulerAngles = new Vector3(20f, 0f, 0f);
                hibeam = false;
            }
        }


        //main functions
        void isDistance()
        {
            // Beyond 3 units only the mirror cameras are turned off; the gauges, lights, chain,
            // controls and ignition checks are skipped. Within range, the rider-only steps run
            // first when PlayerCurrentVehicle is NSR50, and the shared per-frame steps follow.
            // Raycast must run before isIgnitionOn, which clears the Starting flag that kickStart
            // may set in the same frame.
            if (Vector3.Distance(JONNEZ.transform.position, player.transform.position) >= 3){
                camera_L.SetActive(false);
                camera_R.SetActive(false);
            }
            else{
                if (FsmVariables.GlobalVariables.FindFsmString("PlayerCurrentVehicle").Value == "NSR50") {
                    Switch();
                    pedal_shift();
                    brakeNoise();
                    JonnezDrivetrain.engineFrictionFactor = 0.2f;
                    camera_L.SetActive(true);
                    camera_R.SetActive(true);
                    getOnBike();
                    MotorcycleBehavior();
                }
                else {
                    getOffBike();
                }
                TachoMeter();
                SpeedMeter();
                nsr50_A.isCamera();
                Light();
                lever();
                chainTex_A();
                chainTex2();
                Raycast();
                isIgnitionOn();
                // Holding an item disables the fuel tap and kickstand colliders, so clicks while
                // carrying something do not reach them.
                fueltap_c.enabled = !HasChild();
                kickstand_c.enabled = !HasChild();
            }
        }

        /// <summary>
        /// Each right click on the crank flips crankOpen and plays the open or the close clip to
        /// match.
        /// </summary>
        void isCrankOpen()
        {
            if (!crankOpen)
            {
                pedal_kick.Play("crank_open");
                crankOpen = true;
            }
            else
            {
                pedal_kick.Play("crank_close");
                crankOpen = false;
            }
        }

        /// <summary>
        /// Works only while Starting is false. It sets Starting, plays the kick animation, and
        /// plays the moped_crank source only when ignition is false. With ignition off,
        /// isIgnitionOn sets Starting back to false later in the same frame.
        /// </summary>
        void kickStart()
        {
            isEngineOn = EnginePlayMaker.FsmVariables.FindFsmBool("Starting").Value;
            if (!isEngineOn.Value)
            {
                EnginePlayMaker.FsmVariables.FindFsmBool("Starting").Value = true;
                pedal_kick.Play("crank_start");
                if (!ignition)
                {
                    moped_crank.Play();
                }
            }
        }

        /// <summary>
        /// Input names polled through cInput. Either shift press replays the pedal animation,
        /// without checking whether the gear changed.
        /// </summary>
        string shiftUpButton = "ShiftUp";
        string shiftDownButton = "ShiftDown";
        void pedal_shift()
        {
            if (cInput.GetKeyDown(shiftUpButton) || cInput.GetKeyDown(shiftDownButton))
            {
                pedal_down.Play();
            }
        }

        /// <summary>
        /// Toggles ignition, enables or disables the engine FSM through the helper, and moves the
        /// switch between 0° and −35°.
        /// </summary>
        void ignitionOn()
        {
            if (!ignition)
            {
                nsr50_A.enableEnginePlayMaker();
                ignition = true;
                ignition_SW.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
            else
            {
                nsr50_A.disableEnginePlayMaker();
                ignition = false;
                ignition_SW.transform.localEulerAngles = new Vector3(0, 0, -35);
            }
        }
        /// <summary>
        /// Called every frame near the bike. Ignition off holds Starting at false and darkens meter
        /// slot 4. Ignition on hands over to the helper's lamp_N_On.
        /// </summary>
        void isIgnitionOn()
        {
            if (!ignition)
            {
                EnginePlayMaker.FsmVariables.FindFsmBool("Starting").Value = false;
                meter_M.materials[4].SetFloat("_Strength5", 0f);
            }
            else
            {
                nsr50_A.lamp_N_On();
            }
        }

        /// <summary>
        /// Stalling is blocked only while Starting is true, so a stopped engine can still be in the
        /// stalled state.
        /// </summary>
        void DisableEngineStall()
        {
            isEngineOn = EnginePlayMaker.FsmVariables.FindFsmBool("Starting").Value;
            if (isEngineOn.Value)
            {
                JonnezDrivetrain.canStall = false;
            }
            else
            {
                JonnezDrivetrain.canStall = true;
            }
        }

        /// <summary>
        /// The chain texture steps at rigidbody speeds of 2.5 and 5 m/s (9 and 18 km/h). For
        /// example, 3 m/s selects the second texture pair.
        /// </summary>
        void chainTex2()
        {
            float velo = rigidbody.velocity.magnitude;
            if (velo < 2.5)
            {
                chain_M.material.SetTexture("_MainTex", chain1Texture);
                chain_M.material.SetTexture("_DetailNormalMap", chain1nTexture);
            }
            else if (velo < 5)
            {
                chain_M.material.SetTexture("_MainTex", chain2Texture);
                chain_M.material.SetTexture("_DetailNormalMap", chain2nTexture);
            }
            else
            {
                chain_M.material.SetTexture("_MainTex", chain3Texture);
                chain_M.material.SetTexture("_DetailNormalMap", chain3nTexture);
            }
        }

        void chainTex_A()
        {
            var velo = JONNEZ.transform.Find("Wheels/Moped_wheelRR").GetComponent<Wheel>().angularVelocity;
            chainSpin = velo + chainSpin;
            // The wheel's angular velocity is summed every frame into chainSpin. Mathf.Repeat wraps
            // chainSpin × 0.01 into [0, 1), so the offset stays small while chainSpin keeps
            // growing; chainSpin = 250 gives 0.5.
            Vector2 offset = new Vector2(Mathf.Repeat(chainSpin * 0.01f, 1f), 0.0f);
            // The same offset goes to the albedo, metallic and detail normal maps so the layers
            // scroll together.
            chain_M.material.SetTextureOffset("_MainTex", offset);
            chain_M.material.SetTextureOffset("_MetallicGlossMap", offset);
            chain_M.material.SetTextureOffset("_DetailNormalMap", offset);
        }

        /// <summary>
        /// Runs every frame. Wheel radius and brake torque are re-applied before anything else, so
        /// values written by other components do not last. The front brakes get 65 and the rear 75.
        /// After that come the stock cap hiding, sun, blinker, proximity logic and settings.
        /// </summary>
        public override void Update()
        {
            foreach (Axles axle in JonnezAxels)
            {
                axle.frontAxle.leftWheel.radius = 0.21f;
                axle.frontAxle.rightWheel.radius = 0.21f;
                axle.rearAxle.leftWheel.radius = 0.21f;
                axle.rearAxle.rightWheel.radius = 0.21f;
            }
            foreach (Axles axle in JonnezAxels)
            {
                axle.frontAxle.leftWheel.brakeFrictionTorque = 65f;
                axle.frontAxle.rightWheel.brakeFrictionTorque = 65f;
                axle.rearAxle.leftWheel.brakeFrictionTorque = 75f;
                axle.rearAxle.rightWheel.brakeFrictionTorque = 75f;
            }
            no_fuelcap.SetActive(false);
            Sun();
            Blinker();
            isDistance();
            nsr50MODsetting();
            if (showGUI.GetKeybindDown())
            {
                GuiShow();
            }
        }

        /// <summary>
        /// brakeInput and clutchInput are scaled into angles. A full input of 1 gives 20° on the
        /// brake lever, 15° on the brake pedal and −20° on the clutch lever.
        /// </summary>
        void lever()
        {
            float brake;
            brake = JonnezAxisController.brakeInput;
            float clutch;
            clutch = JonnezAxisController.clutchInput;
            brake_lever.transform.localEulerAngles = new Vector3(0f, 0f, brake * 20f);
            brake_pedal.transform.localEulerAngles = new Vector3(0f, brake * 15f, 0f);
            clutch_lever.transform.localEulerAngles = new Vector3(0f, 0f, clutch * (-20f));
        }

        /// <summary>
        /// The volume is brake × the rear wheel's tyre velocity clamped to 0–10 × 0.075, capped at
        /// 0.2. Brake 0.5 at velocity 4 gives 0.15, and full brake at 10 gives 0.75, which is
        /// capped to 0.2. Without the brake key the volume drops to 0.
        /// </summary>
        void brakeNoise()
        {
            if (JonnezAxisController.brakeKey)
            {
                float wheelVelo = wheel_RR.wheelTireVelo;
                float brake = JonnezAxisController.brakeInput;
                soundBrakes.volume = Mathf.Clamp(brake * Mathf.Clamp(wheelVelo, 0, 10) * 0.075f, 0f, 0.2f);
            }
            else
            {
                soundBrakes.volume = 0f;
            }

        }

        /// <summary>
        /// Only keybind input is handled here, and only while riding. The blinker keys set
        /// blinker_P to 0 (left), 1 (off) or 2 (right). Pressing the active side again turns the
        /// blinker off. The horn source is enabled while the key is held and disabled on release.
        /// </summary>
        void Switch()
        {
            if (BlinkerLeftKey.GetKeybindDown())
            {
                MasterAudio.PlaySound3DAndForget("CarFoley", blinker_SW.transform, false, 0.4f, null, 0f, "dash_button");
                isBlinkerLeft = !isBlinkerLeft;
                if (isBlinkerLeft)
                {
                    blinker_P = 0f;
                    isBlinkerRight = false;
                }
                else
                {
                    blinker_P = 1;
                }
            }
            if (BlinkerRightKey.GetKeybindDown())
            {
                MasterAudio.PlaySound3DAndForget("CarFoley", blinker_SW.transform, false, 0.4f, null, 0f, "dash_button");
                isBlinkerRight = !isBlinkerRight;
                if (isBlinkerRight)
                {
                    blinker_P = 2f;
                    isBlinkerLeft = false;
                }
                else
                {
                    blinker_P = 1;
                }
            }
            if (LightKey.GetKeybindDown())
            {
                setHibeam();
            }
            if (HornKey.GetKeybind())
            {
                horn.enabled = true;
            }if (HornKey.GetKeybindUp())
            {
                horn.enabled = false;
            }
        }
        /// <summary>
        /// Re-applies the blinker state from blinker_P every frame, so the keys and clicks only
        /// need to change that one value. Flashing is started through the helper only with ignition
        /// on. With ignition off, the final block darkens all blinker outputs whatever the switch
        /// position.
        /// </summary>
        void Blinker()
        {
            if (blinker_P == 0f)
            {
                blinker_SW.transform.localEulerAngles = new Vector3(0, -15, 0);
                blinkerRightOff();
                isBlinkerLeft = true;
                isBlinkerRight= false;
                nsr50_A.isBlinkerRightRunning = false;
                if (ignition) { nsr50_A.blinkerLeftOn(); }
            }
            else if (blinker_P == 1f)
            {
                blinker_SW.transform.localEulerAngles = new Vector3(0, 0, 0);
                blinkerLeftOff();
                blinkerRightOff();
                nsr50_A.blinkerOff();
                isBlinkerRight = false;
                isBlinkerLeft = false;
                lamp_B.materials[5].SetFloat("_Strength5", 0f);
            }
            else if (blinker_P == 2f)
            {
                blinker_SW.transform.localEulerAngles = new Vector3(0, 15, 0);
                blinkerLeftOff();
                isBlinkerRight = true;
                isBlinkerLeft = false;
                nsr50_A.isBlinkerLeftRunning = false;
                if (ignition) { nsr50_A.blinkerRightOn(); }
            }

            if (!ignition)
            {
                nsr50_A.blinkerOff();
                blinkerLeftOff();
                blinkerRightOff();
                lamp_B.materials[5].SetFloat("_Strength5", 0f);
            }

        }

        /// <summary>
        /// blinkerLeftOff and blinkerRightOff zero one side's front and rear lights and emission
        /// slots. blinkerRightOff's rear slot 1 is the same slot Light() sets for the tail glow
        /// later in the frame.
        /// </summary>
        void blinkerLeftOff()
        {
            blinkerFL.intensity = 0f;
            blinkerF.materials[5].SetFloat("_Strength5", 0f);
            blinkerRL.intensity = 0f;
            rear_fender_M.materials[4].SetFloat("_Strength5", 0f);
        }
        void blinkerRightOff()
        {
            blinkerFR.intensity = 0f;
            blinkerF.materials[2].SetFloat("_Strength5", 0f);
            blinkerRR.intensity = 0f;
            rear_fender_M.materials[1].SetFloat("_Strength5", 0f);
        }

        /// <summary>
        /// Returns true while anything is parented under the held-item pivot, meaning the player is
        /// carrying something.
        /// </summary>
        bool HasChild()
        {
            return 0 < itemPivot.transform.childCount;
        }
        /// <summary>
        /// A 1.5-unit ray from the mouse position hits only layer 13, since 8192 is 1 &lt;&lt; 13,
        /// and only while no item is held. Each control sets the GUI prompt and acts on a left
        /// click or Use. Right clicks move the blinker toward right and fold the crank. Afterwards,
        /// the fuel cap collider is disabled while its open or close clip plays.
        /// </summary>
        void Raycast()
        {
            if (Camera.main != null)
            {
                // The prompt is cleared each frame and set again below while the ray is on a
                // control, so it does not stay when the ray leaves the bike or an item is picked up.
                if (mouseOver)
                {
                    mouseOver = false;
                    guiUse.Value = false;
                    guiInteraction.Value = "";
                }
                if (!HasChild())
                {
                    foreach (RaycastHit raycastHit in Physics.RaycastAll(Camera.main.ScreenPointToRay(Input.mousePosition), 1.5f, 8192))
                    {
                        if (raycastHit.collider.gameObject == headlight1_SW)
                        {
                            mouseOver = true;
                            guiUse.Value = true;
                            guiInteraction.Value = "Light";
                            if (Input.GetMouseButtonDown(0) || cInput.GetButtonDown("Use"))
                            {
                                MasterAudio.PlaySound3DAndForget("CarFoley", headlight1_SW.transform, false, 0.4f, null, 0f, "dash_button");
                                LightPlayMaker.FsmVariables.FindFsmBool("LightsOn").Value = !LightPlayMaker.FsmVariables.FindFsmBool("LightsOn").Value;
                            }
                        }
                        else if (raycastHit.collider.gameObject == headlight2_SW)
                        {
                            mouseOver = true;
                            guiUse.Value = true;
                            guiInteraction.Value = "Hi / Lo";
                            if (Input.GetMouseButtonDown(0) || cInput.GetButtonDown("Use"))
                            {
                                setHibeam();
                            }

                        }
                        else if (raycastHit.collider.gameObject == blinker_SW)
                        {
                            mouseOver = true;
                            guiUse.Value = true;
                            guiInteraction.Value = "Blinker";
                            if (Input.GetMouseButtonDown(0) || cInput.GetButtonDown("Use"))
                            {
                                MasterAudio.PlaySound3DAndForget("CarFoley", blinker_SW.transform, false, 0.4f, null, 0f, "dash_button");
                                // A left click moves blinker_P one step toward left and a right
                                // click one step toward right, clamped to 0–2. From 1 (off), a
                                // left click gives 0 (left), and a further left click stays at 0.
                                blinker_P = Mathf.Clamp(blinker_P - 1f,0, 2);
                            }
                            else if (Input.GetMouseButtonDown(1) || cInput.GetButtonDown("Use"))
                            {
                                MasterAudio.PlaySound3DAndForget("CarFoley", blinker_SW.transform, false, 0.4f, null, 0f, "dash_button");
                                blinker_P = Mathf.Clamp(blinker_P+1f, 0, 2);
                            }
                        }
                        else if (raycastHit.collider.gameObject == fuelcap)
                        {
                            mouseOver = true;
                            guiUse.Value = true;
                            guiInteraction.Value = "Fuel";
                            if (Input.GetMouseButtonDown(0) || cInput.GetButtonDown("Use"))
                            {
                                // Opening activates CapTrigger so fuel can be poured, and closing
                                // deactivates it. isFuelcapOpen tracks which clip comes next.
                                if (!isFuelcapOpen)
                                {
                                    anim_fuelcap.Play("cap_open");
                                    isFuelcapOpen = true;
                                    CapTrigger.SetActive(true);
                                    MasterAudio.PlaySound3DAndForget("CarFoley", fuelcap.transform, false, 0.4f, null, 0.65f, "hood_unlatch");
                                    MasterAudio.PlaySound3DAndForget("HouseFoley", fuelcap.transform, false, 0.4f, null, 1f, "jerry_can_cap");
                                }
                                else
                                {
                                    anim_fuelcap.Play("cap_close");
                                    isFuelcapOpen = false;
                                    CapTrigger.SetActive(false);
                                    MasterAudio.PlaySound3DAndForget("HouseFoley", fuelcap.transform, false, 0.4f, 1.5f, 0.19f, "jerry_can_cap");
                                    MasterAudio.PlaySound3DAndForget("CarFoley", fuelcap.transform, false, 0.4f, null, 0.41f, "filler_hatch");
                                    MasterAudio.PlaySound3DAndForget("CarFoley", fuelcap.transform, false, 0.4f, null, 0.51f, "glovebox_close");
                                }
                            }
                        }
                        else if (raycastHit.collider.gameObject == crank)
                        {
                            mouseOver = true;
                            guiUse.Value = true;
                            guiInteraction.Value = "Kick Starter";
                            if (Input.GetMouseButtonDown(0) || cInput.GetButtonDown("Use"))
                            {
                                // A left click kick-starts only when the crank is folded out;
                                // otherwise it does nothing.
                                if (crankOpen)
                                {
                                    kickStart();
                                }
                            }
                            else if (Input.GetMouseButtonDown(1) || cInput.GetButtonDown("Use"))
                            {
                                isCrankOpen();
                            }
                        }
                        else if (raycastHit.collider.gameObject == ignition_SW)
                        {
                            mouseOver = true;
                            guiUse.Value = true;
                            guiInteraction.Value = "Ignition";
                            if (Input.GetMouseButtonDown(0) || cInput.GetButtonDown("Use"))
                            {
                                MasterAudio.PlaySound3DAndForget("CarFoley", ignition_SW.transform, false, 0.4f, null, 0f, "ignition_keys");
                                ignitionOn();
                            }
                        }
                        else if (mouseOver)
                        {
                            mouseOver = false;
                            guiUse.Value = false;
                            guiInteraction.Value = "";
                        }
                    }
                }
            }

            if (anim_fuelcap.IsPlaying("cap_open") || anim_fuelcap.IsPlaying("cap_close"))
            {
                fuelcap_C.enabled = false;
            }
            else
            {
                fuelcap_C.enabled = true;
            }
        }

        /// <summary>
        /// Flips guiShow, which OnGUI checks to draw the debug window.
        /// </summary>
        void GuiShow() { guiShow = !guiShow; }
        /// <summary>
        /// Moves the bike to the NSR50_SA spawn pose, the same one OnLoad uses without save data.
        /// ResetButton calls NSR50_SA.resetcar rather than this method.
        /// </summary>
        public static void resetcar()
        {
            NSR50_SA.nsr50.transform.position = NSR50_SA.newpos;
            NSR50_SA.nsr50.transform.rotation = NSR50_SA.newang;
        }
        Settings ResetButton = new Settings("Button", "Reset Vehicle", NSR50_SA.resetcar);
        public Keybind showGUI = new Keybind("showGUI", "show GUI", KeyCode.Alpha0);

        /// <summary>
        /// While riding, the CoG child's local x is set to 0 and the player's roll is set to 0
        /// every frame.
        /// </summary>
        void getOnBike()
        {
            var tipCog = CoG.transform.localPosition;
            tipCog.x = 0f;
            CoG.transform.localPosition = tipCog;
            var tipAng = player.transform.localEulerAngles;
            tipAng.z = 0f;
            player.transform.localEulerAngles = tipAng;
        }
        /// <summary>
        /// When the stand FSM's StandOn is true, the CoG child is moved to local x −0.01. Nothing
        /// here moves it back until getOnBike runs.
        /// </summary>
        void getOffBike()
        {
            if (StandPlayMaker.FsmVariables.FindFsmBool("StandOn").Value == true)
            {
                var tipCog = CoG.transform.localPosition;
                tipCog.x = -0.01f;
                CoG.transform.localPosition = tipCog;
            }
        }

        /// <summary>
        /// Front-wheel impulse is applied as pitch torque, scaled by −100. The steering limit is 30
        /// / (0.2 × v) = 150 / v, clamped to 0–45°. At 10 m/s that gives 15°, and at rest 30 / 0 is
        /// infinite, which clamps to 45°. The steering visual turns two thirds of the wheel angle.
        /// The tipping thresholds are set to ±(8 + speed / 20), so 60 km/h gives ±11.
        /// </summary>
        private void MotorcycleBehavior()
        {
            float FR = wheel_FR.wheelImpulse;
            float RR = wheel_RR.wheelImpulse;
            nsr50_A.FR = FR;
            nsr50_A.RR = RR;
            rigidbody.AddRelativeTorque(new Vector3(-FR * 100, 0, 0));
            float steerAngle = rigidbody.velocity.magnitude;
            steerAngle *= 0.2f;
            steerAngle = 30f / steerAngle;
            steerAngle = Mathf.Clamp(steerAngle, 0f, 45f);
            wheel_FR.maxSteeringAngle = steerAngle;
            wheel_FL.maxSteeringAngle = steerAngle;
            JONNEZ.transform.Find("LOD/Suspension/Steering/SteeringPivot").GetComponent<SteeringWheel>().maxSteeringAngle = steerAngle * 0.6667f;

            (JONNEZ.transform.Find("LOD/Simulation/Tipping").GetComponents<PlayMakerFSM>()
                .First(f => f.FsmName == "Tipping2").FsmStates
                .First(state => state.Name == "State 1").Actions[2] as HutongGames.PlayMaker.Actions.FloatCompare).float2 = 8f + speed / 20f;

            (JONNEZ.transform.Find("LOD/Simulation/Tipping").GetComponents<PlayMakerFSM>()
                .First(f => f.FsmName == "Tipping2").FsmStates
                .First(state => state.Name == "State 1").Actions[3] as HutongGames.PlayMaker.Actions.FloatCompare).float2 = -(8f + speed / 20f);
        }
    }
}
