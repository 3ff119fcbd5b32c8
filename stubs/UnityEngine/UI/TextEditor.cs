// Stand-in for UnityEngine.TextEditor and UnityEngine.GUIContent (engine not available):
// the clipboard is one string shared by the process.
namespace UnityEngine
{
    public partial class GUIContent
    {
        public string text;
        public GUIContent() { text = string.Empty; }
        public GUIContent(string text) { this.text = text; }
    }

    public partial class TextEditor
    {
        private static string s_Clipboard = string.Empty;
        public GUIContent content = new GUIContent();
        public void OnFocus() { }
        public void Copy() { s_Clipboard = content.text; }
        public void Paste() { content = new GUIContent(s_Clipboard); }
    }
}
