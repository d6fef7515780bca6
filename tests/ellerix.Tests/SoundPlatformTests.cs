/*
 * Checks how the sound environment mutes and restores the BGM and the SE on each platform. Each
 * test calls Start to set Application.platform, load the sound scene and begin one BGM and one SE.
 * It then drives admin mutes, pause events, Android callbacks or the iOS MusicPlayerInterface
 * flags, and reads the volumes of the two sources a frame or two later. Env and Droid look up
 * their components on the SoundEnv object on every read, and Dispose clears the sound scene after
 * each test. The MusicPlayerInterface and AndroidInterface state the tests set and read is static,
 * so it is shared by every test in the assembly.
 */
using System;
using ellerix;
using UnityEngine;
using Xunit;

namespace ellerix.Tests
{
    public class SoundPlatformTests : IDisposable
    {
        /// <summary>
        /// Looked up again on each read, so it always reaches the SoundEnv that the current test's
        /// Start loaded.
        /// </summary>
        static SoundEnvInterface Env { get { return Play.Find("SoundEnv").GetComponent<SoundEnvInterface>(); } }
        static SoundEnvInterfaceAndroid Droid { get { return Play.Find("SoundEnv").GetComponent<SoundEnvInterfaceAndroid>(); } }
        /// <summary>
        /// The volume actually applied to the BGM source. The tests compare it, to three decimal
        /// places, with 0.5 when the BGM is heard and 0 when it is muted.
        /// </summary>
        static float Bgm { get { return SoundScene.Source(SoundScene.Bgm).volume; } }
        static float Se { get { return SoundScene.Source(SoundScene.Enter).volume; } }

        public void Dispose()
        {
            // xUnit makes a new instance for each test and calls Dispose when the test ends, so
            // every test starts without the previous test's sound scene.
            SoundScene.Clear();
        }

        /// <summary>The scene on a platform, with the BGM (heard at 0.5) and an SE (heard at 0.4) playing.</summary>
        static void Start(RuntimePlatform platform)
        {
            // Set before the scene loads, because the tests expect platform-specific handling to
            // be in place from the first frame.
            Application.platform = platform;
            SoundScene.Load();
            Sound.Play(BGM.STAGE01);
            Sound.Play(SE.UI_ENTER);
            // One frame lets the players apply the starting volumes before the first asserts.
            Engine.RunFrames(1);
        }

        // ---- the jobs ----

        [Fact]
        public void AdminMutesSilenceTheBgmTheSeOrAll()
        {
            Start(RuntimePlatform.LinuxPlayer);
            Assert.Equal(0.5f, Bgm, 3);
            Assert.Equal(0.4f, Se, 3);

            // Muting only the BGM leaves the SE flag and volume as they were. The frame that runs
            // afterwards is what makes the new volume show on the source.
            Env.SoundBGMMute(true);
            Engine.RunFrames(1);
            Assert.True(Env.GetBGMMute());
            Assert.False(Env.GetSEMute());
            Assert.Equal(0f, Bgm, 3);
            Assert.Equal(0.4f, Se, 3);

            Env.SoundBGMMute(false);
            Env.SoundSEMute(true);
            Engine.RunFrames(1);
            Assert.Equal(0.5f, Bgm, 3);
            Assert.Equal(0f, Se, 3);

            // All-mute sets both flags, as the combined assert checks, and lifting it brings back
            // both levels, 0.5 and 0.4.
            Env.SoundAllMute(true);
            Engine.RunFrames(1);
            Assert.True(Env.GetBGMMute() && Env.GetSEMute());
            Assert.Equal(0f, Bgm, 3);
            Assert.Equal(0f, Se, 3);

            Env.SoundAllMute(false);
            Engine.RunFrames(1);
            Assert.Equal(0.5f, Bgm, 3);
            Assert.Equal(0.4f, Se, 3);
        }

