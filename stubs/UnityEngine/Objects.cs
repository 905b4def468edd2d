// Stand-in for the Unity engine: the scene objects that LanroTix's components live on. It only
// keeps what it is handed and runs the messages that the host's part (example, tests) sends.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2 }

    public class Object
    {
        static int lastId;
        readonly int id = ++lastId;

        public string name { get; set; }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return id; }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Unlike Unity, this also finds components on inactive objects.
            List<T> found = new List<T>();
            foreach (GameObject go in GameObject.all)
                foreach (Component c in go.components)
                    if (c is T t) found.Add(t);
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// In this stub, setting enabled calls neither OnEnable nor OnDisable, as Unity would.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour { }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        readonly List<Component> waiting = new List<Component>();
        bool active = true;

        public GameObject()
        {
            name = "GameObject";
            transform = new Transform { gameObject = this };
            all.Add(this);
        }

        public Transform transform { get; }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return null;
        }

        /// <summary>The object first, then its children, depth first.</summary>
        public T GetComponentInChildren<T>() where T : class
        {
            T found = GetComponent<T>();
            // Unlike Unity's default, inactive children are searched too.
            foreach (Transform child in transform.children)
                if (found == null) found = child.gameObject.GetComponentInChildren<T>();
            return found;
        }

        /// <summary>As in Unity: Awake, then OnEnable while enabled, at once unless the object is inactive.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            if (active) Wake(c); else waiting.Add(c);
            return c;
        }

        public void SetActive(bool value)
        {
            // Unlike Unity, deactivating calls no OnDisable, and activating wakes only the
            // components added while the object was inactive.
            active = value;
            if (!active) return;
            Component[] woken = waiting.ToArray();
            waiting.Clear();
            foreach (Component c in woken) Wake(c);
        }

        /// <summary>Calls the method, public or private, on every component that has it.</summary>
        public void SendMessage(string methodName, params object[] args)
        {
            // Unity passes at most one argument and by default logs an error when no component has
            // the method. This stub matches methods by name and argument count, and stays silent
            // when none matches.
            foreach (Component c in components.ToArray()) Call(c, methodName, args);
        }

        static void Wake(Component c)
        {
            Call(c, "Awake");
            if (!(c is Behaviour b) || b.enabled) Call(c, "OnEnable");
        }

        static void Call(Component c, string methodName, params object[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = c.GetType(); type != null; type = type.BaseType)
                foreach (MethodInfo m in type.GetMethods(flags))
                    if (m.Name == methodName && m.GetParameters().Length == args.Length)
                    {
                        m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
                        return;
                    }
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;

        /// <summary>
        /// Stored as set: unlike Unity, moving or scaling a parent never changes it.
        /// </summary>
        public Vector3 position { get; set; }
        public Quaternion rotation { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return _parent; }
            set
            {
                if (_parent != null) _parent.children.Remove(this);
                _parent = value;
                if (_parent != null) _parent.children.Add(this);
            }
        }

        public Vector3 forward { get { return Turn(new Vector3(0, 0, 1)); } }
        public Vector3 up { get { return Turn(new Vector3(0, 1, 0)); } }

        /// <summary>Unity's order: z, then x, then y; +y turns +z towards +x.</summary>
        Vector3 Turn(Vector3 v)
        {
            Vector3 e = rotation.eulerAngles;
            Spin(ref v.x, ref v.y, e.z);
            Spin(ref v.y, ref v.z, e.x);
            Spin(ref v.z, ref v.x, e.y);
            return v;
        }

        static void Spin(ref float a, ref float b, float degrees)
        {
            double r = degrees * Math.PI / 180, cos = Math.Cos(r), sin = Math.Sin(r);
            float turned = (float)(a * cos - b * sin);
            b = (float)(a * sin + b * cos);
            a = turned;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static float Distance(Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z;
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
    }

    /// <summary>Keeps the Euler angles it is made from; the default is the identity.</summary>
    public struct Quaternion
    {
        Vector3 euler;

        public static Quaternion identity { get { return new Quaternion(); } }
        public static Quaternion Euler(float x, float y, float z) { return new Quaternion { euler = new Vector3(x, y, z) }; }
        public Vector3 eulerAngles { get { return euler; } }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public sealed class HideInInspector : Attribute { }

    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }
}
