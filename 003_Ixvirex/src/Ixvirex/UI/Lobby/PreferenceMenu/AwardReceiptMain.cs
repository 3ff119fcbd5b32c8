/*
 * Dialog for redeeming a reward serial code. Show plays the open tween, subscribes to the
 * redemption result and resets the form through Init. OnConfirmClick sends the code and locks the
 * dialog until the result handler unlocks it. Hide unsubscribes, so this dialog ignores results
 * that arrive after Hide. A successful result opens the reward items dialog, and its confirm and
 * cancel both trigger the global back action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.PreferenceMenu
{
    public class AwardReceiptMain : PanelEx
    {
        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private InputField m_InputField;

        [SerializeField]
        private Button m_Confirm;

        [SerializeField]
        private Texts m_Texts;

        [SerializeField]
        private Image m_BgImage;

        [SerializeField]
        private RectTransform m_windowBG;

        [SerializeField]
        private RectTransform m_Content;

        [Serializable]
        private class Texts
        {
            public Text Title;
            public Text TextHolder;
            public Text Confirm;
        }

        private DialogPageTweener mShowTweener;

        protected override void Awake()
        {
            base.Awake();

            this.mShowTweener = new DialogPageTweener(this.m_BgImage, this.m_windowBG, this.m_Content, 0.2f);
            this.mShowTweener.Init( this.m_Canvas, this.m_CanvasGroup);

            m_Confirm.onClick.AddListener(OnConfirmClick);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            m_Confirm.onClick.RemoveListener(OnConfirmClick);
        }

        /// <summary>
        /// Set as both the confirm and the cancel handler of the reward dialog, so either choice
        /// triggers the global back action.
        /// </summary>
        void m_GetReward_Event_OnDone()
        {
            GlobalBack.OnBack();
        }

        public override void Show(params object[] args)
        {
            this.mShowTweener.Show();
            ClientData.Instance.Event_serial_code_to_reward += Instance_Event_serial_code_to_reward;
            Init();
        }

        void Instance_Event_serial_code_to_reward(SSerial_code_to_reward _data)
        {
            try
            {
                if(_data.IsSucceed)
                {
                    LobbyModal.Instance.RewardItemsDialog.Event_Confirm = m_GetReward_Event_OnDone;
                    LobbyModal.Instance.RewardItemsDialog.Event_Cancel = m_GetReward_Event_OnDone;
                    LobbyModal.Instance.RewardItemsDialog.Show(new object[] { _data.item });
                }
                else if( _data.err.Equals("E9527"))
                {
                    // With this error code, no error is shown; instead an analytics event is
                    // logged and the debugger's switching button is made visible.
                    GoogleAnalyticsHelper.LogEventThread("秘", "9527", null);
                    DebuggerUI.Singleton.SwitchingBtnVisible = true;
                }
                else
                {
                    ErrorHandler.ShowError(_data);
                }
            }
            catch (System.Exception ex)
            {
                DebugHelper.LogException(ex);
            }

            // This line runs after a success, after any error and after a caught exception, so
            // every result that reaches this handler unlocks the form.
            this.m_CanvasGroup.interactable = true;
        }

        public override void Hide()
        {
            this.mShowTweener.Hide();
            ClientData.Instance.Event_serial_code_to_reward -= Instance_Event_serial_code_to_reward;
        }

        public void Init()
        {
            m_Texts.Title.text = Localization.Get("獎勵序號/輸入");
            m_Texts.TextHolder.text = string.Empty;
            m_Texts.Confirm.text = Localization.Get("介面文字/確認");
            m_InputField.text = string.Empty;
            m_CanvasGroup.interactable = true;
        }

        void OnConfirmClick()
        {
            // An empty code sends nothing and leaves the form unlocked.
            if (string.IsNullOrEmpty(m_InputField.text))
                return;

            // Locking the form blocks another submit until the result handler sets it back.
            m_CanvasGroup.interactable = false;
            CSerial_code_to_reward data = new CSerial_code_to_reward {
                serial_code = m_InputField.text,
            };
            // The code is sent as a JSON object after the command name.
            string pCom = string.Format("serial_code_to_reward {0}", JsonTools.ToJson(data));
            SocketRequestFactory
                .Create(SocketReqMode.Background, pCom)
                .Send();
        }

    }
}
