// Stand-in for UnityEngine.ParticleSystem: play state and emission settings, no particles.
namespace UnityEngine
{
    /// <summary>
    /// Play and Stop only set a flag on this system and, with children, on every ParticleSystem
    /// below it, inactive ones included. The stop behaviour is ignored and Clear does nothing.
    /// </summary>
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] private float m_RateOverDistance;
        [SerializeField] private bool m_EmissionEnabled = true;
        [System.NonSerialized] private bool playing;

        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        // Writes through to its system, as Unity's module structs do.
        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled { get => system.m_EmissionEnabled; set => system.m_EmissionEnabled = value; }
            public MinMaxCurve rateOverDistance { get => system.m_RateOverDistance; set => system.m_RateOverDistance = value.constant; }
        }

        public EmissionModule emission => new EmissionModule(this);
        public bool isPlaying => playing;

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.playing = true;
        }

        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.playing = false;
        }

        public void Clear() { }

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }

    public sealed class ParticleSystemRenderer : Renderer { }
}
