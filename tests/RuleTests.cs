/*
 * Checks the conditions and edge cases the features depend on: saved tap angles, detection of
 * other mods by ID, and settings that act at once or only on reload. It also covers the interlocks
 * between ignition, starter, blinkers and held items, and the speed-based choices for drag, chain
 * textures and steering lock. Like FeatureTests, it sets values, advances frames and reads state
 * back through BikeTest's helpers. Where a rule depends on another mod being loaded, it adds one
 * to ModLoader.LoadedMods.
 */
using System.Linq;
using Host;
using HutongGames.PlayMaker;
using MSCLoader;
using UnityEngine;
using Xunit;

namespace NSR50.Tests
{
    // The rules and branches that those features rest on.
    public class RuleTests : BikeTest
    {
        /// <summary>
        /// A minimal Mod whose ID and Name are both the constructor argument, so a test can make
        /// ModLoader.LoadedMods hold a mod with any ID.
        /// </summary>
        class OtherMod : Mod
        {
            readonly string id;

            public OtherMod(string id)
            {
                this.id = id;
            }

            public override string ID => id;
            public override string Name => id;
            public override string Author => "test";
            public override string Version => "1";
        }

        /// <summary>
        /// Tap 0 gives 270 degrees and tap 1 gives 180. With tap 2 at 90, each tap step turns the
        /// handle back by 90 degrees.
        /// </summary>
        [Theory]
        [InlineData(0, 270)]
        [InlineData(1, 180)]
        public void Saved_fuel_tap_sets_the_handle_angle(int tap, float angle)
        {
            Set("LOD/Dashboard/FuelTap", "FuelTapState", tap);
            Run("save", "reload");
            Assert.Equal(new Vector3(0, angle, 0), Part("LOD/Dashboard/FuelTapPivot/mesh").transform.localEulerAngles);
        }

        [Fact]
        public void Old_version_loaded_too_gives_a_warning()
        {
            // A reload with only this mod loaded logs no warning. Once a mod with ID g_NSR50 is
            // present, the next reload logs one.
            Run("reload");
            Assert.DoesNotContain("Found old version", output.ToString());
            ModLoader.LoadedMods.Add(new OtherMod("g_NSR50"));
            Run("reload");
            Assert.Contains("Warning: [NSR50_SA]: Found old version", output.ToString());
        }

        [Fact]
        public void Lower_cowl_is_hidden_while_the_maintenance_stand_holds_the_front()
        {
            ModLoader.LoadedMods.Add(new OtherMod("g_maintenance_stand"));
            // The maintenance_stand_front3 object alone leaves the lower cowl up. Only once its
            // stand child exists does the next frame hide the cowl and clear the cowl_L setting.
            World.Obj(Bike + "/MESH/frame/pivot2/maintenance_stand_front3");
            Run("frames 1");
            Assert.True(Part("MESH/frame/lower_cowl(Clone)").activeSelf);

            World.Obj(Bike + "/MESH/frame/pivot2/maintenance_stand_front3/stand");
            Run("frames 1");
            Assert.False(Part("MESH/frame/lower_cowl(Clone)").activeSelf);
            Assert.False((bool)Settings.Get(ModLoader.LoadedMods[0]).First(s => s.ID == "cowl_L").Value);
        }

        [Fact]
        public void Dirty_setting_switches_the_dirt_off_and_on()
        {
            // Turning dirt off swaps in UV_mirror_0, UV_screen_01 and an engine bump scale of 0.1.
            // Turning it on brings back UV_mirror_1 and an engine _Strength2 of 1.
            Run("setting Dirty false", "frames 1");
            Assert.Equal("UV_mirror_0", Slot(Cowl + "mirror_R", 1).GetTexture("_BlendTex").name);
            Assert.Equal("UV_screen_01", Slot(Cowl + "screen", 0).GetTexture("_MainTex").name);
            Assert.Equal(0.1f, Slot("MESH/engine", 0).GetFloat("_BumpScale"));

            Run("setting Dirty true", "frames 1");
            Assert.Equal("UV_mirror_1", Slot(Cowl + "mirror_L", 1).GetTexture("_BlendTex").name);
            Assert.Equal(1f, Slot("MESH/engine", 0).GetFloat("_Strength2"));
        }

