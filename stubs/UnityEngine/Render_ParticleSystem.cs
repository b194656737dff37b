// Stand-in for UnityEngine (Unity engine): ParticleSystem. Not the engine; emission and particle lifetimes are followed in game time (Time.time), nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        // Defaults are the engine's for a new system.
        public float duration = 5f;            // read-only in the engine; settable here so a host can build systems
        public bool loop = true;
        public float startLifetime = 5f;
        public float startSpeed = 5f;
        public float emissionRate = 10f;       // particles per second while emitting
        public int maxParticles = 1000;
        public float playbackSpeed = 1f;
        public bool enableEmission = true;

        enum State { Stopped, Playing, Paused }
        State _state = State.Stopped;
        bool _emitting;
        float _systemTime;     // time within the current cycle
        float _clock;          // simulation clock (advances unless paused)
        float _emitAcc;
        float[] _deaths = new float[0];   // simulation-clock time at which each live particle dies (replaced, never changed in place)
        float _lastGameTime;
        int _ownerId;          // simulation state belongs to this instance only (not to clones made by Instantiate)

        /// <summary>
        /// The simulation moves forward only when a member of this stub is called: it catches up by
        /// the game time since the previous call, scaled by playbackSpeed. Unity instead updates
        /// particle systems every frame. Only particle counts and lifetimes are tracked here, with
        /// no positions, velocities, colours or sizes.
        /// </summary>
        void Sync()
        {
            if (_ownerId != GetInstanceID())
            {
                _ownerId = GetInstanceID();
                _state = State.Stopped; _emitting = false; _systemTime = 0f; _clock = 0f; _emitAcc = 0f; _deaths = new float[0];
                _lastGameTime = Time.time;
                return;
            }
            float now = Time.time;
            float dt = now - _lastGameTime;
            _lastGameTime = now;
            if (dt > 0f && _state != State.Paused) Advance(dt * playbackSpeed);
        }

        void Advance(float dt)
        {
            var list = new List<float>(_deaths);
            if (_emitting && _state != State.Stopped)
            {
                float emitDt = loop ? dt : Mathf.Min(dt, Mathf.Max(0f, duration - _systemTime));
                if (enableEmission && emissionRate > 0f && emitDt > 0f)
                {
                    _emitAcc += emissionRate * emitDt;
                    int k = (int)Math.Floor(_emitAcc);
                    _emitAcc -= k;
                    for (int j = 0; j < k && list.Count < maxParticles; j++)
                    {
                        float birth = _clock + emitDt * (j + 1) / k;
                        list.Add(birth + startLifetime);
                    }
                }
                _systemTime += dt;
                if (loop) { if (duration > 0f) _systemTime %= duration; }
                else if (_systemTime >= duration) { _systemTime = duration; _emitting = false; }
            }
            _clock += dt;
            list.RemoveAll(d => d <= _clock);
            _deaths = list.ToArray();
            if (_state == State.Playing && !_emitting && _deaths.Length == 0) { _state = State.Stopped; _systemTime = 0f; }
        }

        // This system then the ParticleSystems on child objects, depth first.
        List<ParticleSystem> Systems(bool withChildren)
        {
            var result = new List<ParticleSystem> { this };
            if (withChildren) Collect(transform, result);
            return result;
        }

        static void Collect(Transform t, List<ParticleSystem> result)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                Transform c = t.GetChild(i);
                if (!c.gameObject.activeInHierarchy) continue;
                ParticleSystem ps = c.GetComponent<ParticleSystem>();
                if (ps != null) result.Add(ps);
                Collect(c, result);
            }
        }

        public void Play(bool withChildren) { foreach (var ps in Systems(withChildren)) ps.PlayOne(); }
        void PlayOne()
        {
            Sync();
            if (_state == State.Paused) { _state = State.Playing; if (!_emitting && _deaths.Length == 0) StartCycle(); return; }
            if (_state == State.Playing) return;
            _state = State.Playing;
            StartCycle();
        }
        void StartCycle() { _emitting = true; _systemTime = 0f; _emitAcc = 0f; }

        public void Stop(bool withChildren) { foreach (var ps in Systems(withChildren)) { ps.Sync(); ps._emitting = false; ps._state = State.Stopped; ps._systemTime = 0f; } }

        public void Clear(bool withChildren) { foreach (var ps in Systems(withChildren)) { ps.Sync(); ps._deaths = new float[0]; } }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.Sync();
                if (restart || ps._state == State.Stopped)
                {
                    ps._deaths = new float[0];
                    ps._state = State.Playing;
                    ps.StartCycle();
                }
                else ps._state = State.Playing;
                if (t > 0f) ps.Advance(t);
                ps._state = State.Paused;
            }
        }

        public void Emit(int count)
        {
            Sync();
            var list = new List<float>(_deaths);
            for (int i = 0; i < count && list.Count < maxParticles; i++) list.Add(_clock + startLifetime);
            _deaths = list.ToArray();
        }

        public bool IsAlive(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.Sync();
                if ((ps._emitting && ps._state != State.Stopped) || ps._deaths.Length > 0) return true;
            }
            return false;
        }

        public int particleCount { get { Sync(); return _deaths.Length; } }
        public float time
        {
            get { Sync(); return _systemTime; }
            set { Sync(); _systemTime = Mathf.Clamp(value, 0f, duration); }
        }
    }
}
