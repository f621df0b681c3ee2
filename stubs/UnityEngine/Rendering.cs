// Stand-in for Unity's engine rendering and physics parts: plain state holders (nothing is drawn or simulated).
using System;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object { }
    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
    }
    public class Sprite : Object { }

    public class Renderer : Component
    {
        Material[] mats;
        // A mesh renderer has two material slots (src reads materials[1] of a coin mesh).
        public Renderer() { mats = new Material[this is MeshRenderer ? 2 : 1]; for (int i = 0; i < mats.Length; i++) mats[i] = new Material(); }
        public bool enabled { get; set; } = true;
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public Material material { get => mats.Length > 0 ? mats[0] : null; set => mats = new[] { value }; }
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] materials { get => (Material[])mats.Clone(); set => mats = (Material[])value.Clone(); }
        public Material[] sharedMaterials { get => materials; set => materials = value; }
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
    }
    public class MeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class Camera : Behaviour
    {
        /// <summary>The first live camera tagged "MainCamera", as in Unity.</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
        public float orthographicSize { get; set; } = 5;
        public bool orthographic { get; set; }
        public float fieldOfView { get; set; } = 60;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        // A camera looking down +z, unrotated: pixels per world unit at a depth (the view's height spans Screen.height).
        float PixelsPerUnit(float depth) => Screen.height / (orthographic ? 2 * orthographicSize : 2 * depth * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2));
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
        public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z));
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool overrideSorting { get; set; }
        public float planeDistance { get; set; } = 100;
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
        public Canvas rootCanvas { get { Canvas r = this; for (var t = transform.parent; t != null; t = t.parent) if (t.GetComponent<Canvas>() is Canvas c) r = c; return r; } }
        public static void ForceUpdateCanvases() { }
    }
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }
    public class BoxCollider : Collider { public Vector3 size { get; set; } = Vector3.one; public Vector3 center { get; set; } }
    public class Collider2D : Behaviour { public bool isTrigger { get; set; } public Vector2 offset { get; set; } }
    public class BoxCollider2D : Collider2D { public Vector2 size { get; set; } = Vector2.one; }

    public class AudioClip : Object { public float length { get; set; } }
}