        [Fact]
        public void Engine_stall_setting_lets_a_running_engine_stall_or_not()
        {
            // canStall is false only while the setting is off and Starting is true. Setting
            // Starting to false, or turning the setting back on, makes it true again after a
            // frame.
            Run("setting EngineStall false");
            IgnitionOn();
            Set("Starter", "Starting", true);
            Run("frames 1");
            Assert.False(Get<Drivetrain>("").canStall);

            Set("Starter", "Starting", false);
            Run("frames 1");
            Assert.True(Get<Drivetrain>("").canStall);

            Set("Starter", "Starting", true);
            Run("setting EngineStall true", "frames 1");
            Assert.True(Get<Drivetrain>("").canStall);
        }

        /// <summary>
        /// Angular drag runs from its lower bound at 0 m/s to its upper bound at 100 m/s: 4 to 7
        /// normally and 6 to 9 with EasyHandling.
        /// </summary>
        [Theory]
        [InlineData(false, 0, 4)]
        [InlineData(false, 100, 7)]
        [InlineData(true, 0, 6)]
        [InlineData(true, 100, 9)]
        public void Easy_handling_picks_the_angular_drag_range(bool easy, float velocity, float drag)
        {
            Run("setting EasyHandling " + easy);
            Set("", "Rigidbody.velocity", "0,0," + velocity);
            Run("frames 1");
            Assert.Equal(drag, Get<Rigidbody>("").angularDrag, 4);
        }

        [Fact]
        public void BeeDeath_and_mirror_fix_apply_only_at_load()
        {
            // Changing BeeDeath and DiscoloredMirrorFix leaves the FSM and the mirror materials
            // untouched until a reload. The reload disables BeeDeath and swaps both mirrors to
            // nsr50_mirror materials.
            Run("setting BeeDeath false", "setting DiscoloredMirrorFix true", "frames 1");
            PlayMakerFSM beeDeath = Part("LOD/PlayerTrigger/DriveTrigger").GetComponents<PlayMakerFSM>().First(f => f.FsmName == "BeeDeath");
            Assert.True(beeDeath.enabled);
            Assert.StartsWith("mirror_R 1", Slot(Cowl + "mirror_R", 1).name);

            Run("reload", "frames 1");
            Assert.False(Part("LOD/PlayerTrigger/DriveTrigger").GetComponents<PlayMakerFSM>().First(f => f.FsmName == "BeeDeath").enabled);
            Assert.StartsWith("nsr50_mirror_R_a", Slot(Cowl + "mirror_R", 1).name);
            Assert.StartsWith("nsr50_mirror_L_a", Slot(Cowl + "mirror_L", 1).name);
        }

        [Fact]
        public void Ignition_off_keeps_starting_false_and_clears_the_blinkers()
        {
            // With the ignition off, a Starting value forced to true is reset to false within one
            // frame.
            Set("Starter", "Starting", true);
            Run("frames 1");
            Assert.False(Var<FsmBool>("Starter", "Starting").Value);

            IgnitionOn();
            Run("ride " + Bike, "key BlinkerRight", "frames 10");
            // Turning the ignition off while the right blinker runs clears both right lights and
            // the meter lamp within two frames, yet the switch stays at +15.
            Click(Pivot + "SW_ignition");
            Run("frames 2");
            Assert.Equal(0f, Get<Light>(Cowl + "upper_cowl2/blinker_FR").intensity);
            Assert.Equal(0f, Get<Light>(Ext + "blinker_RR").intensity);
            Assert.Equal(0f, Slot(Meter, 5).GetFloat("_Strength5"));
            Assert.Equal(new Vector3(0, 15, 0), Part(Pivot + "SW_blinker").transform.localEulerAngles);
        }

