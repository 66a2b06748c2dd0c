// Stand-in for Unity's audio and particles: state only. An AudioSource is playing until Stop or until
// its clip's length has passed; nothing is heard or drawn.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
        }
        /// <summary>
        /// In this stub GetData fills the buffer with zeros and ignores offset, whereas Unity
        /// copies the clip's sample data into it.
        /// </summary>
        public bool GetData(float[] data, int offset) { Array.Clear(data, 0, data.Length); return true; }
        /// <summary>
        /// This stub stores nothing, whereas Unity writes the given samples into the clip.
        /// </summary>
        public bool SetData(float[] data, int offset) { return true; }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        float mStartTime = -1f;
        float mStopAt = float.MaxValue;
        bool mPaused;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        /// <summary>
        /// Setting time is ignored in this stub, whereas Unity seeks playback to that position.
        /// </summary>
        public float time { get { return mStartTime < 0 ? 0 : Time.time - mStartTime; } set { } }
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;

        /// <summary>Playing until Stop, or until the clip's length has passed (never for a looping source).</summary>
        public bool isPlaying
        {
            get
            {
                if (mStartTime < 0 || mPaused || !isActiveAndEnabled) return false;
                if (Time.time < mStartTime) return false;
                if (loop) return true;
                float len = clip != null ? clip.length : 0f;
                return Time.time < Math.Min(mStartTime + len, mStopAt);
            }
        }

        public void Play() { mStartTime = Time.time; mStopAt = float.MaxValue; mPaused = false; }
        public void Play(ulong delay) { PlayDelayed(delay / 44100f); }
        public void PlayDelayed(float delay) { mStartTime = Time.time + delay; mStopAt = float.MaxValue; mPaused = false; }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        public void PlayOneShot(AudioClip c, float volumeScale)
        {
            if (c == null) return;
            // This stub starts only when nothing is playing, may assign clip and ignores
            // volumeScale. In Unity, one-shots overlap and leave clip unchanged.
            if (!isPlaying) { mStartTime = Time.time; mStopAt = Time.time + c.length; if (clip == null) clip = c; }
        }
        public void Stop() { mStartTime = -1f; }
        public void Pause() { mPaused = true; }
        public void UnPause() { mPaused = false; }
        /// <summary>
        /// This stub does nothing, whereas Unity creates a temporary object that plays the clip at
        /// that position.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }

        internal override void EngineActivate(bool active)
        {
            if (active && playOnAwake && clip != null && mStartTime < 0) Play();
            if (!active) Stop();
        }
        internal override void AfterCopy(Component copy)
        {
            var a = (AudioSource)copy;
            a.clip = clip; a.volume = volume; a.pitch = pitch; a.loop = loop; a.mute = mute; a.playOnAwake = playOnAwake;
        }
    }

    public sealed class ParticleSystem : Component
    {
        bool mPlaying;
        public bool isPlaying { get { return mPlaying && gameObject.activeInHierarchy; } }
        public bool isStopped { get { return !isPlaying; } }
        public bool isPaused { get; private set; }
        public bool playOnAwake { get; set; } = true;
        /// <summary>
        /// This stub reports 1 while playing, not the number of live particles that Unity reports.
        /// </summary>
        public int particleCount { get { return isPlaying ? 1 : 0; } }
        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        internal bool mLoop = true;
        internal float mDuration = 5f;
        internal bool mEmission = true;

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            mPlaying = true; isPaused = false;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.mPlaying = true;
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            mPlaying = false;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.mPlaying = false;
        }
        public void Stop(bool withChildren, ParticleSystemStopBehavior b) { Stop(withChildren); }
        public void Pause() { isPaused = true; }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        /// <summary>
        /// Emit, Clear and Simulate have empty bodies in this stub, so no particle state changes,
        /// unlike in Unity.
        /// </summary>
        public void Emit(int count) { }
        public bool IsAlive() { return isPlaying; }
        public bool IsAlive(bool withChildren) { return isPlaying; }
        public void Simulate(float t) { }

        internal override void EngineActivate(bool active)
        {
            if (active && playOnAwake) mPlaying = true;
            if (!active) mPlaying = false;
        }
        internal override void AfterCopy(Component copy)
        {
            var p = (ParticleSystem)copy;
            p.playOnAwake = playOnAwake; p.mLoop = mLoop; p.mDuration = mDuration; p.mEmission = mEmission;
        }

        public struct MainModule
        {
            readonly ParticleSystem mPs;
            internal MainModule(ParticleSystem ps) { mPs = ps; }
            public bool loop { get { return mPs.mLoop; } set { mPs.mLoop = value; } }
            public float duration { get { return mPs.mDuration; } set { mPs.mDuration = value; } }
            public bool playOnAwake { get { return mPs.playOnAwake; } set { mPs.playOnAwake = value; } }
            public MinMaxCurve startSize { get; set; }
            public MinMaxCurve startSpeed { get; set; }
            public MinMaxCurve startLifetime { get; set; }
            public MinMaxGradient startColor { get; set; }
            public float simulationSpeed { get; set; }
        }
        public struct EmissionModule
        {
            readonly ParticleSystem mPs;
            internal EmissionModule(ParticleSystem ps) { mPs = ps; }
            public bool enabled { get { return mPs.mEmission; } set { mPs.mEmission = value; } }
            public MinMaxCurve rateOverTime { get; set; }
        }
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float c) { constant = c; }
            public static implicit operator MinMaxCurve(float c) { return new MinMaxCurve(c); }
        }
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color c) { color = c; }
            public static implicit operator MinMaxGradient(Color c) { return new MinMaxGradient(c); }
        }
    }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
}
