/*
 * Drives the gimmicks and the enemy end to end. Each gameplay test boots the Game scene on a stage
 * overlay through Play.StartWorld, then advances frames with Play.Until or Engine.RunFrames.
 * Powers are cast through the element's UI button followed by a touch, and results are checked as
 * positions on the current stage in local coordinates. The private helpers share the path prefix G
 * and measure positions against WorldManager.Instance.NowStage. All but the last test end by
 * requiring Engine.Errors to be empty, so a logged engine error fails them even when the gameplay
 * checks pass. The last test builds a hierarchy by hand to check the component lookups directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace ellerix.Tests
{
    /// <summary>
    /// Issue 8: the gimmicks and the enemy on test-only stages. Each overlay (Stages/&lt;Name&gt;) replaces world 4's first
    /// stage (Stage/World4/Ivy), where every god power is open. A stage's local point (x, y) is the screen point
    /// (x + 128, y); the floor's top is y 64 and the character starts at (64, 100) walking right at 96 a second.
    /// </summary>
    public class GimmickTests
    {
        /// <summary>
        /// Play.Find resolves these paths through Engine.Find, so a renamed clone breaks every
        /// Click that uses this prefix.
        /// </summary>
        const string G = "Game/GameScene(Clone)/";

        /// <summary>
        /// Play.Click asserts that the click was taken, so the prompt has to be showing first.
        /// After a death or a retry the scene reaches TapToStart only some frames later.
        /// </summary>
        static void TapToStart()
        {
            Play.Until(() => Play.Scene.State == GameScene.StateType.TapToStart);
            Play.Click(G + "GameUI(Clone)/TapToStart");
        }

        /// <summary>Picks the element and casts it as the player does: a touch at a stage's local x, lifted a frame later.</summary>
        static void Cast(string element, float x)
        {
            // Play.Cast only sends the touch and its lift, so without this click the element
            // selected earlier would be cast.
            Play.Click(G + "GameUI(Clone)/GodPower/" + element);
            Play.Cast(x);
        }

        /// <summary>A position on the stage being played, in its local coordinates.</summary>
        static Vector3 Local(Component c)
        {
            // Measured against the stage being played now, so the expected values stay fixed
            // wherever that stage sits in the world.
            return c.transform.position - WorldManager.Instance.NowStage.transform.position;
        }

        /// <summary>
        /// Returns null when no active object of the type exists. The Ivy test relies on this to
        /// see the seed and the vine replace each other.
        /// </summary>
        static T Find<T>() where T : Object
        {
            return Object.FindObjectOfType<T>();
        }

        /// <summary>
        /// A tolerance of 0.01 absorbs float drift in rotations and moving positions; for example,
        /// an eulerAngles.z of 269.996 counts as 270.
        /// </summary>
        static bool Near(float a, float b)
        {
            return Mathf.Abs(a - b) < 0.01f;
        }

        // ---- the jobs ----

        [Fact]
        public void TheCharacterDiesOnTouchingSpikes()
        {
            Player player = Play.StartWorld(4, "Toge");
            Play.Until(() => player.IsDead());
            // The death point must lie between 352 - 32 - 24 - 4 = 292 and 352 - 32 = 320.
            Assert.InRange(Local(player).x, 352 - 32 - 24 - 4, 352 - 32);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void FireKillsOnTouchWindAndThunderFlareItAndWaterPutsItOutUntilTheRespawn()
        {
            Player player = Play.StartWorld(4, "Fire");
            // Captured before the death so that, after the retry, the same object can be checked
            // for reactivation.
            ParticleSystem flame = Find<FireGimmick>().GetComponentInChildren<ParticleSystem>();
            Play.Until(() => player.IsDead());
            // Same window as the spikes, shifted: 612 to 640.
            Assert.InRange(Local(player).x, 672 - 32 - 24 - 4, 672 - 32);

            TapToStart();
            Cast("Wind", 672);
            // Each flare is checked as startSize rising above 70 and then returning exactly to 70,
            // so the next cast starts only after the flare has settled.
            Play.Until(() => flame.startSize > 70);
            Play.Until(() => flame.startSize == 70);
            Cast("Thunder", 672);
            Play.Until(() => flame.startSize > 70);
            Play.Until(() => flame.startSize == 70);
            Cast("Water", 672);
            // The flame must be inactive within 120 frames of the water cast; the character then
            // walks on to the result alive.
            Play.Until(() => !flame.gameObject.activeSelf, 120);
            Play.Until(() => Play.Scene.State == GameScene.StateType.Result);
            Assert.False(player.IsDead());

            // The retry must bring back the flame that water put out by the time the next
            // tap-to-start is clicked.
            Play.Click(G + "ResultUI(Clone)/Window/RetryButton");
            TapToStart();
            Assert.True(flame.gameObject.activeInHierarchy);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void WaterGrowsTheSeedIntoAVineTheCharacterClimbsThunderShrinksItAndARollingRockTopplesIt()
        {
            Player player = Play.StartWorld(4, "Ivy");
            // Waits until the character passes local x 350 before casting at 416.
            Play.Until(() => Local(player).x > 350);
            Cast("Water", 416);
            IvyGimmick ivy = null;
            // ivy is assigned inside the condition, so the loop both waits for the vine and
            // captures it. The seed must be gone by then.
            Play.Until(() => (ivy = Find<IvyGimmick>()) != null && ivy.GimmickPhase == IvyGimmick.Phase.Growing, 60);
            Assert.Null(Find<SeedGimmick>());
            // Climbing shows as local y above 64 + 128 + 24 = 216, while x stays within 2 of the
            // cast point 416.
            Play.Until(() => Local(player).y > 64 + 128 + 24);
            Assert.Equal(416, Local(player).x, 2f);

            // Thunder is cast only once the vine is in Wait and the character has passed x 500.
            Play.Until(() => ivy.GimmickPhase == IvyGimmick.Phase.Wait && Local(player).x > 500);
            Cast("Thunder", 416);
            // Within 60 frames of the thunder the vine is gone and a seed exists again.
            Play.Until(() => Find<IvyGimmick>() == null && Find<SeedGimmick>() != null, 60);

            Engine.RunFrames(60);
            Cast("Water", 416);
            Play.Until(() => Find<IvyGimmick>() != null && ivy.GimmickPhase == IvyGimmick.Phase.Wait);
            // The rock is cast at 224, left of the vine at 416. The vine must reach Falling while
            // the EarthPower reports RollRight.
            Cast("Earth", 224);
            Play.Until(() => ivy.GimmickPhase == IvyGimmick.Phase.Falling);
            Assert.Equal(RockGimmick.StoneState.RollRight, Find<EarthPower>().State);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheCannonDrawsInAnEnemyAndTheCharacterSwingsAndFiresThem()
        {
            Player player = Play.StartWorld(4, "Cannon");
            CannonGimmick cannon = Find<CannonGimmick>();
            Enemy enemy = Find<Enemy>();
            // The first cycle takes the enemy: through Vacuum into Launch, where the enemy sits at
            // the cannon's x with a zero scale.
            Play.Until(() => cannon.GimmickPhase == CannonGimmick.Phase.Vacuum);
            Play.Until(() => cannon.GimmickPhase == CannonGimmick.Phase.Launch);
            Assert.Equal(Local(cannon).x, Local(enemy).x, 2f);
            Assert.Equal(Vector3.zero, enemy.transform.localScale);
            Play.Until(() => cannon.GimmickPhase == CannonGimmick.Phase.Cool);
            // At Cool the enemy is within 1 of 352 + 64 = 416, and 10 frames later it is past 456,
            // so it keeps flying right.
            Assert.Equal(352 + 64, Local(enemy).x, 1f);
            Engine.RunFrames(10);
            Assert.True(Local(enemy).x > 352 + 64 + 40);

            // The second cycle takes the character, which comes out within 1 of x 416 with its
            // scale back to one.
            Play.Until(() => cannon.GimmickPhase == CannonGimmick.Phase.Vacuum);
            Play.Until(() => cannon.GimmickPhase == CannonGimmick.Phase.Cool);
            Assert.Equal(352 + 64, Local(player).x, 1f);
            Assert.Equal(Vector3.one, player.transform.localScale);
            // frames counts condition checks from Cool to Result, which must be 40 to 70.
            int frames = 0;
            Play.Until(() => { frames++; return Play.Scene.State == GameScene.StateType.Result; });
            Assert.InRange(frames, 40, 70);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ARockInTheCannonsMouthBlocksTheShotAndTheCannonSwingsAgain()
        {
            Player player = Play.StartWorld(4, "CannonBlocked");
            // The rock is cast at 672 as soon as play starts.
            Cast("Earth", 672);
            CannonGimmick cannon = Find<CannonGimmick>();
            Play.Until(() => cannon.GimmickPhase == CannonGimmick.Phase.Launch);
            // After 180 more frames the cannon is still in Launch and the character is still held
            // at its x with a zero scale.
            Engine.RunFrames(180);
            Assert.Equal(CannonGimmick.Phase.Launch, cannon.GimmickPhase);
            Assert.Equal(Local(cannon).x, Local(player).x, 2f);
            Assert.Equal(Vector3.zero, player.transform.localScale);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SwitchesTurnTheBridgeAndMoveTheBlockToTheirTargetAndBack()
        {
            Player player = Play.StartWorld(4, "Switch");
            SwitchGimmick[] switches = Object.FindObjectsOfType<SwitchGimmick>();
            // The two switches are told apart by position, not by the order FindObjectsOfType
            // returns them in: the one left of local x 200 is the toggle, and the other is the
            // normal switch.
            SwitchGimmick toggle = Local(switches[0]).x < 200 ? switches[0] : switches[1];
            SwitchGimmick normal = toggle == switches[0] ? switches[1] : switches[0];
            Transform bridge = Find<BridgeGimmick>().transform.Find("Sprite/Bridge");
            Transform block = Find<NormalGround>().transform;

            // The toggle turns on, the bridge rotates to z 270, and IsTurning must clear within 5
            // frames after that.
            Play.Until(() => toggle.OnFlag);
            Play.Until(() => Near(bridge.eulerAngles.z, 270));
            Play.Until(() => !Find<BridgeGimmick>().IsTurning, 5);
            // Once the character is past x 256, thunder at 160 must turn the toggle off within 60
            // frames, and the bridge returns to 0.
            Play.Until(() => Local(player).x > 256);
            Cast("Thunder", 160);
            Play.Until(() => !toggle.OnFlag, 60);
            Play.Until(() => Near(bridge.eulerAngles.z, 0));

            // The normal switch moves the block from y 224 up to 224 + 128 = 352 while it is on,
            // and back down when it goes off.
            Play.Until(() => normal.OnFlag);
            Play.Until(() => Near(Local(block).y, 224 + 128));
            Play.Until(() => !normal.OnFlag);
            Play.Until(() => Near(Local(block).y, 224));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ARockOnANormalSwitchHoldsItWhileItStays()
        {
            Player player = Play.StartWorld(4, "Switch");
            // The rock is cast at 288 before the switches are looked up.
            Cast("Earth", 288);
            SwitchGimmick[] switches = Object.FindObjectsOfType<SwitchGimmick>();
            // Same position rule as the previous test, with the branches reversed to pick the
            // normal switch.
            SwitchGimmick normal = Local(switches[0]).x < 200 ? switches[1] : switches[0];
            // 120 frames after the character passes x 400, the switch is still on and the block
            // stays within 0.01 of 352.
            Play.Until(() => Local(player).x > 400 && normal.OnFlag);
            Engine.RunFrames(120);
            Assert.True(normal.OnFlag);
            Assert.Equal(224 + 128, Local(Find<NormalGround>()).y, 0.01f);

            // Pause, then retry from the pause window, and wait for the respawned stage's prompt.
            Play.Click(G + "GameUI(Clone)/PauseButton");
            Play.Until(() => Play.Scene.State == GameScene.StateType.Pause);
            Play.Click(G + "PauseUI(Clone)/Window/RetryButton");
            Play.Until(() => Play.Scene.State == GameScene.StateType.TapToStart);
            // containerList is private, so it is read by reflection. Each pool must have Count
            // equal to its Distinct().Count(), meaning no entry appears twice.
            var grounds = (List<GroundManager.GroundContainer>)typeof(GroundManager)
                .GetField("containerList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GroundManager.Instance);
            foreach (GroundManager.GroundContainer pool in grounds) Assert.Equal(pool.Pool.Count, pool.Pool.Distinct().Count()); // the retry put each block back once
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheHeavierPlateGoesDownAndTheOtherUp()
        {
            Player player = Play.StartWorld(4, "Balance");
            Transform plateA = Find<BalanceSetGimmick>().transform.Find("PlateA");
            Transform plateB = Find<BalanceSetGimmick>().transform.Find("PlateB");
            // At the start, plate A sits at 32 - 64 = -32 and plate B at 352 + 64 = 416.
            Play.Until(() => Near(Local(plateA).y, 32 - 64) && Near(Local(plateB).y, 352 + 64));
            // The cast waits until the character's local y drops below 64.
            Play.Until(() => Local(player).y < 64);
            Cast("Earth", 608);
            // The rock at 608 swaps the plates: B goes to 288 and A to 32. The character then
            // reaches the result.
            Play.Until(() => Near(Local(plateB).y, 352 - 64) && Near(Local(plateA).y, 32));
            Play.Until(() => Play.Scene.State == GameScene.StateType.Result);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheEnemyWalksIsStunnedByThunderCarriedByWindAndKillsTheCharacterOnTouch()
        {
            Player player = Play.StartWorld(4, "Enemy");
            Enemy enemy = Find<Enemy>();
            // After 30 frames the enemy is between 560 and 568.
            Engine.RunFrames(30);
            Assert.InRange(Local(enemy).x, 608 - 48, 608 - 40);
            // Thunder at 544. Thirty frames later the x is recorded, and it must be unchanged
            // after 60 more frames.
            Cast("Thunder", 544);
            Engine.RunFrames(30);
            float stunned = Local(enemy).x;
            Engine.RunFrames(60);
            Assert.Equal(stunned, Local(enemy).x);
            // The enemy then walks again, more than 16 left of where it was stunned.
            Play.Until(() => Local(enemy).x < stunned - 16);
            // Wind at 512 must lift the enemy above y 116.
            Cast("Wind", 512);
            Play.Until(() => Local(enemy).y > 100 + 16);
            // The character dies, the enemy does not, and their world distance must be 40 to 53.
            Play.Until(() => player.IsDead());
            Assert.False(enemy.IsDead());
            Assert.InRange(Vector3.Distance(enemy.transform.position, player.transform.position), 40, 53);
            Assert.Empty(Engine.Errors);
        }

        // ---- the rules under them ----

        [Fact]
        public void AGimmickOrGodPowerOnTheRootIsFoundAndAParentlessObjectWithoutOneGivesNone()
        {
            // Resets the engine so the objects built here are the only ones in the scene.
            Engine.Reset();
            GameObject root = new GameObject("Root");
            Gimmick gimmick = root.AddComponent<Gimmick>();
            BaseGodPower power = root.AddComponent<BaseGodPower>();
            GameObject mid = new GameObject("Mid");
            mid.transform.parent = root.transform;
            GameObject collider = new GameObject("Collider");
            collider.transform.parent = mid.transform;

            // Looked up from the middle child, the result must be the Gimmick on the root.
            Assert.Same(gimmick, gimmick.GetAttachGimmickComponent(mid));
            // The method is non-public on BaseObject, so it is invoked by reflection with gimmick
            // as the instance. From the grandchild it must return the root's power, and from a
            // parentless object that has none it must return null.
            MethodInfo godPowerOf = typeof(BaseObject).GetMethod("GetAttachGodPowerComponent", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.Same(power, godPowerOf.Invoke(gimmick, new object[] { collider }));
            Assert.Null(godPowerOf.Invoke(gimmick, new object[] { new GameObject("Loose") }));
        }
    }
}
