/*
 * Base class for the bike tests: its constructor wipes the saved config, captures console output
 * and starts the game. Its helpers drive the game through text commands given to Game.Run and read
 * the cloned bike's parts by path.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

// The stand-in scene is global, like the engine's.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NSR50.Tests
{
    // Each test starts from a fresh world with no save, the mod loaded into it as the host does.
    public abstract class BikeTest
    {
        protected const string Bike = "NSR50(Clone)";
        protected const string Pivot = "LOD/Suspension/Steering/SteeringPivot/fork_upper(Clone)/pivot/";
        protected const string Cowl = "MESH/frame/upper_cowl(Clone)/";
        protected const string Ext = "MESH/frame/ext(Clone)/";
        protected const string Meter = "MESH/frame/meter(Clone)";
        protected readonly StringWriter output = new StringWriter();

        protected BikeTest()
        {
            // Removing the Config folder under the mods folder keeps a save from an earlier test
            // out of this one.
            string saves = Path.Combine(Game.ModsFolder, "Config");
            if (Directory.Exists(saves))
            {
                Directory.Delete(saves, true);
            }
            // This is redirected before Game.Start, so everything printed from the start lands in
            // output.
            Console.SetOut(output);
            Game.Start();
        }

        protected static void Run(params string[] lines)
        {
            foreach (string line in lines)
            {
                Game.Run(line);
            }
        }

        protected static void Click(string path, string button = "left")
        {
            Run("look \"" + Bike + "/" + path + "\"", "click " + button);
        }

        protected static void Set(string path, string member, object value)
        {
            // An empty path names the bike itself, and the value is written with invariant
            // culture, so 0.5 stays "0.5" in any locale.
            Run("set \"" + (path == "" ? Bike : Bike + "/" + path) + "\" " + member + " " + Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
        }

        protected static GameObject Part(string path) => path == "" ? Game.Find(Bike) : Game.Find(Bike + "/" + path);

        protected static T Get<T>(string path) => Part(path).GetComponent<T>();

        /// <summary>
        /// sharedMaterials hands back the renderer's own Material objects, so reading a slot here
        /// does not make the renderer copy them, as Renderer.materials would.
        /// </summary>
        protected static Material Slot(string path, int slot) => Get<Renderer>(path).sharedMaterials[slot];

        protected static T Var<T>(string path, string name) where T : NamedVariable
        {
            // First throws when no FSM on the part holds a variable of that type and name.
            return Part(path).GetComponents<PlayMakerFSM>().SelectMany(f => f.FsmVariables.Variables).OfType<T>().First(v => v.Name == name);
        }

        protected static void IgnitionOn()
        {
            Click(Pivot + "SW_ignition");
        }

        protected static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + ", got " + actual);
        }
    }
}
