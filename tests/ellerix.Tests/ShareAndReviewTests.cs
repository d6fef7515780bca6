/*
 * Plays a stage to its result screen and checks the Twitter share message, the re-enable countdown
 * of the result buttons, and the review popup from the submit library. Prefs builds the boot
 * callback that sets the review state and launch count keys before the game reads them.
 * PopupUtility.LastTexts and TwitterUtility.LastMessage are static, so the tests that read them
 * clear them first. FramesUntilPopup runs frames until a popup records its texts and returns its
 * limit, 150, when none appears. The theory tests follow a saved answer into a second launch that
 * starts from the Logo scene.
 */
using System;
using submit;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ellerix.Tests
{
    public class ShareAndReviewTests
    {
        const string G = "Game/GameScene(Clone)/";
        const string Result = G + "ResultUI(Clone)/Window/";
        /// <summary>
        /// These are the submit library's keys for the saved review answer and the counted
        /// launches.
        /// </summary>
        const string StateKey = "submit_launch_key_state", CountKey = "submit_launch_key_count";

        /// <summary>Picks the title's stage button (1 = world 1's last stage) and plays it to its result.</summary>
        static GameScene Clear(int button)
        {
            // The null check covers a load from the Logo scene, where the Game scene may not exist
            // yet.
            Play.Until(() => Play.Scene != null && Play.Scene.State == GameScene.StateType.Title);
            Play.StartStage(button);
            Play.PlayToResult();
            return Play.Scene;
        }

        static int FramesUntilPopup(int limit = 150)
        {
            int frames = 0;
            // The loop runs at most limit frames, so a returned 150 means no popup appeared.
            for (; PopupUtility.LastTexts == null && frames < limit; frames++) Engine.RunFrame();
            return frames;
        }

        static Action Prefs(int state, int count, int unlockStage = 2)
        {
            return () =>
            {
                PlayerPrefs.SetInt("ellerix_op", 1);
                // The default of 2 unlocked stages is what gives the title a button 1 for
                // Clear(1).
                PlayerPrefs.SetInt("ellerix_unlock_stage", unlockStage);
                PlayerPrefs.SetInt(StateKey, state);
                PlayerPrefs.SetInt(CountKey, count);
            };
        }

        [Fact]
        public void TwitterSharesWorldStageAndTimeAndTheCountdownTurnsTheButtonsBackOnAfterTwoSeconds()
        {
            TwitterUtility.LastMessage = null;
            // Only one stage is unlocked here, and Clear(0) plays it.
            Play.Boot(Prefs(0, 0, 1));
            Clear(0);
            Engine.RunFrames(30);
            string label = Play.Find(Result + "WorldLabel/Text").GetComponent<Text>().text;
            // The expected time joins the Minutes and Second labels with the same unit characters
            // the message uses.
            string time = Play.Find(Result + "Minutes").GetComponent<Text>().text + "分" + Play.Find(Result + "Second").GetComponent<Text>().text + "秒";
            Assert.Equal("Ruins I", label);

            Play.Click(Result + "TwitterButton");
            Assert.Contains("【" + label + "】を" + time + "でクリア", TwitterUtility.LastMessage);
            Button[] buttons = Play.Find(G + "ResultUI(Clone)").GetComponentsInChildren<Button>();
            Assert.All(buttons, b => Assert.True(b.interactable));

            // Nothing turns the buttons off on a Twitter press; Retry does (it closes the window),
            // and the Twitter countdown turns them back on two seconds after the press.
            Play.Click(Result + "RetryButton");
            // No frames run between the two clicks, so 117 frames (just under 2 s at 60 frames a
            // second) still leave the buttons off, and 3 more frames reach 120 frames, which is 2
            // s.
            Engine.RunFrames(117);
            Assert.All(buttons, b => Assert.False(b.interactable));
            Engine.RunFrames(3);
            Assert.All(buttons, b => Assert.True(b.interactable));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AfterAWorldsLastStageTheReviewPopupOpensASecondLaterAndYesOpensTheStore()
        {
            PopupUtility.LastTexts = null;
            // Starting from Logo counts this launch, and with no saved ranking any time is a new
            // record, so both conditions for the first offer hold.
            Play.Load("Logo", Prefs(0, 0));
            GameScene scene = Clear(1);
            // The range of 58 to 62 frames is about one second at 60 frames a second.
            Assert.InRange(FramesUntilPopup(), 58, 62);
            Assert.Equal(new[] { UrlToReview.title, UrlToReview.mes, UrlToReview.yes, UrlToReview.late, UrlToReview.no_forever }, PopupUtility.LastTexts);

            // While the popup is open, the Title button does not leave the Result state.
            Play.Click(Result + "TitleButton");
            Engine.RunFrames(60);
            Assert.Equal(GameScene.StateType.Result, scene.State);

            string url = null;
            Action<string> opened = u => url = u;
            // The handler is removed in finally so a failed assert cannot leave it attached for
            // later tests.
            Application.URLOpened += opened;
            try
            {
                PopupUtility.Answer(PopupUtility.RESULT.YES);
                Engine.RunFrame();
            }
            finally
            {
                Application.URLOpened -= opened;
            }
            Assert.Equal(UrlToReview.url, url);
            // After the answer, the Title button works again.
            Play.Click(Result + "TitleButton");
            Play.Until(() => scene.State == GameScene.StateType.Title);
            Assert.Empty(Engine.Errors);
        }

        /// <summary>
        /// Each row gives the answer, the state it saves, and the count after the next launch: only
        /// later (state 1) counts that launch.
        /// </summary>
        [Theory]
        [InlineData(PopupUtility.RESULT.YES, 2, 0)]
        [InlineData(PopupUtility.RESULT.NO_LATE, 1, 1)]
        [InlineData(PopupUtility.RESULT.NO_FORVER, 2, 0)]
        public void AnAnswerIsSavedAndOnlyLaterIsOfferedAgainAfterTheNextLaunch(PopupUtility.RESULT answer, int state, int countAfterLaunch)
        {
            PopupUtility.LastTexts = null;
            // A launch is already counted, and Boot does not go through Logo, so the count stays
            // at 1 until the popup.
            Play.Boot(Prefs(0, 1));
            Clear(1);
            Assert.NotEqual(150, FramesUntilPopup());
            PopupUtility.Answer(answer);
            Engine.RunFrame();
            Assert.Equal(state, PlayerPrefs.GetInt(StateKey));
            // Any answer resets the launch count to 0.
            Assert.Equal(0, PlayerPrefs.GetInt(CountKey));
            Assert.Empty(Engine.Errors);

            // The next launch, with the prefs just saved, counts itself in the logo scene.
            PopupUtility.LastTexts = null;
            // The second launch starts from Logo with exactly the state just saved and a count of
            // 0.
            Play.Load("Logo", Prefs(state, 0));
            Engine.RunFrame();
            Assert.Equal(countAfterLaunch, PlayerPrefs.GetInt(CountKey));
            Clear(1);
            // Only the "later" answer brings the popup back on the next clear.
            Assert.Equal(answer == PopupUtility.RESULT.NO_LATE, FramesUntilPopup() < 150);
            Assert.Empty(Engine.Errors);
        }

        [Theory]
        [InlineData(0, 6000f)]
        [InlineData(1, 1f)]
        public void TheFirstOfferNeedsALaunchCountedAndANewRecord(int count, float best)
        {
            PopupUtility.LastTexts = null;
            // Each row fails one condition: count 0 with a slow best of 6000 s has no launch
            // counted, and count 1 with a best of 1 s makes no new record.
            Play.Boot(() => { Prefs(0, count)(); PlayerPrefs.SetFloat("ellerix_ranking_w0_s1_1", best); });
            Clear(1);
            Assert.Equal(150, FramesUntilPopup());
            // With no offer made, the count is left as it was set.
            Assert.Equal(count, PlayerPrefs.GetInt(CountKey));
            Assert.Empty(Engine.Errors);
        }
    }
}
