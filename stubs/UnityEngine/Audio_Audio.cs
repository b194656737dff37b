// Stand-in for UnityEngine (Unity engine): AudioClip, AudioSource, AudioListener. Not the engine; no sound is made, playback is followed in game time (Time.time).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        int _samples, _channels = 1, _frequency = 44100;

        public AudioClip() { name = ""; }

        public float length { get { return _frequency > 0 ? (float)_samples / _frequency : 0f; } }

        // A clip of lengthSamples samples per channel at frequency Hz: length = lengthSamples / frequency seconds.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name ?? "", _samples = Math.Max(0, lengthSamples), _channels = Math.Max(1, channels), _frequency = Math.Max(1, frequency) };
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

        // Every Play / PlayOneShot / PlayClipAtPoint, in order, for the host to check (cleared by EngineHost.Reset).
        public struct PlayRecord
        {
            public AudioSource source;
            public AudioClip clip;
            public float volume;      // source volume times the one-shot scale
            public float pitch;
            public bool mute;
            public bool oneShot;
            public float time;        // Time.time when asked
            public override string ToString() { return (oneShot ? "PlayOneShot " : "Play ") + (clip != null ? clip.name : "null") + " vol " + volume + " at " + time; }
        }
        public static readonly List<PlayRecord> playHistory = new List<PlayRecord>();

        bool _playing, _paused;
        float _start;           // game time at which the clip's position 0 is (position = (Time.time - _start) * |pitch|)
        float _pendingTime;     // position set while not playing, used by the next Play
        float _oneShotEnd = -1f;
        int _ownerId;           // playback state belongs to this instance only (not to clones made by Instantiate)

        bool Mine()
        {
            if (_ownerId != GetInstanceID()) { _ownerId = GetInstanceID(); _playing = _paused = false; _pendingTime = 0f; _oneShotEnd = -1f; }
            return true;
        }

        float Speed { get { return Mathf.Abs(pitch); } }

        float Position { get { return (Time.time - _start) * Speed; } }

        bool MainPlaying
        {
            get
            {
                Mine();
                if (!_playing || _paused || clip == null) return false;
                if (loop || Speed == 0f) return true;
                return Position < clip.length;
            }
        }

        public bool isPlaying
        {
            get
            {
                Mine();
                if (_paused) return false;
                return MainPlaying || Time.time < _oneShotEnd;
            }
        }

        void Record(AudioClip c, float vol, bool oneShot)
        {
            playHistory.Add(new PlayRecord { source = this, clip = c, volume = vol, pitch = pitch, mute = mute, oneShot = oneShot, time = Time.time });
        }

        void StartAt(float delaySeconds)
        {
            Mine();
            if (clip == null) { Debug.LogWarning("AudioSource.Play: no AudioClip set on " + name); return; }
            float from = _pendingTime;
            _pendingTime = 0f;
            _playing = true; _paused = false;
            _start = Time.time + delaySeconds - (Speed > 0f ? from / Speed : 0f);
            Record(clip, volume, false);
        }

        public void Play() { StartAt(0f); }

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
            _playing = false; _paused = false; _pendingTime = 0f; _oneShotEnd = -1f;
        }
    }
}
