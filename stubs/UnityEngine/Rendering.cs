// Stand-in for Unity's engine rendering and physics parts: plain state holders (nothing is drawn or simulated).
using System.Linq;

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
        /// <summary>The first live camera tagged "MainCamera", as in Unity.</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera");
        public float orthographicSize { get; set; } = 5;
        public bool orthographic { get; set; }
        public float fieldOfView { get; set; } = 60;
        public Color backgroundColor { get; set; }
        // A camera looking down +z, unrotated: pixels per world unit at a depth (the view's height spans Screen.height).
        float PixelsPerUnit(float depth) => Screen.height / (orthographic ? 2 * orthographicSize : 2 * depth * System.MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2));
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 d = p - transform.position;
            float k = PixelsPerUnit(d.z);
            return new Vector3(d.x * k + Screen.width / 2f, d.y * k + Screen.height / 2f, d.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float k = PixelsPerUnit(p.z);
            return transform.position + new Vector3((p.x - Screen.width / 2f) / k, (p.y - Screen.height / 2f) / k, p.z);
        }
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
