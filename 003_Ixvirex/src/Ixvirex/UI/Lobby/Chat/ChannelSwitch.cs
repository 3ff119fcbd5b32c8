/*
 * Connects the chat channel tabs to channel switching. The three serialized arrays are parallel,
 * so entry i of m_ChannelTypes belongs to button i and title i. Start localizes each title and
 * subscribes OnSwitch to each button, and OnDestroy removes those listeners. When a button turns
 * on, its position in the array picks the channel type, which is broadcast through
 * ChatEventDispatcher.SwitchChannel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Chat
{
    public class ChannelSwitch : MonoSingletonBase<ChannelSwitch>
    {
        [SerializeField]
        private MessageType[] m_ChannelTypes = new MessageType[0];
        
        [SerializeField]
        private ToggleEx[] m_Buttons = new ToggleEx[0];
        
        [SerializeField]
        private Text[] m_Titles = new Text[0];
        
        private void Awake()
        {
            int channelCount = m_ChannelTypes.Length;
            int buttonCount = m_Buttons.Length;
            int titleCount = m_Titles.Length;

            // A length mismatch is only logged as an exception object; nothing is thrown, so Awake
            // and Start still run.
            if (channelCount != buttonCount || channelCount != titleCount)
            {
                DebugHelper.LogException(new System.Exception(string.Format("聊天頻道按鈕無法正確對應, 頻道數量:{0}, 按鈕數量:{1}, 標題數量:{2}", channelCount, buttonCount, titleCount)));
            }
        }
        
        private void Start()
        {            
            for (int i = 0; i < m_ChannelTypes.Length; i++)
            {
                var type = m_ChannelTypes[i];
                // The localization key is the fixed prefix followed by the enum's integer value,
                // so a type whose value is 2 reads the key ending in "/2".
                m_Titles[i].text = Localization.Get(string.Format("聊天頻道/{0}", (int)type));
                m_Buttons[i].onValueChanged.AddListener(OnSwitch);
            }            
        }
        
        private void OnDestroy()
        {
            for (int i = 0; i < m_ChannelTypes.Length; i++)
            {
                m_Buttons[i].onValueChanged.RemoveListener(OnSwitch);
            }          
        }
        
        /// <summary>
        /// A toggle turning off is ignored, so only the newly selected tab dispatches a switch.
        /// </summary>
        private void OnSwitch(ToggleEx _toggle, bool _isOn)
        {
            if (!_isOn)
            {
                return;
            }
            
            int index = -1;
            
            // Matches the toggle by reference; if it is not in the array, index stays -1 and
            // nothing is dispatched.
            for (int i = 0; i < m_ChannelTypes.Length; i++)
            {
                if (m_Buttons[i] == _toggle)
                {
                    index = i;
                    break;
                }
            }
            
            if (index >= 0)
            {
                var type = m_ChannelTypes[index];
                ChatEventDispatcher.SwitchChannel(type);
            }
        }
    }
}
