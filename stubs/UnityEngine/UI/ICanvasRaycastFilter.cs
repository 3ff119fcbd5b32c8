// Stand-in for UnityEngine.ICanvasRaycastFilter (engine not available).
namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
