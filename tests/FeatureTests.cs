/*
 * Drives the loaded NSR50 mod through the game host the way a player would, with one test per
 * feature. Each test sets FSM and component values, clicks parts, presses keybinds and advances
 * frames, then reads back transforms, lights, materials, audio and FSM variables. The helpers and
 * paths (Part, Get, Var, Slot, Set, Run, Click, Cowl, Pivot, Ext, Meter, Bike, IgnitionOn) come
 * from BikeTest. Most tests follow the same order: change an input, run frames so the mod's
 * per-frame code can react, then assert. Text the host writes is read back from output.
 */
using System.Linq;
using Host;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using MSCLoader;
using UnityEngine;
using Xunit;

namespace NSR50.Tests
{
    // One test for each thing the mod does, each through the loaded mod as a player drives it.
    public class FeatureTests : BikeTest
    {
        [Fact]
        public void Load_builds_the_bike_from_the_moped()
        {
            // Load places the bike at the same spawn point that the Reset Vehicle button returns
            // it to later.
            AssertNear(new Vector3(-20.328f, -0.359f, 2.248f), Part("").transform.position);
            // The bike's fuel tank FSM is emptied of actions. The FSM on the moped clone it was
            // built from keeps its actions.
            Assert.Empty(Get<PlayMakerFSM>("FuelTank").FsmStates.SelectMany(s => s.Actions));
            Assert.NotEmpty(Game.Find("JONNEZ ES(Clone)/FuelTank").GetComponent<PlayMakerFSM>().FsmStates.SelectMany(s => s.Actions));
            // The bike has its own gasoline gauge. The FSM on the gauge's second child must point
            // at the bike's FuelTank and use 7, the same value as the filler trigger's MaxCapacity
            // below.
            PlayMakerFSM gauge = Game.Find("GUI/Indicators/Fluids/GasolineNSR50").transform.GetChild(1).GetComponent<PlayMakerFSM>();
            Assert.Same(Part("FuelTank"), gauge.FsmVariables.FindFsmGameObject("Tank").Value);
            Assert.Equal(7f, ((FloatOperator)gauge.FsmStates[0].Actions[1]).float2.Value);
            Assert.Equal(7f, Var<FsmFloat>("LOD/FuelFiller/OpenCap/CapTrigger_TwoStrokeFuel", "MaxCapacity").Value);
            // Action 17 of the drive trigger writes this vehicle name, and the dashboard lights
            // compare against the same string, so the two values must stay equal.
            Assert.Equal("NSR50", ((SetStringValue)Get<PlayMakerFSM>("LOD/PlayerTrigger/DriveTrigger").FsmStates[0].Actions[17]).stringValue.Value);
            Assert.Equal("NSR50", ((StringCompare)Get<PlayMakerFSM>("LOD/Dashboard/Lights").FsmStates[0].Actions[0]).compareTo.Value);
            Assert.Equal("nsr50_cowling", Get<Renderer>(Cowl.TrimEnd('/')).sharedMaterials[0].GetTexture("_MainTex").name);
            Assert.Equal("nsr50_plate", Slot("MESH/fender/plate(Clone)", 0).GetTexture("_MainTex").name);
            Assert.False(Part("MESH/rack").activeSelf);
            // Engine limits are a maximum of 12500 rpm and a ratio of 37.2 at gear index 2.
            Assert.Equal(12500f, Get<Drivetrain>("").maxRPM);
            Assert.Equal(37.2f, Get<Drivetrain>("").gearRatios[2]);
            // The keybind IDs must keep this exact order. Other tests press HiBeam, BlinkerLeft,
            // BlinkerRight, Horn and showGUI by these IDs.
            Assert.Equal(new[] { "HiBeam", "BlinkerLeft", "BlinkerRight", "Horn", "showGUI" }, Keybind.Get(ModLoader.LoadedMods[0]).Select(k => k.ID));
            // By default AutoClutch is off and BeeDeath is on.
            // BeeDeath_and_mirror_fix_apply_only_at_load shows that the BeeDeath setting only
            // changes this on reload.
            Assert.False(Part("").GetComponents<PlayMakerFSM>().First(f => f.FsmName == "AutoClutch").enabled);
            Assert.True(Part("LOD/PlayerTrigger/DriveTrigger").GetComponents<PlayMakerFSM>().First(f => f.FsmName == "BeeDeath").enabled);
        }

