// Stand-in for the mod loader (MSCLoader): it finds the mods in its mods folder, keeps their settings
// and keybinds, calls them, saves their data and reads their assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;

namespace MSCLoader
{
    /// <summary>
    /// Stands in for the loader with its call order set by the host: mods are made and asked for
    /// their settings once, OnLoad runs on each LoadGame, and Update and OnGUI are handed to
    /// Engine.Step only when a frame is asked for. Settings and keybinds are kept per mod instance
    /// in static lists, and save files and assets live under the folder given to LoadMods.
    /// </summary>
    public abstract class Mod
    {
        public abstract string ID { get; }
        public abstract string Name { get; }
        public abstract string Author { get; }
        public abstract string Version { get; }
        public virtual bool UseAssetsFolder => false;

        public virtual void OnNewGame() { }
        public virtual void OnLoad() { }
        public virtual void ModSettings() { }
        public virtual void OnSave() { }
        public virtual void OnGUI() { }
        public virtual void Update() { }
    }

    public static class ModLoader
    {
        public static List<Mod> LoadedMods = new List<Mod>();
        // The mods folder holds the mods' DLLs, Assets/<mod ID>/ and Config/Mod Settings/<mod ID>/.
        public static string ModsFolder;

        public static bool IsModPresent(string ID) => LoadedMods.Exists(mod => mod.ID == ID);

        // Each Mod subclass of each DLL in the folder is made, listed and asked for its settings.
        public static void LoadMods(string folder)
        {
            ModsFolder = folder;
            LoadedMods.Clear();
            foreach (string file in Directory.GetFiles(folder, "*.dll").OrderBy(f => f))
            {
                foreach (Type type in Assembly.LoadFrom(file).GetTypes().Where(t => t.IsSubclassOf(typeof(Mod)) && !t.IsAbstract))
                {
                    var mod = (Mod)Activator.CreateInstance(type);
                    LoadedMods.Add(mod);
                    Console.WriteLine("Loaded mod " + mod.ID + " (" + mod.Name + ") " + mod.Version + " by " + mod.Author);
                    mod.ModSettings();
                }
            }
        }

        public static void LoadGame() => LoadedMods.ToList().ForEach(mod => mod.OnLoad());
        public static void SaveGame() => LoadedMods.ForEach(mod => mod.OnSave());
        public static void Frame() => Engine.Step(() => LoadedMods.ForEach(mod => mod.Update()), () => LoadedMods.ForEach(mod => mod.OnGUI()));
    }

    public static class ModConsole
    {
        public static void Warning(string text)
        {
            Console.WriteLine("Warning: " + text);
        }
    }

    public class Settings
    {
        static readonly Dictionary<Mod, List<Settings>> screens = new Dictionary<Mod, List<Settings>>();

        public string ID;
        public string Name;
        public object Value;
        public Action DoAction;
        // CheckBox, Button, Header or Text.
        public string type;

        public Settings(string id, string name, object value)
        {
            ID = id;
            Name = name;
            Value = value;
        }

        public Settings(string id, string name, Action doAction)
        {
            ID = id;
            Name = name;
            DoAction = doAction;
        }

        public object GetValue() => Value;

        public static void AddCheckBox(Mod mod, Settings setting) => Add(mod, setting, "CheckBox");
        public static void AddButton(Mod mod, Settings setting) => Add(mod, setting, "Button");
        public static void AddHeader(Mod mod, string text) => Add(mod, new Settings(null, text, null), "Header");
        public static void AddText(Mod mod, string text) => Add(mod, new Settings(null, text, null), "Text");

        // The settings screen of a mod: its entries in the order they were added.
        public static List<Settings> Get(Mod mod) => screens.TryGetValue(mod, out var list) ? list : new List<Settings>();

        static void Add(Mod mod, Settings setting, string type)
        {
            setting.type = type;
            if (!screens.ContainsKey(mod))
            {
                screens[mod] = new List<Settings>();
            }
            screens[mod].Add(setting);
        }
    }

    public class Keybind
    {
        static readonly Dictionary<Mod, List<Keybind>> keybinds = new Dictionary<Mod, List<Keybind>>();

        public string ID;
        public string Name;
        public KeyCode Key;

        public Keybind(string id, string name, KeyCode key)
        {
            ID = id;
            Name = name;
            Key = key;
        }

        public static void Add(Mod mod, Keybind keybind)
        {
            if (!keybinds.ContainsKey(mod))
            {
                keybinds[mod] = new List<Keybind>();
            }
            keybinds[mod].Add(keybind);
        }

        public static List<Keybind> Get(Mod mod) => keybinds.TryGetValue(mod, out var list) ? list : new List<Keybind>();

        public bool GetKeybind() => Input.GetKey(Key);
        public bool GetKeybindDown() => Input.GetKeyDown(Key);
        public bool GetKeybindUp() => Input.GetKeyUp(Key);
    }

    public static class SaveLoad
    {
        static string PathOf(Mod mod, string fileName) => Path.Combine(ModLoader.ModsFolder, "Config", "Mod Settings", mod.ID, fileName);

        public static void SerializeSaveFile<T>(Mod mod, T save, string fileName)
        {
            string path = PathOf(mod, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(save, Formatting.Indented));
        }

        public static T DeserializeSaveFile<T>(Mod mod, string fileName) where T : class
        {
            string path = PathOf(mod, fileName);
            // A missing save file gives null rather than an error.
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : null;
        }
    }

    public static class LoadAssets
    {
        static string PathOf(Mod mod, string fileName) => Path.Combine(ModLoader.ModsFolder, "Assets", mod.ID, fileName);

        public static AssetBundle LoadBundle(Mod mod, string bundleName) => AssetBundle.LoadFromFile(PathOf(mod, bundleName));

        public static Texture2D LoadTexture(Mod mod, string fileName)
        {
            // Nothing is drawn, so the image is read but not decoded.
            File.ReadAllBytes(PathOf(mod, fileName));
            return new Texture2D { name = Path.GetFileNameWithoutExtension(fileName) };
        }
    }
}
