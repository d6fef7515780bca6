/*
 * Drives the Game scene from the title into its ranking, option and credit windows and checks what
 * each window shows and what it keeps across a restart. Each test boots the game, some with
 * PlayerPrefs written in the boot callback before the game reads them. It then clicks objects by
 * hierarchy path, waits for the scene's State to change, and asserts on labels, sprites, active
 * flags and sound group mutes. Each test ends by asserting that the engine logged no errors. Every
 * path is built from the G prefix, so one renamed clone breaks every lookup.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ellerix.Tests
{
    /// <summary>The title's ranking, option and credit screens, through the Game scene.</summary>
    public class ScreensTests
    {
        const string G = "Game/GameScene(Clone)/";
        const string Ranking = G + "RankingUI(Clone)/Window/";
        const string Option = G + "OptionUI(Clone)/Window/";

        static string Label(string path) { return Play.Find(path).GetComponent<Text>().text; }

        /// <summary>A ranking row as the window shows it: "crown min:sec".</summary>
        static string Row(int i)
        {
            // Rows are addressed by the index in brackets after the clone name, 0 being the top
            // row.
            string row = Ranking + "Rank(Clone)[" + i + "]/";
            // A row reads as the crown sprite's name followed by the minute and second labels,
            // which is the form the expected strings in the tests take.
            return Play.Find(row + "ID").GetComponent<Image>().sprite.name + " " + Label(row + "Min") + ":" + Label(row + "Sec");
        }

        static bool Active(string path) { return Play.Find(path).activeInHierarchy; }

        static void OpenFromTitle(string button, GameScene.StateType state)
        {
            Play.Click(G + "TitleUI(Clone)/" + button);
            Play.Until(() => Play.Scene.State == state);
            Engine.RunFrames(20); // the window drops in
        }

        static void Close(string button)
        {
            Play.Click(button);
            // Close returns only once the scene is back at Title, so the next OpenFromTitle starts
            // from the title screen.
            Play.Until(() => Play.Scene.State == GameScene.StateType.Title);
        }

        // ---- the jobs ----

        [Fact]
        public void RankingShowsSavedTimesInOrderWithCrownsPagesTheStagesAndClosesToTheTitle()
        {
            Play.Boot(() =>
            {
                // Two stages are unlocked, so in Ruins the Next button stops at Ruins II.
                PlayerPrefs.SetInt("ellerix_unlock_stage", 2);
                // The times are saved out of order, and the window sorts them ascending: 65.5 s
                // shows as 01:05 and 125.7 s as 02:05, so seconds are cut off and not rounded.
                PlayerPrefs.SetFloat("ellerix_ranking_w0_s0_1", 125.7f);
                PlayerPrefs.SetFloat("ellerix_ranking_w0_s0_2", 65.5f);
                PlayerPrefs.SetFloat("ellerix_ranking_w0_s1_1", 7f);
            });
            OpenFromTitle("RankingButton", GameScene.StateType.Ranking);

            Assert.Equal("Ruins I", Label(Ranking + "WorldLabel/Text"));
            // Three rows are always shown, one per crown, and the slot with no saved time reads
            // "--:--".
            Assert.Equal(new[] { "crown_1 01:05", "crown_2 02:05", "crown_3 --:--" }, new[] { Row(0), Row(1), Row(2) });
            Assert.True(Active(Ranking + "Next"));
            // Prev is hidden on the first stage and Next on the last reachable one.
            Assert.False(Active(Ranking + "Prev"));

            Play.Click(Ranking + "Next");
            Assert.Equal("Ruins II", Label(Ranking + "WorldLabel/Text"));
            Assert.Equal(new[] { "crown_1 00:07", "crown_2 --:--", "crown_3 --:--" }, new[] { Row(0), Row(1), Row(2) });
            Assert.False(Active(Ranking + "Next"));
            Play.Click(Ranking + "Prev");
            // Going back restores the first stage's times rather than keeping the second stage's.
            Assert.Equal("crown_1 01:05", Row(0));

            Close(Ranking + "CloseButton");
            Assert.False(Active(G + "RankingUI(Clone)"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void MutedBgmAndSeAreSavedAndStayMutedAfterARestart()
        {
            Play.Boot();
            OpenFromTitle("OptionButton", GameScene.StateType.Option);
            Assert.Equal("bgm_on", Play.Find(Option + "BGMButton/Icon").GetComponent<Image>().sprite.name);

            // Each click toggles its group's mute, so the second SE click below turns SE back on
            // while BGM stays muted.
            Play.Click(Option + "BGMButton");
            Play.Click(Option + "SEButton");
            Assert.True(Sound.Controller.GetSoundGroup("BGM").Mute);
            Assert.True(Sound.Controller.GetSoundGroup("SE").Mute);
            Assert.Equal("bgm_off", Play.Find(Option + "BGMButton/Icon").GetComponent<Image>().sprite.name);
            Play.Click(Option + "SEButton");
            Assert.False(Sound.Controller.GetSoundGroup("SE").Mute);
            Assert.Equal("se_on", Play.Find(Option + "SEButton/Icon").GetComponent<Image>().sprite.name);
            Close(Option + "CloseButton");

            // Saving PlayerPrefs to a temp file and loading it in the next boot's callback acts as
            // a restart that keeps only the saved prefs.
            string file = Path.GetTempFileName();
            PlayerPrefs.Save(file);
            Play.Boot(() => PlayerPrefs.Load(file));
            File.Delete(file);
            // The mutes come back at boot, before the option window is opened again.
            Assert.True(Sound.Controller.GetSoundGroup("BGM").Mute);
            Assert.False(Sound.Controller.GetSoundGroup("SE").Mute);
            OpenFromTitle("OptionButton", GameScene.StateType.Option);
            Assert.Equal("bgm_off", Play.Find(Option + "BGMButton/Icon").GetComponent<Image>().sprite.name);
            Assert.Equal("se_on", Play.Find(Option + "SEButton/Icon").GetComponent<Image>().sprite.name);

            Play.Click(Option + "BGMButton");
            Assert.False(Sound.Controller.GetSoundGroup("BGM").Mute);
            // The BGM setting is stored as a float under ellerix_bgm, which reads 1 after
            // unmuting.
            Assert.Equal(1f, PlayerPrefs.GetFloat("ellerix_bgm"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void CreditsOpenFromTheOptionsAndCloseBackToThem()
        {
            Play.Boot();
            OpenFromTitle("OptionButton", GameScene.StateType.Option);

            Play.Click(Option + "CreditButton");
            Play.Until(() => Play.Scene.State == GameScene.StateType.Credit);
            // The credit window replaces the option window rather than opening on top of it.
            Assert.False(Active(G + "OptionUI(Clone)"));
            Assert.True(Active(G + "CreditUI(Clone)"));

            Play.Click(G + "CreditUI(Clone)/Window/CloseButton");
            Play.Until(() => Play.Scene.State == GameScene.StateType.Option);
            Assert.False(Active(G + "CreditUI(Clone)"));
            // The option window must be open again through WindowUI, not merely active.
            Assert.True(Play.Find(G + "OptionUI(Clone)/Window").GetComponent<WindowUI>().IsOpen);

            Close(Option + "CloseButton");
            Assert.False(Active(G + "OptionUI(Clone)"));
            Assert.Empty(Engine.Errors);
        }

        // ---- the rules they rest on ----

        [Fact]
        public void RankingFollowsTheTitlesWorldAndOnlyTheLastUnlockedWorldStopsAtItsUnlockedStage()
        {
            // Two worlds are unlocked and no stage key is set.
            Play.Boot(() => PlayerPrefs.SetInt("ellerix_unlock_world", 2));

            // Flicking on the title moves to the second world, and the ranking then opens on that
            // world's first stage.
            Play.Flick(true);
            OpenFromTitle("RankingButton", GameScene.StateType.Ranking);
            Assert.Equal("Jungle I", Label(Ranking + "WorldLabel/Text"));
            // Jungle is the last unlocked world and has no unlocked stage beyond I, so Next is
            // hidden at once.
            Assert.False(Active(Ranking + "Next"));
            Close(Ranking + "CloseButton");

            Play.Flick(false);
            OpenFromTitle("RankingButton", GameScene.StateType.Ranking);
            Assert.Equal("Ruins I", Label(Ranking + "WorldLabel/Text"));
            // Ruins is not the last unlocked world, so it pages past the unset stage key and stops
            // only at Ruins II.
            Play.Click(Ranking + "Next");
            Assert.Equal("Ruins II", Label(Ranking + "WorldLabel/Text"));
            Assert.False(Active(Ranking + "Next"));
            Assert.Empty(Engine.Errors);
        }
    }
}
