// Stand-in for Unity's UnityEngine.ParticleSystem: not Unity's code; only the members the game calls. No particles are simulated; the play state and module values are kept.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool m_EmissionEnabled = true;
        MinMaxCurve m_StartRotation;

        public bool isPlaying { get; private set; }

        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem p in Targets(withChildren))
            {
                p.isPlaying = true;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem p in Targets(withChildren))
            {
                p.isPlaying = false;
            }
        }

        ParticleSystem[] Targets(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        /// <summary>
        /// Only a constant is held; Unity's curve also has a mode, a second constant and curves,
        /// which are absent here.
        /// </summary>
        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        // Modules are views on their system: setting a value writes it into the system.
        public struct EmissionModule
        {
            readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled
            {
                get => m_System.m_EmissionEnabled;
                set => m_System.m_EmissionEnabled = value;
            }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public MinMaxCurve startRotation
            {
                get => m_System.m_StartRotation;
                set => m_System.m_StartRotation = value;
            }
        }
    }
}
