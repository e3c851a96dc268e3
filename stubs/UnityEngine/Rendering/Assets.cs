// Stand-in for UnityEngine.Sprite, Texture, Texture2D, Shader and Material: plain asset state, no GPU.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Only the size is kept, and no pixel data or format is allocated. Unity's constructor
        /// creates an RGBA32 texture with mipmaps and pixel storage.
        /// </summary>
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        // pivot is normalized (0..1) like Unity's API; Sprite.pivot reports it in pixels.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        // Stable per-process id for a shader property name (same name -> same id).
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }
    }

    public class Material : Object
    {
        static readonly int ColorId = Shader.PropertyToID("_Color");
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor(ColorId); set => SetColor(ColorId, value); }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => floats[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => floats.TryGetValue(nameID, out var v) ? v : 0f;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => colors[nameID] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => colors.TryGetValue(nameID, out var v) ? v : nameID == ColorId ? Color.white : Color.clear;
    }
}
