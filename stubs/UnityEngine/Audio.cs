// Stand-in for Unity's audio types (UnityEngine): plain holders that play in frame time; nothing is
// heard. The host hears of each sound that starts through AudioSource.Started.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A placeholder clip: a name and a length; 44100 Hz stereo.</summary>
    public class AudioClip : Object
    {
        float clipLength;
        int clipFrequency = 44100;
        int clipChannels = 2;

        AudioClip()
        {
        }

        public AudioClip(string name, float length)
        {
            this.name = name;
            clipLength = length;
        }

        public float length { get { return clipLength; } }
        public int frequency { get { return clipFrequency; } }
        public int channels { get { return clipChannels; } }
        public int samples { get { return (int)(clipLength * clipFrequency); } }
    }

    /// <summary>The mixer's output; the placeholder clips share its rate.</summary>
    public static class AudioSettings
    {
        public static int outputSampleRate { get { return 44100; } }
    }

    /// <summary>
    /// Plays in frame time: while playing and not paused, Update moves time on by deltaTime * pitch;
    /// without loop it stops at the clip's end (time back to 0), with loop it wraps.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public bool mute;
        [NonSerialized] double position;
        [NonSerialized] bool playing, paused;
        [NonSerialized] List<float> oneShots;

        /// <summary>Fires each time a sound starts (Play, PlayOneShot, play on awake), with the clip started.</summary>
        public static event Action<AudioSource, AudioClip> Started;

        List<float> OneShots
        {
            get
            {
                if (oneShots == null) oneShots = new List<float>();
                return oneShots;
            }
        }

        public bool isPlaying { get { return !paused && (playing || OneShots.Count > 0); } }

        public float time
        {
            get { return (float)position; }
            set { position = Math.Max(0f, value); }
        }

        public int timeSamples
        {
            get { return clip == null ? 0 : (int)Math.Floor(position * clip.frequency + 1e-6); }
            set
            {
                if (clip != null) position = Math.Max(0, value) / (double)clip.frequency;
            }
        }

        /// <summary>Resumes after Pause, restarts when playing, otherwise starts at time.</summary>
        public void Play()
        {
            if (clip == null) return;
            if (playing && !paused) position = 0;
            if (position >= clip.length) position = 0;
            playing = true;
            paused = false;
            Raise(clip);
        }

        public void Pause()
        {
            if (playing || OneShots.Count > 0) paused = true;
        }

        public void Stop()
        {
            playing = paused = false;
            position = 0;
            OneShots.Clear();
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) return;
            OneShots.Add(clip.length);
            Raise(clip);
        }

        void Raise(AudioClip started)
        {
            Action<AudioSource, AudioClip> handler = Started;
            if (handler != null) handler(this, started);
        }

        void OnEnable()
        {
            if (playOnAwake && clip != null) Play();
        }

        void OnDisable()
        {
            Stop();
        }

        void Update()
        {
            if (paused) return;
            float step = Time.deltaTime * pitch;
            if (playing)
            {
                double length = clip == null ? 0 : clip.length;
                position += step;
                if (length <= 0 || ((position >= length || position < 0) && !loop))
                {
                    playing = false;
                    position = 0;
                }
                else if (position >= length || position < 0)
                {
                    position %= length;
                    if (position < 0) position += length;
                }
            }
            List<float> shots = OneShots;
            for (int i = shots.Count - 1; i >= 0; i--)
            {
                shots[i] -= Math.Abs(step);
                if (shots[i] <= 0f) shots.RemoveAt(i);
            }
        }
    }
}
