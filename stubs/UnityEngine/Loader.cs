// Stand-in for Unity's asset loading: builds objects from the placeholder JSON files under Root.
//
// Resources/<path>.json is a prefab (one GameObject) or an asset; Scenes/<name>.json is { "objects": [GameObject...] }.
// GameObject: { "name", "active": bool, "layer": "LayerName", "tag", "position": [x, y(, z)] (local),
//               "rotation": zDegrees (local), "scale": [x, y(, z)], "components": [...], "children": [GameObject...] }
//             all keys but "name" optional (a prefab root's name defaults to the last path segment).
// Component:  { "type": "Class" or "Namespace.Class", "<serialized field name>": value, ... } ("class" instead of
//             "type" when the component has a field named type); an existing component
//             of exactly that type (e.g. from RequireComponent) is reused; "RectTransform" may set "sizeDelta";
//             a disabled Behaviour: "isEnabled": false.
// Asset:      { "type": "SomeScriptableObject", fields... } | { "type": "Sprite", "name" } | { "type": "AudioClip", "name", "length" }
// Values:     numbers, bools, strings, enums (name or number), Vector2/3 [x, y(, z)], Color [r, g, b(, a)],
//             Rect [x, y, w, h], Quaternion zDegrees, T[] and List<T> as arrays, [Serializable] classes/structs as
//             objects, UnityEvent as [ { "target": "#path", "component": "Class", "method": "Name" }, ... ].
// References: "#" the prefab's root, "#A/B" a path below it (in a scene the first segment names a root object),
//             "@path" another asset through Resources.Load; a Component-typed field takes that component of the
//             object found. Blank art inline: a Sprite as "name", an AudioClip as { "name", "length" }. null is null.
// Unknown keys and fields are errors. Fields are set after the whole file is built, so references may point forward.
// A prefab stays outside the scene (a template for Instantiate); a scene's roots enter it in file order (Awake).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Loader
    {
        /// <summary>The folder that holds Resources/ and Scenes/ (src/Assets).</summary>
        public static string Root;

        /// <summary>A folder laid like Root whose files take the place of Root's (a test's own stages).</summary>
        public static string Overlay;

        /// <summary>The project's src/Assets, above the working folder or the program's (for the host and the tests).</summary>
        public static string FindRoot()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string assets = Path.Combine(d.FullName, "src", "Assets");
                    if (Directory.Exists(assets)) return assets;
                }
            }
            throw new DirectoryNotFoundException("src/Assets not found above " + Directory.GetCurrentDirectory());
        }

        static readonly HashSet<string> loading = new HashSet<string>();
        static readonly JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        internal static Object LoadAsset(string path)
        {
            string file = FilePath("Resources", path);
            if (!File.Exists(file)) return null;
            // Assets that point at each other through @ fields, which Unity allows, throw here.
            // Any chain of @ references that leads back to a file still being loaded is rejected
            // instead of recursing.
            if (!loading.Add(path)) throw new InvalidDataException(file + ": loads itself again through a chain of @ references");
            try
            {
                using (JsonDocument doc = Parse(file))
                {
                    JsonElement json = doc.RootElement;
                    string last = path.Substring(path.LastIndexOf('/') + 1);
                    Build build = new Build(file, false);
                    if (json.ValueKind == JsonValueKind.Object && json.TryGetProperty("type", out _) && !json.TryGetProperty("components", out _))
                    {
                        return build.Asset(json, last);
                    }
                    GameObject root = build.Tree(json, null, last, "");
                    build.SetAllFields();
                    return root;
                }
            }
            finally
            {
                loading.Remove(path);
            }
        }

        /// <summary>A scene by name from Root/Scenes, or a test's own scene file by its full path.</summary>
        internal static void LoadScene(string name)
        {
            string file = Path.IsPathRooted(name) ? name : FilePath("Scenes", name);
            if (!File.Exists(file)) throw new FileNotFoundException("no scene '" + name + "' (" + file + ")", file);
            using (JsonDocument doc = Parse(file))
            {
                Build build = new Build(file, true);
                build.Keys(doc.RootElement, "scene", "objects");
                JsonElement objects;
                if (!doc.RootElement.TryGetProperty("objects", out objects)) throw build.Error("scene", "needs \"objects\": [ ... ]");
                foreach (JsonElement o in build.Items(doc.RootElement, "objects", "scene")) build.Tree(o, null, null, "");
                build.SetAllFields();
                Engine.Enter(build.roots.ToArray());
            }
        }

        static string FilePath(string folder, string path)
        {
            if (Root == null) throw new InvalidOperationException("Loader.Root is not set (the folder holding Resources/ and Scenes/)");
            string over = Overlay == null ? null : Path.Combine(Overlay, folder, path + ".json");
            return over != null && File.Exists(over) ? over : Path.Combine(Root, folder, path + ".json");
        }

        static JsonDocument Parse(string file)
        {
            try
            {
                return JsonDocument.Parse(File.ReadAllText(file), options);
            }
            catch (JsonException e)
            {
                throw new InvalidDataException(file + ": bad JSON: " + e.Message, e);
            }
        }

        static readonly Dictionary<Type, (int min, int max, Func<float[], object> make)> vectors = new Dictionary<Type, (int, int, Func<float[], object>)>
        {
            { typeof(Vector2), (2, 2, a => new Vector2(a[0], a[1])) },
            { typeof(Vector3), (2, 3, a => new Vector3(a[0], a[1], a.Length > 2 ? a[2] : 0f)) },
            { typeof(Color), (3, 4, a => new Color(a[0], a[1], a[2], a.Length > 3 ? a[3] : 1f)) },
            { typeof(Rect), (4, 4, a => new Rect(a[0], a[1], a[2], a[3])) },
        };

        /// <summary>One file being read: its objects, and the fields to set once they all exist.</summary>
        sealed class Build
        {
            readonly string file;
            readonly bool scene;
            internal readonly List<GameObject> roots = new List<GameObject>();
            readonly List<(Object target, JsonElement json, string where)> pending = new List<(Object, JsonElement, string)>();

            internal Build(string file, bool scene)
            {
                this.file = file;
                this.scene = scene;
            }

            internal Exception Error(string where, string message)
            {
                return new InvalidDataException(file + ": " + where + ": " + message);
            }

            internal void Keys(JsonElement json, string where, params string[] allowed)
            {
                if (json.ValueKind != JsonValueKind.Object) throw Error(where, "expected a JSON object, found " + json);
                foreach (JsonProperty p in json.EnumerateObject())
                {
                    if (!allowed.Contains(p.Name)) throw Error(where, "unknown key \"" + p.Name + "\"");
                }
            }

            T Get<T>(JsonElement json, string key, string where, T fallback)
            {
                JsonElement v;
                return json.TryGetProperty(key, out v) ? (T)Value(v, typeof(T), null, where + "." + key) : fallback;
            }

            internal IEnumerable<JsonElement> Items(JsonElement json, string key, string where)
            {
                JsonElement v;
                if (!json.TryGetProperty(key, out v)) return Enumerable.Empty<JsonElement>();
                if (v.ValueKind != JsonValueKind.Array) throw Error(where, "\"" + key + "\" must be an array");
                return v.EnumerateArray().ToList();
            }

            // ---- first pass: the tree, outside the scene ----

            internal GameObject Tree(JsonElement json, GameObject parent, string defaultName, string parentPath)
            {
                string name = (json.ValueKind == JsonValueKind.Object ? Get<string>(json, "name", parentPath, null) : null) ?? defaultName;
                if (name == null) throw Error(parentPath == "" ? "(root)" : parentPath, "each object needs a \"name\"");
                string path = parentPath == "" ? name : parentPath + "/" + name;
                Keys(json, path, "name", "active", "layer", "tag", "position", "rotation", "scale", "components", "children");
                GameObject go = new GameObject(name, false);
                Transform t = go.transform;
                if (parent != null) t.SetParent(parent.transform, false);
                else roots.Add(go);
                JsonElement v;
                if (json.TryGetProperty("layer", out v))
                {
                    go.layer = v.ValueKind == JsonValueKind.Number ? Get(json, "layer", path, 0) : LayerMask.NameToLayer(Get(json, "layer", path, ""));
                }
                go.tag = Get(json, "tag", path, go.tag);
                t.localPosition = Get(json, "position", path, Vector3.zero);
                t.localRotation = Get(json, "rotation", path, Quaternion.identity);
                if (json.TryGetProperty("scale", out v))
                {
                    float[] s = Floats(v, 2, 3, path + ".scale");
                    t.localScale = new Vector3(s[0], s[1], s.Length > 2 ? s[2] : 1f);
                }
                if (!Get(json, "active", path, true)) go.SetActive(false);
                HashSet<Component> claimed = new HashSet<Component>();
                foreach (JsonElement c in Items(json, "components", path))
                {
                    string typeName = c.ValueKind == JsonValueKind.Object ? Get<string>(c, "class", path, null) ?? Get<string>(c, "type", path, null) : null;
                    if (typeName == null) throw Error(path, "each component needs a \"type\"");
                    Type type = FindType(typeName, typeof(Component), path);
                    Component comp = go.components.FirstOrDefault(x => x.GetType() == type && !claimed.Contains(x)) ?? go.AddComponent(type);
                    claimed.Add(comp);
                    pending.Add((comp, c, path + " [" + type.Name + "]"));
                }
                foreach (JsonElement child in Items(json, "children", path)) Tree(child, go, null, path);
                return go;
            }

            internal Object Asset(JsonElement json, string last)
            {
                Type type = FindType(Get<string>(json, "type", "asset", null), typeof(Object), "asset");
                string name = Get(json, "name", "asset", last);
                if (type == typeof(Sprite))
                {
                    Keys(json, "Sprite", "type", "name");
                    return new Sprite(name);
                }
                if (type == typeof(AudioClip))
                {
                    Keys(json, "AudioClip", "type", "name", "length");
                    return new AudioClip(name, Get(json, "length", "AudioClip", 0f));
                }
                if (!typeof(ScriptableObject).IsAssignableFrom(type)) throw Error("asset", type.Name + " is not a ScriptableObject, Sprite or AudioClip (a prefab needs \"components\")");
                ScriptableObject asset = (ScriptableObject)Activator.CreateInstance(type, true);
                Serialization.FillDefaults(asset);
                asset.name = last;
                SetFields(asset, json, type.Name, true);
                return asset;
            }

            Type FindType(string name, Type baseType, string where)
            {
                Type type;
                try
                {
                    type = Engine.FindType(name);
                }
                catch (ArgumentException)
                {
                    throw Error(where, "no class " + name);
                }
                if (!baseType.IsAssignableFrom(type)) throw Error(where, name + " is not a " + baseType.Name);
                return type;
            }

            // ---- second pass: the fields ----

            internal void SetAllFields()
            {
                foreach (var p in pending) SetFields(p.target, p.json, p.where, true);
            }

            void SetFields(object target, JsonElement json, string where, bool skipType)
            {
                if (json.ValueKind != JsonValueKind.Object) throw Error(where, "expected a JSON object, found " + json);
                foreach (JsonProperty p in json.EnumerateObject())
                {
                    if (skipType && (p.Name == "class" || p.Name == "type" && !json.TryGetProperty("class", out _))) continue;
                    FieldInfo f = FindField(target.GetType(), p.Name, where);
                    f.SetValue(target, Value(p.Value, f.FieldType, f.GetValue(target), where + "." + p.Name));
                }
            }

            FieldInfo FindField(Type type, string name, string where)
            {
                FieldInfo f = Serialization.Fields(type).FirstOrDefault(x => x.Name == name);
                if (f != null) return f;
                for (Type t = type; t != null; t = t.BaseType)
                {
                    if (t.GetField(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null)
                    {
                        throw Error(where, "field " + name + " of " + t.Name + " is not serialized (Unity would not load it)");
                    }
                }
                // Unity skips serialized keys that match no field. This stub throws instead, so
                // renaming a field means renaming its key in every JSON file that sets it.
                throw Error(where, type.Name + " has no field \"" + name + "\"");
            }

            object Value(JsonElement v, Type t, object existing, string where)
            {
                if (v.ValueKind == JsonValueKind.Null)
                {
                    if (t.IsValueType) throw Error(where, "null for a " + t.Name);
                    return null;
                }
                if (typeof(Object).IsAssignableFrom(t)) return Reference(v, t, where);
                if (typeof(UnityEvent).IsAssignableFrom(t)) return Event(v, t, existing as UnityEvent, where);
                if (t == typeof(string)) return Expect(v, JsonValueKind.String, t, where).GetString();
                if (t == typeof(bool))
                {
                    if (v.ValueKind != JsonValueKind.True && v.ValueKind != JsonValueKind.False) throw Error(where, "expected true or false, found " + v);
                    return v.GetBoolean();
                }
                if (t.IsEnum)
                {
                    if (v.ValueKind == JsonValueKind.Number) return Enum.ToObject(t, (long)Value(v, typeof(long), null, where));
                    string s = Expect(v, JsonValueKind.String, t, where).GetString();
                    object e;
                    if (!Enum.TryParse(t, s, out e)) throw Error(where, "no " + t.Name + "." + s + " (one of " + string.Join(", ", Enum.GetNames(t)) + ")");
                    return e;
                }
                if (t.IsPrimitive && t != typeof(char) && t != typeof(IntPtr) && t != typeof(UIntPtr))
                {
                    Expect(v, JsonValueKind.Number, t, where);
                    long l;
                    try
                    {
                        if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
                        if (v.TryGetInt64(out l)) return Convert.ChangeType(l, t, CultureInfo.InvariantCulture);
                    }
                    catch (OverflowException)
                    {
                    }
                    throw Error(where, v + " is not a whole number that fits a " + t.Name);
                }
                if (vectors.ContainsKey(t)) return vectors[t].make(Floats(v, vectors[t].min, vectors[t].max, where));
                // Only a rotation about z is read, from one number of degrees. Unity serializes
                // all four components x, y, z and w, so rotations about x or y cannot be written
                // in these files.
                if (t == typeof(Quaternion)) return Quaternion.Euler(0f, 0f, (float)Value(v, typeof(float), null, where));
                bool isList = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
                if (t.IsArray || isList)
                {
                    Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    List<object> items = Expect(v, JsonValueKind.Array, t, where).EnumerateArray()
                        .Select((e, i) => Value(e, element, null, where + "[" + i + "]")).ToList();
                    IList list = t.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(t);
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (t.IsArray) list[i] = items[i];
                        else list.Add(items[i]);
                    }
                    return list;
                }
                if (v.ValueKind == JsonValueKind.Object && Serialization.IsSerializable(t))
                {
                    object value = Activator.CreateInstance(t, true);
                    if (!t.IsValueType) Serialization.FillDefaults(value);
                    SetFields(value, v, where, false);
                    return value;
                }
                throw Error(where, "cannot read a " + t.Name + " from " + v);
            }

            JsonElement Expect(JsonElement v, JsonValueKind kind, Type t, string where)
            {
                if (v.ValueKind != kind) throw Error(where, "a " + t.Name + " needs a JSON " + kind.ToString().ToLowerInvariant() + ", found " + v);
                return v;
            }

            float[] Floats(JsonElement v, int min, int max, string where)
            {
                if (v.ValueKind != JsonValueKind.Array || v.GetArrayLength() < min || v.GetArrayLength() > max
                    || v.EnumerateArray().Any(e => e.ValueKind != JsonValueKind.Number))
                {
                    throw Error(where, "expected " + (min == max ? min.ToString() : min + " to " + max) + " numbers in [ ], found " + v);
                }
                return v.EnumerateArray().Select(e => e.GetSingle()).ToArray();
            }

            // ---- references ----

            object Reference(JsonElement v, Type t, string where)
            {
                if (v.ValueKind == JsonValueKind.String)
                {
                    string s = v.GetString();
                    if (s.StartsWith("#") || s.StartsWith("@")) return Cast(Find(s, where), t, s, where);
                    if (t == typeof(Sprite)) return new Sprite(s);
                }
                if (v.ValueKind == JsonValueKind.Object && t == typeof(AudioClip))
                {
                    Keys(v, where, "name", "length");
                    string name = Get<string>(v, "name", where, null);
                    if (name == null) throw Error(where, "an AudioClip needs a \"name\"");
                    return new AudioClip(name, Get(v, "length", where, 0f));
                }
                throw Error(where, "a " + t.Name + " needs \"#path\" or \"@asset\", found " + v);
            }

            Object Find(string s, string where)
            {
                if (s.StartsWith("@"))
                {
                    Object asset = Resources.Load(s.Substring(1));
                    if (asset == null) throw Error(where, "no asset " + s + " (" + FilePath("Resources", s.Substring(1)) + ")");
                    return asset;
                }
                string path = s.Substring(1);
                Transform found = null;
                if (!scene && roots.Count > 0)
                {
                    found = path == "" ? roots[0].transform : roots[0].transform.Find(path);
                }
                else if (scene && path != "")
                {
                    int slash = path.IndexOf('/');
                    GameObject root = roots.FirstOrDefault(r => r.name == (slash < 0 ? path : path.Substring(0, slash)));
                    if (root != null) found = slash < 0 ? root.transform : root.transform.Find(path.Substring(slash + 1));
                }
                if (found == null) throw Error(where, "no object " + s + " in this file");
                return found.gameObject;
            }

            Object Cast(Object o, Type t, string s, string where)
            {
                if (t.IsInstanceOfType(o)) return o;
                GameObject go = o as GameObject;
                if (go != null && typeof(Component).IsAssignableFrom(t))
                {
                    Component c = go.GetComponent(t);
                    if (c == null) throw Error(where, s + " has no " + t.Name);
                    return c;
                }
                throw Error(where, s + " is a " + o.GetType().Name + ", not a " + t.Name);
            }

            UnityEvent Event(JsonElement v, Type t, UnityEvent existing, string where)
            {
                UnityEvent e = existing ?? (UnityEvent)Activator.CreateInstance(t, true);
                if (e.calls == null) e.calls = new List<PersistentCall>();
                e.calls.Clear();
                int i = 0;
                foreach (JsonElement call in Expect(v, JsonValueKind.Array, t, where).EnumerateArray())
                {
                    string at = where + "[" + i++ + "]";
                    Keys(call, at, "target", "component", "method");
                    string target = Get<string>(call, "target", at, null), method = Get<string>(call, "method", at, null);
                    string component = Get<string>(call, "component", at, null);
                    if (target == null || method == null) throw Error(at, "a call needs a \"target\" and a \"method\"");
                    Object o = Find(target, at);
                    if (component != null) o = Cast(o, FindType(component, typeof(Component), at), target, at);
                    if (!HasMethod(o.GetType(), method)) throw Error(at, o.GetType().Name + " has no method " + method + "()");
                    e.calls.Add(new PersistentCall { target = o, method = method });
                }
                return e;
            }

            static bool HasMethod(Type type, string name)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null; t = t.BaseType)
                {
                    if (t.GetMethod(name, flags, null, Type.EmptyTypes, null) != null) return true;
                }
                return false;
            }
        }
    }
}
