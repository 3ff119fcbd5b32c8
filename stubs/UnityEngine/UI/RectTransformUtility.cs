// Stand-in for UnityEngine.RectTransformUtility (engine not available): screen/world conversions.
// Without a camera (overlay canvas) screen and world x/y are the same.
namespace UnityEngine
{
    public static partial class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            Vector3 p = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(p.x, p.y);
        }

        // Where the screen point's ray meets the rect's plane; false when it runs along the plane.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector2.zero;
            if (cam == null)
            {
                worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
                return true;
            }
            Ray ray = cam.ScreenPointToRay(screenPoint);
            Vector3 normal = rect.forward;
            float denom = Vector3.Dot(ray.direction, normal);
            if (Mathf.Approximately(denom, 0f)) return false;
            float distance = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            worldPoint = ray.GetPoint(distance);
            return true;
        }
    }
}
