// The start: plays the game and the loader. It builds the world, loads the mods of Mods/ and the game,
// then reads one command a line from standard input, each an act of the player or of the game.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using MSCLoader;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Stands in for the game, driving the loaded mods from standard input: Start builds the world,
    /// loads the mods and calls their OnLoad, and each later line is split into words (quoted ones
    /// kept whole, quotes stripped) and run as one command. Frames pass only on frames, key, click
    /// and button, and each press lasts exactly one frame; hold and release run no frame. Reload
    /// rebuilds the world and calls OnLoad again without making the mods anew, so their settings
    /// and keybinds stay.
    /// </summary>
    public static class Game
    {
        const string Usage = @"commands:
  frames N                 run N frames
  key ID | hold ID | release ID   press a keybind for one frame, or hold and release it
  look [PATH]              look at an object (no PATH: at nothing)
  click left|right         click with the mouse for one frame
  button NAME              press a game button for one frame (Use, ShiftUp, ShiftDown)
  ride PATH | getoff       get on the vehicle at PATH, or off it
  move X,Y,Z               move the player
  item hold|drop           hold an item, or drop it
  set PATH MEMBER VALUE    set Component.field or a state machine variable of an object
  show PATH | gui          show an object, or what the GUI drew
  settings | setting ID [VALUE]   show the settings, set a checkbox or press a button
  save | reload            save the game, or load it again
Paths start at a root object, e.g. ""NSR50(Clone)/LOD/Dashboard/Lights""; quote those with spaces.";

        public static readonly string ModsFolder = Path.Combine(AppContext.BaseDirectory, "Mods");

        static void Main()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                try
                {
                    Run(line);
                }
                catch (Exception e)
                {
                    // A failing command prints its message and the loop reads the next line; the
                    // inner exception is shown first, so errors thrown inside reflection calls
                    // keep their own message.
                    Console.WriteLine("Error: " + (e.InnerException ?? e).Message);
                }
            }
        }

        public static void Start()
        {
            World.Build();
            ModLoader.LoadMods(ModsFolder);
            ModLoader.LoadGame();
        }

        public static void Run(string line)
        {
            string[] words = Regex.Matches(line, "\"[^\"]*\"|\\S+").Cast<Match>().Select(m => m.Value.Trim('"')).ToArray();
            string arg = words.Length > 1 ? words[1] : null;
            switch (words.FirstOrDefault())
            {
                case null:
                    break;
                case "frames":
                    for (int i = int.Parse(arg); i > 0; i--)
                    {
                        ModLoader.Frame();
                    }
                    break;
                case "key":
                    Press(Keybind(arg));
                    break;
                case "hold":
                    Input.Hold(Keybind(arg));
                    break;
                case "release":
                    Input.Release(Keybind(arg));
                    break;
                case "look":
                    Camera.main.target = arg == null ? null : Find(arg);
                    break;
                case "click":
                    Press(arg == "right" ? 1 : 0);
                    break;
                case "button":
                    Press(arg);
                    break;
                case "ride":
                    // As the game's drive trigger does: the current vehicle takes the string of its action 17.
                    PlayMakerFSM trigger = Find(arg).transform.Find("LOD/PlayerTrigger/DriveTrigger").GetComponent<PlayMakerFSM>();
                    Global("PlayerCurrentVehicle").Value = ((SetStringValue)trigger.FsmStates.First(s => s.Name == "Player in car").Actions[17]).stringValue.Value;
                    Find("PLAYER").transform.position = Find(arg).transform.position;
                    break;
                case "getoff":
                    Global("PlayerCurrentVehicle").Value = "";
                    break;
                case "move":
                    Find("PLAYER").transform.position = (Vector3)Parse(arg, typeof(Vector3));
                    break;
                case "item":
                    Transform pivot = Find("PLAYER/Pivot/AnimPivot/Camera/FPSCamera/1Hand_Assemble/ItemPivot").transform;
                    if (arg == "hold")
                    {
                        new GameObject("item").transform.SetParent(pivot);
                    }
                    else
                    {
                        Enumerable.Range(0, pivot.childCount).Select(pivot.GetChild).ToList().ForEach(item => UnityEngine.Object.Destroy(item.gameObject));
                    }
                    break;
                case "set":
                    Set(Find(arg), words[2], words[3]);
                    break;
                case "show":
                    Show(Find(arg));
                    break;
                case "gui":
                    Console.WriteLine("GUI: " + string.Join(" | ", GUI.labels));
                    break;
                case "settings":
                    foreach (Mod mod in ModLoader.LoadedMods)
                    {
                        Console.WriteLine("Settings of " + mod.ID + ":");
                        foreach (Settings setting in Settings.Get(mod))
                        {
                            Console.WriteLine(setting.type == "CheckBox" ? "  [" + ((bool)setting.Value ? "x" : " ") + "] " + setting.Name + " (" + setting.ID + ")"
                                : setting.type == "Button" ? "  <" + setting.Name + "> (" + setting.ID + ")"
                                : setting.type == "Header" ? "  == " + setting.Name + " =="
                                : "  " + setting.Name);
                        }
                    }
                    break;
                case "setting":
                    Settings chosen = ModLoader.LoadedMods.SelectMany(Settings.Get).First(s => s.ID == arg);
                    if (chosen.DoAction != null)
                    {
                        chosen.DoAction();
                    }
                    else
                    {
                        chosen.Value = bool.Parse(words[2]);
                    }
                    break;
                case "save":
                    ModLoader.SaveGame();
                    break;
                case "reload":
                    World.Build();
                    ModLoader.LoadGame();
                    break;
                default:
                    Console.WriteLine(Usage);
                    break;
            }
        }

        // Presses a key, mouse button or game button for one frame and runs that frame.
        static void Press(object key)
        {
            Input.Press(key);
            ModLoader.Frame();
        }

        static KeyCode Keybind(string id) => ModLoader.LoadedMods.SelectMany(MSCLoader.Keybind.Get).First(k => k.ID == id).Key;

        static FsmString Global(string name) => PlayMakerGlobals.Instance.Variables.FindFsmString(name);

        // The object at the path, active or not.
        public static GameObject Find(string path)
        {
            string[] names = path.Split(new[] { '/' }, 2);
            GameObject root = Engine.roots.First(r => r.name == names[0]);
            return names.Length == 1 ? root : root.transform.Find(names[1]).gameObject;
        }

        // Sets Component.field, or else the state machine variable of that name.
        static void Set(GameObject gameObject, string member, string value)
        {
            string[] parts = member.Split('.');
            object target = parts.Length == 2
                ? gameObject.GetComponents<Component>().First(c => c.GetType().Name == parts[0])
                : gameObject.GetComponents<PlayMakerFSM>().SelectMany(f => f.FsmVariables.Variables).First(v => v.Name == member);
            // Without a dot, the member names a state machine variable, and the value goes into
            // that variable's Value field.
            FieldInfo field = target.GetType().GetField(parts.Length == 2 ? parts[1] : "Value");
            field.SetValue(target, Parse(value, field.FieldType));
        }

        static object Parse(string text, Type type)
        {
            if (type == typeof(Vector3))
            {
                float[] xyz = text.Split(',').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
                return new Vector3(xyz[0], xyz[1], xyz[2]);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        static void Show(GameObject gameObject)
        {
            Console.WriteLine(gameObject.name + ": active " + gameObject.activeSelf + ", position " + gameObject.transform.position + ", rotation " + gameObject.transform.rotation);
            foreach (Component component in gameObject.GetComponents<Component>())
            {
                var values = component.GetType().GetMembers(BindingFlags.Instance | BindingFlags.Public)
                    .Where(m => m.DeclaringType.IsSubclassOf(typeof(Component)) && (m is FieldInfo || m is PropertyInfo p && p.GetIndexParameters().Length == 0))
                    // These would give the component its own copies, as in the engine.
                    .Where(m => m.Name != "materials" && m.Name != "material" && m.Name != "mesh")
                    .Select(m => m.Name + " " + Format(m is FieldInfo f ? f.GetValue(component) : ((PropertyInfo)m).GetValue(component)));
                Console.WriteLine("  " + component.GetType().Name + ": " + string.Join(", ", values));
            }
        }

        static string Format(object value)
        {
            return value is IEnumerable list && !(value is string) ? "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
