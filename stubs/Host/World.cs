// Stand-in for the game's world: only what the mod looks up. The moped "JONNEZ ES(Clone)" with each
// child, component and state machine that the mod finds on it, its fuel gauge, the player with the main
// camera and the item pivot, the sun and the game's global variables.
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Rebuilds, on each call to Build, a fresh scene with only the objects, components, state
    /// machines and global variables that the mod looks up, each set to the value it reads. States
    /// hold bare placeholder actions, padded so that the one read sits at the index where it is
    /// read. The global variables are cleared and set again, so a reload starts from the same
    /// values.
    /// </summary>
    public static class World
    {
        const string Moped = "JONNEZ ES(Clone)";
        const string Steering = Moped + "/LOD/Suspension/Steering/SteeringPivot";
        const string ForkRear = Moped + "/LOD/Suspension/ForkRear/Pivot";

        public static void Build()
        {
            Engine.Clear();
            Obj(Moped).transform.position = new Vector3(-10f, 0f, 20f);
            Add<Rigidbody>(Moped);
            Add<Drivetrain>(Moped);
            Add<AxisCarController>(Moped);
            Axles axles = Add<Axles>(Moped);
            axles.frontAxle.leftWheel = Add<Wheel>(Moped + "/Wheels/Moped_wheelFL");
            axles.frontAxle.rightWheel = Add<Wheel>(Moped + "/Wheels/Moped_wheelFR");
            axles.rearAxle.leftWheel = Add<Wheel>(Moped + "/Wheels/Moped_wheelRL");
            axles.rearAxle.rightWheel = Add<Wheel>(Moped + "/Wheels/Moped_wheelRR");
            Fsm(Moped, "SteerLimit", Var("MaxAngle", 20f));
            Fsm(Moped, "AutoClutch");
            Obj(Moped + "/CoG");
            Obj(Moped + "/ItemTrigger");

            PlayMakerFSM tank = Fsm(Moped + "/FuelTank", "Data", Var("FuelLevel", 2.5f), Var("TapPos", 0), Var("MaxCapacity", 3f));
            State(tank, "Load game", new FsmStateAction(), new FsmStateAction());
            State(tank, "Save game", new FsmStateAction(), new FsmStateAction());
            Fsm(Moped + "/Kickstand", "Use", Var("StandOn", true), Var("Pos", 0f), Var("RetractPos", 0.15f), Var("Rot", 105f), Var("StandRot", 105f));
            Fsm(Moped + "/Starter", "Starter", Var("Starting", false), Var("ShutOff", false));
            Add<AudioSource>(Moped + "/Starter");

            Add<MeshCollider>(Moped + "/Colliders/Coll");
            Obj(Moped + "/Colliders/Coll/StandPivot/Stand");
            Obj(Moped + "/Colliders/Coll/rack");
            Obj(Moped + "/MESH/rack");
            Obj(Moped + "/MESH/seat");
            Obj(Moped + "/MESH/shocks_rear");
            Model(Moped + "/MESH/frame");
            Model(Moped + "/MESH/engine");
            Model(Moped + "/MESH/fender");

            Add<SphereCollider>(Moped + "/LOD/FuelFiller/OpenCap");
            Obj(Moped + "/LOD/FuelFiller/OpenCap/fuel_filler_cap");
            Fsm(Moped + "/LOD/FuelFiller/OpenCap/CapTrigger_TwoStrokeFuel", "Fill", Var("GUI", null), Var("MaxCapacity", 3f)).gameObject.SetActive(false);
            PlayMakerFSM drive = Fsm(Moped + "/LOD/PlayerTrigger/DriveTrigger", "PlayerTrigger");
            State(drive, "Player in car", At(17, new SetStringValue { stringValue = "Jonnez" }));
            Fsm(Moped + "/LOD/PlayerTrigger/DriveTrigger", "BeeDeath");
            Add<BoxCollider>(Moped + "/LOD/PlayerTrigger/DriveTrigger");
            PlayMakerFSM lights = Fsm(Moped + "/LOD/Dashboard/Lights", "Lights", Var("LightsOn", false));
            State(lights, "State 1", At(0, new StringCompare { compareTo = "Jonnez" }));
            Fsm(Moped + "/LOD/Dashboard/FuelTap", "Use", Var("FuelTapState", 0));
            Add<SphereCollider>(Moped + "/LOD/Dashboard/FuelTap");
            Add<SphereCollider>(Moped + "/LOD/Dashboard/Kickstand");
            Add<SphereCollider>(Moped + "/LOD/Dashboard/Kickstart");
            Add<SphereCollider>(Moped + "/LOD/Dashboard/ShutOff");
            Model(Moped + "/LOD/Dashboard/FuelTapPivot/mesh");
            Model(Moped + "/LOD/StandPivot/StandMesh");
            Obj(Moped + "/LOD/Crank/crank");
            Add<ParticleRenderer>(Moped + "/LOD/Simulation/Exhaust/FromEngine").sharedMaterials = new[] { new Material("smoke") };
            Fsm(Moped + "/LOD/Simulation/Tipping", "Tipping");
            State(Fsm(Moped + "/LOD/Simulation/Tipping", "Tipping2"), "State 1", At(2, new FloatCompare { float2 = 8f }, new FloatCompare { float2 = -8f }));

            Add<SteeringWheel>(Steering);
            Obj(Steering + "/Headlight");
            Obj(Steering + "/Gauge/Speedometer/Needle/needle");
            Obj(Steering + "/Column");
            Obj(Steering + "/Brake/Pivot/mesh");
            Obj(Steering + "/Clutch/Pivot/mesh");
            Model(Steering + "/ForkFront/Pivot/fork");
            Model(Steering + "/ForkFront/Pivot/fender");
            Model(Steering + "/ForkFront/Pivot/TirePivot/Pivot/tire_mesh");
            Model(Steering + "/ForkFront/Pivot/TirePivot/Pivot/tire_mesh/rim");
            Model(Steering + "/Throttle/Pivot/mesh");
            Obj(ForkRear + "/TirePivot/Pivot/rim 1");
            Model(ForkRear + "/fork");
            Model(ForkRear + "/chain");
            Model(ForkRear + "/TirePivot/Pivot/tire_mesh");
            Model(ForkRear + "/TirePivot/Pivot/rim");

            Obj("GUI/Indicators/Fluids/GasolineJonnez/Label");
            PlayMakerFSM gauge = Fsm("GUI/Indicators/Fluids/GasolineJonnez/Bar", "Gauge", Var("Tank", Obj(Moped + "/FuelTank")));
            State(gauge, "State 1", At(1, new FloatOperator { float2 = 3f }));

            // The player stands beside the bike's spawn point.
            Obj("PLAYER").transform.position = new Vector3(-19.5f, 0f, 2.25f);
            Camera camera = Add<Camera>("PLAYER/Pivot/AnimPivot/Camera/FPSCamera");
            camera.gameObject.tag = "MainCamera";
            Obj("PLAYER/Pivot/AnimPivot/Camera/FPSCamera/1Hand_Assemble/ItemPivot");
            Fsm("SUN/Pivot", "Rotate", Var("Rotation", 45f));

            FsmVariables globals = PlayMakerGlobals.Instance.Variables;
            globals.Variables.Clear();
            globals.Variables.AddRange(new[] { Var("GUIuse", false), Var("GUIinteraction", ""), Var("PlayerCurrentVehicle", "") });
        }

        // Finds the object at the path, making what is missing.
        public static GameObject Obj(string path)
        {
            Transform found = null;
            foreach (string name in path.Split('/'))
            {
                Transform next = found == null ? Engine.roots.FirstOrDefault(root => root.name == name)?.transform : found.Find(name);
                if (next == null)
                {
                    next = new GameObject(name).transform;
                    next.SetParent(found);
                    next.localPosition = Vector3.zero;
                }
                found = next;
            }
            return found.gameObject;
        }

        static T Add<T>(string path) where T : Component => Obj(path).AddComponent<T>();

        static void Model(string path)
        {
            Add<MeshFilter>(path).sharedMesh = new Mesh { name = path.Split('/').Last() };
            Add<MeshRenderer>(path).sharedMaterials = new[] { new Material(path.Split('/').Last()) };
        }

        static PlayMakerFSM Fsm(string path, string name, params NamedVariable[] variables)
        {
            PlayMakerFSM fsm = Add<PlayMakerFSM>(path);
            fsm.FsmName = name;
            fsm.FsmVariables.Variables.AddRange(variables);
            return fsm;
        }

        static NamedVariable Var(string name, object value)
        {
            // A null value matches none of the typed cases and gives an FsmGameObject holding
            // null, as for the GUI variable of the fuel cap.
            NamedVariable variable = value is bool b ? new FsmBool { Value = b }
                : value is float f ? new FsmFloat { Value = f }
                : value is int i ? new FsmInt { Value = i }
                : value is string s ? new FsmString { Value = s }
                : (NamedVariable)new FsmGameObject { Value = (GameObject)value };
            variable.Name = name;
            return variable;
        }

        static void State(PlayMakerFSM fsm, string name, params FsmStateAction[] actions)
        {
            fsm.FsmStates = fsm.FsmStates.Append(new FsmState { Name = name, Actions = actions }).ToArray();
        }

        // The actions of a state, with these at the index and after it.
        static FsmStateAction[] At(int index, params FsmStateAction[] actions)
        {
            // For example, At(17, x) gives 17 bare actions and then x, so x sits at index 17.
            return Enumerable.Range(0, index).Select(i => new FsmStateAction()).Concat(actions).ToArray();
        }
    }
}