        [Fact]
        public void Blinker_switch_steps_and_stops_at_its_ends()
        {
            // Left clicks step the switch toward -15 and stop there. Right clicks step through 0
            // to +15 and stop there. The BlinkerLeft key sets the switch to -15 directly.
            Click(Pivot + "SW_blinker");
            Click(Pivot + "SW_blinker");
            Run("frames 1");
            Assert.Equal(new Vector3(0, -15, 0), Part(Pivot + "SW_blinker").transform.localEulerAngles);

            Click(Pivot + "SW_blinker", "right");
            Run("frames 1");
            Assert.Equal(new Vector3(0, 0, 0), Part(Pivot + "SW_blinker").transform.localEulerAngles);
            Click(Pivot + "SW_blinker", "right");
            Click(Pivot + "SW_blinker", "right");
            Run("frames 1");
            Assert.Equal(new Vector3(0, 15, 0), Part(Pivot + "SW_blinker").transform.localEulerAngles);

            Run("ride " + Bike, "key BlinkerLeft", "frames 1");
            Assert.Equal(new Vector3(0, -15, 0), Part(Pivot + "SW_blinker").transform.localEulerAngles);
        }

        [Fact]
        public void Neutral_lamp_lights_after_a_quarter_second_in_neutral()
        {
            // The neutral lamp is still dark after 5 frames and lit after 20 frames in neutral.
            // After 20 frames in gear 2 it is dark again.
            IgnitionOn();
            Run("frames 5");
            Assert.Equal(0f, Slot(Meter, 4).GetFloat("_Strength5"));
            Run("frames 15");
            Assert.Equal(1f, Slot(Meter, 4).GetFloat("_Strength5"));

            Set("", "Drivetrain.gear", 2);
            Run("frames 20");
            Assert.Equal(0f, Slot(Meter, 4).GetFloat("_Strength5"));
        }

        [Fact]
        public void Kick_with_the_ignition_off_cranks_without_starting()
        {
            // A left click on the closed pedal starts nothing. Once a right click opens it, a kick
            // with the ignition off plays the starter audio without setting Starting.
            Click(Ext + "crank/crank/pedal_kick");
            Assert.False(Get<Animation>(Ext + "crank").IsPlaying("crank_start"));

            Click(Ext + "crank/crank/pedal_kick", "right");
            Click(Ext + "crank/crank/pedal_kick");
            Assert.True(Get<AudioSource>("Starter").isPlaying);
            Assert.False(Var<FsmBool>("Starter", "Starting").Value);
        }

        [Theory]
        [InlineData(2.4f, "nsr50_chain")]
        [InlineData(5f, "nsr50_chain3")]
        public void Chain_texture_set_follows_speed(float velocity, string texture)
        {
            // The chain texture and its normal map, named with an _n suffix, switch together with
            // speed.
            Set("", "Rigidbody.velocity", "0,0," + velocity);
            Run("frames 1");
            Assert.Equal(texture, Slot("LOD/Suspension/ForkRear/Pivot/chain", 0).GetTexture("_MainTex").name);
            Assert.Equal(texture + "_n", Slot("LOD/Suspension/ForkRear/Pivot/chain", 0).GetTexture("_DetailNormalMap").name);
        }

        [Fact]
        public void Steering_lock_is_clamped_at_a_standstill()
        {
            // At a standstill the front wheel's steering lock is 45 degrees.
            Run("ride " + Bike, "frames 1");
            Assert.Equal(45f, Get<Wheel>("Wheels/Moped_wheelFR").maxSteeringAngle);
        }

        [Fact]
        public void Fuel_cap_cannot_be_clicked_during_its_animation()
        {
            // While cap_open plays, the cap's collider is disabled, and the second click leaves
            // the cap opening.
            Click(Ext + "fuel_cap/joint/fuel cap");
            Click(Ext + "fuel_cap/joint/fuel cap");
            Assert.True(Get<Animation>(Ext + "fuel_cap").IsPlaying("cap_open"));
            Assert.True(Part("LOD/FuelFiller/OpenCap/CapTrigger_TwoStrokeFuel").activeSelf);
            Assert.False(Get<Collider>(Ext + "fuel_cap/joint/fuel cap").enabled);
        }

        [Fact]
        public void Nothing_is_clicked_while_an_item_is_held()
        {
            // Holding an item blocks clicks, so IgnitionOn leaves the key at the off angle of -35.
            Run("item hold", "frames 1");
            IgnitionOn();
            Assert.Equal(new Vector3(0, 0, -35), Part(Pivot + "SW_ignition").transform.localEulerAngles);
        }
    }
}
