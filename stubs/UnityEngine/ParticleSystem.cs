// Stand-in for the Unity engine: ParticleSystem. It emits no particles; it keeps its settings, play state
// and the particles handed to SetParticles.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        Particle[] m_Particles = new Particle[0];
        bool m_Playing;
        MainModule m_Main = new MainModule();

        public MainModule main { get { return m_Main; } }
        public bool isPlaying { get { return m_Playing; } }
        public bool isStopped { get { return !m_Playing; } }
        public bool isPaused { get; private set; }
        public int particleCount { get { return m_Particles.Length; } }
        public float time { get; set; }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { m_Playing = true; isPaused = false; }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { m_Playing = false; }
        public void Pause() { isPaused = true; }
        public void Clear() { m_Particles = new Particle[0]; }
        public void Simulate(float t) { time += t; }
        public void Emit(int count) { }
        public bool IsAlive() { return m_Playing || m_Particles.Length > 0; }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, m_Particles.Length);
            Array.Copy(m_Particles, particles, n);
            return n;
        }
        public void SetParticles(Particle[] particles, int size)
        {
            m_Particles = new Particle[Math.Min(size, particles.Length)];
            Array.Copy(particles, m_Particles, m_Particles.Length);
        }

        internal override void AfterClone() { m_Main = new MainModule { maxParticles = m_Main.maxParticles, loop = m_Main.loop, duration = m_Main.duration }; }

        public sealed class MainModule
        {
            public int maxParticles { get; set; } = 1000;
            public bool loop { get; set; } = true;
            public float duration { get; set; } = 5f;
            public bool playOnAwake { get; set; } = true;
            public float simulationSpeed { get; set; } = 1f;
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public Color32 startColor { get; set; }
            public float startSize { get; set; }
            public float rotation { get; set; }
        }
    }
}
