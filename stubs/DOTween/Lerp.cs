// Stand-in for DOTween (DG.Tweening): how tweens blend values.
using UnityEngine;

namespace DG.Tweening
{
    internal static class Lerp
    {
        internal static float Float(float a, float b, float t) { return a + (b - a) * t; }
        internal static Vector2 Vector2(Vector2 a, Vector2 b, float t) { return new Vector2(Float(a.x, b.x, t), Float(a.y, b.y, t)); }
        internal static Vector3 Vector3(Vector3 a, Vector3 b, float t) { return new Vector3(Float(a.x, b.x, t), Float(a.y, b.y, t), Float(a.z, b.z, t)); }
        internal static Color Color(Color a, Color b, float t) { return new Color(Float(a.r, b.r, t), Float(a.g, b.g, t), Float(a.b, b.b, t), Float(a.a, b.a, t)); }

        // Shows the end text's first characters in place of the start text's.
        internal static string Text(string a, string b, float t)
        {
            a = a ?? string.Empty;
            int shown = Mathf.Clamp(Mathf.RoundToInt(b.Length * t), 0, b.Length);
            return b.Substring(0, shown) + (shown < a.Length ? a.Substring(shown) : string.Empty);
        }
    }
}
