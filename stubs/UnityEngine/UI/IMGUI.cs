// Stand-in for the immediate-mode GUI of UnityEngine (GUI, GUILayout, GUIContent, TextEditor) and
// TouchScreenKeyboard (engine not available): nothing is drawn, so no button is ever pressed and a
// toggle keeps its value; there is no on-screen keyboard; the clipboard lives in the process.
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

    public partial class GUIContent
    {
        public string text;
        public GUIContent() { text = string.Empty; }
        public GUIContent(string text) { this.text = text; }
    }

    public partial class TextEditor
    {
        private static string s_Clipboard = string.Empty;
        private bool m_AllSelected;

        public GUIContent content = new GUIContent();

        // Focusing selects the whole text.
        public void OnFocus() { m_AllSelected = true; }

        // Copies the selection (nothing when nothing is selected) to the clipboard.
        public void Copy()
        {
            if (m_AllSelected) s_Clipboard = content.text ?? string.Empty;
        }

        // Replaces the selection (or appends) with the clipboard text.
        public bool Paste()
        {
            content.text = (m_AllSelected ? string.Empty : content.text) + s_Clipboard;
            m_AllSelected = false;
            return s_Clipboard.Length > 0;
        }
    }
}
