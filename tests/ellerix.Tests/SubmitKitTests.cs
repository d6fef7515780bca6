/*
 * Exercises the submit kit: the logo scene's sequence and its skip, the sprite button's press and
 * release, and the ping-pong GameTimer. The logo tests load the Logo scene and wait for each stage
 * with Play.Until, each wait given a limit. The button test feeds mouse positions through
 * Input.SetMouse and counts the OnTap messages with TapCounter.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace ellerix.Tests
{
    public class SubmitKitTests
    {
        /// <summary>Stands beside TwitterButton (whose OnTap is empty) to see the OnTap that GUI_Button sends.</summary>
        class TapCounter : MonoBehaviour
        {
            /// <summary>
            /// Goes up by one for each OnTap message the button sends to its GameObject.
            /// </summary>
            public int taps;
            void OnTap() { taps++; }
        }

        [Fact]
        public void LogosShowInTurnThenTheGameReplacesTheLogoSceneBehindTheFade()
        {
            Play.Load("Logo");
            SpriteRenderer logo = Play.Find("Logo").GetComponent<SpriteRenderer>();
            Engine.RunFrame();
            Assert.Equal("fennefen_logo", logo.sprite.name);
            // After one frame, the launch count in PlayerPrefs reads 1.
            Assert.Equal(1, PlayerPrefs.GetInt("submit_launch_key_count"));

            // The waits run in order: the second logo, then a Fade object, then its loading mark
            // turning, then the Game object appearing.
            Play.Until(() => logo.sprite.name == "tukuren_logo", 120);
            Play.Until(() => Object.FindObjectOfType<submit.Fade>() != null, 120);
            Transform mark = Object.FindObjectOfType<submit.Fade>().loadingObj.transform;
            Play.Until(() => mark.localRotation.eulerAngles.z != 0f, 30);
            Play.Until(() => Engine.Find("Game") != null, 60);
            // Unity's null check on a destroyed object returns true, so logo compares equal to
            // null once its object is gone, even though the reference is still held.
            Assert.True(logo == null, "the logo object outlived the scene change");
            Assert.True(mark != null, "the loading mark was destroyed with the logo scene");
            // The fade clone is removed in the end as well.
            Play.Until(() => Engine.Find("SUB_Fade(Clone)") == null, 60);
        }

        [Fact]
        public void ATapSkipsTheLogosToTheGame()
        {
            Play.Load("Logo");
            Engine.RunFrames(10);
            // A tap ten frames in, during the first logo, skips ahead. The game appears while the
            // sprite still shows the first logo.
            Play.Tap();

            SpriteRenderer logo = Play.Find("Logo").GetComponent<SpriteRenderer>();
            Play.Until(() => Engine.Find("Game") != null, 60);
            Assert.Equal("fennefen_logo", logo.sprite.name);
        }

        [Fact]
        public void SpriteButtonShrinksWhilePressedAndSendsOnTapOnlyWhenReleasedOverIt()
        {
            Play.Load(Path.Combine(Play.Own, "Scenes", "SpriteButton.json"));
            GameObject button = Play.Find("TwitterButton");
            TapCounter counter = button.AddComponent<TapCounter>();
            Engine.RunFrame();

            // The tap counts show that (580, 320) lies over the button and (100, 100) lies off it.
            // Pressing shrinks the button to 0.9 and releasing returns it to 1.
            Input.SetMouse(new Vector2(580, 320), true);
            Engine.RunFrame();
            Assert.Equal(0.9f, button.transform.localScale.x, 3);
            Input.SetMouse(new Vector2(580, 320), false);
            Engine.RunFrame();
            Assert.Equal(1f, button.transform.localScale.x, 3);
            Assert.Equal(1, counter.taps);

            Input.SetMouse(new Vector2(580, 320), true);
            Engine.RunFrame();
            // Releasing away from the button restores its scale but sends no OnTap, so taps stays
            // at 1.
            Input.SetMouse(new Vector2(100, 100), false);
            Engine.RunFrame();
            Assert.Equal(1f, button.transform.localScale.x, 3);
            Assert.Equal(1, counter.taps);
        }

        [Fact]
        public void PingPongTimerReportsTimeUpAtEachEndAndTurnsBack()
        {
            submit.GameTimer timer = new submit.GameTimer(1f, submit.GameTimer.TYPE.LOOP_PINGPONG);
            // Divided by Time.deltaTime so that each Update moves the rate by 0.6 of the 1 s
            // length. The rate goes to 0.6, then 1.2 is held at 1 with time up, then back down to
            // 0.4, then 0 with time up, then up again to 0.6.
            float step = 0.6f / Time.deltaTime;
            Assert.False(timer.Update(step));
            Assert.True(timer.Update(step));
            Assert.Equal(1f, timer.timeRate, 3);
            Assert.False(timer.Update(step));
            Assert.Equal(0.4f, timer.timeRate, 3);
            Assert.True(timer.Update(step));
            Assert.Equal(0f, timer.timeRate, 3);
            Assert.False(timer.Update(step));
            Assert.Equal(0.6f, timer.timeRate, 3);
        }
    }
}
