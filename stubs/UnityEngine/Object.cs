// Stand-in for Unity's object model (UnityEngine.Object, Component, Behaviour, MonoBehaviour,
// ScriptableObject, GameObject): a real object tree with Unity's fake null, its component lookups
// and its messages, run by Engine. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            if (other == null) return destroyed;
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Unity prints the full type name with its namespace, such as "Cube
            // (UnityEngine.GameObject)". This stub prints only the short name, "Cube
            // (GameObject)".
            return name + " (" + GetType().Name + ")";
        }

        public static Object Instantiate(Object original)
        {
            return Engine.Instantiate(original);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Engine.Instantiate(original);
            Transform t = copy is GameObject ? ((GameObject)copy).transform : copy is Component ? ((Component)copy).transform : null;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return copy;
        }

        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            return Engine.FindAll(type).FirstOrDefault();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = Engine.FindAll(type).ToList();
            Array array = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) array.SetValue(found[i], i);
            return (Object[])array;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return (T[])FindObjectsOfType(typeof(T));
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;
        [NonSerialized] internal bool awoken, started, enabledCalled;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
        public void SendMessage(string methodName) { owner.SendMessage(methodName); }

        public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
        public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        internal virtual bool IsEnabled { get { return true; } }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                Engine.EnabledChanged(this);
            }
        }

        internal override bool IsEnabled { get { return isEnabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool inScene, keepOnLoad;
        [NonSerialized] bool active = true;
        [NonSerialized] Transform trans;

        /// <summary>
        /// In this stub the layer is a plain field and takes any int. Unity's layer property
        /// rejects values outside 0 to 31 with an error.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string can be stored as a tag in this stub. Unity throws when a tag that is not
        /// defined in the project is assigned.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            trans = new Transform();
            trans.owner = this;
            components.Add(trans);
            if (inScene) Engine.Enter(this);
        }

        public Transform transform { get { return trans; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (trans.parent == null || trans.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool before = activeInHierarchy;
            active = value;
            if (activeInHierarchy != before) Engine.ActiveChanged(this, !before);
        }

        internal void ReplaceTransform(Transform next)
        {
            Transform old = trans;
            next.owner = this;
            next.localPosition = old.localPosition;
            next.localRotation = old.localRotation;
            next.localScale = old.localScale;
            foreach (Transform child in old.children.ToList()) child.SetParent(next, false);
            if (old.parent != null)
            {
                int index = old.parent.children.IndexOf(old);
                old.parent.children[index] = next;
                next.parentTransform = old.parent;
            }
            components[0] = next;
            trans = next;
            old.destroyed = true;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(string className)
        {
            return AddComponent(Engine.FindType(className));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return trans;
            if (type == typeof(RectTransform))
            {
                if (!(trans is RectTransform)) ReplaceTransform(new RectTransform());
                return trans;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            Serialization.FillDefaults(c);
            components.Add(c);
            if (inScene) Engine.Added(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        }

        internal IEnumerable<GameObject> Tree(bool activeOnly)
        {
            if (activeOnly && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in trans.children.ToList())
            {
                foreach (GameObject go in child.gameObject.Tree(activeOnly)) yield return go;
            }
        }

        public T GetComponentInChildren<T>()
        {
            foreach (GameObject go in Tree(true))
            {
                T c = go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return Tree(true).SelectMany(go => go.GetComponents<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = trans; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName)
        {
            foreach (Component c in components.ToList())
            {
                if (!c.destroyed) Engine.Call(c, methodName);
            }
        }

        public static GameObject Find(string name)
        {
            // A leading slash is split off as one more path part that a parent's name must equal.
            // So here "/Root" does not find a root object named Root, as it does in Unity.
            string[] path = name.Split('/');
            foreach (GameObject go in Engine.FindAll(typeof(GameObject)).Cast<GameObject>())
            {
                if (go.name != path[path.Length - 1]) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = path.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.name == path[i];
                }
                if (match) return go;
            }
            return null;
        }
    }
}
