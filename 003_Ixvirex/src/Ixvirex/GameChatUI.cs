/*
 * Drives in-match push-to-talk voice chat: channel radio buttons, a speak button with a time cap
 * and cooldown, and an indicator showing who is talking. When ClientData raises its player-info
 * event, OnPlayerInfo rebinds every button listener and requests a starting channel through
 * ClientData.CVoiceChannel. GetNowChannel then records whatever channel its caller reports and
 * highlights the matching button. Holding the speak button starts VoiceChatRecorder, whose samples
 * go to the other players by RPC. Releasing the button, leaving it or reaching 2.5 seconds stops
 * recording and starts a 5-second cooldown. NetworkFrame speaking notifications show the other
 * talker's name unless this player is recording or has no talk channel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VoiceChat;
using Ixvirex.Game;

namespace Ixvirex
{
    public class GameChatUI : MonoBehaviour
    {
        public enum emChatChannel
        {
            /// <summary>
            /// NotSet means no channel has been reported yet; both None and NotSet block recording
            /// and suppress the other-talker indicator.
            /// </summary>
            None = 0,
            MyTeam = 1,
            AllPlayers = 2,
            NotSet = 999
        }

        [SerializeField] private GameObject m_UiRoot;
        [SerializeField] private CustomButton m_SpeakButton;
        [SerializeField] private ChannelButtonUI m_NoneChannel;
        [SerializeField] private ChannelButtonUI m_MyTeamChannel;
        [SerializeField] private ChannelButtonUI m_AllPlayersChannel;
        [SerializeField] private FrameAnim m_OthersTalk; // 對方在講話
        [SerializeField] private Text m_OtherTalkerName;
        [SerializeField] private UIFlash m_OtherTalkerFlash;
        [SerializeField] private FrameAnim m_MeTalk; // 你在講話
        [SerializeField] private Image m_ButtonCD;

        /// <summary>
        /// Initialized with an empty handler so Invoke never meets a null delegate, even with no
        /// subscribers.
        /// </summary>
        public static event Action<bool> Event_IsRecording = (a) => { };

        private Dictionary<emChatChannel, ChannelButtonUI> mRadioSet = new Dictionary<emChatChannel, ChannelButtonUI>();
        /// <summary>
        /// Starts as NotSet and changes only in GetNowChannel; SendNewChannel compares against it
        /// but never sets it.
        /// </summary>
        private emChatChannel mCurrentChannel = emChatChannel.NotSet;

        private bool mRecording;
        private float mTalkingTimeMax = 2.5f; // 錄音上限
        private float mTalkingTime;
        private float mTalkingCD = 0f; // 錄音CD
        private float mTalkingCDMax = 5; // 錄音CD上限
        private float mSendingCD;
        private float mLastWarningTime = -1.0f;

        public bool IsRecording
        {
            get
            {
                return mRecording;
            }
            set
            {
                mRecording = value;
                // Starting own recording stops the others-talking animation so only one indicator
                // runs.
                if (mRecording)
                {
                    if (m_MeTalk != null)
                        m_MeTalk.PlaySection("Play", -1);
                    if (m_OthersTalk != null)
                        m_OthersTalk.Stop();
                }
                else
                {
                    if (m_MeTalk != null)
                        m_MeTalk.Stop();
                }
            }
        }

        private void Start()
        {
            m_SpeakButton.gameObject.SetActive(false);

            this.m_NoneChannel.SetButtonOn(false);
            this.m_MyTeamChannel.SetButtonOn(false);
            this.m_AllPlayersChannel.SetButtonOn(false);

            ClientData.Instance.Socket_PlayerInfo += this.OnPlayerInfo;
            NetworkFrame.Event_PlayerSpeaking += OnPlayerSpeaking;

            GameEventDispatcher.Event_OnVoiceChatChanged += this.OnChangeOptionSetting;

            GameLogic.Instance.Event_OnStep += Instance_Event_OnStep;

            if (VoiceChatRecorder.Instance != null)
                VoiceChatRecorder.Instance.NewSample += this.OnNewSample;
        }

        private void Instance_Event_OnStep(GameLogic _logic)
        {
            if (_logic.CurrentStep == GameLogic.Step.GameOver)
            {
                m_UiRoot.SetActive(false);
            }
        }

        private void Update()
        {
            // 錄音上限
            if (IsRecording)
            {
                // Example: at 60 fps about 150 frames add up to the 2.5-second cap, which
                // force-releases the recording.
                mTalkingTime += UnityEngine.Time.deltaTime;
                if (mTalkingTime >= mTalkingTimeMax)
                {
                    ReleaseRecording();
                }
            }
            else
            {
                mTalkingTime = 0;
            }

            // 錄音CD
            if (mTalkingCD > 0)
            {
                // Fill is the remaining fraction, e.g. 2.5 of 5 seconds left gives 0.5; it is set
                // before this frame's decrement.
                m_ButtonCD.fillAmount = mTalkingCD / mTalkingCDMax;
            }
            else if (mTalkingCD == 0 && m_ButtonCD.fillAmount != 0)
            {
                // Runs once the clamp below has brought the timer to exactly 0, clearing the
                // leftover fill a single time.
                m_ButtonCD.fillAmount = 0;
            }
            mTalkingCD = Mathf.Max(0, mTalkingCD - UnityEngine.Time.deltaTime);

            // 發言CD
            mSendingCD = Mathf.Max(0, mSendingCD - UnityEngine.Time.deltaTime);
        }

        private void OnDestroy()
        {
            // Removes every button listener added in OnPlayerInfo before the event handlers are
            // detached.
            this.ClearButtonListener();

            ClientData.Instance.Socket_PlayerInfo -= this.OnPlayerInfo;
            NetworkFrame.Event_PlayerSpeaking -= OnPlayerSpeaking;

            GameEventDispatcher.Event_OnVoiceChatChanged -= this.OnChangeOptionSetting;

            if (VoiceChatRecorder.Instance != null)
                VoiceChatRecorder.Instance.NewSample -= this.OnNewSample;

            // Only unsubscribes when a GameLogic instance still exists.
            if (GameLogic.Instance != null)
                GameLogic.Instance.Event_OnStep -= Instance_Event_OnStep;
        }

        /// <summary>
        /// Stores the channel passed in, colors each registered radio button on or off, and shows
        /// the speak button only for MyTeam or AllPlayers; while mRadioSet is empty, only the speak
        /// button changes.
        /// </summary>
        public void GetNowChannel(emChatChannel _chatChannel)
        {
            this.mCurrentChannel = _chatChannel;

            foreach (KeyValuePair<emChatChannel, ChannelButtonUI> pair in this.mRadioSet)
            {
                pair.Value.SetChannelOn(pair.Key == this.mCurrentChannel);
            }

            m_SpeakButton.gameObject.SetActive(mCurrentChannel == emChatChannel.MyTeam || mCurrentChannel == emChatChannel.AllPlayers);
        }

        private void SendNewChannel(emChatChannel _chatChannel)
        {
            // Requests are throttled to one per 0.5 seconds, and a request for the current channel
            // is dropped; a dropped request is not retried later.
            if (mSendingCD > 0)
                return;

            if (this.mCurrentChannel == _chatChannel)
                return;

            // Only asks for the change; mCurrentChannel stays as it is until GetNowChannel is
            // called.
            ClientData.Instance.CVoiceChannel(_chatChannel);

            mSendingCD = 0.5f;
        }

        /// <summary>
        /// 按下喊話按鈕
        /// </summary>
        private void PressRecording()
        {
            // Without recording permission in the player settings, a warning is shown at most once
            // per 2 seconds and nothing else happens.
            if (!PlayerPrefsManager.RecordAudioActivated)
            {
                if (UnityEngine.Time.time - mLastWarningTime > 2.0f)
                {
                    mLastWarningTime = UnityEngine.Time.time;
                    string msg = Localization.Get("介面文字/開啟錄音提示");
                    if (UIManager.Instance)
                        UIManager.Instance.BattleMessageMan.PlayWarning(msg);
                }
                return;
            }

            if (mTalkingCD > 0)
                return;

            if (this.mCurrentChannel == emChatChannel.None || this.mCurrentChannel == emChatChannel.NotSet)
                return;

            if (this.IsRecording)
                return;

            // 開始錄音
            IsRecording = VoiceChat.VoiceChatRecorder.Instance.StartRecording();

            // Fires with the recorder's result assigned just above, so a failed start is reported
            // as false.
            Event_IsRecording.Invoke(IsRecording);
        }

        /// <summary>
        /// 結束喊話按鈕
        /// </summary>
        private void ReleaseRecording()
        {
            // Called by pointer up, pointer exit and the time cap in Update; the IsRecording guard
            // makes repeated calls do nothing, so the 5-second cooldown is set once per recording.
            if (this.IsRecording)
            {
                //結束錄音
                VoiceChat.VoiceChatRecorder.Instance.StopRecording();
                IsRecording = false;

                mTalkingCD = mTalkingCDMax;

                Event_IsRecording.Invoke(IsRecording);
            }
        }

        private void OnPlayerInfo()
        {
            // Clearing first lets this run again on each player-info event; otherwise
            // Dictionary.Add below would throw on a duplicate key and the listeners would stack.
            this.mRadioSet.Clear();
            this.ClearButtonListener();

            // With chat disabled, everything stays cleared and no channel is requested.
            if (ClientData.Instance.GameChatDisable)
                return;

            //預設選項
            this.GetNowChannel(this.mCurrentChannel);

            // The speak button is shown here even before a talk channel is known; PressRecording
            // still refuses while the channel is None or NotSet.
            m_SpeakButton.gameObject.SetActive(true);
            m_SpeakButton.onPointerDown.AddListener(PressRecording);
            m_SpeakButton.onPointerUp.AddListener(ReleaseRecording);
            m_SpeakButton.onPointerExit.AddListener(ReleaseRecording);
 
            //設定禁言button
            this.mRadioSet.Add(emChatChannel.None, this.m_NoneChannel);
            this.m_NoneChannel.ChannelButton.onClick.AddListener(() =>
            {
                this.SendNewChannel(emChatChannel.None);
            });
            this.m_NoneChannel.SetText(Localization.Get("遊戲語音/禁言"));
            this.m_NoneChannel.SetButtonOn(true);

            //設定隊友button
            this.mRadioSet.Add(emChatChannel.MyTeam, this.m_MyTeamChannel);
            this.m_MyTeamChannel.ChannelButton.onClick.AddListener(() =>
            {
                this.SendNewChannel(emChatChannel.MyTeam);
            });
            this.m_MyTeamChannel.SetText(Localization.Get("遊戲語音/隊友"));
            this.m_MyTeamChannel.SetButtonOn(true);

            //設定全體button
            this.mRadioSet.Add(emChatChannel.AllPlayers, this.m_AllPlayersChannel);
            this.m_AllPlayersChannel.ChannelButton.onClick.AddListener(() =>
            {
                this.SendNewChannel(emChatChannel.AllPlayers);
            });
            this.m_AllPlayersChannel.SetText(Localization.Get("遊戲語音/全體"));
            this.m_AllPlayersChannel.SetButtonOn(true);

            // Example: voice chat enabled in settings requests MyTeam, otherwise None. While the
            // current channel is still NotSet, either choice differs from it and is sent unless
            // the 0.5-second throttle is active.
            emChatChannel newChannel = PlayerPrefsManager.VoiceChatActivated ? emChatChannel.MyTeam : emChatChannel.None;
            this.SendNewChannel(newChannel);
            this.SetSpeaker();
        }

        /// <summary>
        /// Decides from the saved voice-chat setting. Example: enabling it while on AllPlayers
        /// keeps AllPlayers, which equals the current channel, so nothing is sent. Enabling it
        /// while None or NotSet requests MyTeam. Disabling requests None.
        /// </summary>
        private void OnChangeOptionSetting(bool _isOn)
        {
            bool isVoiceChatActivated = PlayerPrefsManager.VoiceChatActivated;
            emChatChannel newChannel = emChatChannel.None;

            if (isVoiceChatActivated)
            {
                // A talk channel already in use is kept; otherwise MyTeam is requested.
                if (mCurrentChannel != emChatChannel.None && this.mCurrentChannel != emChatChannel.NotSet)
                {
                    newChannel = mCurrentChannel;
                }
                else
                    newChannel = emChatChannel.MyTeam;
            }

            this.SendNewChannel(newChannel);
            this.SetSpeaker();
        }

        private void OnNewSample(VoiceChatPacket _packet)
        {
            // Forwards each recorded sample to the other players only, passing the compression as
            // a byte plus the sample length and data.
            GameNetwork.RPC("RPC_VoiceChat", GSRPCMode.Others, (byte)_packet.Compression, _packet.Length, _packet.Data);

            // Calling SetSpeaker with no id clears the other talker's name while this player is
            // sending.
            this.SetSpeaker();
        }

        private void OnPlayerSpeaking(int _rid)
        {
            if (IsRecording)
                return;

            if (this.mCurrentChannel == emChatChannel.None || this.mCurrentChannel == emChatChannel.NotSet)
                return;

            // The animation restarts only when idle, so a stream of notifications does not reset
            // it each time.
            if (m_OthersTalk != null && m_OthersTalk.IsPlaying == false)
            {
                m_OthersTalk.PlaySection("Play", 0);
            }
            SetSpeaker(_rid);
        }

        private void SetSpeaker(int _rid = -1)
        {
            if (m_OtherTalkerName != null && m_OtherTalkerFlash != null)
            {
                // -1 is the no-speaker value and clears the name; a real id shows that player's
                // name from the game room and triggers the flash.
                if (_rid == -1)
                    m_OtherTalkerName.text = string.Empty;
                else
                {
                    m_OtherTalkerName.text = ClientData.Instance.GameRoom.GetPlayerName(_rid);
                    m_OtherTalkerFlash.Show(1f, false);
                }
            }
        }

        private void ClearButtonListener()
        {
            this.m_NoneChannel.ChannelButton.onClick.RemoveAllListeners();
            this.m_MyTeamChannel.ChannelButton.onClick.RemoveAllListeners();
            this.m_AllPlayersChannel.ChannelButton.onClick.RemoveAllListeners();

            // Pointer-down, up and exit are added in OnPlayerInfo; all three are cleared so none
            // stack.
            m_SpeakButton.onPointerUp.RemoveAllListeners();
            m_SpeakButton.onPointerExit.RemoveAllListeners();
            m_SpeakButton.onPointerDown.RemoveAllListeners();
        }

        /// <summary>
        /// Serializable so each channel's button, label and background are assigned in the
        /// inspector; SetButtonOn shows or hides the button, and SetChannelOn colors the selected
        /// channel.
        /// </summary>
        [Serializable]
        private class ChannelButtonUI
        {
            [SerializeField] private Button m_Button;
            [SerializeField] private Text m_Text;
            [SerializeField] private Image m_Background;

            public Button ChannelButton
            {
                get { return this.m_Button; }
            }

            public void SetButtonOn(bool _isOn)
            {
                if (this.m_Button != null)
                {
                    this.m_Button.gameObject.SetActive(_isOn);
                }
            }

            public void SetText(string _text)
            {
                if (this.m_Text != null)
                {
                    this.m_Text.text = _text;
                }
            }

            public void SetChannelOn(bool _isOn)
            {
                if (this.m_Text != null)
                {
                    this.m_Text.color = _isOn ? Color.white : Color.gray;
                }
                if (this.m_Background != null)
                {
                    // Selected: white text on opaque blue; unselected: gray text on black at 25%
                    // opacity.
                    this.m_Background.color = _isOn ? new Color(0, 0.43f, 0.7f, 1.0f) : new Color(0, 0, 0, 0.25f);
                }
            }
        }
    }
}
