// Stand-in for Unity's engine ParticleSystem: settings and play state only (nothing is emitted).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve startSize { get => ps.startSize; set => ps.startSize = value.constant; }
            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value.color; }
            public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value.constant; }
            public MinMaxCurve startSpeed { get => ps.startSpeed; set => ps.startSpeed = value.constant; }
            public float duration { get => ps.duration; set => ps.duration = value; }
            public bool loop { get => ps.loop; set => ps.loop = value; }
            public float simulationSpeed { get => ps.playbackSpeed; set => ps.playbackSpeed = value; }
        }
        bool playing;
        public float startSize { get; set; } = 1;
        public Color startColor { get; set; } = Color.white;
        public float startLifetime { get; set; } = 5;
        public float startSpeed { get; set; } = 5;
        public float duration { get; set; } = 5;
        public bool loop { get; set; } = true;
        public float playbackSpeed { get; set; } = 1;
        public int particleCount => 0;
        public MainModule main => new MainModule(this);
        public bool isPlaying => playing && gameObject.activeInHierarchy;
        public bool isStopped => !playing;
        public bool isPaused { get; private set; }
        public void Play() => Play(true);
        public void Play(bool withChildren) { playing = true; isPaused = false; if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.Play(false); }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { playing = false; if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.Stop(false); }
        public void Pause(bool withChildren = true) => isPaused = true;
        public void Clear(bool withChildren = true) { }
        public void Emit(int count) { }
        public void Simulate(float t, bool withChildren = true, bool restart = true) { }
        public bool IsAlive(bool withChildren = true) => isPlaying;
    }
}
