// Stand-in for the engine's (UnityEngine) scene: objects, components, transforms, cloning and destroying.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Here ToString gives the bare name; Unity's adds the type in brackets.
        /// </summary>
        public override string ToString() => name;

        // Copies the whole hierarchy: its objects and components map onto their copies, plain data
        // inside the components is deep-copied and anything else (assets) is shared.
        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be copied here: for any other original the cast gives null and
            // the Hierarchy call throws, whereas Unity also copies a component along with its
            // object, or an asset.
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var objects = (original as GameObject).Hierarchy().ToList();
            foreach (object part in objects.Concat<object>(objects.SelectMany(go => go.components)))
            {
                map[part] = RuntimeHelpers.GetUninitializedObject(part.GetType());
            }
            foreach (object part in map.Keys.ToList())
            {
                CopyFields(part, map[part], map);
            }
            var copy = (GameObject)map[original];
            copy.name = original.name + "(Clone)";
            copy.transform.parent = null;
            return copy as T;
        }

        public static void Destroy(Object obj)
        {
            // Only GameObjects can be destroyed here, and a component fails the cast; Unity's
            // Destroy also removes a single component.
            Engine.destroyed.Add((GameObject)obj);
        }

        static object Clone(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value is Delegate || value.GetType().IsValueType)
            {
                return value;
            }
            if (map.TryGetValue(value, out object copy))
            {
                return copy;
            }
            if (value is Object)
            {
                return value;
            }
            if (value is Array array)
            {
                var arrayCopy = (Array)array.Clone();
                map[value] = arrayCopy;
                for (int i = 0; i < array.Length; i++)
                {
                    arrayCopy.SetValue(Clone(array.GetValue(i), map), i);
                }
                return arrayCopy;
            }
            copy = RuntimeHelpers.GetUninitializedObject(value.GetType());
            map[value] = copy;
            CopyFields(value, copy, map);
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type type = from.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    field.SetValue(to, Clone(field.GetValue(from), map));
                }
            }
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        bool active = true;
        // The camera that the world marks as main carries the tag "MainCamera".
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.roots.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Here SetActive only sets the flag; Unity also calls OnEnable or OnDisable on the
            // object's behaviours.
            active = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => Hierarchy().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();

        // This object and all below it, depth first.
        internal IEnumerable<GameObject> Hierarchy()
        {
            return new[] { this }.Concat(transform.children.SelectMany(child => child.gameObject.Hierarchy()));
        }

        // A name finds any active object of the scene; "a/b/c" starts at the root named a.
        public static GameObject Find(string name)
        {
            string[] path = name.Split(new[] { '/' }, 2);
            if (path.Length == 1)
            {
                return Engine.roots.SelectMany(root => root.Hierarchy()).FirstOrDefault(go => go.name == name && go.activeInHierarchy);
            }
            Transform found = Engine.roots.Where(root => root.name == path[0]).Select(root => root.transform.Find(path[1])).FirstOrDefault(t => t != null);
            return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string ToString() => gameObject.name;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        Quaternion localRotation => Quaternion.Euler(localEulerAngles.x, localEulerAngles.y, localEulerAngles.z);

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localEulerAngles = (parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value).eulerAngles;
        }

        // Keeps the world position and rotation, as the engine does.
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            else
            {
                Engine.roots.Remove(gameObject);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            else
            {
                Engine.roots.Add(gameObject);
            }
            position = worldPosition;
            rotation = worldRotation;
        }

        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string name in path.Split('/'))
            {
                found = found.children.FirstOrDefault(child => child.gameObject.name == name);
                if (found == null)
                {
                    return null;
                }
            }
            return found;
        }

        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

        Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = localPosition + localRotation * new Vector3(point.x * localScale.x, point.y * localScale.y, point.z * localScale.z);
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(localRotation) * ((parentTransform == null ? point : parentTransform.InverseTransformPoint(point)) - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(string methodName)
        {
            Engine.StartCoroutine(this, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.routines.RemoveAll(routine => routine.owner == this && routine.name == methodName);
        }
    }
}
