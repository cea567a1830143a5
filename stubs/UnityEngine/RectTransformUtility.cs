// Stand-in for Unity's UnityEngine.RectTransformUtility: screen/rect conversions with plain math (no camera means screen space equals world space).
namespace UnityEngine
{
    /// <summary>
    /// Each screen-point test builds on ScreenPointToWorldPointInRectangle, which meets a ray with
    /// the plane of the rect.
    /// </summary>
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            // The ray here always runs along world +Z from the screen point; Unity casts the
            // camera's ScreenPointToRay instead, which differs for perspective or rotated cameras.
            Vector3 origin = cam == null ? new Vector3(screenPoint.x, screenPoint.y, -100f) : cam.ScreenToWorldPoint(screenPoint);
            Vector3 normal = rect.rotation * Vector3.back;
            float along = Vector3.Dot(Vector3.forward, normal);
            if (Mathf.Abs(along) < 1E-06f)
            {
                worldPoint = Vector3.zero;
                return false;
            }
            worldPoint = origin + Vector3.forward * (Vector3.Dot(rect.position - origin, normal) / along);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            if (ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 worldPoint))
            {
                localPoint = rect.InverseTransformPoint(worldPoint);
                return true;
            }
            localPoint = Vector2.zero;
            return false;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null)
        {
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 localPoint) && rect.rect.Contains(localPoint);
        }
    }
}
