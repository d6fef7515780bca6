using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace ellerix.Tests
{
    /// <summary>Runs the game as the host does: the Game scene from the placeholders, input, frames.</summary>
    static class Play
    {
        public static readonly string Assets = FindAssets();

        static string FindAssets()
        {
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                string assets = Path.Combine(d.FullName, "src", "Assets");
                if (Directory.Exists(assets)) return assets;
            }
            throw new DirectoryNotFoundException("src/Assets");
        }

        /// <summary>
        /// A fresh engine with the given scene loaded (Game unless named); prefs set by the caller survive.
        /// An overlay (a folder under tests/ellerix.Tests/Stages) replaces placeholder files with a test's own.
        /// </summary>
        public static void Load(string scene = "Game", Action prefs = null, string overlay = null)
        {
            Engine.Reset();
            Loader.Root = Assets;
            Loader.Overlay = overlay == null ? null : Path.Combine(Assets, "..", "..", "tests", "ellerix.Tests", "Stages", overlay);
            if (prefs != null) prefs();
            Application.LoadLevel(scene);
        }

        /// <summary>Boots the Game scene to its title.</summary>
        public static GameScene Boot(Action prefs = null, string overlay = null)
        {
            Load("Game", prefs, overlay);
            Until(() => Scene != null && Scene.State == GameScene.StateType.Title);
            return Scene;
        }

        public static GameScene Scene { get { return UnityEngine.Object.FindObjectOfType<GameScene>(); } }

        /// <summary>Runs frames until the condition holds; fails after the limit.</summary>
        public static void Until(Func<bool> done, int limit = 3000)
        {
            for (int i = 0; i < limit; i++)
            {
                if (done()) return;
                Engine.RunFrame();
            }
            Assert.Fail("condition not met in " + limit + " frames; errors: " + string.Join("\n", Engine.Errors));
        }

        public static GameObject Find(string path)
        {
            GameObject go = Engine.Find(path);
            Assert.True(go != null, "no object " + path);
            return go;
        }

        public static void Click(string path)
        {
            EventSystem.Click(Find(path));
            Engine.RunFrame();
            Assert.EndsWith("taken", EventSystem.lastResult);
        }

        /// <summary>A flick on the title: down goes to the next world, up to the one before.</summary>
        public static void Flick(bool down)
        {
            Input.SetMouse(new Vector2(480, down ? 400 : 200), true);
            Engine.RunFrame();
            Input.SetMouse(new Vector2(480, down ? 200 : 400), false);
            Engine.RunFrames(2); // the title reads the flick a frame later
            Until(() => !Game.Instance.ScrollCam.IsScrolling);
        }

        /// <summary>Clicks the title's i-th stage button and runs until the tap-to-start prompt (through any opening).</summary>
        public static void StartStage(int button = 0)
        {
            Click("Game/GameScene(Clone)/TitleUI(Clone)/StageSelect/ScrollRect/Content/StageButton(Clone)[" + button + "]");
            Until(() => Scene.State == GameScene.StateType.TapToStart);
        }

        /// <summary>Taps to start and runs the current stage until its result shows.</summary>
        public static void PlayToResult()
        {
            Click("Game/GameScene(Clone)/GameUI(Clone)/TapToStart");
            Until(() => Scene.State == GameScene.StateType.Result);
        }
    }
}
