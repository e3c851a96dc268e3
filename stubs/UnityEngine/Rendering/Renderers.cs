// Stand-in for UnityEngine.Renderer, SpriteRenderer, SpriteMask, LineRenderer, Light and Tilemaps.TilemapRenderer: plain render state.
namespace UnityEngine
{
    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class Renderer : Component
    {
        Material shared;
        [System.NonSerialized] Material instance;   // the copy this renderer made; clones make their own
        public bool enabled { get; set; } = true;

        // Like Unity, reading .material gives this renderer its own copy of the shared material (once).
        public Material material
        {
            get
            {
                if (shared is null || ReferenceEquals(shared, instance)) return shared;
                instance = new Material(shared) { name = shared.name + " (Instance)" };
                return shared = instance;
            }
            set => shared = value;
        }
        public Material sharedMaterial { get => shared; set => shared = value; }
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }

        // No cameras render here: a renderer counts as visible while it is enabled on an active object.
        public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public sealed class SpriteRenderer : Renderer
    {
        Sprite m_Sprite;
        // Assigning a sprite sizes the renderer to it (simple draw mode); size can then be changed freely.
        public Sprite sprite
        {
            get => m_Sprite;
            set { m_Sprite = value; if (value != null) size = value.rect.size / value.pixelsPerUnit; }
        }
        public Vector2 size { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteMaskInteraction maskInteraction { get; set; }
    }

    public sealed class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public int positionCount
        {
            get => positions.Length;
            set { var p = new Vector3[System.Math.Max(0, value)]; System.Array.Copy(positions, p, System.Math.Min(p.Length, positions.Length)); positions = p; }
        }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }
}

namespace UnityEngine.Tilemaps
{
    public sealed class TilemapRenderer : Renderer { }
}
