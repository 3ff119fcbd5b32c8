using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    /// <summary>
    /// The debug window: a hidden switch button opens it, and it shows one FunctionUIBase page at
    /// a time. Init creates it once for the whole run.
    /// </summary>
    public class DebuggerUI : MonoBehaviour
    {
        [SerializeField]
        private Button m_SwitchingBtn;

        [SerializeField]
        private GameObject m_Window;

        [SerializeField]
        private FunctionUIBase[] m_Pages;

        public static DebuggerUI Singleton { get; private set; }

        public static void Init()
        {
            if (Singleton != null)
            {
                return;
            }
            GameObject prefab = Resources.Load<GameObject>("Prefabs/DebuggerUI");
            GameObject go = prefab != null ? Instantiate(prefab) : new GameObject("DebuggerUI");
            Singleton = go.GetComponent<DebuggerUI>() ?? go.AddComponent<DebuggerUI>();
            DontDestroyOnLoad(go);
        }

        /// <summary>Whether the button that opens the window shows; the debug activators turn it on.</summary>
        public bool SwitchingBtnVisible
        {
            get { return m_SwitchingBtn != null && m_SwitchingBtn.gameObject.activeSelf; }
            set
            {
                if (m_SwitchingBtn != null)
                {
                    m_SwitchingBtn.gameObject.SetActive(value);
                }
            }
        }

        public void OpenWindow(int _page)
        {
            if (m_Window == null)
            {
                return;
            }
            m_Window.SetActive(true);
            for (int i = 0; m_Pages != null && i < m_Pages.Length; i++)
            {
                m_Pages[i].gameObject.SetActive(i == _page);
            }
        }

        public void CloseWindow()
        {
            if (m_Window != null)
            {
                m_Window.SetActive(false);
            }
        }

        private void Awake()
        {
            if (m_SwitchingBtn != null)
            {
                m_SwitchingBtn.gameObject.SetActive(false);
                m_SwitchingBtn.onClick.AddListener(() => OpenWindow(0));
            }
            // the function list's buttons (1..) open the page of their number
            DebugFunctionSelection selection = m_Pages != null && m_Pages.Length > 0 ? m_Pages[0] as DebugFunctionSelection : null;
            if (selection != null)
            {
                selection.Event_OnChanged += OpenWindow;
            }
            CloseWindow();
        }
    }
}
