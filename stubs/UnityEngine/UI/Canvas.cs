// Stand-in for Unity's UI module (UnityEngine namespace): Canvas, RenderMode, CanvasGroup, RectTransformUtility.
// Plain state, nothing is drawn. Screen/world mapping goes through Camera (null camera = overlay: screen == world).
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
            => cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);

        // Maps the screen point onto the rect's plane and returns it in the rect's local space.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            var plane = rect.position;
            Vector3 world;
            if (cam == null) world = new Vector3(screenPoint.x, screenPoint.y, plane.z);
            else
            {
                world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, plane.z - cam.transform.position.z));
                world.z = plane.z;
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