        [Fact]
        public void OnIOSUnpluggingMutesAllAnotherAppsMusicMutesTheBgmAndAVolumeChangeBringsItBack()
        {
            Start(RuntimePlatform.IPhonePlayer);

            // MusicPlayerInterface's static flags are the device state that the iOS poll reads.
            // Each change gets two frames, as the comment below explains.
            MusicPlayerInterface.HeadPhonePlugged = false;
            Engine.RunFrames(2); // the poll runs after the players' update: what is heard changes a frame later
            Assert.Equal(0f, Bgm, 3);
            Assert.Equal(0f, Se, 3);

            // After the unplug, a change of OS volume unmutes both channels back to 0.5 and 0.4.
            MusicPlayerInterface.OSVolume = 0.5f;
            Engine.RunFrames(2);
            Assert.Equal(0.5f, Bgm, 3);
            Assert.Equal(0.4f, Se, 3);

            // Another app's music mutes only the BGM, and the SE stays at 0.4.
            MusicPlayerInterface.MusicPlaying = true;
            Engine.RunFrames(2);
            Assert.Equal(0f, Bgm, 3);
            Assert.Equal(0.4f, Se, 3);
        }

        [Fact]
        public void OnAndroidFocusIsTakenAtStartAndResumeAndReleasedOnPauseAndTheCallbacksMuteAndUnmute()
        {
            Start(RuntimePlatform.Android);
            AndroidInterface messages = Play.Find("SoundEnv").GetComponent<AndroidInterface>();
            // Focus is already held after Start, before any pause or resume.
            Assert.True(AndroidInterface.HasAudioFocus);

            Engine.ApplicationPause(true);
            Assert.False(AndroidInterface.HasAudioFocus);
            Engine.ApplicationPause(false);
            Assert.True(AndroidInterface.HasAudioFocus);
            // WaitCount on the AndroidInterface component reads 1 after the resume, 2 after the
            // first unplug callback, and 4 after the later unplug and plug-in.
            Assert.Equal(1, messages.WaitCount);

            Droid.OnHeadPhonePluggedOut();
            Engine.RunFrames(1);
            Assert.Equal(0f, Bgm, 3);
            Assert.Equal(0f, Se, 3);
            Assert.Equal(2, messages.WaitCount);
            Droid.OnVolumeButtonPressed();
            Engine.RunFrames(1);
            Assert.Equal(0.5f, Bgm, 3);
            Assert.Equal(0.4f, Se, 3);

            // An unplug followed at once by a plug-in, within the same frame, leaves both volumes
            // audible.
            Droid.OnHeadPhonePluggedOut();
            Droid.OnHeadPhonePluggedIn();
            Engine.RunFrames(1);
            Assert.Equal(0.5f, Bgm, 3);
            Assert.Equal(0.4f, Se, 3);
            Assert.Equal(4, messages.WaitCount);
        }

        /// <summary>
        /// Each row gives a platform, whether a pause mutes the BGM, and whether audio focus
        /// survives the pause. Only iOS mutes the BGM, only Android gives up focus, and the SE
        /// stays at 0.4 on every row.
        /// </summary>
        [Theory]
        [InlineData(RuntimePlatform.IPhonePlayer, true, true)]
        [InlineData(RuntimePlatform.Android, false, false)]
        [InlineData(RuntimePlatform.LinuxPlayer, false, true)]
        public void AppPauseReachesTheHandlerOfThePlatformThatRuns(RuntimePlatform platform, bool bgmMuted, bool focusKept)
        {
            Start(platform);
            Assert.True(AndroidInterface.HasAudioFocus); // taken at start on every platform

            Engine.ApplicationPause(true);
            Engine.RunFrames(1);
            Assert.Equal(bgmMuted, Env.GetBGMMute());
            Assert.Equal(bgmMuted ? 0f : 0.5f, Bgm, 3);
            Assert.Equal(focusKept, AndroidInterface.HasAudioFocus);
            Assert.Equal(0.4f, Se, 3);
        }

        // ---- the rules those jobs rest on ----