        [Fact]
        public void Save_and_reload_restore_fuel_pose_and_tap()
        {
            // Fuel level, tap state and the bike's pose are written directly, then saved and
            // reloaded, so every value asserted below comes from the save.
            Set("FuelTank", "FuelLevel", 5.5f);
            Set("LOD/Dashboard/FuelTap", "FuelTapState", 2);
            Set("", "Transform.localPosition", "1,2,3");
            Set("", "Transform.localEulerAngles", "0,90,0");
            Run("save", "reload");

            Assert.Equal(5.5f, Var<FsmFloat>("FuelTank", "FuelLevel").Value);
            // On load the tap state is also copied into the tank FSM's TapPos.
            Assert.Equal(2, Var<FsmInt>("FuelTank", "TapPos").Value);
            Assert.Equal(2, Var<FsmInt>("LOD/Dashboard/FuelTap", "FuelTapState").Value);
            // Tap state 2 turns the handle to 90 degrees about y.
            AssertNear(new Vector3(0, 90, 0), Part("LOD/Dashboard/FuelTapPivot/mesh").transform.localEulerAngles);
            // The local position and angles set before saving come back as the world position and
            // rotation.
            AssertNear(new Vector3(1, 2, 3), Part("").transform.position);
            AssertNear(new Vector3(0, 90, 0), Part("").transform.rotation.eulerAngles);
        }

        [Fact]
        public void Settings_screen_lists_the_entries_and_parts_follow_the_checkboxes()
        {
            // The settings command prints the settings screen. Turning off cowl_U and mirror_R
            // takes one frame before the parts follow.
            Run("settings", "setting cowl_U false", "setting mirror_R false", "frames 1");

            Assert.Contains("<Reset Vehicle> (Button)", output.ToString());
            Assert.Contains("== Basic Setting ==", output.ToString());
            Assert.Contains("[ ] Easy Handling (EasyHandling)", output.ToString());
            Assert.Contains("If you have no error, you don't need to enable this.", output.ToString());
            // Unchecking cowl_U hides the whole upper cowl. Unchecking mirror_R hides that mirror
            // alone, so mirror_L and the separate lower cowl stay active.
            Assert.False(Part(Cowl.TrimEnd('/')).activeSelf);
            Assert.False(Part(Cowl + "mirror_R").activeSelf);
            Assert.True(Part(Cowl + "mirror_L").activeSelf);
            Assert.True(Part("MESH/frame/lower_cowl(Clone)").activeSelf);

            // Re-checking a box shows the part again on the next frame.
            Run("setting cowl_U true", "frames 1");
            Assert.True(Part(Cowl.TrimEnd('/')).activeSelf);
        }

        [Fact]
        public void Reset_vehicle_puts_the_stand_down_and_the_bike_at_spawn()
        {
            // The stand is raised and the bike moved away, so the Reset Vehicle button has
            // something to undo.
            Set("Kickstand", "StandOn", false);
            Set("", "Transform.localPosition", "5,5,5");
            Run("setting Button");

            Assert.True(Var<FsmBool>("Kickstand", "StandOn").Value);
            // Putting the stand down sets StandRot to 105 and turns the stand mesh to the same 105
            // degrees about z.
            Assert.Equal(105f, Var<FsmFloat>("Kickstand", "StandRot").Value);
            Assert.Equal(new Vector3(0, 0, 105), Part("LOD/StandPivot/StandMesh").transform.localEulerAngles);
            AssertNear(new Vector3(-20.328f, -0.359f, 2.248f), Part("").transform.position);
        }

        [Fact]
        public void Ignition_key_toggles_the_starter_state_machine()
        {
            // With the ignition on, the key switch sits at 0 degrees, ShutOff is false and
            // ignition_keys appears in output.
            IgnitionOn();
            Assert.Equal(new Vector3(0, 0, 0), Part(Pivot + "SW_ignition").transform.localEulerAngles);
            Assert.False(Var<FsmBool>("Starter", "ShutOff").Value);
            Assert.Contains("ignition_keys", output.ToString());

            // A second click turns the key back to -35 degrees about z, sets ShutOff and clears
            // Starting.
            Click(Pivot + "SW_ignition");
            Assert.Equal(new Vector3(0, 0, -35), Part(Pivot + "SW_ignition").transform.localEulerAngles);
            Assert.True(Var<FsmBool>("Starter", "ShutOff").Value);
            Assert.False(Var<FsmBool>("Starter", "Starting").Value);
        }

