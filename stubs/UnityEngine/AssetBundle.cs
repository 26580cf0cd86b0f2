// Stand-in for the engine's (UnityEngine) asset bundles. It reads the plain-text placeholder bundle that
// ships in the mod's assets folder. Each line names one asset:
//   name.mat or name.tga             a material or a texture
//   prefab[/child/...] : components  an object of a prefab and the components it carries, where
//                                    Renderer*N has N material slots, Animation=a,b the clips a and b,
//                                    and a behaviour =disabled starts disabled
// Prefabs are not in the scene until they are instantiated.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            var bundle = new AssetBundle { name = Path.GetFileName(path) };
            foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l != "" && !l.StartsWith("#")))
            {
                int colon = line.IndexOf(':');
                if (colon < 0)
                {
                    string name = Path.GetFileNameWithoutExtension(line);
                    bundle.assets[line] = line.EndsWith(".mat") ? new Material(name) : (Object)new Texture2D { name = name };
                    continue;
                }
                GameObject gameObject = bundle.Prefab(line.Substring(0, colon).Trim());
                foreach (string spec in line.Substring(colon + 1).Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] type = spec.Split('*', '=');
                    Component component = gameObject.AddComponent(typeof(Object).Assembly.GetType("UnityEngine." + type[0], true));
                    if (component is MeshFilter filter)
                    {
                        filter.sharedMesh = new Mesh { name = gameObject.name };
                    }
                    if (component is Renderer renderer)
                    {
                        renderer.sharedMaterials = Enumerable.Range(0, int.Parse(type[1])).Select(i => new Material(gameObject.name + " " + i)).ToArray();
                    }
                    if (component is Animation animation)
                    {
                        animation.clips = type[1].Split(',');
                    }
                    else if (component is Behaviour behaviour && type.Length > 1)
                    {
                        behaviour.enabled = type[1] != "disabled";
                    }
                }
            }
            return bundle;
        }

        // Finds or makes the prefab object at "prefab/child/...".
        GameObject Prefab(string path)
        {
            string[] names = path.Split('/');
            if (!assets.TryGetValue(names[0], out Object root))
            {
                root = new GameObject(names[0].Split('.')[0]);
                Engine.roots.Remove((GameObject)root);
                assets[names[0]] = root;
            }
            Transform found = ((GameObject)root).transform;
            foreach (string name in names.Skip(1))
            {
                Transform child = found.Find(name);
                if (child == null)
                {
                    child = new GameObject(name).transform;
                    child.SetParent(found);
                }
                found = child;
            }
            return found.gameObject;
        }

        public Object LoadAsset(string name)
        {
            return assets.TryGetValue(name, out Object asset) ? asset : null;
        }

        // What was loaded stays; the bundle itself is closed.
        public void Unload(bool unloadAllLoadedObjects)
        {
            assets.Clear();
        }
    }
}
