// Stand-in for the game engine's ParticleSystem (with the modules the project reads: emission bursts, shape,
// colour over lifetime) and ParticleSystemRenderer. It keeps its settings, a playing state whose clock runs with
// Time (emitting for its duration unless it loops), and the particles emitted on request, each living for the
// start lifetime. Nothing is drawn and nothing is emitted over time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystemRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public float remainingLifetime { get; set; }
        }

        public struct Burst
        {
            public float time { get; set; }
            public short minCount { get; set; }
            public short maxCount { get; set; }
            public float probability { get; set; }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) { this.color = color; gradient = null; }
            public MinMaxGradient(Gradient gradient) { color = Color.white; this.gradient = gradient; }
            public Color color { get; set; }
            public Gradient gradient { get; set; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        // modules are views on their system: setting through a copy changes the system
        public struct EmissionModule
        {
            readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem s) { m_System = s; }
            public int burstCount => m_System.m_Bursts.Length;
            public int GetBursts(Burst[] bursts) { int n = Math.Min(bursts.Length, m_System.m_Bursts.Length); Array.Copy(m_System.m_Bursts, bursts, n); return n; }
            public void SetBursts(Burst[] bursts) { m_System.m_Bursts = (Burst[])bursts.Clone(); }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_System;
            internal ShapeModule(ParticleSystem s) { m_System = s; }
            public Vector3 position { get => m_System.m_ShapePosition; set => m_System.m_ShapePosition = value; }
            public Vector3 rotation { get => m_System.m_ShapeRotation; set => m_System.m_ShapeRotation = value; }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem m_System;
            internal ColorOverLifetimeModule(ParticleSystem s) { m_System = s; }
            public MinMaxGradient color { get => m_System.m_ColorOverLifetime; set => m_System.m_ColorOverLifetime = value; }
        }

        Burst[] m_Bursts = new Burst[0];
        Vector3 m_ShapePosition, m_ShapeRotation;
        MinMaxGradient m_ColorOverLifetime = new MinMaxGradient(Color.white);
        const float StartLifetime = 5f;

        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public float startDelay { get; set; }
        public float startSize { get; set; } = 1f;

        // particles with their birth time
        readonly List<(Particle p, float born)> m_Particles = new List<(Particle, float)>();
        bool m_Playing, m_Paused;
        float m_PlayClock, m_PausedAt;

        float Now => m_Paused ? m_PausedAt : Time.time;
        void Prune() { float now = Now; m_Particles.RemoveAll(e => now - e.born >= e.p.remainingLifetime); }
        bool Emitting => m_Playing && !m_Paused && (loop || Now - m_PlayClock < startDelay + duration);

        public float time
        {
            get
            {
                if (!m_Playing) return 0f;
                float t = Math.Max(0f, Now - m_PlayClock - startDelay);
                return loop && duration > 0f ? t % duration : Math.Min(t, duration);
            }
            set { m_PlayClock = Now - value - startDelay; }
        }
        public bool isPlaying { get { Prune(); return m_Playing && !m_Paused && (Emitting || m_Particles.Count > 0); } }
        public bool isPaused => m_Paused;
        public int particleCount { get { Prune(); return m_Particles.Count; } }

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            if (m_Paused) { m_PlayClock += Time.time - m_PausedAt; m_Paused = false; }
            else if (!isPlaying) m_PlayClock = Time.time;
            m_Playing = true;
            if (withChildren) foreach (var c in Children()) c.Play(false);
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            m_Playing = false; m_Paused = false;
            if (withChildren) foreach (var c in Children()) c.Stop(false);
        }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren)
        {
            if (m_Playing && !m_Paused) { m_PausedAt = Time.time; m_Paused = true; }
            if (withChildren) foreach (var c in Children()) c.Pause(false);
        }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren)
        {
            m_Particles.Clear();
            if (withChildren) foreach (var c in Children()) c.Clear(false);
        }
        IEnumerable<ParticleSystem> Children()
        {
            foreach (var c in GetComponentsInChildren<ParticleSystem>()) if (c != this) yield return c;
        }
        // moves the system on by t seconds: its clock and its particles age
        public void Simulate(float t)
        {
            // The engine's Simulate(t) defaults to restarting and including children, and leaves
            // the system paused. This overload neither restarts nor pauses, and it affects only
            // this system.
            if (!m_Playing) { m_Playing = true; m_PlayClock = Now; }
            m_PlayClock -= t;
            for (int i = 0; i < m_Particles.Count; i++) m_Particles[i] = (m_Particles[i].p, m_Particles[i].born - t);
        }
        public void Simulate(float t, bool withChildren, bool restart)
        {
            if (restart) { Clear(false); m_Playing = false; }
            Simulate(t);
            if (withChildren) foreach (var c in Children()) c.Simulate(t, false, restart);
        }

        /// <summary>
        /// Every particle is placed at the transform's position plus the shape position, ignoring
        /// the shape rotation and startSize; the engine scatters emitted particles over the shape.
        /// </summary>
        public void Emit(int count)
        {
            for (int i = 0; i < count; i++)
                m_Particles.Add((new Particle { position = transform.position + m_ShapePosition, remainingLifetime = StartLifetime }, Now));
        }
        public int GetParticles(Particle[] particles)
        {
            if (particles == null) throw new ArgumentNullException(nameof(particles));
            Prune();
            float now = Now;
            int n = Math.Min(particles.Length, m_Particles.Count);
            for (int i = 0; i < n; i++) { var (p, born) = m_Particles[i]; p.remainingLifetime -= now - born; particles[i] = p; }
            return n;
        }
        public void SetParticles(Particle[] particles, int size)
        {
            m_Particles.Clear();
            float now = Now;
            for (int i = 0; i < size && i < particles.Length; i++) m_Particles.Add((particles[i], now));
        }
    }
}
