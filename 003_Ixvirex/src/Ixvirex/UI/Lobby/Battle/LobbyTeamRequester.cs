/*
 * Sends a lobby invite request and then holds the button disabled for a 10-second countdown. A
 * click records the time, sends lobby_invite and starts Timer on Undead. Timer freezes the button,
 * counts seconds down and calls Reset. A failed socket reply resets at once so the player can
 * retry. Show clears a leftover countdown only when more than COOLDOWN seconds have passed since
 * the last send.
 */
namespace Ixvirex.UI.Lobby.Battle
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    public class LobbyTeamRequester : MonoBehaviour
    {
        /*****************************************************************/
        /********************        Constant        *********************/
        /*****************************************************************/
        private const float COOLDOWN = 10f;

        /*****************************************************************/
        /*********************        Editor        **********************/
        /*****************************************************************/
        [SerializeField]
        private GameObject m_Root;
        [SerializeField]
        private Button m_RequestButton;
        [SerializeField]
        private Image m_ButtonImage;
        [SerializeField]
        private Text m_Title;
        [SerializeField]
        private Text m_Countdown;

        /*****************************************************************/
        /********************        Variables        ********************/
        /*****************************************************************/
        private readonly Color mDisableColor = new Color(0.2f, 0.2f, 0.2f);
        /// <summary> 上次發出請求的時間 </summary>
        private float mLastSent;
        /// <summary> 倒數計時 </summary>
        private Coroutine mTimer;

        /*****************************************************************/
        /*******************        MonoBehaviour        *****************/
        /*****************************************************************/
        private void Awake()
        {
            ClientData.Instance.Socket_LobbyInvite += this.Socket_LobbyInviteSent;
            m_RequestButton.onClick.AddListener(this.OnRequestButton_Click);

            this.m_Title.text = Localization.Get("大廳邀請/發送");

            // Starts enabled and without a countdown.
            Reset();
        }

        private void OnDestroy()
        {
            ClientData.Instance.Socket_LobbyInvite -= this.Socket_LobbyInviteSent;
            m_RequestButton.onClick.RemoveListener(this.OnRequestButton_Click);

            if (mTimer != null)
            {
                Undead.StopCo(mTimer);
            }
        }

        /*****************************************************************/
        /***********************        Method        ********************/
        /*****************************************************************/
        public void Show()
        {
            m_Root.SetActive(true);

            // Within the cooldown, a countdown still running from an earlier send stays as it is.
            if (Time.time - mLastSent > LobbyTeamRequester.COOLDOWN)
            {
                if (mTimer != null)
                {
                    Undead.StopCo(mTimer);
                }

                Reset();
            }
        }

        public void Hide()
        {
            m_Root.SetActive(false);
        }

        /// <summary>
        /// 重置
        /// </summary>
        private void Reset()
        {
            if (mTimer != null)
            {
                Undead.StopCo(mTimer);
            }

            mLastSent                   = 0f;
            m_ButtonImage.color         = Color.white;
            m_Title.color               = Color.white;
            m_Countdown.gameObject.SetActive(false);
            m_RequestButton.interactable= true;
        }

        /// <summary>
        /// 凍結
        /// </summary>
        private void Freeze()
        {
            m_ButtonImage.color         = this.mDisableColor;
            m_Title.color               = this.mDisableColor;
            m_Countdown.gameObject.SetActive(true);
            m_RequestButton.interactable= false;
        }

        /// <summary>
        /// 倒數計時
        /// </summary>
        private IEnumerator Timer()
        {            
            this.Freeze();

            // Counts from 10 to 1, showing each value through the localized format for about a
            // second, then resets after roughly 10 seconds.
            int count = Mathf.RoundToInt(COOLDOWN);
            while (count > 0)
            {
                this.m_Countdown.text = string.Format(Localization.Get("介面文字/秒數"), count);
                yield return new WaitForSeconds(1f);
                count--;
            }

            this.Reset();
        }
        
        /// <summary>
        /// 當按下邀請按鈕時
        /// </summary>
        private void OnRequestButton_Click()
        {
            float time = Time.time;
            // A second click within 10 seconds of the last send is ignored, even if the button is
            // still interactable.
            if (time - mLastSent < COOLDOWN)
            {
                return;
            }

            if (mTimer != null)
            {
                Undead.StopCo(mTimer);
            }

            // The time is recorded before sending, so a quick double tap cannot send twice.
            mLastSent   = time;

            SocketRequestFactory.Create(SocketReqMode.Default, "lobby_invite")
                .SetContent(Localization.Get("介面文字/送出邀請中"))
                .Send();

            mTimer      = Undead.StartCo(this.Timer());
        }

        private void Socket_LobbyInviteSent(bool _result)
        {
            LobbyModal.Instance.LoadingModal.Hide();
            // On failure the cooldown is cancelled at once; on success the countdown keeps
            // running.
            if (_result == false)
            {
                this.Reset();
            }
        }
    }
}
