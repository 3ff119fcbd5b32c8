using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    /// <summary>Shows one log entry in full on the log page; its close button hides it.</summary>
    class LogDetail : MonoBehaviour
    {
        [SerializeField]
        Text m_Text;

        [SerializeField]
        Button m_Close;

        private void Awake()
        {
            if (m_Close != null)
            {
                m_Close.onClick.AddListener(() => gameObject.SetActive(false));
            }
        }

        public void Show(string _text)
        {
            m_Text.text = _text;
            gameObject.SetActive(true);
        }
    }
}
