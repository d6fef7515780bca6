/*
 * Tests the god powers through the Game scene. Each test starts a world and either selects an
 * element with its button or keeps the default Earth. It then touches through Play.Touch,
 * Play.Cast or Input.SetTouch, and checks where the guide points, the cast objects and the
 * character end up. Positions are converted to stage-local points from the main camera's position,
 * so they hold only for the stage the camera shows. Every test ends by requiring Engine.Errors to
 * be empty.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace ellerix.Tests
{
    /// <summary>
    /// The god powers through the Game scene: the element's button, then a touch in the game area and its lift.
    /// A stage's local point (x, y) is the screen point (x + 128, y) while its camera is on it; the floor's top is y 64
    /// and the character starts at (64, 100) walking right at 96 a second.
    /// </summary>
    public class GodPowerTests
    {
        const string G = "Game/GameScene(Clone)/";
        /// <summary>
        /// Root path under which the guide points and the cast objects (Earth, Thunder, WindRect
        /// clones) are looked up.
        /// </summary>
        const string Power = G + "GodPower(Clone)/";

        /// <summary>The stage's local point of a world position (the stage the camera shows).</summary>
        static Vector2 Local(Vector3 world)
        {
            // Subtracts the camera position and adds 352 and 320. For example, with the camera at
            // (1000, 320), the world point (1320, 64) maps to (672, 64).
            Vector3 cam = Camera.main.transform.position;
            return new Vector2(world.x - cam.x + 352, world.y - cam.y + 320);
        }

        /// <summary>
        /// Fails through Play.Find when the path is missing.
        /// </summary>
        static Vector2 At(string path) { return Local(Play.Find(path).transform.position); }

        // ---- the jobs ----

        [Fact]
        public void AButtonSelectsAnOpenElementAndATouchShowsTheGridGuideWhoseLiftCastsOncePerCoolTime()
        {
            Play.StartWorld(1);
            // In world 1 the Wind button has no enabled Button, so the click is dropped; Earth
            // stays selected and its image stays gray.
            EventSystem.Click(Play.Find(G + "GameUI(Clone)/GodPower/Wind"));
            Engine.RunFrame();
            Assert.Equal("click Wind: dropped, no enabled Button", EventSystem.lastResult);
            Assert.Equal(GodPowerManager.ElementType.Earth, GodPowerManager.Instance.Type);
            Assert.Equal(Color.gray, Play.Find(G + "GameUI(Clone)/GodPower/Earth").GetComponent<Image>().color);

            // A touch at 650 puts both guide points at x 672, so the guide is placed on a grid
            // rather than at the raw touch.
            Play.Touch(650);
            Assert.Equal(new Vector2(672, 560), At(Power + "CreatePoint"));
            Assert.Equal(new Vector2(672, 64), At(Power + "PowerPoint"));
            // Screen x 778 is local 650. The lift creates the rock at the create point (672, 560).
            Input.SetTouch(TouchPhase.Ended, new Vector2(778, 300));
            Engine.RunFrame();
            Transform rock = Play.Find(Power + "Earth").transform;
            Assert.Equal(new Vector2(672, 560), Local(rock.position));

            // Within the cool time a touch shows no guide and its lift leaves the falling rock alone.
            Engine.RunFrames(30);
            // 30 frames after the first cast.
            Play.Touch(300);
            Assert.False(Play.Find(Power + "CreatePoint").activeSelf);
            Input.SetTouch(TouchPhase.Ended, new Vector2(428, 300));
            Engine.RunFrame();
            // The rock's x is unchanged, so the lift cast nothing.
            Assert.Equal(672, Local(rock.position).x);

            // 60 frames after the first cast, the same rock object moves to (288, 560): a cast at
            // 300 lands on 288.
            Engine.RunFrames(30);
            Play.Cast(300);
            Assert.Equal(new Vector2(288, 560), Local(rock.position));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void EarthRockFallsOnASlopeRollsDownAndStopsAtTheWall()
        {
            Play.StartWorld(1, "EarthSlope");
            Play.Cast(288);
            RockGimmick rock = Play.Find(Power + "Earth").GetComponent<RockGimmick>();
            // The rock must start rolling right while its y is between 96 and 160.
            Play.Until(() => rock.State == RockGimmick.StoneState.RollRight);
            Assert.InRange(Local(rock.transform.position).y, 96, 160);
            // The rock must stop within 600 frames, and the EarthPower on the same object must
            // agree.
            Play.Until(() => rock.State == RockGimmick.StoneState.Stay, 600);
            Assert.Equal(RockGimmick.StoneState.Stay, rock.GetComponent<EarthPower>().State);
            Vector2 end = Local(rock.transform.position);
            Engine.RunFrames(60);
            // The rest position must not change over 60 frames.
            Assert.Equal(end, Local(rock.transform.position));
            Assert.InRange(end.x, 704 - 40, 704 - 32);
            // x must be between 664 and 672, and y must equal 96 when rounded to one decimal
            // place.
            Assert.Equal(96, end.y, 1);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void WindLiftsTheCharacterUnderItWhichHoversAndDropsBackWhileTheWindBlows()
        {
            Player player = Play.StartWorld(2);
            Play.Click(G + "GameUI(Clone)/GodPower/Wind");
            Play.Cast(160);
            // A WindRect clone must appear within 10 frames of the cast.
            Play.Until(() => Engine.Find(Power + "WindRect(Clone)") != null, 10);
            float top = 0;
            bool blew = false;
            // Tracks the peak local y and whether any Wind existed. It stops once the peak has
            // passed 110 and the character is back below 105.
            Play.Until(() =>
            {
                top = Mathf.Max(top, Local(player.transform.position).y);
                blew |= Object.FindObjectsOfType<Wind>().Length > 0;
                return top > 110 && Local(player.transform.position).y < 105;
            });
            Assert.True(blew);
            Assert.InRange(top, 120, 184);
            Engine.RunFrames(30);
            // The character is back between y 100 and 105 after 30 more frames.
            Assert.InRange(Local(player.transform.position).y, 100, 105);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void WaterRainsAtTheCastPointAndTheCharacterInItTakesTheRainState()
        {
            Player player = Play.StartWorld(3, "Plain");
            Animator wing = player.transform.Find("Sprite/Wing").GetComponent<Animator>();
            Play.Click(G + "GameUI(Clone)/GodPower/Water");
            Play.Cast(160);
            Play.Until(() => Object.FindObjectsOfType<Rain>().Length > 0);
            // Every drop must fall within 32 of the cast point at 160.
            foreach (Rain drop in Object.FindObjectsOfType<Rain>()) Assert.InRange(Local(drop.transform.position).x, 128, 192);
            // The wing reaches Rain while the character is between x 100 and 200, then returns to
            // Idle.
            Play.Until(() => wing.currentState == "Rain");
            Assert.InRange(Local(player.transform.position).x, 100, 200);
            Play.Until(() => wing.currentState == "Idle");
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ThunderStunsTheCharacterItHitsForTheSetTimeThenItWalksOn()
        {
            Player player = Play.StartWorld(4, "Plain");
            GameObject numb = player.transform.Find("EffectFolder").GetChild(0).gameObject;
            Play.Click(G + "GameUI(Clone)/GodPower/Thunder");
            Play.Cast(96);
            // The stun effect must switch on within 2 frames of the cast.
            Play.Until(() => numb.activeSelf, 2);
            float x = player.transform.position.x;
            int still = 0;
            // Counts the frames the effect stays on, capped at 300, and requires x to stay fixed
            // on every one of them. The count must be 115 to 125.
            for (; numb.activeSelf && still < 300; still++)
            {
                Engine.RunFrame();
                Assert.Equal(x, player.transform.position.x);
            }
            Assert.InRange(still, 115, 125);
            Engine.RunFrames(10);
            // Within 10 frames the character is moving again.
            Assert.True(player.transform.position.x > x + 10);
            Assert.Equal(0f, player.transform.Find("Sprite").localPosition.x); // the shake is gone on the flat floor
            Assert.Empty(Engine.Errors);
        }

        // ---- the rules under them ----

        [Fact]
        public void ARestingRockTurnsTheCharacterAndAFallingOneCrushesIt()
        {
            Player player = Play.StartWorld(1);
            // Earth is still selected by default; the rock lands at 672.
            Play.Cast(672);
            RockGimmick rock = Play.Find(Power + "Earth").GetComponent<RockGimmick>();
            // The character turns left at the resting rock, somewhere between x 600 and 612.
            Play.Until(() => player.Direction.IsLeft);
            Assert.Equal(RockGimmick.StoneState.Stay, rock.State);
            Assert.InRange(Local(player.transform.position).x, 600, 612);

            // It walks back under a rock cast where it will be when the rock comes down.
            Play.Cast(Local(player.transform.position).x - 440);
            // The death must come while the rock is still in Fall.
            Play.Until(() => player.IsDead());
            Assert.Equal(RockGimmick.StoneState.Fall, rock.State);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ABoltCastOverABlockingRoofStrikesTheRoofAndSparesTheCharacterUnderIt()
        {
            Player player = Play.StartWorld(4, "ThunderRoof");
            Play.Click(G + "GameUI(Clone)/GodPower/Thunder");
            Play.Touch(96);
            // The power point stops at y 288 instead of the floor's 64.
            Assert.Equal(new Vector2(96, 288), At(Power + "PowerPoint"));
            // Screen x 224 is local 96. The bolt appears at (96, 288).
            Input.SetTouch(TouchPhase.Ended, new Vector2(224, 300));
            Engine.RunFrame();
            Assert.Equal(new Vector2(96, 288), At(Power + "Thunder"));
            float x = player.transform.position.x;
            Engine.RunFrames(30);
            // The character keeps walking, more than 40 in 30 frames, so the bolt did not stun it.
            Assert.True(player.transform.position.x > x + 40);
            Assert.Empty(Engine.Errors);
        }
    }
}
