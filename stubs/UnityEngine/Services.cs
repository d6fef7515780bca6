// Stand-in for Unity's engine services (Time, Input, Screen, Application, PlayerPrefs, LayerMask,
// Debug): plain values that the host and the tests set, kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static float frameTime, fixedTime;
        internal static bool inFixedStep;
        static float frameDelta = 1f / 60f;

        public static float fixedDeltaTime = 0.02f;

        /// <summary>Fixed per frame (1 / targetFrameRate) so that runs repeat; the fixed step inside FixedUpdate.</summary>
        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : frameDelta; }
            internal set { frameDelta = value; }
        }

        public static float time { get { return inFixedStep ? fixedTime : frameTime; } }

        internal static void Reset()
        {
            frameTime = fixedTime = 0;
            inFixedStep = false;
            frameDelta = 1f / 60f;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static List<Touch> touchList = new List<Touch>();
        static bool mouseHeld, mouseDown, mouseUp;

        public static Vector3 mousePosition;

        public static int touchCount { get { return touchList.Count; } }
        public static Touch GetTouch(int index) { return touchList[index]; }
        /// <summary>
        /// Only button 0 ever reports pressed in this stub; Unity also tracks buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        /// <summary>"Fire1" is mouse button 0, as in Unity's default input settings.</summary>
        public static bool GetButtonDown(string buttonName) { return buttonName == "Fire1" && mouseDown; }

        /// <summary>Finger 0 begins, moves or ends at a screen point, for the next frame.</summary>
        public static void SetTouch(TouchPhase phase, Vector2 position)
        {
            Touch t = new Touch { fingerId = 0, position = position, phase = phase };
            touchList.RemoveAll(x => x.fingerId == 0);
            touchList.Insert(0, t);
        }

        /// <summary>Mouse button 0 goes down or up at a screen point, for the next frame.</summary>
        public static void SetMouse(Vector2 position, bool down)
        {
            mousePosition = position;
            if (down) mouseDown = mouseHeld = true;
            else
            {
                mouseUp = mouseHeld;
                mouseHeld = false;
            }
        }

        internal static void EndFrame()
        {
            mouseDown = mouseUp = false;
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touchList.Count; i++)
            {
                Touch t = touchList[i];
                t.phase = TouchPhase.Stationary;
                touchList[i] = t;
            }
        }

        internal static void Reset()
        {
            touchList.Clear();
            mouseHeld = mouseDown = mouseUp = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, writable fields here, so they change only when the host sets them; in
        /// Unity they are read-only and report the actual window size.
        /// </summary>
        public static int width = 960;
        public static int height = 640;
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        IPhonePlayer,
        Android,
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        internal int framesLoading;

        public bool allowSceneActivation = true;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    public static class Application
    {
        static List<AsyncOperation> loading = new List<AsyncOperation>();

        public static int targetFrameRate = -1;

        /// <summary>Where the game runs; the host and tests choose it.</summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

        /// <summary>Each URL the game opens, for the host to print.</summary>
        public static event Action<string> URLOpened;

        public static void OpenURL(string url)
        {
            // Unlike Unity, which passes the URL to the system to open, this only raises
            // URLOpened, and does nothing when no handler is attached.
            if (URLOpened != null) URLOpened(url);
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            AsyncOperation op = new AsyncOperation { sceneName = levelName };
            loading.Add(op);
            return op;
        }

        /// <summary>Loads a scene at once, as the player does with the first scene.</summary>
        public static void LoadLevel(string levelName)
        {
            Engine.UnloadScene();
            Loader.LoadScene(levelName);
        }

        /// <summary>A scene loads over two frames, then waits for allowSceneActivation.</summary>
        internal static void UpdateLoading()
        {
            foreach (AsyncOperation op in loading.ToList())
            {
                op.framesLoading++;
                op.progress = Math.Min(0.9f, op.framesLoading * 0.45f);
                if (op.progress < 0.9f || !op.allowSceneActivation) continue;
                loading.Remove(op);
                LoadLevel(op.sceneName);
                op.progress = 1f;
                op.isDone = true;
            }
        }

        internal static void Reset()
        {
            loading.Clear();
            targetFrameRate = -1;
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this dictionary and reach a file only through Save(path); Unity's
        /// PlayerPrefs keep values in platform storage on their own.
        /// </summary>
        static Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { object v; return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void DeleteAll() { values.Clear(); }

        /// <summary>Reads prefs saved by Save(path): one "key&lt;TAB&gt;int|float&lt;TAB&gt;value" a line.</summary>
        public static void Load(string path)
        {
            values.Clear();
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] p = line.Split('\t');
                if (p.Length != 3) continue;
                if (p[1] == "int") values[p[0]] = int.Parse(p[2], CultureInfo.InvariantCulture);
                else values[p[0]] = float.Parse(p[2], CultureInfo.InvariantCulture);
            }
        }

        public static void Save(string path)
        {
            File.WriteAllLines(path, values.OrderBy(kv => kv.Key, StringComparer.Ordinal).Select(kv =>
                kv.Key + "\t" + (kv.Value is int ? "int" : "float") + "\t" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
        }
    }

    public struct LayerMask
    {
        static List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        /// <summary>Each name gets its own layer, the user layers from 8 on, in the order first asked.</summary>
        public static int NameToLayer(string layerName)
        {
            // An unknown name is given a new layer here, while Unity returns -1 for a layer name
            // that is not defined.
            int index = names.IndexOf(layerName);
            if (index >= 0 && layerName != "") return index;
            if (names.Count >= 32) return -1;
            names.Add(layerName);
            return names.Count - 1;
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < names.Count ? names[layer] : "";
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always false in this stub; in Unity it is true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }
    }
}
