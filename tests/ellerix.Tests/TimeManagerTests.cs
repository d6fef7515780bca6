/*
 * Checks TimeManager's play clock and its frame-skip pause. The assembly attribute turns off
 * xUnit's parallel runs for the whole test assembly, so tests that share the engine, the scenes
 * and static state never run at the same time.
 */
using System.Reflection;
using ellerix;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ellerix.Tests
{
    public class TimeManagerTests
    {
        [Fact]
        public void PlayClockCountsFixedStepsStopsAndHoldsAtTimeMax()
        {
            Engine.Reset();
            TimeManager time = new GameObject("TimeManager").AddComponent<TimeManager>();
            // m_TimeMax is private, so reflection sets it to 3 before the first frame runs.
            typeof(TimeManager).GetField("m_TimeMax", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(time, 3f);
            Engine.RunFrame();

            time.Play();
            // 150 frames of play give a GameTime of 2. Another 120 frames while stopped leave it
            // at 2, and 300 more frames of play stop it at the maximum of 3.
            Engine.RunFrames(150);
            Assert.Equal(2, time.GameTime);

            time.Stop();
            Engine.RunFrames(120);
            Assert.Equal(2, time.GameTime);

            time.Play();
            Engine.RunFrames(300);
            Assert.Equal(3, time.GameTime);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void LongFrameHoldsTheCharacterForTheNextStepAndShortFramesLetItWalkOn()
        {
            Player player = Play.StartWorld(1);
            Engine.RunFrames(30);
            int rate = Application.targetFrameRate;

            // A target rate of 5 makes the next frame 0.2 s long. The rate is restored before the
            // following frame, where the skip pause is checked.
            Application.targetFrameRate = 5; // one frame of 0.2 s
            Engine.RunFrame();
            Application.targetFrameRate = rate;
            float x = player.transform.position.x;
            Engine.RunFrame();
            Assert.True(TimeManager.Instance.isFrameSkipPause);
            Assert.False(player.enabled);
            Assert.Equal(x, player.transform.position.x);

            // Two normal frames later, the player is enabled again and has moved to the right of
            // x.
            Engine.RunFrames(2);
            Assert.True(player.enabled);
            Assert.True(player.transform.position.x > x);
            Assert.Empty(Engine.Errors);
        }
    }
}
