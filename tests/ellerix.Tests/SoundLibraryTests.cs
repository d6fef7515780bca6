/*
 * Exercises the sound library against a small scene: a SoundManager with BGM and SE groups and one
 * SoundPlayer object per clip. The tests cover play, pause, stop, fades, delays, loop points,
 * random and parallel players, the volume and mute layers, and the filters. SoundScene loads the
 * scene and runs one frame so Start has run, finds a player's AudioSource under its group, and its
 * Clear puts back the engine and the plugin statics. SoundLibraryTests calls Clear from Dispose,
 * which xUnit runs after every test, including failed ones. Timings are counted in frames of 1/60
 * s, so 30 frames are 0.5 s. The filter tests call OnAudioFilterRead directly with generated sines
 * and compare the RMS of the output with that of the input.
 */
using System;
using System.Linq;
using c05cmn;
using ellerix;
using UnityEngine;
using Xunit;

namespace ellerix.Tests
{
    /// <summary>The test scene Scenes/Sound.json: a SoundManager with BGM and SE groups, the platform objects.</summary>
    static class SoundScene
    {
        public const string Bgm = "m01_stage-site_silhouette_intro_loop_sus"; // BGM.STAGE01: intro 1 s, loop 2 s, clip 4 s; settings 0 fade out, 1 fades
        public const string Enter = "ui_touch_enter_my_l_01";                 // SE.UI_ENTER: 5 s; settings 0 plain, 1 delay, 2 fades, 3 delay + fade in
        public const string Rain = "fx_water_rain_my_a_01";                   // SE.FX_RAIN: random over pitch 1 and 2, 1 s
        public const string Push = "foley_prop_push_button_my_a_01";          // SE.SWITCH_ON: parallel, interval 0.25 s, 1 s
        public const string Block = "foley_movement_block_my_a_01";           // SE.MOBILE_MOVE: later preferred, fade 0.2 s, 1 s

        static readonly string ScenePath = System.IO.Path.Combine(Play.Own, "Scenes", "Sound.json");

        /// <summary>Loads the scene and runs its first frame (Start).</summary>
        public static void Load()
        {
            Play.Load(ScenePath);
            Engine.RunFrame();
        }

        public static SoundController C { get { return Sound.Controller; } }

        public static AudioSource Source(string name)
        {
            // Only the BGM clip lives under the BGM group, and every other name is looked up under
            // SE.
            string group = name == Bgm ? "BGM" : "SE";
            return Play.Find("SoundManager/" + group + "/" + name).GetComponent<AudioSource>();
        }

        /// <summary>The copies a parallel player made, by the name of its clip.</summary>
        public static AudioSource[] Copies(string clip)
        {
            // Copies are matched by the clip's own short name (such as "push"), not the player's
            // name, and only objects whose names end in "(Clone)" count, so the template is left
            // out.
            return UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.clip.name == clip && a.gameObject.name.EndsWith("(Clone)")).ToArray();
        }

