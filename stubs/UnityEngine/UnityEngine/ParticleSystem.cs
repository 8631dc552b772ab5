// Stand-in for UnityEngine.ParticleSystem: keeps play state and the module values the scripts set (modules write through to their system); nothing is emitted.
namespace UnityEngine
{
    [RequireComponent(typeof(Renderer))]
    public partial class ParticleSystem : Component
    {
        bool playing;
        MinMaxCurve startLifetime = new MinMaxCurve(5f), startSize = new MinMaxCurve(1f), startSpeed = new MinMaxCurve(5f);
        MinMaxCurve startRotationX, startRotationY, startRotationZ, rateOverTime = new MinMaxCurve(10f), forceX;
        bool startRotation3D, emissionEnabled = true, noiseEnabled;
        Vector3 shapeScale = new Vector3(1f, 1f, 1f);

        public bool isPlaying
        {
            get { return playing; }
        }

        public float playbackSpeed { get; set; } = 1f;

        /// <summary>
        /// Play sets only this system's flag. Unity's Play also starts child particle systems by
        /// default.
        /// </summary>
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        /// <summary>
        /// This body is empty because the stub never makes particles. In Unity, Clear removes the
        /// system's live particles.
        /// </summary>
        public void Clear() { }

        // Alive while playing (no particles are made that could outlive it).
        public bool IsAlive() { return playing; }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }
        public NoiseModule noise { get { return new NoiseModule(this); } }
        public ForceOverLifetimeModule forceOverLifetime { get { return new ForceOverLifetimeModule(this); } }

        public struct MinMaxCurve
        {
            readonly float min;
            readonly float max;

            public MinMaxCurve(float constant) { min = constant; max = constant; }
            public MinMaxCurve(float min, float max) { this.min = min; this.max = max; }

            public float constant { get { return max; } }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }

            public MinMaxCurve startLifetime { get { return ps.startLifetime; } set { ps.startLifetime = value; } }
            public MinMaxCurve startSize { get { return ps.startSize; } set { ps.startSize = value; } }
            public MinMaxCurve startSpeed { get { return ps.startSpeed; } set { ps.startSpeed = value; } }
            public bool startRotation3D { get { return ps.startRotation3D; } set { ps.startRotation3D = value; } }
            public MinMaxCurve startRotationX { get { return ps.startRotationX; } set { ps.startRotationX = value; } }
            public MinMaxCurve startRotationY { get { return ps.startRotationY; } set { ps.startRotationY = value; } }
            public MinMaxCurve startRotationZ { get { return ps.startRotationZ; } set { ps.startRotationZ = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }

            public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return ps.rateOverTime; } set { ps.rateOverTime = value; } }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }

            public Vector3 scale { get { return ps.shapeScale; } set { ps.shapeScale = value; } }
        }

        public struct NoiseModule
        {
            readonly ParticleSystem ps;
            internal NoiseModule(ParticleSystem ps) { this.ps = ps; }

            public bool enabled { get { return ps.noiseEnabled; } set { ps.noiseEnabled = value; } }
        }

        public struct ForceOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal ForceOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }

            public MinMaxCurve x { get { return ps.forceX; } set { ps.forceX = value; } }
        }
    }
}