        [Fact]
        public void Kick_pedal_opens_then_kicks_the_engine()
        {
            IgnitionOn();
            // A right click opens the kick pedal, and only the left click that follows kicks.
            Click(Ext + "crank/crank/pedal_kick", "right");
            Assert.True(Get<Animation>(Ext + "crank").IsPlaying("crank_open"));

            Click(Ext + "crank/crank/pedal_kick");
            // With the ignition on, the kick sets Starting and plays crank_start while the Starter
            // audio stays silent. With the ignition off, the same kick plays that audio instead
            // (Kick_with_the_ignition_off_cranks_without_starting).
            Assert.True(Var<FsmBool>("Starter", "Starting").Value);
            Assert.True(Get<Animation>(Ext + "crank").IsPlaying("crank_start"));
            Assert.False(Get<AudioSource>("Starter").isPlaying);
        }

        [Fact]
        public void Lights_follow_the_switch_and_hi_lo_flips_the_beam()
        {
            IgnitionOn();
            // After one frame the light switch lights the headlight, the meter light, emission
            // slot 4 and the taillight at intensity 1.
            Click(Pivot + "SW_light1");
            Run("frames 1");
            Assert.True(Var<FsmBool>("LOD/Dashboard/Lights", "LightsOn").Value);
            Assert.True(Part(Cowl + "upper_cowl2/headlight").activeSelf);
            Assert.True(Part(Meter + "/meter_light").activeSelf);
            Assert.Equal(1f, Slot(Cowl + "upper_cowl2", 4).GetFloat("_Strength5"));
            Assert.Equal(1f, Get<Light>(Ext + "taillight").intensity);
            Assert.Equal(new Vector3(-15, 0, 0), Part(Pivot + "SW_light1").transform.localEulerAngles);

            // Holding the brake raises the taillight from 1 to 3 and the fender's emission to 1.5.
            Set("", "AxisCarController.brakeKey", true);
            Run("frames 1");
            Assert.Equal(3f, Get<Light>(Ext + "taillight").intensity);
            Assert.Equal(1.5f, Slot("MESH/fender", 1).GetFloat("_Strength5"));

            // Clicking SW_light2 gives the high beam: range 100, spot angle 70, the nsr50_light
            // texture and the switch at -20. The HiBeam key, pressed while riding, flips to the
            // low beam: 50 and 60, nsr50_light_low, and the switch at +20.
            Click(Pivot + "SW_light2");
            Light beam = Get<Light>(Cowl + "upper_cowl2/headlight");
            Assert.Equal((100f, 70f), (beam.range, beam.spotAngle));
            Assert.Equal("nsr50_light", Slot(Cowl + "upper_cowl2", 4).GetTexture("_EmissionTex").name);
            Assert.Equal(new Vector3(-20, 0, 0), Part(Pivot + "SW_light2").transform.localEulerAngles);
            Run("ride " + Bike, "key HiBeam");
            Assert.Equal((50f, 60f), (beam.range, beam.spotAngle));
            Assert.Equal("nsr50_light_low", Slot(Cowl + "upper_cowl2", 4).GetTexture("_EmissionTex").name);
            Assert.Equal(new Vector3(20, 0, 0), Part(Pivot + "SW_light2").transform.localEulerAngles);
        }

        [Fact]
        public void Blinker_key_flashes_the_chosen_side()
        {
            IgnitionOn();
            Run("ride " + Bike, "key BlinkerLeft");
            // Mathf.Clamp(x, brightest, 3f) keeps a running maximum capped at 3. With brightest at
            // 2.4, a frame at 1.0 leaves 2.4 and a frame at 5.0 gives 3. Over 30 frames the left
            // front blinker must pass 2 while the right front stays at 0 on every frame.
            float brightest = 0f;
            for (int i = 0; i < 30; i++)
            {
                Run("frames 1");
                brightest = Mathf.Clamp(Get<Light>(Cowl + "upper_cowl2/blinker_FL").intensity, brightest, 3f);
                Assert.Equal(0f, Get<Light>(Cowl + "upper_cowl2/blinker_FR").intensity);
            }
            Assert.True(brightest > 2f);
            // The meter's blinker lamp strength equals the rear blinker's intensity divided by 3,
            // checked to 4 decimals, so an intensity of 3 gives 1.
            Assert.Equal(Get<Light>(Ext + "blinker_RL").intensity / 3f, Slot(Meter, 5).GetFloat("_Strength5"), 4);
            Assert.Equal(new Vector3(0, -15, 0), Part(Pivot + "SW_blinker").transform.localEulerAngles);

            // Pressing BlinkerLeft again cancels it, and within two frames the front light and the
            // meter lamp are back at 0.
            Run("key BlinkerLeft", "frames 2");
            Assert.Equal(0f, Get<Light>(Cowl + "upper_cowl2/blinker_FL").intensity);
            Assert.Equal(0f, Slot(Meter, 5).GetFloat("_Strength5"));
        }