        /// <summary>Ends the scene, puts back the plugin statics and the platform, then checks that no message threw.</summary>
        public static void Clear()
        {
            // The errors are copied before Engine.Reset and asserted last, so the statics are
            // always put back even when a message threw.
            string[] errors = Engine.Errors.ToArray();
            Engine.Reset();
            Application.platform = RuntimePlatform.LinuxPlayer;
            MusicPlayerInterface.HeadPhonePlugged = true;
            MusicPlayerInterface.OSVolume = 1f;
            MusicPlayerInterface.MusicPlaying = false;
            AndroidInterface.HasAudioFocus = false;
            AndroidInterface.JavaInstanceDeleted = false;
            Assert.Empty(errors);
        }
    }

    public class SoundLibraryTests : IDisposable
    {
        const float Heard = 0.4f; // an SE at full volume: SE group 0.8 × controller master 0.5

        static SoundController C { get { return SoundScene.C; } }

        public void Dispose()
        {
            SoundScene.Clear();
        }

        // ---- the jobs ----

        [Fact]
        public void PlayerFoundByNameOrHandlePlaysPausesResumesAndStops()
        {
            SoundScene.Load();
            AudioSource src = SoundScene.Source(SoundScene.Enter);

            // The handle names this one playing, and later calls can use either it or the player
            // name.
            SoundControllerBase.Handle h = C.Play(SoundScene.Enter);
            Engine.RunFrames(30);
            Assert.True(src.isPlaying);
            Assert.Equal(Heard, src.volume, 3);
            float at = src.time;

            C.Pause(h);
            Engine.RunFrames(30);
            Assert.False(src.isPlaying);
            Assert.True(C.IsPause(SoundScene.Enter));
            // While paused, the clip time stays exactly where it stopped.
            Assert.Equal(at, src.time, 4);

            C.Pause(SoundScene.Enter); // a second pause resumes, where it stopped
            Engine.RunFrames(1);
            Assert.True(src.isPlaying);
            // One frame after resuming, the time has moved by one frame, 1/60 s.
            Assert.Equal(at + 1f / 60f, src.time, 3);

            C.Stop(h);
            Assert.False(src.isPlaying);
            Assert.True(C.IsStop(SoundScene.Enter));
        }

        [Fact]
        public void FadesInOverItsTimeAndFadesOutToAStop()
        {
            SoundScene.Load();
            AudioSource src = SoundScene.Source(SoundScene.Enter);

            Sound.Play(SE.UI_ENTER, 2); // fade in 0.5 s
            Engine.RunFrames(1);
            Assert.True(src.isPlaying);
            // On the first frame of the fade-in the volume is still 0.
            Assert.Equal(0f, src.volume, 3);
            Engine.RunFrames(15);
            // After 15 more frames (0.25 s of the 0.5 s fade), the volume is about half of 0.4, so
            // near 0.2.
            Assert.InRange(src.volume, 0.1f, 0.3f);
            Engine.RunFrames(20);
            // At 36 frames, 0.6 s, the fade is over and the full 0.4 holds.
            Assert.Equal(Heard, src.volume, 3);

            Sound.StopByOrder(SE.UI_ENTER, 2); // fade out 0.5 s, then stop
            Engine.RunFrames(16);
            Assert.True(src.isPlaying);
            // After 16 frames, about 0.27 s into the 0.5 s fade-out, the volume is near 0.19 and
            // the clip still plays.
            Assert.InRange(src.volume, 0.1f, 0.3f);
            Engine.RunFrames(20);
            // At 36 frames, past 0.5 s, the fade has ended in a stop.
            Assert.False(src.isPlaying);
            Assert.True(C.IsStop(SoundScene.Enter));
        }

        [Fact]
        public void PlaysAfterItsDelay()
        {
            SoundScene.Load();
            AudioSource src = SoundScene.Source(SoundScene.Enter);

            Sound.Play(SE.UI_ENTER, 1); // delay 0.5 s
            Engine.RunFrames(28);
            // At 28 frames, 0.467 s, the 0.5 s delay has not run out.
            Assert.False(src.isPlaying);
            Engine.RunFrames(6);
            // At 34 frames, 0.567 s, it plays at full volume at once, since this setting has no
            // fade.
            Assert.True(src.isPlaying);
            Assert.Equal(Heard, src.volume, 3);
        }

        [Fact]
        public void IntroAndLoopClipLoopsFromItsLoopPoint()
        {
            SoundScene.Load();
            AudioSource src = SoundScene.Source(SoundScene.Bgm);

            Sound.Play(BGM.STAGE01);
            Engine.RunFrames(174); // 2.9 s: inside the loop, no jump yet
            Assert.Equal(2.9f, src.time, 2);
            Engine.RunFrames(12); // 3.1 s: past the loop end (3 s), back by one loop (2 s)
            Assert.Equal(1.1f, src.time, 2);
            for (int i = 0; i < 360; i++) // 6 more seconds, well past the clip's 4 s: it keeps looping after the intro
            {
                Engine.RunFrame();
                Assert.True(src.isPlaying);
                // The upper bound of 3.02 allows the one-frame overshoot (1/60, about 0.017 s)
                // past the 3 s loop end before the jump back.
                Assert.InRange(src.time, 1f, 3.02f);
            }
            Assert.True(C.IsPlaying(SoundScene.Bgm));
        }

        [Fact]
        public void RandomPlayerPicksAmongItsSettingsNeverTheSameTwiceInARow()
        {
            SoundScene.Load();
            AudioSource src = SoundScene.Source(SoundScene.Rain);

            float[] pitches = new float[6];
            for (int i = 0; i < pitches.Length; i++)
            {
                C.PlayByOrder(SoundScene.Rain); // by name alone: an order id would choose the setting
                Engine.RunFrames(1);
                Assert.True(src.isPlaying);
                pitches[i] = src.pitch;
                // Stopping before each play makes every PlayByOrder pick a setting anew.
                C.Stop(SoundScene.Rain);
            }
            Assert.Contains(1f, pitches);
            Assert.Contains(2f, pitches);
            // With two settings and no repeat allowed, the picks must alternate, which is why both
            // pitches appear.
            for (int i = 1; i < pitches.Length; i++) Assert.NotEqual(pitches[i - 1], pitches[i]);

            Play.Find("SoundManager/SE/" + SoundScene.Rain).GetComponent<SoundPlayer>().SettingList.RemoveAt(1);
            // Wait(5000) makes the run finish within 5 s or fail the assert, so a pick with one
            // setting left cannot hang the test run.
            Assert.True(System.Threading.Tasks.Task.Run(() => // one setting left: played twice, it can't pick another
            {
                C.PlayByOrder(SoundScene.Rain);
                C.Stop(SoundScene.Rain);
                C.PlayByOrder(SoundScene.Rain);
            }).Wait(5000));
        }

        [Fact]
        public void ParallelPlayerPlaysOverlappingCopiesButNotWithinItsInterval()
        {
            SoundScene.Load();

            var first = C.PlayByOrder(SoundScene.Push);
            Engine.RunFrames(1);
            Assert.NotNull(first);
            // A play inside the 0.25 s interval returns null instead of a handle.
            Assert.Null(C.PlayByOrder(SoundScene.Push)); // within 0.25 s
            Engine.RunFrames(15);
            // By now 16 frames, about 0.267 s, have passed, which is outside the 0.25 s interval.
            var second = C.PlayByOrder(SoundScene.Push);
            Engine.RunFrames(1);
            Assert.NotNull(second);
            // Different IDs mean the two plays run on different copies.
            Assert.NotEqual(first.ID, second.ID);

            AudioSource[] copies = SoundScene.Copies("push");
            Assert.Equal(2, copies.Length);
            Assert.All(copies, a => Assert.True(a.isPlaying));
            Assert.All(copies, a => Assert.Equal(Heard, a.volume, 3));
            Assert.False(SoundScene.Source(SoundScene.Push).isPlaying); // the template itself stays silent
        }

        [Fact]
        public void GroupControllerAndSystemMutesScaleWhatIsHeard()
        {
            SoundScene.Load();
            AudioSource se = SoundScene.Source(SoundScene.Enter);
            AudioSource bgm = SoundScene.Source(SoundScene.Bgm);
            Sound.Play(SE.UI_ENTER);
            Sound.Play(BGM.STAGE01);
            Engine.RunFrames(1);
            Assert.Equal(0.4f, se.volume, 3);  // player 1 × SE group 0.8 × master 0.5
            Assert.Equal(0.5f, bgm.volume, 3); // player 1 × BGM group 1 × master 0.5

            // The bass volume is a separate factor on top of the group's 0.8: 0.5 × 0.5 × 0.8 ×
            // 0.5 = 0.1.
            C.SetVolume(SoundScene.Enter, 0.5f);
            C.SetBassVolume("SE", 0.5f);
            Engine.RunFrames(1);
            Assert.Equal(0.1f, se.volume, 3);
            // BGM is untouched by SE settings.
            Assert.Equal(0.5f, bgm.volume, 3);

            Sound.MuteGroup(SEGroup.UI); // a group the scene does not have: nothing changes
            // The group mute zeroes SE only.
            C.MuteGroup("SE");
            Engine.RunFrames(1);
            Assert.Equal(0f, se.volume, 3);
            Assert.Equal(0.5f, bgm.volume, 3);
            C.UnmuteGroup("SE");

            C.SetBassSystemMute("BGM", true);
            Engine.RunFrames(1);
            // SE is back at 0.1 once its group is unmuted, while the BGM system mute zeroes BGM.
            Assert.Equal(0.1f, se.volume, 3);
            Assert.Equal(0f, bgm.volume, 3);
            C.SetBassSystemMute("BGM", false);

            C.Mute = true;
            Engine.RunFrames(1);
            Assert.Equal(0f, se.volume, 3);
            Assert.Equal(0f, bgm.volume, 3);
            C.Mute = false;

            C._SetAdminMute(true);
            Engine.RunFrames(1);
            Assert.Equal(0f, se.volume, 3);
            Assert.Equal(0f, bgm.volume, 3);
            C._SetAdminMute(false);
            Engine.RunFrames(1);
            Assert.Equal(0.1f, se.volume, 3);
            Assert.Equal(0.5f, bgm.volume, 3);
            // None of the mutes stopped playback: they only scaled the volume, and the earlier
            // volumes return.
            Assert.True(se.isPlaying && bgm.isPlaying);
        }

        // ---- the rules those jobs rest on ----

        [Fact]
        public void PauseDuringADelayHoldsTheRestOfTheDelay()
        {
            SoundScene.Load();
            AudioSource src = SoundScene.Source(SoundScene.Enter);

            Sound.Play(SE.UI_ENTER, 1); // delay 0.5 s
            // 15 frames are 0.25 s of the 0.5 s delay.
            Engine.RunFrames(15);
            C.Pause(SoundScene.Enter, 1);
            // While paused, 60 frames pass without the delay running out.
            Engine.RunFrames(60);
            Assert.False(src.isPlaying);
            Assert.True(C.IsPause(SoundScene.Enter));

            C.Resume(SoundScene.Enter, 1); // the delay goes on for its remaining 0.25 s
            Engine.RunFrames(1);
            Assert.False(src.isPlaying);
            Engine.RunFrames(10);
            // 11 frames after resuming, about 0.18 s, fewer than the 0.25 s left.
            Assert.False(src.isPlaying);
            Engine.RunFrames(10);
            // 21 frames, 0.35 s, are past the remaining 0.25 s.
            Assert.True(src.isPlaying);
            Assert.Equal(Heard, src.volume, 3);
        }

        [Fact]
        public void DelayedFadeInStartsSilentAfterTheDelay()
        {
            SoundScene.Load();
            AudioSource src = SoundScene.Source(SoundScene.Enter);

            Sound.Play(SE.UI_ENTER, 3); // delay 0.5 s, then fade in 0.5 s
            Engine.RunFrames(28);
            Assert.False(src.isPlaying);
            Engine.RunFrames(6);
            Assert.True(src.isPlaying);
            // At 34 frames, about 0.07 s into the 0.5 s fade, the volume is near 0.05.
            Assert.InRange(src.volume, 0f, 0.1f);
            Engine.RunFrames(31);
            // At 65 frames, about 1.08 s, the delay plus the fade are done.
            Assert.Equal(Heard, src.volume, 3);

            C.Stop(SoundScene.Enter); // again, after that fade-in has ended
            Sound.Play(SE.UI_ENTER, 3);
            // The replay starts its fade from silence again, not from the full volume the earlier
            // fade reached.
            Engine.RunFrames(34);
            Assert.True(src.isPlaying);
            Assert.InRange(src.volume, 0f, 0.1f);
        }

        [Fact]
        public void FadeOutToAStopByHandleTakesTheFirstSettingsTimeBeforeAnyOrder()
        {
            SoundScene.Load();
            AudioSource src = SoundScene.Source(SoundScene.Bgm);

            SoundControllerBase.Handle h = C.Play(SoundScene.Bgm); // no order id: setting 0 (fade out 0.5 s)
            Engine.RunFrames(10);
            C.FadeOutStop(h);
            Engine.RunFrames(16);
            Assert.True(src.isPlaying);
            // BGM starts at 0.5, so about 0.27 s into the 0.5 s fade it is near 0.23.
            Assert.InRange(src.volume, 0.1f, 0.4f);
            Engine.RunFrames(20);
            // At 36 frames the fade has ended in a stop, and the handle reports it.
            Assert.False(src.isPlaying);
            Assert.True(C.IsStop(h));
        }

        [Fact]
        public void PlainFadeOutHoldsSilenceWhilePlaying()
        {
            SoundScene.Load();
            AudioSource src = SoundScene.Source(SoundScene.Enter);

            Sound.Play(SE.UI_ENTER, 2);
            // 40 frames are past the 0.5 s fade-in, so the fade-out starts from full volume.
            Engine.RunFrames(40);
            C.FadeOut(SoundScene.Enter); // 0.5 s, the setting played
            Engine.RunFrames(16);
            Assert.InRange(src.volume, 0.1f, 0.3f);
            Engine.RunFrames(60);
            // FadeOut stays at 0 while still playing, unlike FadeOutStop, which ends in a stop.
            Assert.Equal(0f, src.volume, 3);
            Assert.True(src.isPlaying);
            Assert.True(C.IsPlaying(SoundScene.Enter));
        }

        [Fact]
        public void BgmPauseByOrderFadesOutThenPausesAndResumeFadesBackIn()
        {
            SoundScene.Load();
            AudioSource src = SoundScene.Source(SoundScene.Bgm);

            Sound.Play(BGM.STAGE01);
            Engine.RunFrames(30);
            Sound.Pause(BGM.STAGE01, 1); // fade out 0.5 s, then pause
            Engine.RunFrames(16);
            Assert.True(src.isPlaying);
            Assert.InRange(src.volume, 0.1f, 0.4f);
            Engine.RunFrames(20);
            Assert.False(src.isPlaying);
            Assert.True(C.IsPause(SoundScene.Bgm));
            float at = src.time;
            Engine.RunFrames(30);
            // The time does not move during 30 paused frames.
            Assert.Equal(at, src.time, 4);

            Sound.Resume(BGM.STAGE01, 1); // from where it was, fading in 0.5 s
            Engine.RunFrames(16);
            Assert.True(src.isPlaying);
            // Playback resumes from the paused time and is 16 frames further on.
            Assert.Equal(at + 16f / 60f, src.time, 2);
            Assert.InRange(src.volume, 0.1f, 0.4f);
            Engine.RunFrames(20);
            // The full BGM volume is 0.5: 1 × group 1 × master 0.5.
            Assert.Equal(0.5f, src.volume, 3);
        }

        [Fact]
        public void PlayerStopsAtTheClipsEndInPlayingTime()
        {
            SoundScene.Load();
            AudioSource src = SoundScene.Source(SoundScene.Enter);

            Sound.Play(SE.UI_ENTER);
            C.SetPitch(SoundScene.Enter, 2f); // 5 s of clip in 2.5 s
            // 145 frames are about 2.42 s, inside the 2.5 s the clip lasts at pitch 2.
            Engine.RunFrames(145);
            Assert.True(C.IsPlaying(SoundScene.Enter));
            Engine.RunFrames(10);
            // 155 frames, about 2.58 s, are past the 2.5 s.
            Assert.True(C.IsStop(SoundScene.Enter));
            Assert.False(src.isPlaying);

            SoundPlayer player = Play.Find("SoundManager/SE/" + SoundScene.Enter).GetComponent<SoundPlayer>();
            player.IsAnchorJump = true; // at 0.5 s of clip, skip 1 s: 3.5 s of clip left, 1.75 s at pitch 2
            // Sample counts are at 44100 a second: 22050 is 0.5 s and 44100 is 1 s.
            player.AnchorList.Add(new SoundPlayerBase.AnchorSettings { JumpTriggerSamples = 22050, JumpSamples = 44100 });
            Sound.Play(SE.UI_ENTER);
            C.SetPitch(SoundScene.Enter, 2f);
            // The total is 0.25 s before the jump plus 1.75 s after it, 2 s or 120 frames: at 110
            // frames it still plays, and at 125 it has stopped.
            Engine.RunFrames(110);
            Assert.True(C.IsPlaying(SoundScene.Enter));
            Engine.RunFrames(15);
            Assert.True(C.IsStop(SoundScene.Enter));
        }

        [Fact]
        public void ParallelCopiesAreReusedOnceFreeAndStopByHandleOrAllByName()
        {
            SoundScene.Load();

            var first = C.PlayByOrder(SoundScene.Push);
            // 16 frames clear the 0.25 s interval before the second play.
            Engine.RunFrames(16);
            var second = C.PlayByOrder(SoundScene.Push);
            Engine.RunFrames(1);
            C.Stop(first); // only that copy
            Assert.Equal(1, SoundScene.Copies("push").Count(a => a.isPlaying));
            Assert.True(C.IsPlaying(second));

            // Another 16 frames clear the interval again.
            Engine.RunFrames(16);
            var third = C.PlayByOrder(SoundScene.Push); // takes the stopped copy again
            Engine.RunFrames(1);
            Assert.Equal(first.ID, third.ID);
            // Reusing the stopped copy made no third copy.
            Assert.Equal(2, SoundScene.Copies("push").Length);
            Assert.Equal(2, SoundScene.Copies("push").Count(a => a.isPlaying));

            // Stopping by name stops every copy of the player at once.
            C.StopByOrder(SoundScene.Push);
            Assert.Equal(0, SoundScene.Copies("push").Count(a => a.isPlaying));
        }

        [Fact]
        public void LaterPreferredCopyFadesOutTheOneBefore()
        {
            SoundScene.Load();

            var first = C.PlayByOrder(SoundScene.Block);
            Engine.RunFrames(10);
            var second = C.PlayByOrder(SoundScene.Block);
            Engine.RunFrames(1);
            // One frame after the second play, the first copy is still fading, not yet stopped.
            Assert.True(C.IsPlaying(first));
            Engine.RunFrames(14); // the earlier copy's 0.2 s fade-out ends in a stop
            Assert.True(C.IsStop(first));
            Assert.True(C.IsPlaying(second));
            // Only the later copy is left playing.
            Assert.Equal(1, SoundScene.Copies("block").Count(a => a.isPlaying));
        }

        [Fact]
        public void SystemMuteHoldsWhenTheGameSideMuteIsCleared()
        {
            SoundScene.Load();
            AudioSource se = SoundScene.Source(SoundScene.Enter);
            Sound.Play(SE.UI_ENTER);

            C._SetAdminMute(true);
            C.Mute = false;
            C.SetBassSystemMute("SE", true);
            C.UnmuteGroup("SE");
            Engine.RunFrames(1);
            // Any one of the admin mute, the SE system mute or the others zeroes the volume.
            Assert.Equal(0f, se.volume, 3);

            C._SetAdminMute(false);
            Engine.RunFrames(1);
            Assert.Equal(0f, se.volume, 3); // the group's own system mute still holds
            C.SetBassSystemMute("SE", false);
            Engine.RunFrames(1);
            // With every mute cleared, the SE is heard again at 0.4.
            Assert.Equal(Heard, se.volume, 3);
        }

        // ---- filters: the engine's audio thread calls OnAudioFilterRead with interleaved samples ----

        const int Rate = 44100;

        /// <summary>Stereo blocks of two sines (left, right) through the filter; the gain of each channel, after 0.5 s to settle.</summary>
        static float[] Gains(SoundFilter filter, float leftHz, float rightHz)
        {
            // Each block is 11025 frames, 0.25 s; three blocks run, and the first two are only for
            // settling.
            int frames = Rate / 4;
            double sumIn0 = 0, sumIn1 = 0, sumOut0 = 0, sumOut1 = 0;
            for (int block = 0; block < 3; block++)
            {
                float[] data = new float[frames * 2];
                for (int i = 0; i < frames; i++)
                {
                    // The sample index runs across blocks, so each sine continues without a phase
                    // jump at the block edges.
                    int n = block * frames + i;
                    data[2 * i] = (float)Math.Sin(2 * Math.PI * leftHz * n / Rate);
                    data[2 * i + 1] = (float)Math.Sin(2 * Math.PI * rightHz * n / Rate);
                }
                // The input is copied first because the filter rewrites data in place.
                float[] input = (float[])data.Clone();
                Assert.True(Engine.Call(filter, "OnAudioFilterRead", data, 2));
                // The first two blocks only fill the filter's history and are not measured.
                if (block < 2) continue;
                for (int i = 0; i < data.Length; i += 2)
                {
                    sumIn0 += input[i] * input[i];
                    sumIn1 += input[i + 1] * input[i + 1];
                    sumOut0 += data[i] * data[i];
                    sumOut1 += data[i + 1] * data[i + 1];
                }
            }
            // Each gain is the RMS ratio of output to input for one channel: 1 is unchanged, 0.707
            // is -3 dB, 3.98 is +12 dB.
            return new float[] { (float)Math.Sqrt(sumOut0 / sumIn0), (float)Math.Sqrt(sumOut1 / sumIn1) };
        }

        static SoundFilter Filter()
        {
            return Play.Find("SoundManager/SE/" + SoundScene.Enter).GetComponent<SoundFilter>();
        }

        [Fact]
        public void LowPassOnAPlayerPassesTheLowToneAndCutsTheHighOne()
        {
            SoundScene.Load();
            Assert.True(Engine.Call(Filter(), "OnAudioFilterRead", new float[12], 6)); // a stereo clip on a 5.1 output
            float[] gain = Gains(Filter(), 200f, 8000f); // cutoff 1000 Hz; each channel keeps its own history

            // The 200 Hz tone on the left is well below the 1000 Hz cutoff and passes almost
            // unchanged.
            Assert.InRange(gain[0], 0.95f, 1.05f);
            // The 8000 Hz tone on the right is three octaves above the cutoff and is cut to under
            // 0.03.
            Assert.InRange(gain[1], 0f, 0.03f);
        }

        /// <summary>
        /// Each row gives the filter kind, then a tone off the band with its allowed gain range,
        /// then a tone in the band with its range; for example, the notch passes 100 Hz and cuts
        /// 1000 Hz to under 0.02.
        /// </summary>
        [Theory]
        [InlineData(SoundFilterBase.FilterSpecies.HighPass, 100f, 0f, 0.05f, 10000f, 0.95f, 1.05f)]
        [InlineData(SoundFilterBase.FilterSpecies.BandPass, 100f, 0f, 0.1f, 1000f, 0.97f, 1.03f)]
        [InlineData(SoundFilterBase.FilterSpecies.Notch, 100f, 0.95f, 1.05f, 1000f, 0f, 0.02f)]
        [InlineData(SoundFilterBase.FilterSpecies.LowShelf, 10000f, 0.9f, 1.1f, 100f, 3.7f, 4.2f)]
        [InlineData(SoundFilterBase.FilterSpecies.HighShelf, 100f, 0.9f, 1.1f, 10000f, 3.7f, 4.2f)]
        [InlineData(SoundFilterBase.FilterSpecies.Peaking, 100f, 0.95f, 1.1f, 1000f, 3.9f, 4.05f)]
        public void EachKindShapesItsBand(SoundFilterBase.FilterSpecies kind, float offHz, float offMin, float offMax, float bandHz, float bandMin, float bandMax)
        {
            SoundScene.Load();
            SoundFilter filter = Filter();
            filter.Filter = kind; // changed after Awake: the next block takes the new kind
            filter.gain = 12f;    // +12 dB (x3.98) for the shelves and peaking; 1000 Hz, q 1, bw 1 octave
            float[] gain = Gains(filter, offHz, bandHz);

            Assert.InRange(gain[0], offMin, offMax);
            Assert.InRange(gain[1], bandMin, bandMax);
        }

        [Fact]
        public void LowAndHighPassGiveTheirQAtTheCutoff()
        {
            SoundScene.Load();
            SoundFilter filter = Filter();
            filter.q = 0.7071f; // Butterworth: -3 dB at the cutoff
            // Both channels carry the same 1000 Hz tone, and only the left one is read; -3 dB is a
            // gain of 0.707.
            Assert.InRange(Gains(filter, 1000f, 1000f)[0], 0.69f, 0.72f);

            filter.Filter = SoundFilterBase.FilterSpecies.HighPass;
            filter.q = 2f; // a resonant peak of q at the cutoff
            // With q 2 the gain at the cutoff comes out near 2.
            Assert.InRange(Gains(filter, 1000f, 1000f)[0], 1.95f, 2.05f);
        }
    }
}
