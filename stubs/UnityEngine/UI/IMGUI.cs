// Stand-in for the immediate-mode GUI of UnityEngine (GUI, GUILayout) and TouchScreenKeyboard
// (engine not available): nothing is drawn, so no button is ever pressed and a toggle keeps its
// value; there is no on-screen keyboard.
namespace UnityEngine
{
    public partial class GUI
    {
        public static bool Button(Rect position, string text) { return false; }
    }

    public partial class GUILayout
    {
        public static void BeginVertical() { }
        public static void EndVertical() { }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
        public static bool Button(string text) { return false; }
        public static bool Toggle(bool value, string text) { return value; }
    }

    public partial class TouchScreenKeyboard
    {
        public static bool hideInput { get; set; }
    }
}
