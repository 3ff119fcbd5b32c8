/*
 * Debug panel that parses the typed text as a float and writes it to Time.timeScale, then logs the
 * value and closes the debugger window. For example, 1 gives normal speed, 0.5 half speed and 0
 * pauses scaled time. Start and OnDestroy add and remove the button listener.
 */
#define ENABLE_DEBUG_LOG

using UnityEngine;
using UnityEngine.UI;


namespace Ixvirex
{
    class DebugSpeedHackTest : FunctionUIBase
    {
        public override string Title { get { return "加速器測試"; } }

        [SerializeField]
        InputField m_TestTextInput;

        [SerializeField]
        Button m_TestButton;

        void Start()
        {
            m_TestButton.onClick.AddListener(OnTestButtonClick);
        }
        void OnDestroy()
        {
            m_TestButton.onClick.RemoveListener(OnTestButtonClick);
        }
        void OnTestButtonClick()
        {
            float scale = m_TestTextInput.text.ToSingle();
            Time.timeScale = scale;
            DebugHelper.LogFormat("設定倍率 [{0}]", scale);
            DebuggerUI.Singleton.CloseWindow();
        }
    }
}
