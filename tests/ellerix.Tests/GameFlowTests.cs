/*
 * xUnit tests that boot the game through the Play helpers and drive it with clicks, pointer
 * presses, application pause and runs of frames. They then check the GameScene state, which UI
 * objects are active, the player's position, the clock, the time scale and what was saved to
 * PlayerPrefs. Each test starts with Play.Boot and ends by requiring Engine.Errors to be empty.
 * State is read back through singletons such as WorldManager.Instance, TimeManager.Instance and
 * Game.Instance and is not held in the class. Play.StartStage leaves the scene at TapToStart, and
 * PlayFor then clicks TapToStart to start play.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace ellerix.Tests
{
    /// <summary>Issue 5: pause, suspend, fast-forward, world clear, next world and the ending.</summary>
    public class GameFlowTests
    {
        /// <summary>
        /// These are slash-separated path prefixes into the spawned game scene and its pause and
        /// result windows. A child name is appended to form the paths given to Play.Find and
        /// Play.Click.
        /// </summary>
        const string G = "Game/GameScene(Clone)/";
        const string Pause = G + "PauseUI(Clone)/Window/";
        const string Result = G + "ResultUI(Clone)/Window/";
        /// <summary>
        /// Passed to Play.Boot to set the "ellerix_op" key to 1 before the game starts.
        /// GameSoundTests boots without it and meets the Opening state on starting the first stage.
        /// </summary>
        static readonly Action OpeningSeen = () => PlayerPrefs.SetInt("ellerix_op", 1);

        static GameScene Scene { get { return Play.Scene; } }
        /// <summary>
        /// This is the world position, so it includes every parent's offset, rotation and scale.
        /// Tests compare it before and after runs of frames.
        /// </summary>
        static Vector3 PlayerAt { get { return Scene.GamePlayer.transform.position; } }

        /// <summary>
        /// Expects the scene at TapToStart, as Play.StartStage leaves it. The click starts play and
        /// the frames then run it.
        /// </summary>
        static void PlayFor(int frames)
        {
            Play.Click(G + "GameUI(Clone)/TapToStart");
            Engine.RunFrames(frames);
        }

        /// <summary>
        /// True only when every Behaviour on every Pauser's object is disabled. With no Pauser
        /// objects at all it is also true, as All over an empty sequence always is.
        /// </summary>
        static bool AllPaused()
        {
            return UnityEngine.Object.FindObjectsOfType<Pauser>().All(p => p.GetComponents<Behaviour>().All(b => !b.enabled));
        }

        /// <summary>Flicks the title down once per world up to the given one, each time waiting for the scroll.</summary>
        static void FlickToWorld(int world)
        {
            // Flicks once per step from the current WorldCounter up to world, so going from 0 to 3
            // takes three flicks. The assert then fails if a flick did not move exactly one world,
            // or if the counter already stood past world, since no flick is made then.
            for (int i = WorldManager.Instance.WorldCounter; i < world; i++) Play.Flick(true);
            Assert.Equal(world, WorldManager.Instance.WorldCounter);
        }

        [Fact]
        public void PauseDuringPlayStopsTheClockFreezesEveryPauserAndResumeGoesOn()
        {
            Play.Boot(OpeningSeen);
            Play.StartStage();
            PlayFor(100);
            Play.Click(G + "GameUI(Clone)/PauseButton");
            Play.Until(() => Scene.State == GameScene.StateType.Pause);

            Assert.True(Play.Find(G + "PauseUI(Clone)").activeSelf);
            Assert.Equal(WorldManager.Instance.NowWorldName + " I", Play.Find(Pause + "StageLabel/Text").GetComponent<Text>().text);
            Assert.True(AllPaused());
            // Runs 120 frames while paused. Exact equality afterwards shows that the player did
            // not move and GameTime did not tick.
            Vector3 at = PlayerAt;
            int time = TimeManager.Instance.GameTime;
            Engine.RunFrames(120);
            Assert.Equal(at, PlayerAt);
            Assert.Equal(time, TimeManager.Instance.GameTime);

            Play.Click(Pause + "ResumeButton");
            Play.Until(() => Scene.State == GameScene.StateType.PlayStage);
            Assert.False(Play.Find(G + "PauseUI(Clone)").activeSelf);
            Assert.True(Scene.GamePlayer.enabled);
            Engine.RunFrames(90);
            // After resuming, 90 frames must carry the player more than 64 units to the right of
            // where it paused and advance GameTime by one or two. This shows that both movement
            // and the clock started again.
            Assert.True(PlayerAt.x > at.x + 64);
            Assert.InRange(TimeManager.Instance.GameTime, time + 1, time + 2);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void PauseRetryRespawnsAtTheStartPauseAtTapToStartReturnsToItAndPauseTitleReturnsToTheTitle()
        {
            Play.Boot(OpeningSeen);
            Play.StartStage();
            PlayFor(120);
            Play.Click(G + "GameUI(Clone)/PauseButton");
            Play.Until(() => Scene.State == GameScene.StateType.Pause);
            Play.Click(Pause + "RetryButton");
            Play.Until(() => Scene.State == GameScene.StateType.TapToStart);
            // Retry puts the player back at the stage's start x, within 0.5, and re-enables the
            // Pausers, so not everything is paused any more.
            Assert.Equal(WorldManager.Instance.NowStage.StartPos.x, PlayerAt.x, 0.5f);
            Assert.False(AllPaused());

            // Pausing at TapToStart and then resuming returns to TapToStart, not to PlayStage, and
            // the tap prompt is shown again.
            Play.Click(G + "GameUI(Clone)/PauseButton");
            Play.Until(() => Scene.State == GameScene.StateType.Pause);
            Play.Click(Pause + "ResumeButton");
            Play.Until(() => Scene.State == GameScene.StateType.TapToStart);
            Assert.True(Play.Find(G + "GameUI(Clone)/TapToStart").activeSelf);

            Play.Click(G + "GameUI(Clone)/PauseButton");
            Play.Until(() => Scene.State == GameScene.StateType.Pause);
            // The title button leaves pause for the Title state, hiding the pause window and
            // deactivating the player's object.
            Play.Click(Pause + "TitleButton");
            Play.Until(() => Scene.State == GameScene.StateType.Title);
            Assert.True(Play.Find(G + "TitleUI(Clone)").activeSelf);
            Assert.False(Play.Find(G + "PauseUI(Clone)").activeSelf);
            Assert.False(Scene.GamePlayer.gameObject.activeSelf);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SuspendDuringPlayPausesTheGameAndDoesNothingOnTheTitle()
        {
            Play.Boot(OpeningSeen);
            // On the title an application pause changes nothing: after 30 frames the state is
            // still Title and no pause window is shown.
            Engine.ApplicationPause(true);
            Engine.RunFrames(30);
            Assert.Equal(GameScene.StateType.Title, Scene.State);
            Assert.False(Play.Find(G + "PauseUI(Clone)").activeSelf);
            Engine.ApplicationPause(false);

            Play.StartStage();
            // At TapToStart a suspend keeps the state at TapToStart rather than pausing.
            Engine.ApplicationPause(true);
            Engine.RunFrames(30);
            Assert.Equal(GameScene.StateType.TapToStart, Scene.State);

            PlayFor(90);
            // During play the suspend switches to Pause at once, with no frame run in between.
            // Coming back from it does not resume: 120 frames later the clock and the player are
            // unchanged until ResumeButton is clicked.
            Engine.ApplicationPause(true);
            Assert.Equal(GameScene.StateType.Pause, Scene.State);
            Assert.True(Play.Find(G + "PauseUI(Clone)").activeSelf);
            int time = TimeManager.Instance.GameTime;
            Vector3 at = PlayerAt;
            Engine.ApplicationPause(false);
            Engine.RunFrames(120);
            Assert.Equal(time, TimeManager.Instance.GameTime);
            Assert.Equal(at, PlayerAt);
            Play.Click(Pause + "ResumeButton");
            Play.Until(() => Scene.State == GameScene.StateType.PlayStage);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void HoldingTheSpeedButtonRunsAtTheHighTimeScaleAndReleasingReturnsToNormal()
        {
            Play.Boot(OpeningSeen);
            Play.StartStage();
            // Ten frames of play come first. The distance covered over the next 30 normal frames
            // is then the baseline for the speed checks.
            PlayFor(10);
            float x = PlayerAt.x;
            Engine.RunFrames(30);
            float normal = PlayerAt.x - x;

            // Press only queues a pointer down, and the EventSystem fires the SpeedButton's
            // PointerDown EventTrigger in its own Update, so frames must run before TimeScale is
            // read. Release below queues the PointerUp the same way.
            EventSystem.Press(Play.Find(G + "GameUI(Clone)/SpeedButton"));
            Engine.RunFrames(2);
            Assert.Equal(2f, TimeManager.Instance.TimeScale);
            x = PlayerAt.x;
            Engine.RunFrames(30);
            // At TimeScale 2 the player must cover twice the baseline within 1 unit, for example
            // 60 ± 1 if the baseline was 30.
            Assert.Equal(2 * normal, PlayerAt.x - x, 1f);

            EventSystem.Release(Play.Find(G + "GameUI(Clone)/SpeedButton"));
            Engine.RunFrames(2);
            Assert.Equal(1f, TimeManager.Instance.TimeScale);
            x = PlayerAt.x;
            Engine.RunFrames(30);
            Assert.Equal(normal, PlayerAt.x - x, 1f);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AHeldSpeedIsDroppedWhenPlayResumesFromPause()
        {
            Play.Boot(OpeningSeen);
            Play.StartStage();
            PlayFor(10);
            // The press is never released. Pausing and resuming must still bring TimeScale back to
            // 1 one frame after play resumes.
            EventSystem.Press(Play.Find(G + "GameUI(Clone)/SpeedButton"));
            Play.Click(G + "GameUI(Clone)/PauseButton");
            Play.Until(() => Scene.State == GameScene.StateType.Pause);
            Play.Click(Pause + "ResumeButton");
            Play.Until(() => Scene.State == GameScene.StateType.PlayStage);
            Engine.RunFrame();
            Assert.Equal(1f, TimeManager.Instance.TimeScale);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AfterAWorldsLastStageTheCharacterMutatesOnTheClearStageAndTheNextWorldStarts()
        {
            Play.Boot(OpeningSeen);
            // MaxStage - 1 is the last stage's zero-based index, so that many UnlockNextStage
            // calls open it; five stages, for example, take four calls.
            int last = WorldManager.Instance.MaxStage - 1;
            for (int i = 0; i < last; i++) Game.Instance.MyGameData.UnlockNextStage();
            Play.StartStage(last);
            Play.PlayToResult();
            Assert.Equal("Next World", Play.Find(Result + "NextButton/Text").GetComponent<Text>().text);
            Assert.False(Play.Find(Result + "HeavenButton").activeSelf);
            // The saved unlocks count from 1 while WorldCounter and StageCounter count from 0.
            // Clearing the first world's last stage saves world 2, stage 1, which the counters
            // later show as 1 and 0.
            Assert.Equal(2, PlayerPrefs.GetInt("ellerix_unlock_world"));
            Assert.Equal(1, PlayerPrefs.GetInt("ellerix_unlock_stage"));

            // Body2 starts hidden and must be enabled and fully opaque after NextButton, while
            // Body1 ends hidden.
            SpriteRenderer nextBody = Scene.GamePlayer.transform.Find("Sprite/Body/Body2").GetComponent<SpriteRenderer>();
            Assert.False(nextBody.enabled);
            Play.Click(Result + "NextButton");
            Play.Until(() => nextBody.enabled && nextBody.color.a >= 1f);
            // While Body2 fades in, the world phase is StageClear, and an application pause leaves
            // the state at PlayStage instead of pausing.
            Assert.Equal(WorldManager.Phase.StageClear, WorldManager.Instance.WorldPhase);
            Engine.ApplicationPause(true);
            Assert.Equal(GameScene.StateType.PlayStage, Scene.State);
            Engine.ApplicationPause(false);
            Assert.False(Scene.GamePlayer.transform.Find("Sprite/Body/Body1").GetComponent<SpriteRenderer>().enabled);

            // Once the next world reaches TapToStart, these checks expect the first stage of the
            // second world and the player at its start. They also expect the second world's BGM in
            // place of the first's, and Wind open and usable while Water stays closed.
            Play.Until(() => Scene.State == GameScene.StateType.TapToStart);
            Assert.Equal(1, WorldManager.Instance.WorldCounter);
            Assert.Equal(0, WorldManager.Instance.StageCounter);
            Assert.Same(WorldManager.Instance.WorldList[1].StageList[0], WorldManager.Instance.NowStage);
            Assert.Equal(WorldManager.Instance.NowStage.StartPos.x, PlayerAt.x, 0.5f);
            Assert.True(Sound.Controller.IsPlaying(SoundFile.Get(WorldManager.Instance.WorldList[1].WorldBGM)));
            Assert.False(Sound.Controller.IsPlaying(SoundFile.Get(WorldManager.Instance.WorldList[0].WorldBGM)));
            Assert.True(GodPowerManager.Instance.IsOpenType(GodPowerManager.ElementType.Wind));
            Assert.False(GodPowerManager.Instance.IsOpenType(GodPowerManager.ElementType.Water));
            Assert.True(Play.Find(G + "GameUI(Clone)/GodPower/Wind").GetComponent<Button>().interactable);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheLastStageOffersHeavenTheEndingCannotBeSkippedFirstAndTheTitleThenShowsYou()
        {
            Play.Boot(OpeningSeen);
            Game.Instance.MyGameData.UnlockAllWorld();
            // Both indices are zero-based, so this plays the last stage of the last world. The
            // saved unlocks then equal MaxWorld and MaxStage.
            FlickToWorld(WorldManager.Instance.MaxWorld - 1);
            Play.StartStage(WorldManager.Instance.MaxStage - 1);
            Play.PlayToResult();
            Assert.True(Play.Find(Result + "HeavenButton").activeSelf);
            Assert.False(Play.Find(Result + "NextButton").activeSelf);
            Assert.Equal(WorldManager.Instance.MaxWorld, PlayerPrefs.GetInt("ellerix_unlock_world"));
            Assert.Equal(WorldManager.Instance.MaxStage, PlayerPrefs.GetInt("ellerix_unlock_stage"));

            Play.Click(Result + "HeavenButton");
            Play.Until(() => Scene.State == GameScene.StateType.Ending);
            // frames counts each time Until evaluates its condition. A count of 120 to 200 after
            // the tap shows that the tap did not cut the first ending short.
            int frames = 0;
            Play.Tap();
            Play.Until(() => { frames++; return Scene.State != GameScene.StateType.Ending; });
            Assert.InRange(frames, 120, 200);
            Play.Until(() => Scene.State == GameScene.StateType.Title);
            // After the ending the "ellerix_ed" key is 1, the world counter is back at 0 and the
            // title logo shows You instead of I.
            Assert.Equal(1, PlayerPrefs.GetInt("ellerix_ed"));
            Assert.Equal(0, WorldManager.Instance.WorldCounter);
            Assert.True(Play.Find(G + "TitleUI(Clone)/TitleLogo/You").activeSelf);
            Assert.False(Play.Find(G + "TitleUI(Clone)/TitleLogo/I").activeSelf);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void OnceSeenTheEndingIsSkippedByATapAndTheTitleShowsYouFromBoot()
        {
            // Presetting "ellerix_ed" to 1 makes the title show You straight after boot, and a tap
            // during the ending moves to FadeIn with no frame run.
            Play.Boot(() => { OpeningSeen(); PlayerPrefs.SetInt("ellerix_ed", 1); });
            Assert.True(Play.Find(G + "TitleUI(Clone)/TitleLogo/You").activeSelf);
            Game.Instance.MyGameData.UnlockAllWorld();
            FlickToWorld(WorldManager.Instance.MaxWorld - 1);
            Play.StartStage(WorldManager.Instance.MaxStage - 1);
            Play.PlayToResult();
            Play.Click(Result + "HeavenButton");
            Play.Until(() => Scene.State == GameScene.StateType.Ending);
            Play.Tap();
            Assert.Equal(GameScene.StateType.FadeIn, Scene.State);
            Play.Until(() => Scene.State == GameScene.StateType.Title);
            Assert.Empty(Engine.Errors);
        }
    }
}
