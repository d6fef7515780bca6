/*
 * Plays whole stages through the Game scene: boot to the title, press a stage button, pass the
 * opening when the save has not seen it, tap to start, run frames to the result, and use the
 * result window's buttons. Save state goes in through PlayerPrefs, inside the callback Play.Boot
 * runs after Engine.Reset and before the scene loads. It is read back through PlayerPrefs and
 * Game.Instance.MyGameData to check rankings and unlocks. Character positions are compared in
 * world space against the current stage's StartPos.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ellerix.Tests
{
    /// <summary>Issue 4: play a stage from the title to its result.</summary>
    public class PlayStageTests
    {
        const string G = "Game/GameScene(Clone)/";
        const string Result = G + "ResultUI(Clone)/Window/";
        /// <summary>
        /// Sets ellerix_op to 1, the value the first test shows is written once the opening has
        /// played.
        /// </summary>
        static readonly Action OpeningSeen = () => PlayerPrefs.SetInt("ellerix_op", 1);

        /// <summary>
        /// Reads Play.Scene on every access, so it follows whichever GameScene exists now.
        /// </summary>
        static Vector3 PlayerAt { get { return Play.Scene.GamePlayer.transform.position; } }

        /// <summary>
        /// Checks x and y within 0.5 each and ignores z.
        /// </summary>
        static void AssertAt(Vector3 expected)
        {
            Assert.Equal(expected.x, PlayerAt.x, 0.5f);
            Assert.Equal(expected.y, PlayerAt.y, 0.5f);
        }

        [Fact]
        public void OpeningPlaysToItsEndOnANewSaveAndATapSkipsItOnceSeen()
        {
            // A fresh save with no prefs set, so button 0 leads into the opening.
            GameScene scene = Play.Boot();
            Play.Click(G + "TitleUI(Clone)/StageSelect/ScrollRect/Content/StageButton(Clone)[0]");
            Play.Until(() => scene.State == GameScene.StateType.Opening);
            // On a new save the tap does not end the opening. It runs 120 to 200 frames and then
            // sets ellerix_op to 1.
            int frames = 0;
            Play.Tap();
            Play.Until(() => { frames++; return scene.State != GameScene.StateType.Opening; });
            Assert.InRange(frames, 120, 200);
            Assert.Equal(1, PlayerPrefs.GetInt("ellerix_op"));
            Play.Until(() => scene.State == GameScene.StateType.TapToStart);

            // With the flag already set, a single tap goes straight to FadeIn.
            scene = Play.Boot(OpeningSeen);
            Play.Click(G + "TitleUI(Clone)/StageSelect/ScrollRect/Content/StageButton(Clone)[0]");
            Play.Until(() => scene.State == GameScene.StateType.Opening);
            Play.Tap();
            Assert.Equal(GameScene.StateType.FadeIn, scene.State);
            Play.Until(() => scene.State == GameScene.StateType.TapToStart);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void WorldStartsWithTheCharacterAtTheStartAndTheTapStartsTheClock()
        {
            Play.Boot(OpeningSeen);
            Play.StartStage();
            // Before the tap, 120 frames leave the character at StartPos with GameTime at 0.
            Engine.RunFrames(120);
            AssertAt(WorldManager.Instance.NowStage.StartPos);
            Assert.Equal(0, TimeManager.Instance.GameTime);

            Play.Click(G + "GameUI(Clone)/TapToStart");
            Assert.False(Play.Find(G + "GameUI(Clone)/TapToStart").activeSelf);
            Engine.RunFrames(150);
            // 150 frames after the tap, GameTime must equal exactly 2.
            Assert.Equal(2, TimeManager.Instance.GameTime);
            Assert.True(PlayerAt.x > WorldManager.Instance.NowStage.StartPos.x + 64);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void CharacterTurnsAtAWallReachesTheGoalAndTheTimeIsShownSavedAndUnlocksTheNextStage()
        {
            GameScene scene = Play.Boot(OpeningSeen, "Wall");
            Play.StartStage();
            // wallFace is the wall's x minus 32. The furthest x reached must be no more than 64
            // short of it and must not pass it.
            float wallFace = WorldManager.Instance.NowStage.transform.Find("Wall").position.x - 32;
            float furthest = PlayerAt.x;
            int frames = 0;
            Play.Click(G + "GameUI(Clone)/TapToStart");
            // frames counts from the tap to the result while tracking the furthest x.
            Play.Until(() => { frames++; furthest = Math.Max(furthest, PlayerAt.x); return scene.State == GameScene.StateType.Result; });

            Assert.InRange(furthest, wallFace - 64, wallFace);
            Assert.Equal("00", Play.Find(Result + "Minutes").GetComponent<Text>().text);
            int seconds = int.Parse(Play.Find(Result + "Second").GetComponent<Text>().text);
            // Integer division bounds the shown seconds; for example, 250 frames allows 247/60 = 4
            // to 250/60 = 4.
            Assert.InRange(seconds, (frames - 3) / 60, frames / 60);
            // Rank slot 1 takes this time, and slot 2 holds TimeMax + 1.
            Assert.Equal(seconds, PlayerPrefs.GetFloat("ellerix_ranking_w0_s0_1"));
            Assert.Equal(TimeManager.Instance.TimeMax + 1, PlayerPrefs.GetFloat("ellerix_ranking_w0_s0_2"));
            Assert.True(Play.Find(Result + "NewRecord").activeSelf);
            // Stage 2 is unlocked both in the prefs and in the live game data.
            Assert.Equal(2, PlayerPrefs.GetInt("ellerix_unlock_stage"));
            Assert.Equal(2, Game.Instance.MyGameData.UnlockStage);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ResultNextScrollsToTheNextStageRetryRespawnsWithTheClockResetTitleReturns()
        {
            GameScene scene = Play.Boot(OpeningSeen);
            Play.StartStage();
            Play.PlayToResult();

            // The retry keeps stage 0 and respawns at StartPos. Thirty frames after the tap,
            // GameTime is still 0.
            Play.Click(Result + "RetryButton");
            Play.Until(() => scene.State == GameScene.StateType.TapToStart);
            Assert.Equal(0, WorldManager.Instance.StageCounter);
            AssertAt(WorldManager.Instance.NowStage.StartPos);
            Play.Click(G + "GameUI(Clone)/TapToStart");
            Engine.RunFrames(30);
            Assert.Equal(0, TimeManager.Instance.GameTime);
            Play.Until(() => scene.State == GameScene.StateType.Result);

            // Next moves to index 1, the same object as WorldList[0].StageList[1].
            Play.Click(Result + "NextButton");
            Play.Until(() => scene.State == GameScene.StateType.TapToStart);
            Assert.Equal(1, WorldManager.Instance.StageCounter);
            Assert.Same(WorldManager.Instance.WorldList[0].StageList[1], WorldManager.Instance.NowStage);
            // The character must reach the new StartPos within 120 frames, with the camera's x at
            // the stage's x plus 352.
            Play.Until(() => Mathf.Abs(PlayerAt.x - WorldManager.Instance.NowStage.StartPos.x) < 0.5f, 120);
            Assert.Equal(WorldManager.Instance.NowStage.transform.position.x + 352, Camera.main.transform.position.x, 0.5f);
            Play.PlayToResult();

            // Back on the title, the title UI is shown and the character is inactive.
            Play.Click(Result + "TitleButton");
            Play.Until(() => scene.State == GameScene.StateType.Title);
            Assert.True(Play.Find(G + "TitleUI(Clone)").activeSelf);
            Assert.False(scene.GamePlayer.gameObject.activeSelf);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void CharacterFallingOffTheFloorDiesAndTheStageFadesToARespawnAtTheStart()
        {
            GameScene scene = Play.Boot(OpeningSeen, "Gap");
            Play.StartStage();
            Vector3 start = WorldManager.Instance.NowStage.StartPos;
            Play.Click(G + "GameUI(Clone)/TapToStart");
            Play.Until(() => scene.GamePlayer.IsDead());
            // The death must happen below the stage's origin and more than 320 past it in x.
            Assert.True(PlayerAt.y < WorldManager.Instance.NowStage.transform.position.y, "died below the floor");
            Assert.True(PlayerAt.x > WorldManager.Instance.NowStage.transform.position.x + 320, "beyond the floor's end");
            // The respawn passes through FadeIn to TapToStart at the saved start, with the scale
            // back to one.
            Play.Until(() => scene.State == GameScene.StateType.FadeIn);
            Play.Until(() => scene.State == GameScene.StateType.TapToStart);
            AssertAt(start);
            Assert.Equal(Vector3.one, scene.GamePlayer.transform.localScale);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AnUnlockedSecondButtonPlaysStageTwoWithoutTheOpeningAndLockedStagesHaveNoButton()
        {
            GameScene scene = Play.Boot(() => PlayerPrefs.SetInt("ellerix_unlock_stage", 2));
            string content = G + "TitleUI(Clone)/StageSelect/ScrollRect/Content/";
            // With ellerix_unlock_stage at 2, button 1 is active and button 2 is not.
            Assert.True(Play.Find(content + "StageButton(Clone)[1]").activeSelf);
            Assert.False(Play.Find(content + "StageButton(Clone)[2]").activeSelf);

            bool opening = false;
            Play.Click(content + "StageButton(Clone)[1]");
            // opening records whether Opening occurred on any frame. It stays false even though
            // ellerix_op was never set here.
            Play.Until(() => { opening |= scene.State == GameScene.StateType.Opening; return scene.State == GameScene.StateType.TapToStart; });
            Assert.False(opening);
            Assert.Equal(1, WorldManager.Instance.StageCounter);
            Assert.Same(WorldManager.Instance.WorldList[0].StageList[1], WorldManager.Instance.NowStage);
            AssertAt(WorldManager.Instance.NowStage.StartPos);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AReplaySlowerThanTheBestRanksWithoutNewRecordDropsTheSlowestAndUnlocksNothing()
        {
            Play.Boot(() =>
            {
                OpeningSeen();
                PlayerPrefs.SetInt("ellerix_unlock_stage", 2);
                // Preset ranks 1, 1000 and 2000.
                PlayerPrefs.SetFloat("ellerix_ranking_w0_s0_1", 1);
                PlayerPrefs.SetFloat("ellerix_ranking_w0_s0_2", 1000);
                PlayerPrefs.SetFloat("ellerix_ranking_w0_s0_3", 2000);
            });
            Play.StartStage();
            Play.PlayToResult();

            float time = TimeManager.Instance.GameTime;
            // The run must take between 2 and 999, so it lands second.
            Assert.InRange(time, 2, 999);
            Assert.False(Play.Find(Result + "NewRecord").activeSelf);
            // The ranking becomes 1, time, 1000: the 2000 is dropped, both in the prefs and in
            // WorldRankList.
            Assert.Equal(new[] { 1, time, 1000 }, new[] { 1, 2, 3 }.Select(i => PlayerPrefs.GetFloat("ellerix_ranking_w0_s0_" + i)));
            Assert.Equal(new[] { 1, time, 1000 }, Game.Instance.MyGameData.WorldRankList[0].RankList[0].Scores);
            // The unlocks stay as they were: stage 2, and world reads 1.
            Assert.Equal(2, PlayerPrefs.GetInt("ellerix_unlock_stage"));
            Assert.Equal(1, PlayerPrefs.GetInt("ellerix_unlock_world"));
            Assert.Empty(Engine.Errors);
        }
    }
}
