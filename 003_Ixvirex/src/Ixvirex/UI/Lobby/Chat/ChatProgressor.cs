/*
 * Drives the lobby chat input. A dropdown picks the channel (all, team or whisper), and a send
 * builds a ch_public, ch_team or ch_private socket packet, then locks the send button for 3
 * seconds. While a packet is pending, a loading modal shows. It closes when a Socket_Talk,
 * Socket_TeamTalk or Socket_Whisper event names the player as sender, on a failure event, or after
 * 15 seconds through TimeOut. Spam, and team messages sent without a team, are never sent; instead
 * they are added locally through ChatModel.AddSpam after a delay. SpeakerChannelBtnInit must run
 * before any whisper event, because it creates mChannelDatas.
 */
using Ixvirex.Networking;
using Ixvirex.Extensions;
using Ixvirex.UI.Lobby.Chat;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Ixvirex.UI.Lobby.Chat
{
    public class ChatProgressor : MonoSingletonBase<ChatProgressor>
    {
        private const float TALKING_COOLDOWN = 3.0f;
        private const float INPUT_FIELD_MAX_WIDTH = 1120.0f;

        /// <summary>
        /// The current channel. SpeakerChannelBtnInit, the dropdown listener and Event_SetWhisper
        /// set it, and OnSendButton_Click reads it to choose the packet.
        /// </summary>
        private SpeakerType mSpeakerType;

        [SerializeField]
        private RectTransform m_InputRectTrans;
        [SerializeField]
        private InputField m_Input;
        [SerializeField]
        private Button m_SendButton;
        [SerializeField]
        private Button m_RemoveButton;
        [SerializeField]
        private RectTransform m_WhisperBackground;
        [SerializeField]
        private Text m_WhisperLabel;
        [SerializeField]
        private RectTransform m_WhisperLabelRectTrans;
        [SerializeField]
        private RectTransform m_RemoveIconRectTrans;
        [SerializeField]
        private Dropdown m_ChannelDropdown;
        [SerializeField]
        private Text m_SendButtonTitle;
        [SerializeField]
        private Text m_PlaceHolder;

        private NetworkManager mSocket;
        private ChatModel mChatModel;
        private SpamModel mSpam = new SpamModel();
        private WhisperModel mWhisper = new WhisperModel();
        /// <summary>
        /// Time.time of the last send. OnInputField_Change compares against it to keep the button
        /// disabled during the cooldown.
        /// </summary>
        private float mLastChatTime;
        /// <summary>
        /// Dropdown entries keyed by SpeakerValue strings; null until SpeakerChannelBtnInit runs.
        /// </summary>
        private DropdownDataEx mChannelDatas;

        private void Awake()
        {
            mSocket = NetworkManager.Instance;
            mChatModel = ChatModel.Instance;

            // Each subscription made here is undone in OnDestroy.
            ClientData.Instance.Socket_Talk += Event_Talk;
            ClientData.Instance.Socket_TeamTalk += Event_TeamTalk;
            ClientData.Instance.Socket_Whisper += Event_Whisper;
            ClientData.Instance.Socket_TalkFailed += Event_Failed;
            ClientData.Instance.Socket_WhisperFailed += Event_Failed;
            ChatEventDispatcher.Event_SetWhisper += Event_SetWhisper;

            m_Input.onValueChange.AddListener(OnInputField_Change);
            m_SendButton.onClick.AddListener(OnSendButton_Click);
            m_RemoveButton.onClick.AddListener(OnRemoveWhisper);

            TouchScreenKeyboard.hideInput = false;
            // The button starts disabled and grey until text other than spaces is typed.
            m_SendButton.interactable = false;
            m_SendButtonTitle.color = Color.gray;
            m_RemoveButton.gameObject.SetActive(false);
        }

		private void Start()
		{
            m_SendButtonTitle.text = Localization.Get("介面文字/發言");
            m_PlaceHolder.text = Localization.Get("介面文字/發言提示");
		}

        private void OnDestroy()
        {
            ClientData.Instance.Socket_Talk -= Event_Talk;
            ClientData.Instance.Socket_TeamTalk -= Event_TeamTalk;
            ClientData.Instance.Socket_Whisper -= Event_Whisper;
            ClientData.Instance.Socket_TalkFailed -= Event_Failed;
            ClientData.Instance.Socket_WhisperFailed -= Event_Failed;
            ChatEventDispatcher.Event_SetWhisper -= Event_SetWhisper;

            m_Input.onValueChange.RemoveListener(OnInputField_Change);
            m_SendButton.onClick.RemoveListener(OnSendButton_Click);
            m_RemoveButton.onClick.RemoveListener(OnRemoveWhisper);
        }

        /// <summary>
        /// Rebuilds the dropdown from a new, cleared DropdownDataEx, so only All and possibly Team
        /// remain. All is always added. Team is added only when a team exists and is then
        /// preselected over All. mWhisper itself is not cleared here.
        /// </summary>
        public void SpeakerChannelBtnInit()
        {
            mChannelDatas = new DropdownDataEx(m_ChannelDropdown);
            mChannelDatas.Clear();

            string toTitle = string.Format("<color=#FFFFFF>{0}</color>", Localization.Get(string.Format("聊天頻道/{0}", 0)));
            string teamTitle = string.Format("<color=#64FF00>{0}</color>", Localization.Get(string.Format("聊天頻道/{0}", 6)));
            mChannelDatas.Add(toTitle, SpeakerValue(SpeakerType.All));
            if (TeamInfo.Instance.IsTeamCreated)
            {
                mChannelDatas.Add(teamTitle, SpeakerValue(SpeakerType.Team));
                mSpeakerType = SpeakerType.Team;
                SetSpeakerChannel(SpeakerType.Team);
            }
            else
            {
                mSpeakerType = SpeakerType.All;
                SetSpeakerChannel(SpeakerType.All);
            }

            // Old listeners are removed first, so repeated init calls do not stack handlers.
            m_ChannelDropdown.onValueChanged.RemoveAllListeners();
            m_ChannelDropdown.onValueChanged.AddListener((i) =>
            {
                // Picking Team or All drops the Whisper entry and clears the whisper target and
                // layout. Picking Whisper changes only mSpeakerType.
                mSpeakerType = (SpeakerType)Tools.ToInt32(mChannelDatas.GetData(i));
                switch (mSpeakerType)
                {
                    case SpeakerType.Team:
                    case SpeakerType.All:
                        mChannelDatas.Remove(SpeakerValue(SpeakerType.Whisper));
                        OnRemoveWhisper();
                        break;
                }
            });
        }

        private void CheckButtonState(string _msg)
        {
            // Both ASCII spaces and the full-width space U+3000 are stripped before counting.
            // isEmpty is true when any other character remains, and that enables the button. For
            // example, two spaces give false, while " a " gives true.
            _msg = _msg.Replace(" ", string.Empty).Replace("\u3000", string.Empty);
            bool isEmpty = _msg.Length > 0;

            m_SendButton.interactable = isEmpty;
            m_SendButtonTitle.color = isEmpty ? Color.white : Color.gray;
        }

        /// <summary>
        /// Shows the same loading modal a real send uses, with its 15-second timeout, but writes no
        /// packet. It waits PingTime × 0.001 seconds capped at 4, then hides the modal and adds the
        /// message locally. For example, PingTime 250 waits 0.25 s and 6000 waits 4 s.
        /// </summary>
        private IEnumerator FakeDelayProgressing(string _name, string _msg, MessageType _type = MessageType.Public)
        {
            LobbyModal.Instance.LoadingModal.Show(Localization.Get("系統訊息/處理中"), 15.0f, TimeOut);

            float delayTime = mSocket.PingTime * 0.001f;
            delayTime = delayTime > 4.0f ? 4.0f : delayTime;
            yield return new WaitForSeconds(delayTime);

            LobbyModal.Instance.LoadingModal.Hide();
            mChatModel.AddSpam(_type, _name, _msg);
        }

        private IEnumerator TalkingCooldown()
        {
            // Stamping the time first makes OnInputField_Change ignore edits until the cooldown
            // ends. The button is then disabled, and after 3 seconds it is re-enabled only if the
            // current input holds non-space text.
            mLastChatTime = Time.time;
            CheckButtonState(string.Empty);
            yield return new WaitForSeconds(TALKING_COOLDOWN);
            CheckButtonState(m_Input.text);
        }

        private void TimeOut()
        {
            LobbyModal.Instance.LoadingModal.Hide();
            ErrorHandler.ShowError("C0020");
        }

        /// <summary>
        /// Restores the input field to the full 1120 width at x 0, undoing the shift made by
        /// WhisperAutoFit.
        /// </summary>
        private void RemoveWhisper()
        {
            m_WhisperLabel.text = string.Empty;
            m_RemoveButton.gameObject.SetActive(false);
            m_InputRectTrans.SetWidth(INPUT_FIELD_MAX_WIDTH);
            Vector2 inputFieldPos = m_InputRectTrans.anchoredPosition;
            inputFieldPos.x = 0f;
            m_InputRectTrans.anchoredPosition = inputFieldPos;
            m_InputRectTrans.gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides the parts being measured and waits one frame. It then sets the whisper background
        /// width to the label width plus its x offset plus the icon width plus its x offset, and
        /// shifts the input field right by that width. For example, a label 200 wide at 20 and an
        /// icon 40 wide at 10 give 270, leaving an input field 850 wide at x 270.
        /// </summary>
        private IEnumerator WhisperAutoFit()
        {
            m_InputRectTrans.gameObject.SetActive(false);
            m_RemoveButton.gameObject.SetActive(true);
            m_WhisperBackground.gameObject.SetActive(false);
            m_RemoveIconRectTrans.gameObject.SetActive(false);
            yield return null;

            float bgWidth = m_WhisperLabelRectTrans.GetWidth() + m_WhisperLabelRectTrans.anchoredPosition.x + m_RemoveIconRectTrans.GetWidth() + m_RemoveIconRectTrans.anchoredPosition.x;
            m_WhisperBackground.SetWidth(bgWidth);
            m_InputRectTrans.SetWidth(INPUT_FIELD_MAX_WIDTH - bgWidth);
            Vector2 inputFieldPos = m_InputRectTrans.anchoredPosition;
            inputFieldPos.x = bgWidth;
            m_InputRectTrans.anchoredPosition = inputFieldPos;
            m_InputRectTrans.gameObject.SetActive(true);
            m_WhisperBackground.gameObject.SetActive(true);
            m_RemoveIconRectTrans.gameObject.SetActive(true);
            m_Input.ActivateInputField();
        }

        private void OnInputField_Change(string _msg)
        {
            // Emoji are removed and the cleaned text is written back into the field.
            _msg = Tools._String.RemoveEmoji(_msg);
            m_Input.text = _msg;

            //防止冷卻時間的Couroutine還沒結束
            if (Time.time - mLastChatTime > TALKING_COOLDOWN)
            {
                CheckButtonState(_msg);
            }
        }
            
        private void OnSendButton_Click()
        {
            string msg = m_Input.text;
            bool isWhisper = mWhisper.IsWhisper();
			// The ?: operator binds more loosely than ||, so whispers, team messages and sends
			// while disconnected are never spam-checked. Only other sends reach mSpam.IsSpam.
			bool isSpam =
				isWhisper ||
				mSpeakerType == SpeakerType.Team ||
				mSocket.ConnectionStatus == ConnectionState.Disconnected
				         ? false
				         : mSpam.IsSpam(msg);

            if (isSpam)
            {
                StartCoroutine(FakeDelayProgressing(ClientData.Instance.UserName, msg));
            }
            else if (isWhisper && mWhisper.Target == ClientData.Instance.UserName)
            {
                mChatModel.AddWarning(MessageType.WhisperWarning, "C0022");
            }
            else
            {
                string packet = string.Empty;
                if (isWhisper)
                {
                    // Target and message are escaped before being placed in the JSON body; the
                    // doubled braces in the format string produce literal braces.
                    packet = string.Format("ch_private {{\"to\":\"{0}\",\"msg\":\"{1}\"}}", Tools._String.AddEscapeSymbol(mWhisper.Target), Tools._String.AddEscapeSymbol(msg));
                }
                else if (mSpeakerType == SpeakerType.All)
                {
                    packet = string.Format("ch_public {{\"msg\":\"{0}\"}}", Tools._String.AddEscapeSymbol(msg));
                }
                else if (mSpeakerType == SpeakerType.Team)
                {
                    if (TeamInfo.Instance.IsTeamCreated)
                    {
                        packet = string.Format("ch_team {{\"msg\":\"{0}\"}}", Tools._String.AddEscapeSymbol(msg));
                    }
                    else
                    {
                        // With no team, the team message is treated like spam and shown only
                        // locally under MessageType.Team. packet stays empty, so nothing is
                        // written to the socket.
                        StartCoroutine(FakeDelayProgressing(ClientData.Instance.UserName, msg, MessageType.Team));
                    }
                }

                if (!string.IsNullOrEmpty(packet))
                {
                    LobbyModal.Instance.LoadingModal.Show(Localization.Get("系統訊息/處理中"), 15.0f, TimeOut);
                    ClientData.Instance.WriteSocket(packet);
                }
            }
            // Every branch ends here: the input is cleared and the cooldown starts, even after a
            // warning or a local-only message.
            m_Input.text = string.Empty;
            StartCoroutine(TalkingCooldown());
        }

        /// <summary>
        /// Clears the whisper target and layout. Only when the current channel is Whisper is its
        /// dropdown entry removed and All selected.
        /// </summary>
        private void OnRemoveWhisper()
        {
            mWhisper.Clear();
            RemoveWhisper();
            if (mSpeakerType == SpeakerType.Whisper)
            {
                mChannelDatas.Remove(SpeakerValue(SpeakerType.Whisper));
                SetSpeakerChannel(SpeakerType.All);
            }
        }

        /// <summary>
        /// Only an event naming the player as sender closes the loading modal. The team-talk and
        /// whisper handlers below follow the same rule.
        /// </summary>
        private void Event_Talk(string _sender, string _msg)
        {
            if (_sender == ClientData.Instance.UserName)
            {
                LobbyModal.Instance.LoadingModal.Hide();
            }
        }

        private void Event_TeamTalk(string _sender, string _msg)
        {
            if (_sender == ClientData.Instance.UserName)
            {
                LobbyModal.Instance.LoadingModal.Hide();
            }
        }

        private void Event_Whisper(string _sender, string _to, string _msg)
        {
            if (_sender == ClientData.Instance.UserName)
            {
                LobbyModal.Instance.LoadingModal.Hide();
            }
        }

        /// <summary>
        /// Any failure closes the modal; the error code is not read here.
        /// </summary>
        private void Event_Failed(string _errorCode)
        {
            LobbyModal.Instance.LoadingModal.Hide();
        }

        /// <summary>
        /// Adds the Whisper dropdown entry only once and switches to it if needed. It then stores
        /// the target, shows the name and refits the layout over the next frame.
        /// </summary>
        private void Event_SetWhisper(string _playerName)
        {
            if (!mChannelDatas.IsContain(SpeakerValue(SpeakerType.Whisper)))
            {
                string whisperTitle = string.Format("<color=#FF7800>{0}</color>", Localization.Get(string.Format("聊天頻道/{0}", 3)));
                mChannelDatas.Add(whisperTitle, SpeakerValue(SpeakerType.Whisper));
            }

            if (mSpeakerType != SpeakerType.Whisper)
            {
                mSpeakerType = SpeakerType.Whisper;
                SetSpeakerChannel(SpeakerType.Whisper);
            }
            mWhisper.SetWhisper(_playerName);
            m_WhisperLabel.text = _playerName;
            StartCoroutine(WhisperAutoFit());
        }

        private void SetSpeakerChannel(SpeakerType _type)
        {
            if (mChannelDatas.IsContain(SpeakerValue(_type)))
            {
                mChannelDatas.Select(SpeakerValue(_type));
            }
        }

        /// <summary>
        /// Dropdown values are the enum's numeric value written as text.
        /// </summary>
        private string SpeakerValue(SpeakerType _type)
        {
            return ((int)_type).ToString();
        }
    }
}
