/*
 * Boots the whole game to its title screen and checks the letterbox, the stage select, the logos
 * and how far flicks scroll. Title is the hierarchy path under which the title UI objects are
 * found.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ellerix.Tests
{
    public class TitleTests
    {
        const string Title = "Game/GameScene(Clone)/TitleUI(Clone)/";

        [Fact]
        public void TheGameBootsToItsTitleLetterboxedWithOneStageAndTheFirstLogo()
        {
            // The boot runs on a screen 1136 wide, and finally sets the width back to 960 so later
            // tests get 960 even if the boot throws.
            Screen.width = 1136;
            try
            {
                Play.Boot();
            }
            finally
            {
                Screen.width = 960;
            }
            Assert.Equal(GameScene.StateType.Title, Play.Scene.State);
            Rect rect = Camera.main.rect;
            // The expected viewport width is 640 / 1136 × 960 / 640 = 960 / 1136 ≈ 0.845, centred
            // so that x ≈ 0.077.
            Assert.Equal(640f / 1136f * 960f / 640f, rect.width, 3);
            Assert.Equal((1 - rect.width) / 2, rect.x, 3);

            StageButton[] buttons = Play.Find(Title + "StageSelect").GetComponentsInChildren<StageButton>();
            Assert.Single(buttons);
            Assert.Equal("I", buttons[0].GetComponentInChildren<Text>().text);
            Assert.True(Play.Find(Title + "TitleLogo/I").activeSelf);
            Assert.False(Play.Find(Title + "TitleLogo/You").activeSelf);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void FlicksScrollOnlyAsFarAsTheUnlockedWorlds()
        {
            Play.Boot();
            Play.Flick(true);
            Assert.Equal(0, WorldManager.Instance.WorldCounter);

            // The callback sets the unlock key to 2 before the boot. Flicks then move between
            // worlds 0 and 1 and stop at either end, whereas with no key set the first flick stays
            // at 0.
            Play.Boot(() => PlayerPrefs.SetInt("ellerix_unlock_world", 2));
            Play.Flick(true);
            Assert.Equal(1, WorldManager.Instance.WorldCounter);
            Play.Flick(true);
            Assert.Equal(1, WorldManager.Instance.WorldCounter);
            Play.Flick(false);
            Assert.Equal(0, WorldManager.Instance.WorldCounter);
            Play.Flick(false);
            Assert.Equal(0, WorldManager.Instance.WorldCounter);
            Assert.Empty(Engine.Errors);
        }
    }
}