        [Fact]
        public void OnIOSResumeBringsTheBgmBackAfterItsWaitUnlessItWasMutedBefore()
        {
            Start(RuntimePlatform.IPhonePlayer);

            // A pause followed by a resume starts the wait, and the BGM stays muted through the 15
            // frames after the resume.
            Engine.ApplicationPause(true);
            Engine.ApplicationPause(false);
            Engine.RunFrames(15);
            Assert.True(Env.GetBGMMute());
            Engine.ApplicationPause(true); // ignored while the wait runs
            Engine.RunFrames(1);
            Assert.False(Env.GetBGMMute()); // on the 16th frame
            Engine.RunFrames(1);
            // The volume reaches 0.5 one frame after the mute flag clears.
            Assert.Equal(0.5f, Bgm, 3);

            // An admin BGM mute set before the pause survives the resume, even after 30 frames,
            // which is twice the wait.
            Env.SoundBGMMute(true);
            Engine.ApplicationPause(true);
            Engine.ApplicationPause(false);
            Engine.RunFrames(30);
            Assert.True(Env.GetBGMMute());
        }

        [Fact]
        public void OnIOSAVolumeChangeUnmutesOnlyAfterAnUnplugAndWithoutOtherMusic()
        {
            Start(RuntimePlatform.IPhonePlayer);

            Env.SoundSEMute(true);
            MusicPlayerInterface.OSVolume = 0.5f; // no unplug before: the admin mute stays
            Engine.RunFrames(2);
            Assert.True(Env.GetSEMute());
            Env.SoundSEMute(false);

            // Other music starts first, then the device is unplugged. With both pending, the
            // volume change to 0.8 restores neither channel.
            MusicPlayerInterface.MusicPlaying = true;
            Engine.RunFrames(2);
            MusicPlayerInterface.HeadPhonePlugged = false;
            Engine.RunFrames(2);
            MusicPlayerInterface.OSVolume = 0.8f; // other music plays: stays muted
            Engine.RunFrames(2);
            Assert.Equal(0f, Bgm, 3);
            Assert.Equal(0f, Se, 3);

            MusicPlayerInterface.HeadPhonePlugged = true; // plugging in while the other music plays changes nothing
            Engine.RunFrames(2);
            Assert.Equal(0f, Se, 3);
        }

        [Fact]
        public void OnIOSTheOtherMusicStoppingBringsTheBgmBackUnlessAnUnplugIsPending()
        {
            Start(RuntimePlatform.IPhonePlayer);

            // With no unplug pending, the other music stopping brings the BGM back to 0.5 two
            // frames later.
            MusicPlayerInterface.MusicPlaying = true;
            Engine.RunFrames(2);
            MusicPlayerInterface.MusicPlaying = false;
            Engine.RunFrames(2);
            Assert.Equal(0.5f, Bgm, 3);

            MusicPlayerInterface.MusicPlaying = true;
            Engine.RunFrames(2);
            // An unplug while the other music plays keeps the BGM at 0 even after that music
            // stops.
            MusicPlayerInterface.HeadPhonePlugged = false;
            Engine.RunFrames(2);
            MusicPlayerInterface.MusicPlaying = false;
            Engine.RunFrames(2);
            Assert.Equal(0f, Bgm, 3);

            MusicPlayerInterface.HeadPhonePlugged = true; // plugging back in, with no other music, unmutes all
            Engine.RunFrames(2);
            Assert.Equal(0.5f, Bgm, 3);
            Assert.Equal(0.4f, Se, 3);
        }

        [Fact]
        public void OnIOSAnotherAppsMusicAtLaunchStartsWithTheBgmMuted()
        {
            // Set before Start, so the first frame after loading already has the BGM at 0 while
            // the SE plays at 0.4.
            MusicPlayerInterface.MusicPlaying = true;
            Start(RuntimePlatform.IPhonePlayer);
            Assert.Equal(0f, Bgm, 3);
            Assert.Equal(0.4f, Se, 3);
        }

        [Fact]
        public void OffIOSTheDeviceIsNotPolled()
        {
            // On Android, unplugging and other music in MusicPlayerInterface leave both volumes
            // unchanged.
            Start(RuntimePlatform.Android);

            MusicPlayerInterface.HeadPhonePlugged = false;
            MusicPlayerInterface.MusicPlaying = true;
            Engine.RunFrames(2);
            Assert.Equal(0.5f, Bgm, 3);
            Assert.Equal(0.4f, Se, 3);
        }
    }
}
