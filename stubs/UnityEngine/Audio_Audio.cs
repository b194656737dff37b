// Stand-in for UnityEngine (Unity engine): AudioClip, AudioSource, AudioListener. Not the engine; no sound is made, playback is followed in game time (Time.time).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        int _samples, _frequency = 44100;

        public AudioClip() { name = ""; }

        public float length { get { return _frequency > 0 ? (float)_samples / _frequency : 0f; } }

        // A clip of lengthSamples samples per channel at frequency Hz: length = lengthSamples / frequency seconds.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name ?? "", _samples = Math.Max(0, lengthSamples), _frequency = Math.Max(1, frequency) };
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool mute;
        public bool loop;
        public bool playOnAwake = true;   // plain state: the stand-in does not start sources by itself

        // Every Play / PlayOneShot, in order, for the host to check (cleared by EngineHost.Reset).
        public struct PlayRecord
        {
            public AudioClip clip;
            public float volume;      // source volume times the one-shot scale
            public bool oneShot;
            public float time;        // Time.time when asked
            public override string ToString() { return (oneShot ? "PlayOneShot " : "Play ") + (clip != null ? clip.name : "null") + " vol " + volume + " at " + time; }
        }
        public static readonly List<PlayRecord> playHistory = new List<PlayRecord>();

        bool _playing;
        float _start;           // game time at which the clip's position 0 is (position = (Time.time - _start) * |pitch|)
        float _oneShotEnd = -1f;
        int _ownerId;           // playback state belongs to this instance only (not to clones made by Instantiate)

        void Mine()
        {
            if (_ownerId != GetInstanceID()) { _ownerId = GetInstanceID(); _playing = false; _oneShotEnd = -1f; }
        }

        float Speed { get { return Mathf.Abs(pitch); } }

        float Position { get { return (Time.time - _start) * Speed; } }

        bool MainPlaying
        {
            get
            {
                Mine();
                if (!_playing || clip == null) return false;
                if (loop || Speed == 0f) return true;
                return Position < clip.length;
            }
        }

        public bool isPlaying
        {
            get
            {
                Mine();
                return MainPlaying || Time.time < _oneShotEnd;
            }
        }

        void Record(AudioClip c, float vol, bool oneShot)
        {
            playHistory.Add(new PlayRecord { clip = c, volume = vol, oneShot = oneShot, time = Time.time });
        }

        public void Play()
        {
            Mine();
            if (clip == null) { Debug.LogWarning("AudioSource.Play: no AudioClip set on " + name); return; }
            _playing = true;
            _start = Time.time;
            Record(clip, volume, false);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Mine();
            if (clip == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            float end = Speed > 0f ? Time.time + clip.length / Speed : float.PositiveInfinity;
            if (end > _oneShotEnd) _oneShotEnd = end;
            Record(clip, volume * volumeScale, true);
        }

        public void Stop()
        {
            Mine();
            _playing = false; _oneShotEnd = -1f;
        }
    }
}
