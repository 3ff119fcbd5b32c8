namespace Ixvirex.UI.Lobby.Community.Mail
{
    using System;
    using UnityEngine.UI;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    /// <summary>
    /// <para> 社群刪除信件提示視窗。 </para>
    /// </summary>
    public sealed class CommunityDeleteMailAlertModal : FullScreenDialog
    {
        /// <summary>
        /// <para> 標題文字。 </para>
        /// </summary>
        [UnityEngine.SerializeField]
        private Text m_HeaderText;

        /// <summary>
        /// <para> 細節內文。 </para>
        /// </summary>
        [UnityEngine.SerializeField]
        private Text m_ContentText;

        /// <summary>
        /// <para> 儲存指定刪除的信件 Id。 </para>
        /// </summary>
        private uint mMailId;

        /// <summary>
        /// <para> 初始化本物件。 </para>
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            this.m_HeaderText.text = Localization.Get("系統訊息/刪除信件");
            this.m_ContentText.text = Localization.Get("系統訊息/刪除信件內文");

            ClientData.Instance.Socket_DeleteMail += this.OnSocketDeleteMail;
        }

        /// <summary>
        /// <para> 當本物件進入銷毀時監聽執行的部分。 </para>
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            ClientData.Instance.Socket_DeleteMail -= this.OnSocketDeleteMail;
        }

        /// <summary>
        /// <para> 顯示本物件時執行之方法。 </para>
        /// </summary>
        public override void Show(params object[] args)
        {
            try
            {
                // args[0] must be a boxed uint; any other type throws, is logged, and the dialog
                // is not shown.
                this.mMailId = (uint)args[0];
                base.Show(args);
            }
            catch (Exception e)
            {
                DebugHelper.LogException(e);
            }
        }

        /// <summary>
        /// <para> 點按確認按鈕時執行的部分。 </para>
        /// </summary>
        protected override void ConfirmButton_OnClick()
        {
            base.ConfirmButton_OnClick();

            // Sends the request after the base click handling; the dialog is closed by the reply,
            // not here.
            this.StartWaitDeleteMail();
        }

        /// <summary>
        /// <para> 開始等待伺服器回應刪除。 </para>
        /// </summary>
        private void StartWaitDeleteMail()
        {
            // Body built by hand, e.g. mail 42 gives del_mail {"mail_id":42}.
            string jsonString = "{\"mail_id\":" + this.mMailId + "}";
            string socketMessage = "del_mail " + jsonString;
            SocketRequestFactory.Create(
                                        SocketReqMode.Default,
                                        socketMessage
                                       ).Send();
        }

        /// <summary>
        /// <para> 當伺服器回應時執行的部分。 </para>
        /// </summary>
        /// <param name="ret"> 伺服器回應。 </param>
        private void OnSocketDeleteMail(int ret)
        {
            // Always clears the loading cover, even if this dialog is hidden.
            LobbyModal.Instance.LoadingModal.Hide();

            // Deletes started elsewhere also fire this event; a hidden dialog must not react.
            if (false == this.m_Canvas.enabled)
            {
                return;
            }

            switch (ret)
            {
                // 成功刪除。
                case 1 :
                    this.Hide();
                    break;

                // 失敗。
                default :
                    // On failure the dialog stays open so the player can try again or cancel.
                    break;
            }
        }
    }
}
