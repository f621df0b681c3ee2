// Stand-in for Unity's engine rendering and physics parts: plain state holders (nothing is drawn or simulated).

namespace UnityEngine
{
    public class Texture : Object { }
    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }
    public class Sprite : Object { }

    public class Renderer : Component
    {
        Material[] mats;
        // A mesh renderer has two material slots (src reads materials[1] of a coin mesh).
        public Renderer() { mats = new Material[this is MeshRenderer ? 2 : 1]; for (int i = 0; i < mats.Length; i++) mats[i] = new Material(); }
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material[] materials { get => (Material[])mats.Clone(); set => mats = (Material[])value.Clone(); }
        public Material[] sharedMaterials { get => materials; set => materials = value; }
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
    public class MeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public static Camera main => FindObjectOfType<Camera>();
        public Color backgroundColor { get; set; }
        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(p.x - transform.position.x + Screen.width / 2f, p.y - transform.position.y + Screen.height / 2f, p.z - transform.position.z);
        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(p.x - Screen.width / 2f + transform.position.x, p.y - Screen.height / 2f + transform.position.y, p.z + transform.position.z);
    }

    public class Canvas : Behaviour
    {
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
    }
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
    public class BoxCollider : Collider { public Vector3 size { get; set; } = Vector3.one; }

    public class AudioClip : Object { }
}
