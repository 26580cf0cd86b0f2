// Stand-in for the engine's (UnityEngine) components and assets: lights, renderers, materials, meshes,
// colliders, rigidbodies, sounds, animations and reflection probes. Nothing is drawn or heard: each keeps
// what is set, for the mod's code and the host to read back.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity = 1f;
        public float range = 10f;
        public float spotAngle = 30f;
    }

    public class Texture2D : Object
    {
    }

    public class Mesh : Object
    {
    }

    public class Material : Object
    {
        internal Renderer owner;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Material(string name)
        {
            this.name = name;
        }

        public Material(Material source)
        {
            name = source.name + " (Instance)";
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture2D>(source.textures);
            colors = new Dictionary<string, Color>(source.colors);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetTexture(string name, Texture2D value) => textures[name] = value;
        public void SetColor(string name, Color value) => colors[name] = value;
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0f;
        public Texture2D GetTexture(string name) => textures.TryGetValue(name, out Texture2D value) ? value : null;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color value) ? value : new Color(0f, 0f, 0f, 0f);
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out Vector2 value) ? value : new Vector2(0f, 0f);

        public override string ToString()
        {
            return name + " {" + string.Join(", ", floats.Select(p => p.Key + "=" + p.Value)
                .Concat(textures.Select(p => p.Key + "=" + p.Value))
                .Concat(colors.Select(p => p.Key + "=" + p.Value))
                .Concat(offsets.Select(p => p.Key + "+" + p.Value))) + "}";
        }
    }

    public class Renderer : Component
    {
        Material[] slots = new Material[0];

        public Material[] sharedMaterials
        {
            get => (Material[])slots.Clone();
            set => slots = (Material[])value.Clone();
        }

        // The first use gives this renderer its own copies of the materials it shares.
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < slots.Length; i++)
                {
                    if (slots[i] != null && slots[i].owner != this)
                    {
                        slots[i] = new Material(slots[i]) { owner = this };
                    }
                }
                return sharedMaterials;
            }
            set => sharedMaterials = value;
        }

        public Material material
        {
            get => materials[0];
            set => slots[0] = value;
        }
    }

    public class MeshRenderer : Renderer
    {
        public Rendering.ReflectionProbeUsage reflectionProbeUsage;
    }

    public class ParticleRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        Mesh own;

        // The first use gives this filter its own copy of the mesh.
        public Mesh mesh
        {
            get
            {
                // The copy made here is a new empty Mesh that carries only a name; Unity's copy
                // holds the shared mesh's data.
                if (own == null || own != sharedMesh)
                {
                    own = sharedMesh = new Mesh { name = sharedMesh.name + " Instance" };
                }
                return own;
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float angularDrag = 0.05f;
        // The sum of the torque asked for, which the physics would apply.
        public Vector3 torque;

        /// <summary>
        /// Here AddRelativeTorque only adds the vector to torque, which nothing applies or clears;
        /// Unity turns it into world space and spins the body in the physics step.
        /// </summary>
        public void AddRelativeTorque(Vector3 value)
        {
            torque = torque + value;
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public bool playOnAwake = true;
        public bool isPlaying;

        /// <summary>
        /// Here Play only sets isPlaying, which stays true until other code resets it; in Unity
        /// isPlaying is read-only and turns false when the clip ends.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }
    }

    public class Animation : Behaviour
    {
        // Every clip plays for this much game time.
        public const float clipLength = 0.5f;
        public string[] clips = new string[0];
        public string playing;
        float end;

        public bool Play() => Play(clips.FirstOrDefault());

        public bool Play(string clip)
        {
            if (!clips.Contains(clip))
            {
                return false;
            }
            playing = clip;
            end = Time.time + clipLength;
            return true;
        }

        public bool IsPlaying(string clip) => playing == clip && Time.time < end;
    }

    public class ReflectionProbe : Behaviour
    {
        public float intensity = 1f;
    }
}

namespace UnityEngine.Rendering
{
    public enum ReflectionProbeUsage
    {
        Off,
        BlendProbes
    }
}
