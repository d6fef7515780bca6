// Stand-in for Unity's asset loading: builds objects from the placeholder JSON files under Root.
//
// Resources/<path>.json is a prefab (one GameObject) or an asset; Scenes/<name>.json is { "objects": [GameObject...] }.
// GameObject: { "name", "active": bool, "layer": "LayerName", "tag", "position": [x, y(, z)] (local),
//               "rotation": zDegrees (local), "scale": [x, y(, z)], "components": [...], "children": [GameObject...] }
//             all keys but "name" optional (a prefab root's name defaults to the last path segment).
// Component:  { "type": "Class" or "Namespace.Class", "<serialized field name>": value, ... }; an existing component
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

        static readonly HashSet<string> loading = new HashSet<string>();
        static readonly JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        internal static Object LoadAsset(string path)
        {
            string file = FilePath("Resources", path);
            if (!File.Exists(file)) return null;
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

        internal static void LoadScene(string name)
        {
            string file = FilePath("Scenes", name);
            if (!File.Exists(file)) throw new FileNotFoundException("no scene '" + name + "' (" + file + ")", file);
            using (JsonDocument doc = Parse(file))
            {
                Build build = new Build(file, true);
                JsonElement json = doc.RootElement;
                build.Keys(json, "scene", "objects");
                JsonElement objects;
                if (!json.TryGetProperty("objects", out objects) || objects.ValueKind != JsonValueKind.Array)
                {
                    throw build.Error("scene", "needs \"objects\": [ ... ]");
                }
                foreach (JsonElement o in objects.EnumerateArray()) build.Tree(o, null, null, "");
                build.SetAllFields();
                foreach (GameObject root in build.roots) Engine.Enter(root);
            }
        }

        static string FilePath(string folder, string path)
        {
            if (Root == null) throw new InvalidOperationException("Loader.Root is not set (the folder holding Resources/ and Scenes/)");
            return Path.Combine(Root, folder, path + ".json");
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
                if (json.ValueKind != JsonValueKind.Object) throw Error(where, "expected a JSON object, found " + json.ValueKind);
                foreach (JsonProperty p in json.EnumerateObject())
                {
                    if (!allowed.Contains(p.Name)) throw Error(where, "unknown key \"" + p.Name + "\"");
                }
            }

            // ---- first pass: the tree ----

            internal GameObject Tree(JsonElement json, GameObject parent, string defaultName, string parentPath)
            {
                string where = parentPath == "" ? "(root)" : parentPath;
                Keys(json, where, "name", "active", "layer", "tag", "position", "rotation", "scale", "components", "children");
                JsonElement v;
                string name = Str(json, "name", where) ?? defaultName;
                if (name == null) throw Error(where, "an object needs a \"name\"");
                string path = parentPath == "" ? name : parentPath + "/" + name;
                GameObject go = new GameObject(name, false);
                Transform t = go.transform;
                if (parent != null) t.SetParent(parent.transform, false);
                else roots.Add(go);
                if (json.TryGetProperty("layer", out v))
                {
                    go.layer = v.ValueKind == JsonValueKind.Number ? (int)Value(v, typeof(int), null, path + " layer")
                        : LayerMask.NameToLayer((string)Value(v, typeof(string), null, path + " layer"));
                }
                if (json.TryGetProperty("tag", out v)) go.tag = (string)Value(v, typeof(string), null, path + " tag");
                if (json.TryGetProperty("position", out v)) t.localPosition = (Vector3)Value(v, typeof(Vector3), null, path + " position");
                if (json.TryGetProperty("rotation", out v)) t.localRotation = (Quaternion)Value(v, typeof(Quaternion), null, path + " rotation");
                if (json.TryGetProperty("scale", out v))
                {
                    float[] s = Floats(v, 2, 3, path + " scale");
                    t.localScale = new Vector3(s[0], s[1], s.Length > 2 ? s[2] : 1f);
                }
                if (json.TryGetProperty("active", out v) && !(bool)Value(v, typeof(bool), null, path + " active")) go.SetActive(false);
                HashSet<Component> claimed = new HashSet<Component>();
                foreach (JsonElement c in Items(json, "components", path))
                {
                    if (c.ValueKind != JsonValueKind.Object || !c.TryGetProperty("type", out v) || v.ValueKind != JsonValueKind.String)
                    {
                        throw Error(path, "a component needs a \"type\"");
                    }
                    Type type = FindType(v.GetString(), typeof(Component), path);
                    Component comp = go.components.FirstOrDefault(x => x.GetType() == type && !claimed.Contains(x)) ?? go.AddComponent(type);
                    claimed.Add(comp);
                    pending.Add((comp, c, path + " [" + type.Name + "]"));
                }
                foreach (JsonElement child in Items(json, "children", path)) Tree(child, go, null, path);
                return go;
            }

            string Str(JsonElement json, string key, string where)
            {
                JsonElement v;
                return json.TryGetProperty(key, out v) ? (string)Value(v, typeof(string), null, where + "." + key) : null;
            }

            IEnumerable<JsonElement> Items(JsonElement json, string key, string where)
            {
                JsonElement v;
                if (!json.TryGetProperty(key, out v)) return Enumerable.Empty<JsonElement>();
                if (v.ValueKind != JsonValueKind.Array) throw Error(where, "\"" + key + "\" must be an array");
                return v.EnumerateArray().ToList();
            }

            internal Object Asset(JsonElement json, string last)
            {
                Type type = FindType(json.GetProperty("type").GetString(), typeof(Object), "asset");
                JsonElement v;
                string name = Str(json, "name", "asset") ?? last;
                if (type == typeof(Sprite))
                {
                    Keys(json, "Sprite", "type", "name");
                    return new Sprite(name);
                }
                if (type == typeof(AudioClip))
                {
                    Keys(json, "AudioClip", "type", "name", "length");
                    float length = json.TryGetProperty("length", out v) ? (float)Value(v, typeof(float), null, "length") : 0f;
                    return new AudioClip(name, length);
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
                if (json.ValueKind != JsonValueKind.Object) throw Error(where, "expected a JSON object, found " + json.ValueKind);
                foreach (JsonProperty p in json.EnumerateObject())
                {
                    if (skipType && p.Name == "type") continue;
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
                    if (v.ValueKind == JsonValueKind.Number) return Enum.ToObject(t, Integer(v, typeof(long), where));
                    string s = Expect(v, JsonValueKind.String, t, where).GetString();
                    try
                    {
                        return Enum.Parse(t, s);
                    }
                    catch (ArgumentException)
                    {
                        throw Error(where, "no " + t.Name + "." + s + " (one of " + string.Join(", ", Enum.GetNames(t)) + ")");
                    }
                }
                if (t == typeof(float) || t == typeof(double) || t == typeof(decimal))
                {
                    return Convert.ChangeType(Expect(v, JsonValueKind.Number, t, where).GetDouble(), t, CultureInfo.InvariantCulture);
                }
                if (t.IsPrimitive && t != typeof(char) && t != typeof(IntPtr) && t != typeof(UIntPtr)) return Integer(v, t, where);
                if (t == typeof(Vector2))
                {
                    float[] a = Floats(v, 2, 2, where);
                    return new Vector2(a[0], a[1]);
                }
                if (t == typeof(Vector3))
                {
                    float[] a = Floats(v, 2, 3, where);
                    return new Vector3(a[0], a[1], a.Length > 2 ? a[2] : 0f);
                }
                if (t == typeof(Color))
                {
                    float[] a = Floats(v, 3, 4, where);
                    return new Color(a[0], a[1], a[2], a.Length > 3 ? a[3] : 1f);
                }
                if (t == typeof(Rect))
                {
                    float[] a = Floats(v, 4, 4, where);
                    return new Rect(a[0], a[1], a[2], a[3]);
                }
                if (t == typeof(Quaternion)) return Quaternion.Euler(0f, 0f, (float)Value(v, typeof(float), null, where));
                bool isList = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
                if (t.IsArray || isList)
                {
                    Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    List<object> items = Expect(v, JsonValueKind.Array, t, where).EnumerateArray()
                        .Select((e, i) => Value(e, element, null, where + "[" + i + "]")).ToList();
                    if (isList)
                    {
                        IList list = (IList)Activator.CreateInstance(t);
                        foreach (object item in items) list.Add(item);
                        return list;
                    }
                    Array array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                if (v.ValueKind == JsonValueKind.Object && Serialization.IsSerializable(t))
                {
                    object value = Activator.CreateInstance(t, true);
                    if (!t.IsValueType) Serialization.FillDefaults(value);
                    SetFields(value, v, where, false);
                    return value;
                }
                throw Error(where, "cannot read a " + t.Name + " from " + v.ValueKind);
            }

            JsonElement Expect(JsonElement v, JsonValueKind kind, Type t, string where)
            {
                if (v.ValueKind != kind) throw Error(where, "a " + t.Name + " needs a JSON " + kind.ToString().ToLowerInvariant() + ", found " + v);
                return v;
            }

            object Integer(JsonElement v, Type t, string where)
            {
                long l;
                ulong u;
                Expect(v, JsonValueKind.Number, t, where);
                try
                {
                    if (v.TryGetInt64(out l)) return Convert.ChangeType(l, t, CultureInfo.InvariantCulture);
                    if (v.TryGetUInt64(out u)) return Convert.ChangeType(u, t, CultureInfo.InvariantCulture);
                }
                catch (OverflowException)
                {
                }
                throw Error(where, v + " is not a whole number that fits a " + t.Name);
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
                    JsonElement length;
                    string name = Str(v, "name", where);
                    if (name == null) throw Error(where, "an AudioClip needs a \"name\"");
                    return new AudioClip(name, v.TryGetProperty("length", out length) ? (float)Value(length, typeof(float), null, where + ".length") : 0f);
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
                    string first = slash < 0 ? path : path.Substring(0, slash);
                    GameObject root = roots.FirstOrDefault(r => r.name == first);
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
                    string target = Str(call, "target", at), method = Str(call, "method", at), component = Str(call, "component", at);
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
                for (Type t = type; t != null; t = t.BaseType)
                {
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    if (t.GetMethod(name, flags, null, Type.EmptyTypes, null) != null) return true;
                }
                return false;
            }
        }
    }
}
