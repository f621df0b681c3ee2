// Stand-in for Unity's engine ParticleSystem: settings only (nothing is emitted).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float startSize { get; set; } = 1;
        public Color startColor { get; set; } = Color.white;
        public void Play() { }
        public void Clear(bool withChildren = true) { }
    }
}
