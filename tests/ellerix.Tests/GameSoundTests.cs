/*
 * xUnit tests that record the name of every clip an AudioSource starts. Through the Game scene and
 * the frame loop, they check which AudioSource under SoundManager is playing and at what volume.
 * The constructor subscribes to the static AudioSource.Started event and Dispose unsubscribes.
 * Since xUnit makes a new instance for each test, each test gets its own started list. The first
 * two tests follow BGM, effects and ambience through world choice, pause, result, retry and the
 * opening. The last one checks that every effect has a player under its group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace ellerix.Tests
{
    /// <summary>The game's sound and ambience, through the Game scene and the frame loop.</summary>
    public class GameSoundTests : IDisposable
    {
        const string G = "Game/GameScene(Clone)/";
        /// <summary>
        /// Holds clip names in the order they start. It is cleared before the opening so that only
        /// the opening's cues are compared.
        /// </summary>
        readonly List<string> started = new List<string>();

        public GameSoundTests()
        {
            AudioSource.Started += Heard;
        }

        public void Dispose()
        {
            // Without this the static event would keep calling the handler of a finished test,
            // adding to a list no test reads.
            AudioSource.Started -= Heard;
        }

        void Heard(AudioSource source, AudioClip clip)
        {
            started.Add(clip.name);
        }

        /// <summary>
        /// Finds a source by its path under SoundManager: BGM/ plus the clip name for music, and
        /// SE/ plus the group and file name for effects.
        /// </summary>
        static AudioSource Source(string path) { return Play.Find("SoundManager/" + path).GetComponent<AudioSource>(); }

        static void Until(GameScene.StateType state) { Play.Until(() => Play.Scene.State == state); }

        // ---- the jobs ----

        [Fact]
        public void EachWorldPlaysItsBgmWhichFadesOutOnPauseAndInGameEffectsAreSilentOnTheResult()
        {
            Play.Boot(() =>
            {
                // Unlocking world 2 lets one flick reach it. The opening is marked seen so that
                // the stage button goes straight to TapToStart.
                PlayerPrefs.SetInt("ellerix_unlock_world", 2);
                PlayerPrefs.SetInt("ellerix_op", 1);
            });
            AudioSource world1 = Source("BGM/m01_stage-site_silhouette_intro_loop_sus");
            AudioSource world2 = Source("BGM/m02_stage-jungle_silhouette_intro_loop_sus");
            Play.Flick(true);
            Play.Click(G + "TitleUI(Clone)/StageSelect/ScrollRect/Content/StageButton(Clone)[0]");
            Until(GameScene.StateType.TapToStart);
            Assert.True(world2.isPlaying);
            Assert.False(world1.isPlaying);

            Play.Click(G + "GameUI(Clone)/TapToStart");
            Until(GameScene.StateType.PlayStage);
            Play.Click(G + "GameUI(Clone)/PauseButton");
            Until(GameScene.StateType.Pause);
            // The BGM fades on pause: after 10 frames it still plays at a volume strictly between
            // 0 and 1, and 30 frames later it has stopped. Resuming starts it again.
            Engine.RunFrames(10);
            Assert.True(world2.isPlaying && world2.volume > 0f && world2.volume < 1f);
            Engine.RunFrames(30);
            Assert.False(world2.isPlaying);
            Play.Click(G + "PauseUI(Clone)/Window/ResumeButton");
            Until(GameScene.StateType.PlayStage);
            Assert.True(world2.isPlaying);

            // Play reaches Result with no input. There an in-game effect is played at volume 0,
            // while a UI effect stays at 1.
            Until(GameScene.StateType.Result);
            Sound.Play(SE.FX_WIND);
            Sound.Play(SE.UI_SELECT);
            Engine.RunFrame();
            Assert.Equal(0f, Source("SE/<godpower>/whoosh_m_wind_my_a_01").volume);
            Assert.Equal(1f, Source("SE/<ui>/ui_touch_select_my_e_01").volume);

            Play.Click(G + "ResultUI(Clone)/Window/RetryButton");
            Until(GameScene.StateType.TapToStart);
            Play.Click(G + "GameUI(Clone)/TapToStart");
            Until(GameScene.StateType.PlayStage);
            // After retry the muting is undone, and an in-game effect plays at full volume again.
            Sound.Play(SE.FX_RAIN);
            Engine.RunFrame();
            Assert.Equal(1f, Source("SE/<godpower>/fx_water_rain_my_a_01").volume);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void WorldAmbienceAndItsBirdsAndInsectsPlayAndStopForTheOpeningWhoseCuesPlayTheirSounds()
        {
            // Booting without the opening key sends the first stage button to the Opening state,
            // and the ambience stops during it.
            Play.Boot();
            AudioSource ambience = Source("SE/<env>/env_under_remains_my_a_01_lp");
            Assert.True(ambience.isPlaying);

            Play.Click(G + "TitleUI(Clone)/StageSelect/ScrollRect/Content/StageButton(Clone)[0]");
            Until(GameScene.StateType.Opening);
            Assert.False(ambience.isPlaying);
            started.Clear();
            Play.Until(() => Play.Scene.State != GameScene.StateType.Opening);
            // The opening's cues must start exactly these two clips, in this order.
            Assert.Equal(new[] { "impact_fall_ground_my_a_01", "impact_hit_s_metal_my_b_01" }, started);

            Until(GameScene.StateType.TapToStart);
            Assert.True(ambience.isPlaying);
            // A bird clip or an insect clip starting while waiting at TapToStart is enough.
            Play.Until(() => started.Contains("env_bird_chirp_my_a_01") || started.Contains("env_insect_chrip_my_a_01"), 6 * 60);

            Play.Click(G + "GameUI(Clone)/PauseButton");
            Until(GameScene.StateType.Pause);
            // Pause stops the ambience, and resuming to TapToStart restarts it.
            Assert.False(ambience.isPlaying);
            Play.Click(G + "PauseUI(Clone)/Window/ResumeButton");
            Until(GameScene.StateType.TapToStart);
            Assert.True(ambience.isPlaying);
            Assert.Empty(Engine.Errors);
        }

        // ---- the rules they rest on ----

        [Fact]
        public void EveryEffectTheGamePlaysHasAPlayerOfItsNameInItsGroup()
        {
            Play.Boot();
            // Each key is a folder under SE. Every effect listed for it is played in turn, and its
            // player, named by SoundFile.Get, must then be playing.
            var groups = new Dictionary<string, SE[]>
            {
                { "<ui>", new[] { SE.UI_ENTER, SE.UI_SELECT, SE.FX_GOAL, SE.FX_STAGE_GOAL } },
                { "<gimmick>", new[] { SE.FIRE_OUT, SE.FIRE_UP, SE.METAL_WATER_HIT, SE.METAL_THUNDER_HIT, SE.METAL_ROCK_HIT,
                    SE.SEED_HIT, SE.SEED_GROW, SE.SEED_SWAY, SE.SEED_SMOKE, SE.IVY_FALL, SE.IVY_SHRINK, SE.SWITCH_ON, SE.SWITCH_OFF,
                    SE.TOGGLE_ON, SE.TOGGLE_OFF, SE.MOBILE_MOVE, SE.CANNON_VACUUM, SE.CANNON_SWING, SE.CANNON_SHOT, SE.CANNON_SHOT_BLOCKED } },
                { "<godpower>", new[] { SE.FX_RAIN, SE.FX_THUNDER, SE.FX_WIND, SE.FX_ROCK, SE.FX_ROCK_BREAK, SE.FX_ROCK_WALL } },
                { "<pl>", new[] { SE.PLAYER_DEATH, SE.PLAYER_NUMB, SE.PLAYER_PURIFY } },
                { "<env>", new[] { SE.ENV_WORLD_2, SE.ENV_WORLD_3, SE.ENV_WORLD_4, SE.ENV_BIRD_1, SE.ENV_BIRD_2, SE.ENV_BIRD_3, SE.ENV_BIRD_4,
                    SE.ENV_INSECT_1, SE.ENV_INSECT_2, SE.ENV_INSECT_3, SE.ENV_INSECT_4 } },
                { "<op>", new[] { SE.OP_FALL, SE.OP_HIT_METAL } },
            };
            foreach (KeyValuePair<string, SE[]> group in groups)
            {
                foreach (SE se in group.Value)
                {
                    Sound.Play(se);
                    // The effect's name is the failure message, so a wrong group or file name
                    // points straight at the effect.
                    Assert.True(Source("SE/" + group.Key + "/" + SoundFile.Get(se)).isPlaying, se.ToString());
                }
            }
            Assert.Empty(Engine.Errors);
        }
    }
}
