// Stand-in for Unity's UnityEngine.ParticleSystem: main and emission module settings kept, no particles.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private float duration = 5f;
        private bool loop = true;
        private MinMaxGradient startColor = Color.white;
        private MinMaxCurve rateOverTime = 10f;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public float constant { get; set; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            /// <summary>
            /// This is read-only in the stub, but Unity's MainModule also lets duration be set
            /// while the system is stopped.
            /// </summary>
            public float duration => system.duration;

            public bool loop
            {
                get => system.loop;
                set => system.loop = value;
            }

            public MinMaxGradient startColor
            {
                get => system.startColor;
                set => system.startColor = value;
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve rateOverTime
            {
                get => system.rateOverTime;
                set => system.rateOverTime = value;
            }
        }
    }
}
