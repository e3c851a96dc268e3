// Stand-in for UnityEngine.Camera: plain state plus an orthographic screen/viewport/world mapping (2D game).
using System.Linq;

namespace UnityEngine
{

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                var cams = World.objects.Where(g => !g.destroyed && !g.isAsset && g.activeInHierarchy)
                                        .SelectMany(g => g.components.OfType<Camera>()).Where(c => c.enabled && !c.destroyed).ToList();
                // Falls back to any enabled camera when none is tagged MainCamera, unlike Unity,
                // which then gives null.
                return cams.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
            }
        }

        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public Color backgroundColor { get; set; } = Color.black;
        public int cullingMask { get; set; } = -1;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)Screen.width / Screen.height;

        // Viewport (0..1) <-> world, centred on the camera position; z is the distance from the camera.
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            // Always orthographic: neither the orthographic flag nor the camera rotation is used.
            var p = transform.position;
            return new Vector3(p.x + (v.x - 0.5f) * 2f * orthographicSize * aspect, p.y + (v.y - 0.5f) * 2f * orthographicSize, p.z + v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            var p = transform.position;
            return new Vector3((w.x - p.x) / (2f * orthographicSize * aspect) + 0.5f, (w.y - p.y) / (2f * orthographicSize) + 0.5f, w.z - p.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z));
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var v = WorldToViewportPoint(w);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
    }
}