        [Fact]
        public void Horn_sounds_while_its_key_is_held()
        {
            // The horn's audio source is enabled only while the key is held, and each change shows
            // after one frame.
            Run("ride " + Bike, "hold Horn", "frames 1");
            Assert.True(Get<AudioSource>("LOD/Suspension/Steering/SteeringPivot/fork_upper(Clone)/horn").enabled);
            Run("release Horn", "frames 1");
            Assert.False(Get<AudioSource>("LOD/Suspension/Steering/SteeringPivot/fork_upper(Clone)/horn").enabled);
        }

        [Fact]
        public void Fuel_cap_opens_and_closes()
        {
            // Opening the cap plays cap_open, activates the two-stroke fuel trigger and writes
            // CarFoley/hood_unlatch to output.
            Click(Ext + "fuel_cap/joint/fuel cap");
            Assert.True(Get<Animation>(Ext + "fuel_cap").IsPlaying("cap_open"));
            Assert.True(Part("LOD/FuelFiller/OpenCap/CapTrigger_TwoStrokeFuel").activeSelf);
            Assert.Contains("CarFoley/hood_unlatch", output.ToString());

            // Thirty frames let cap_open finish, because a click during the animation is ignored
            // (Fuel_cap_cannot_be_clicked_during_its_animation).
            Run("frames 30");
            Click(Ext + "fuel_cap/joint/fuel cap");
            Assert.True(Get<Animation>(Ext + "fuel_cap").IsPlaying("cap_close"));
            Assert.False(Part("LOD/FuelFiller/OpenCap/CapTrigger_TwoStrokeFuel").activeSelf);
            Assert.Contains("CarFoley/glovebox_close", output.ToString());
        }

        [Fact]
        public void Gauges_follow_rpm_and_speed()
        {
            // At 5000 rpm the tacho needle sits at 69 degrees about z. At 10 m/s, which is 36
            // km/h, the speed needle sits at 64.8. Both are checked to 3 decimals.
            Set("", "Drivetrain.rpm", 5000);
            Set("", "Rigidbody.velocity", "0,0,10");
            Run("frames 1");
            Assert.Equal(69f, Part(Meter + "/pivot/needle_tacho").transform.localEulerAngles.z, 3);
            Assert.Equal(64.8f, Part(Meter + "/pivot/needle_speed").transform.localEulerAngles.z, 3);
        }

        [Fact]
        public void Riding_shrinks_the_steering_and_keeps_the_rider_upright()
        {
            // The setup gives each riding rule something to act on: 10 m/s forward, a front wheel
            // impulse, a 0.3 front radius, a CoG offset of 0.2 and a player rolled 10 degrees. Two
            // frames of riding follow.
            Set("", "Rigidbody.velocity", "0,0,10");
            Set("Wheels/Moped_wheelFR", "Wheel.wheelImpulse", 0.5f);
            Set("Wheels/Moped_wheelFR", "Wheel.radius", 0.3f);
            Set("CoG", "Transform.localPosition", "0.2,0,0");
            Run("set PLAYER Transform.localEulerAngles 0,0,10", "ride " + Bike, "frames 2");

            // At 10 m/s the front wheel's steering lock is 15 degrees, compared with 45 at a
            // standstill, and the handlebar pivot allows 10.
            Assert.Equal(15f, Get<Wheel>("Wheels/Moped_wheelFL").maxSteeringAngle, 3);
            Assert.Equal(10f, Get<SteeringWheel>("LOD/Suspension/Steering/SteeringPivot").maxSteeringAngle, 2);
            FsmStateAction[] tipping = Part("LOD/Simulation/Tipping").GetComponents<PlayMakerFSM>().First(f => f.FsmName == "Tipping2").FsmStates[0].Actions;
            // The Tipping2 FSM's compare limits become +9.8 and -9.8.
            Assert.Equal(9.8f, ((FloatCompare)tipping[2]).float2.Value, 3);
            Assert.Equal(-9.8f, ((FloatCompare)tipping[3]).float2.Value, 3);
            Assert.Equal(-100f, Get<Rigidbody>("").torque.x, 3);
            // While riding, the CoG's x is held at 0 and the player's roll is cleared. The front
            // radius goes back to 0.21 from the 0.3 set above.
            Assert.Equal(0f, Part("CoG").transform.localPosition.x);
            Assert.Equal(0f, Game.Find("PLAYER").transform.localEulerAngles.z);
            Assert.Equal(0.21f, Get<Wheel>("Wheels/Moped_wheelFR").radius);
            Assert.Equal(75f, Get<Wheel>("Wheels/Moped_wheelRR").brakeFrictionTorque);

            // Getting off returns the CoG's x to -0.01.
            Run("getoff", "frames 1");
            Assert.Equal(-0.01f, Part("CoG").transform.localPosition.x);
        }

