// Stand-in for the engine's (UnityEngine) frame loop, coroutines, time, input, cameras, raycasts and GUI.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // The engine's loop, which the host steps one frame at a time.
    public static class Engine
    {
        public const float step = 0.02f;
        public static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> destroyed = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static int frame;

        internal class Routine
        {
            public MonoBehaviour owner;
            public string name;
            public IEnumerator body;
            public object wait;
            public float resumeAt;
            public int frame;
        }

        // A new scene: nothing of the old one is left.
        public static void Clear()
        {
            roots.Clear();
            destroyed.Clear();
            routines.Clear();
            started.Clear();
            Input.Clear();
        }

        public static void Step(Action update, Action onGUI)
        {
            foreach (MonoBehaviour behaviour in roots.ToList().SelectMany(root => root.GetComponentsInChildren<MonoBehaviour>()).Where(b => b.enabled && started.Add(b)))
            {
                behaviour.GetType().GetMethod("Start", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
            }
            update();
            Resume(false);
            GUI.labels.Clear();
            onGUI();
            Resume(true);
            foreach (GameObject gameObject in destroyed)
            {
                gameObject.transform.parent?.children.Remove(gameObject.transform);
                roots.Remove(gameObject);
            }
            destroyed.Clear();
            Input.EndFrame();
            Time.time += step;
            frame++;
        }

        // Runs the coroutine at once up to its first yield.
        internal static void StartCoroutine(MonoBehaviour owner, string name)
        {
            var body = (IEnumerator)owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(owner, null);
            var routine = new Routine { owner = owner, name = name, body = body };
            routines.Add(routine);
            Advance(routine);
        }

        static void Advance(Routine routine)
        {
            if (!routine.body.MoveNext())
            {
                routines.Remove(routine);
                return;
            }
            routine.wait = routine.body.Current;
            routine.frame = frame;
            routine.resumeAt = Time.time + (routine.wait is WaitForSeconds seconds ? seconds.seconds : 0f);
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Routine routine in routines.ToList())
            {
                bool due = endOfFrame
                    ? routine.wait is WaitForEndOfFrame
                    : !(routine.wait is WaitForEndOfFrame) && routine.frame < frame && Time.time >= routine.resumeAt;
                if (due && routines.Contains(routine))
                {
                    Advance(routine);
                }
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    public enum KeyCode
    {
        None,
        Alpha0,
        Comma,
        Colon,
        Semicolon,
        Y
    }

    // Keys, mouse buttons and named game buttons: the host presses one for one frame, or holds and
    // releases it.
    public static class Input
    {
        static readonly HashSet<object> held = new HashSet<object>();
        static readonly HashSet<object> down = new HashSet<object>();
        static readonly HashSet<object> up = new HashSet<object>();
        static readonly HashSet<object> pressed = new HashSet<object>();

        // The player aims with the centre of the screen.
        public static Vector3 mousePosition => Vector3.zero;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButtonDown(int button) => down.Contains(button);
        public static bool GetButtonDown(string button) => down.Contains(button);

        public static void Hold(object key)
        {
            held.Add(key);
            down.Add(key);
        }

        public static void Release(object key)
        {
            held.Remove(key);
            up.Add(key);
        }

        public static void Press(object key)
        {
            Hold(key);
            pressed.Add(key);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            foreach (object key in pressed)
            {
                Release(key);
            }
            pressed.Clear();
        }

        internal static void Clear()
        {
            held.Clear();
            EndFrame();
            up.Clear();
        }
    }

    public class Camera : Behaviour
    {
        // What the player looks at, set by the host.
        public GameObject target;

        public static Camera main => Engine.roots.SelectMany(root => root.GetComponentsInChildren<Camera>()).FirstOrDefault(camera => camera.enabled && camera.gameObject.tag == "MainCamera");

        /// <summary>
        /// The position is ignored here and the ray goes to the target the host set; Unity casts
        /// through the given screen point.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) => new Ray { target = target };
    }

    // Aimed at what the camera looks at.
    public struct Ray
    {
        internal GameObject target;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        // A hit for each enabled collider of the active object that the ray is aimed at.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            if (ray.target == null || !ray.target.activeInHierarchy)
            {
                return new RaycastHit[0];
            }
            return ray.target.GetComponents<Collider>().Where(c => c.enabled).Select(c => new RaycastHit { collider = c }).ToArray();
        }
    }

    public static class GUI
    {
        // What Label drew in the last frame, for the host to show.
        public static readonly List<string> labels = new List<string>();

        public delegate void WindowFunction(int id);

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            func(id);
            return clientRect;
        }

        /// <summary>
        /// Only the text is kept, and the position and this overload's style are ignored; Unity
        /// draws the text there.
        /// </summary>
        public static void Label(Rect position, string text)
        {
            labels.Add(text);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            labels.Add(text);
        }

        // There is no mouse to drag the window with.
        public static void DragWindow()
        {
        }
    }

    public class GUIStyle
    {
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
        public TextAnchor alignment;
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public enum TextAnchor
    {
        UpperLeft,
        MiddleRight
    }
}
