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
        public static readonly string Assets = Loader.FindRoot();

        /// <summary>The test project's own files (Scenes/, Stages/).</summary>
        public static readonly string Own = Path.GetFullPath(Path.Combine(Assets, "..", "..", "tests", "ellerix.Tests"));

        /// <summary>
        /// A fresh engine with the given scene loaded (Game unless named); prefs set by the caller survive.
        /// An overlay (a folder under tests/ellerix.Tests/Stages) replaces placeholder files with a test's own.
        /// </summary>
        public static void Load(string scene = "Game", Action prefs = null, string overlay = null)
        {
            Engine.Reset();
            Loader.Root = Assets;
            Loader.Overlay = overlay == null ? null : Path.Combine(Own, "Stages", overlay);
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

        /// <summary>A tap with the mouse in the middle of the screen (the opening, the ending and the logos read it).</summary>
        public static void Tap()
        {
            Input.SetMouse(new Vector2(480, 320), true);
            Engine.RunFrame();
            Input.SetMouse(new Vector2(480, 320), false);
            Engine.RunFrame();
        }

        /// <summary>Boots with every world open and the opening seen, picks world n (1-4) on the title and taps to start its first stage.</summary>
        public static Player StartWorld(int world, string overlay = null)
        {
            Boot(() =>
            {
                PlayerPrefs.SetInt("ellerix_op", 1);
                PlayerPrefs.SetInt("ellerix_unlock_world", 4);
            }, overlay);
            for (int i = 1; i < world; i++) Flick(true);
            StartStage();
            Click("Game/GameScene(Clone)/GameUI(Clone)/TapToStart");
            Until(() => Scene.State == GameScene.StateType.PlayStage);
            return Scene.GamePlayer;
        }

        /// <summary>Finger 0 touches the game area at a stage's local x (screen x + 128) for a frame.</summary>
        public static void Touch(float x)
        {
            Input.SetTouch(TouchPhase.Began, new Vector2(x + 128, 300));
            Engine.RunFrame();
        }

        /// <summary>Touches at a stage's local x and lifts the finger a frame later: the selected god power is cast.</summary>
        public static void Cast(float x)
        {
            Touch(x);
            Input.SetTouch(TouchPhase.Ended, new Vector2(x + 128, 300));
            Engine.RunFrame();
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