        [Fact]
        public void Levers_pedals_brake_squeal_and_chain_follow_their_inputs()
        {
            // Half brake and clutch input turn the brake lever to 10, the clutch lever to -10 and
            // the rear brake pedal to 7.5 degrees. ShiftUp plays pedal_down.
            Set("", "AxisCarController.brakeInput", 0.5f);
            Set("", "AxisCarController.clutchInput", 0.5f);
            Set("", "AxisCarController.brakeKey", true);
            Set("", "Rigidbody.velocity", "0,0,3");
            Set("Wheels/Moped_wheelRR", "Wheel.wheelTireVelo", 2f);
            Set("Wheels/Moped_wheelRR", "Wheel.angularVelocity", 25f);
            Run("ride " + Bike, "button ShiftUp");

            Assert.Equal(new Vector3(0, 0, 10), Part(Pivot + "brake").transform.localEulerAngles);
            Assert.Equal(new Vector3(0, 0, -10), Part(Pivot + "clutch").transform.localEulerAngles);
            Assert.Equal(new Vector3(0, 7.5f, 0), Part(Ext + "pedal_brake").transform.localEulerAngles);
            Assert.True(Get<Animation>(Ext + "pedal").IsPlaying("pedal_down"));
            // With the brake held at 3 m/s and a rear tire velocity of 2, the squeal volume on the
            // Ext root reads 0.075.
            Assert.Equal(0.075f, Get<AudioSource>(Ext.TrimEnd('/')).volume, 4);
            // At 3 m/s the chain uses the nsr50_chain2 set, while 2.4 and 5 m/s give nsr50_chain
            // and nsr50_chain3. With an angular velocity of 25, the x offset of the main texture
            // reads 0.25.
            Material chain = Slot("LOD/Suspension/ForkRear/Pivot/chain", 0);
            Assert.Equal("nsr50_chain2", chain.GetTexture("_MainTex").name);
            Assert.Equal("nsr50_chain2_n", chain.GetTexture("_DetailNormalMap").name);
            Assert.Equal(0.25f, chain.GetTextureOffset("_MainTex").x, 4);

            // Holding an item disables the fuel tap and kickstand colliders. After the item is
            // dropped they come back within two frames.
            Run("item hold", "frames 1");
            Assert.False(Get<Collider>("LOD/Dashboard/FuelTap").enabled);
            Assert.False(Get<Collider>("LOD/Dashboard/Kickstand").enabled);
            Run("item drop", "frames 2");
            Assert.True(Get<Collider>("LOD/Dashboard/FuelTap").enabled);
        }

        [Fact]
        public void Sun_tints_the_mirrors_and_mirror_cameras_pulse_near_the_bike()
        {
            // A sun pivot rotation of 90 sets the meter reflection probe's intensity to 0.5 and
            // the mirror material's red channel to 0.5.
            Run("set SUN/Pivot Rotation 90", "frames 1");
            Assert.Equal(0.5f, Get<ReflectionProbe>(Meter).intensity);
            Assert.Equal(0.5f, Slot(Cowl + "mirror_R", 1).GetColor("_Color").r);

            // After ten frames the left mirror camera is off. Over the next 520 frames the right
            // camera is active on only 4 to 6 frames, so it is switched on in short bursts.
            Run("frames 10");
            Assert.False(Part(Cowl + "mirror_L/Camera_L").activeSelf);
            int framesOn = 0;
            for (int i = 0; i < 520; i++)
            {
                Run("frames 1");
                framesOn += Part(Cowl + "mirror_R/Camera_R").activeSelf ? 1 : 0;
            }
            Assert.InRange(framesOn, 4, 6);

            // Moving to -20,0,10, about 7.8 units from the spawn point, keeps the right camera
            // off.
            Run("move -20,0,10", "frames 1");
            Assert.False(Part(Cowl + "mirror_R/Camera_R").activeSelf);
        }

        [Fact]
        public void Show_GUI_key_toggles_the_debug_window()
        {
            // The first showGUI press draws five labels holding position, speed and a value of 8.
            // A second press clears them.
            Run("key showGUI");
            Assert.Equal(new[] { "X: ", "0.000000", "Speed: ", "0", "8.000000" }, GUI.labels);
            Run("key showGUI");
            Assert.Empty(GUI.labels);
        }
    }
}
