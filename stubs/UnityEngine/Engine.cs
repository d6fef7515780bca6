// Stand-in for the Unity player loop: the scene's objects, their messages, one frame per call,
// Instantiate's copy, Destroy, and the object lookups. The host and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static List<Component> live = new List<Component>();
        static List<GameObject> objects = new List<GameObject>();
        static List<Object> pendingDestroy = new List<Object>();
        static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static Dictionary<string, Type> types = new Dictionary<string, Type>();
        static double fixedAccumulator;
        static bool inFrame;

        /// <summary>Exceptions thrown by the game's messages, as Unity logs and survives them.</summary>
        public static List<string> Errors = new List<string>();
        public static event Action<string> ErrorLogged;

        /// <summary>Clears the scene, the clock, the input, the prefs and the loaded assets.</summary>
        public static void Reset()
        {
            foreach (GameObject root in Roots()) DestroyNow(root);
            live.Clear();
            objects.Clear();
            pendingDestroy.Clear();
            Errors.Clear();
            fixedAccumulator = 0;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            Resources.Clear();
            Application.Reset();
            Physics2D.Reset();
            Random.InitState(0);
        }

        /// <summary>Runs one frame: Start, fixed steps with physics, Update, LateUpdate, Destroy.</summary>
        public static void RunFrame()
        {
            inFrame = true;
            // Each frame lasts exactly 1/targetFrameRate seconds, or 1/60 when no rate is set,
            // where Unity measures real elapsed time; at 60 fps deltaTime is about 0.0167, below
            // FrameSkipManager's 0.1 limit, so a skip shows only with a targetFrameRate below 10.
            Time.deltaTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            Time.frameTime += Time.deltaTime;
            StartPending();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Dispatch("FixedUpdate");
                Physics2D.Simulate();
                Time.inFixedStep = false;
                StartPending();
            }
            Application.UpdateLoading();
            Dispatch("Update");
            Dispatch("LateUpdate");
            ProcessDestroy();
            Input.EndFrame();
            inFrame = false;
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) RunFrame();
        }

        /// <summary>Sends OnApplicationPause to every active object, as the OS does on suspend and wake.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (Component c in Active()) Call(c, "OnApplicationPause", paused);
        }

        static IEnumerable<Component> Active()
        {
            return live.ToList().Where(c => !c.destroyed && c.owner.activeInHierarchy);
        }

        static void StartPending()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                List<Component> pending = live.Where(c => !c.started && c.awoken && !c.destroyed && c.IsEnabled && c.owner.activeInHierarchy).ToList();
                if (pending.Count == 0) return;
                foreach (Component c in pending)
                {
                    if (c.started || c.destroyed || !c.owner.activeInHierarchy || !c.IsEnabled) continue;
                    c.started = true;
                    Call(c, "Start");
                }
            }
        }

        static void Dispatch(string message)
        {
            // Components get each message in the order they entered the live list, so runs repeat
            // exactly; Unity promises no order between scripts unless Script Execution Order is
            // set.
            foreach (Component c in live.ToArray())
            {
                if (FindMethod(c.GetType(), message, 0) == null) continue;
                if (c.started && !c.destroyed && c.IsEnabled && c.owner.activeInHierarchy) Call(c, message);
            }
        }

        /// <summary>Sends a message with its arguments to one component (used by physics and SendMessage).</summary>
        public static bool Call(Component c, string message, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), message, args.Length);
            if (m == null) return false;
            try
            {
                m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                LogError(message + " of " + c.GetType().Name + " on " + c.owner.name + ": " + e.InnerException);
            }
            return true;
        }

        internal static void LogError(string text)
        {
            Errors.Add(text);
            if (ErrorLogged != null) ErrorLogged(text);
        }

        static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount && !m.ContainsGenericParameters);
                if (found != null) break;
            }
            methods[key] = found;
            return found;
        }

        internal static Type FindType(string name)
        {
            Type found;
            if (types.TryGetValue(name, out found)) return found;
            foreach (string dll in System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                string assembly = System.IO.Path.GetFileNameWithoutExtension(dll);
                if (!AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == assembly))
                {
                    try { Assembly.LoadFrom(dll); } catch (BadImageFormatException) { }
                }
            }
            found = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && (t.FullName == name || t.Name == name))
                .OrderBy(t => t.FullName == name ? 0 : 1)
                .FirstOrDefault();
            if (found == null) throw new ArgumentException("no class " + name);
            types[name] = found;
            return found;
        }

        // ---- entering the scene, activation, enabling ----

        /// <summary>Puts whole trees into the scene, then sends Awake in their order, as a scene load does.</summary>
        internal static void Enter(params GameObject[] roots)
        {
            List<GameObject> tree = roots.SelectMany(r => r.Tree(false)).Where(g => !g.inScene).ToList();
            foreach (GameObject go in tree)
            {
                go.inScene = true;
                objects.Add(go);
                live.AddRange(go.components);
            }
            foreach (GameObject go in tree)
            {
                if (go.activeInHierarchy) Activate(go);
            }
        }

        internal static void Added(Component c)
        {
            live.Add(c);
            if (!c.owner.activeInHierarchy) return;
            Awake(c);
            if (c.IsEnabled) Enable(c, true);
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                if (c.destroyed || !go.activeInHierarchy) continue;
                Awake(c);
                if (c.IsEnabled && go.activeInHierarchy) Enable(c, true);
            }
        }

        static void Awake(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            Call(c, "Awake");
        }

        static void Enable(Component c, bool on)
        {
            if (c.enabledCalled == on) return;
            c.enabledCalled = on;
            Call(c, on ? "OnEnable" : "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (!go.inScene) return;
            foreach (GameObject g in SelfActiveTree(go))
            {
                if (nowActive)
                {
                    if (g.activeInHierarchy) Activate(g);
                }
                else
                {
                    foreach (Component c in g.components.ToList()) Enable(c, false);
                }
            }
        }

        static IEnumerable<GameObject> SelfActiveTree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
            {
                if (!child.gameObject.activeSelf) continue;
                foreach (GameObject g in SelfActiveTree(child.gameObject)) yield return g;
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.owner == null || !b.owner.inScene || !b.awoken || !b.owner.activeInHierarchy) return;
            Enable(b, b.enabled);
        }

        // ---- lookups ----

        internal static IEnumerable<Object> FindAll(Type type)
        {
            if (type == typeof(GameObject))
            {
                return objects.ToList().Where(g => !g.destroyed && g.activeInHierarchy).Cast<Object>();
            }
            return live.Where(c => type.IsInstanceOfType(c)).ToList().Where(c => !c.destroyed && c.owner.activeInHierarchy).Cast<Object>();
        }

        /// <summary>The scene's root objects, in the order they entered it.</summary>
        public static List<GameObject> Roots()
        {
            return objects.Where(g => !g.destroyed && g.transform.parent == null).ToList();
        }

        /// <summary>
        /// An object by its path from a scene root ("Game/GameScene(Clone)/TitleUI(Clone)"), active or not;
        /// "Name[2]" is the third of the siblings so named.
        /// </summary>
        public static GameObject Find(string path)
        {
            IEnumerable<Transform> level = Roots().Select(r => r.transform);
            Transform found = null;
            foreach (string part in path.Split('/'))
            {
                int open = part.EndsWith("]") ? part.LastIndexOf('[') : -1;
                string name = open > 0 ? part.Substring(0, open) : part;
                int index = open > 0 ? int.Parse(part.Substring(open + 1, part.Length - open - 2)) : 0;
                found = level.Where(t => t.name == name).Skip(index).FirstOrDefault();
                if (found == null) return null;
                level = found.children;
            }
            return found.gameObject;
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original)
        {
            if (original is GameObject)
            {
                GameObject copy = Clone((GameObject)original);
                Enter(copy);
                return copy;
            }
            if (original is Component)
            {
                Component c = (Component)original;
                Dictionary<Object, Object> map = new Dictionary<Object, Object>();
                GameObject copy = Clone(c.gameObject, map);
                Enter(copy);
                return map[c];
            }
            Object clone = (Object)Activator.CreateInstance(original.GetType(), true);
            Serialization.CopyFields(original, clone, new Dictionary<Object, Object>());
            clone.name = original.name + "(Clone)";
            return clone;
        }

        internal static GameObject Clone(GameObject original)
        {
            return Clone(original, new Dictionary<Object, Object>());
        }

        static GameObject Clone(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject copy = CloneTree(original, map);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component) Serialization.CopyFields(pair.Key, pair.Value, map);
            }
            return copy;
        }

        static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name, false);
            copy.layer = original.layer;
            copy.tag = original.tag;
            if (!original.activeSelf) copy.SetActive(false);
            if (original.transform is RectTransform) copy.ReplaceTransform(new RectTransform());
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.owner = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in original.transform.children)
            {
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        // ---- Destroy ----

        internal static void Destroy(Object obj)
        {
            if (Object.IsNull(obj)) return;
            // Outside RunFrame, as when the host or a test calls it between frames, the object is
            // destroyed at once; Unity always waits until the end of the current frame.
            if (inFrame) pendingDestroy.Add(obj);
            else DestroyNow(obj);
        }

        static void ProcessDestroy()
        {
            while (pendingDestroy.Count > 0)
            {
                List<Object> now = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (Object o in now) DestroyNow(o);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (GameObject g in go.Tree(false).Reverse().ToList())
                {
                    foreach (Component c in g.components.ToList()) DestroyComponent(c);
                    g.destroyed = true;
                    objects.Remove(g);
                }
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                return;
            }
            Component comp = obj as Component;
            if (comp != null && !(comp is Transform))
            {
                DestroyComponent(comp);
                comp.owner.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c.owner.inScene)
            {
                Enable(c, false);
                if (c.awoken) Call(c, "OnDestroy");
                live.Remove(c);
            }
            c.destroyed = true;
        }

        /// <summary>Destroys every root object not kept by DontDestroyOnLoad, as a scene change does.</summary>
        internal static void UnloadScene()
        {
            foreach (GameObject root in Roots())
            {
                if (!root.keepOnLoad) DestroyNow(root);
            }
        }
    }

    /// <summary>Unity's serialization rules: which fields a prefab or Instantiate carries over.</summary>
    static class Serialization
    {
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f)) yield return f;
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            // Every field declared in this stub assembly is copied, public or not and without
            // [SerializeField], except readonly, const and [NonSerialized] ones; Unity keeps the
            // state of its built-in components natively instead.
            if (f.DeclaringType.Assembly == engine) return true;
            if (!f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0) return false;
            return IsSerializable(f.FieldType);
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
            if (t.Assembly == engine) return !typeof(Delegate).IsAssignableFrom(t);
            return t.IsSerializable && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t)
                && !(t.Namespace ?? "").StartsWith("System") && !t.IsGenericType;
        }

        static bool IsElement(Type t)
        {
            return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(t);
        }

        static bool IsPlainClass(Type t)
        {
            return t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t);
        }

        /// <summary>Unity never leaves a serialized list, array, string or serializable class null.</summary>
        internal static void FillDefaults(object obj, int depth = 0)
        {
            // Nesting stops past depth 6 here, while Unity's serializer goes down to a depth limit
            // of 10.
            if (depth > 6) return;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (f.GetValue(obj) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(obj, "");
                else if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (IsPlainClass(t) && !t.IsAbstract && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    object value = Activator.CreateInstance(t, true);
                    if (!t.IsGenericType) FillDefaults(value, depth + 1);
                    f.SetValue(obj, value);
                }
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
            if (from is Behaviour) ((Behaviour)to).enabled = ((Behaviour)from).enabled;
        }

        internal static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            Object o = value as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : value;
            }
            Type t = value.GetType();
            if (t.IsValueType || t == typeof(string)) return value;
            if (t.IsArray)
            {
                Array src = (Array)value;
                Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) dst.SetValue(CopyValue(src.GetValue(i), map), i);
                return dst;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList dst = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) dst.Add(CopyValue(item, map));
                return dst;
            }
            if (!IsSerializable(t)) return null;
            object copy = Activator.CreateInstance(t, true);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
