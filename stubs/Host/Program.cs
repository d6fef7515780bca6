// The start: a console stand-in for the Unity player. It loads a scene from the placeholder
// assets, runs the frame loop, turns typed commands into input, and prints what a user would
// notice that a console cannot show: sounds, URLs, tweets, popups and errors.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Program
{
    static Vector2 finger;

    static int Main(string[] args)
    {
        string scene = "Game", prefs = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[++i];
            else if (args[i] == "--platform" && i + 1 < args.Length) Application.platform = ParsePlatform(args[++i]);
            else if (args[i] == "--overlay" && i + 1 < args.Length) Loader.Overlay = Path.GetFullPath(args[++i]);
            else scene = args[i];
        }
        Console.OutputEncoding = Encoding.UTF8;
        Loader.Root = Loader.FindRoot();
        if (prefs != null) PlayerPrefs.Load(prefs);
        AudioSource.Started += (source, clip) => Console.WriteLine("sound " + clip.name + (source.mute ? " (muted)" : source.volume == 0 ? " (volume 0)" : ""));
        Application.URLOpened += url => Console.WriteLine("url " + url);
        TwitterUtility.Tweeted += message => Console.WriteLine("tweet " + message.Replace("\n", " / "));
        PopupUtility.Opened += texts => Console.WriteLine("popup " + string.Join(" | ", texts).Replace("\n", " / "));
        Engine.ErrorLogged += text => Console.WriteLine("error " + text);
        Application.LoadLevel(scene);

        string line;
        // Frames run only when a command asks for them ("frames", "click", "press", "release"), so
        // the scene stands still while the host waits for input, unlike the Unity player, whose
        // loop runs on its own.
        while ((line = Console.ReadLine()) != null)
        {
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) continue;
            if (w[0] == "quit") break;
            try
            {
                Run(w, line.Trim());
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("? " + line.Trim());
            }
        }
        if (prefs != null) PlayerPrefs.Save(prefs);
        return 0;
    }

    static void Run(string[] w, string line)
    {
        string rest = line.Substring(w[0].Length).Trim();
        switch (w[0])
        {
            case "frames":
                Engine.RunFrames(int.Parse(w[1]));
                break;
            case "click":
            case "press":
            case "release":
                GameObject target = Engine.Find(rest);
                if (target == null)
                {
                    Console.WriteLine("no object " + rest);
                    return;
                }
                if (w[0] == "click") EventSystem.Click(target);
                else if (w[0] == "press") EventSystem.Press(target);
                else EventSystem.Release(target);
                Engine.RunFrame();
                Console.WriteLine(EventSystem.lastResult);
                break;
            case "touch":
            case "move":
                finger = new Vector2(Number(w[1]), Number(w[2]));
                Input.SetTouch(w[0] == "touch" ? TouchPhase.Began : TouchPhase.Moved, finger);
                break;
            case "lift":
                Input.SetTouch(TouchPhase.Ended, finger);
                break;
            case "mouse":
                Input.SetMouse(new Vector2(Number(w[1]), Number(w[2])), w[3] == "down");
                break;
            case "suspend":
            case "wake":
                // Only OnApplicationPause is sent; later "frames" commands still run while
                // suspended, where a device runs no frames until the app wakes.
                Engine.ApplicationPause(w[0] == "suspend");
                break;
            case "popup":
                PopupUtility.Answer(w[1] == "yes" ? PopupUtility.RESULT.YES : w[1] == "late" ? PopupUtility.RESULT.NO_LATE : PopupUtility.RESULT.NO_FORVER);
                break;
            case "look":
                if (rest.Length == 0) LookScreen();
                else LookObject(rest);
                break;
            default:
                Console.WriteLine("? " + line);
                break;
        }
    }

    static float Number(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    static RuntimePlatform ParsePlatform(string name)
    {
        return name == "ios" ? RuntimePlatform.IPhonePlayer : name == "android" ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer;
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    static void LookScreen()
    {
        foreach (GameObject root in Engine.Roots())
        {
            foreach (Text text in root.GetComponentsInChildren<Text>())
            {
                if (text.enabled && text.text.Trim().Length > 0) Console.WriteLine("text   " + PathOf(text.transform) + ": " + text.text.Replace("\n", " / "));
            }
            foreach (Button button in root.GetComponentsInChildren<Button>())
            {
                Console.WriteLine("button " + PathOf(button.transform) + (button.interactable && button.enabled ? "" : " (off)"));
            }
        }
    }

    /// <summary>What a user would see of a component: its sprite and alpha, text or animation state.</summary>
    static string Detail(Component c)
    {
        SpriteRenderer sr = c as SpriteRenderer;
        Image image = c as Image;
        Text text = c as Text;
        Animator animator = c as Animator;
        if (sr != null) return ": " + (sr.sprite != null ? sr.sprite.name : "no sprite") + ", alpha " + sr.color.a.ToString("0.##", CultureInfo.InvariantCulture);
        if (image != null) return ": " + (image.sprite != null ? image.sprite.name : "no sprite") + ", alpha " + image.color.a.ToString("0.##", CultureInfo.InvariantCulture);
        if (text != null) return ": " + text.text.Replace("\n", " / ");
        if (animator != null) return ": " + animator.currentState;
        AudioSource audio = c as AudioSource;
        if (audio != null) return ": " + (audio.isPlaying ? "playing" : audio.time > 0 ? "paused" : "stopped") + ", volume " + audio.volume.ToString("0.##", CultureInfo.InvariantCulture);
        return "";
    }

    static void LookObject(string path)
    {
        GameObject go = Engine.Find(path);
        if (go == null)
        {
            Console.WriteLine("no object " + path);
            return;
        }
        Vector3 p = go.transform.position;
        Console.WriteLine(PathOf(go.transform) + " at (" + p.x.ToString("0.#", CultureInfo.InvariantCulture) + ", " + p.y.ToString("0.#", CultureInfo.InvariantCulture) + ")"
            + (go.activeInHierarchy ? " active" : go.activeSelf ? " inactive parent" : " inactive") + ", layer " + LayerMask.LayerToName(go.layer));
        Console.WriteLine("  rotation " + go.transform.eulerAngles.z.ToString("0.#", CultureInfo.InvariantCulture) + ", scale " + go.transform.localScale.x.ToString("0.##", CultureInfo.InvariantCulture));
        foreach (Component c in go.GetComponents<Component>())
        {
            Behaviour b = c as Behaviour;
            Console.WriteLine("  " + c.GetType().FullName + (b != null && !b.enabled ? " (disabled)" : "") + Detail(c));
        }
        foreach (Transform child in go.transform)
        {
            Console.WriteLine("  child " + child.name + (child.gameObject.activeSelf ? "" : " (inactive)"));
        }
    }
}
