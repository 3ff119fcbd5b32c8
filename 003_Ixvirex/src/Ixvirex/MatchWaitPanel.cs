/*
 * Shows a matchmaking wait overlay with a running mm:ss timer and one looping animation per
 * waiting player, and hides it when the match flow ends. Show turns on the canvas and starts the
 * animations and the timer coroutine. It also subscribes to the server's start_loading command and
 * registers the global back action as a cancel. Socket events from ClientData, the start_loading
 * command and the Cancel button all lead to HidePanel, which undoes what Show set up. Cancelling
 * also sends a match_cancel request in the background.
 */
namespace Ixvirex
{
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    public class MatchWaitPanel : MonoBehaviour
    {
        [SerializeField]
        private Canvas m_Canvas;
        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private Texts m_Texts;
        [SerializeField]
        private Buttons m_Buttons;
        [SerializeField]
        private GameObject m_WaitAnimRoot;
        [SerializeField]
        private UltraAnim[] m_WaitAnims;
        /// <summary>
        /// Handle of the running timer coroutine. A second Show uses it to restart the count from
        /// zero instead of running two timers, and HidePanel uses it to stop the timer.
        /// </summary>
        private Coroutine mCountCo = null;
        /// <summary>
        /// Wait unit for the server's start_loading command, kept so HidePanel can unsubscribe
        /// OnStartLoading from it.
        /// </summary>
        private ClientData.WaitUnit mWait_start_loading;

        [Serializable]
        public class Texts
        {
            public Text Title;
            public Text Context;
            public Text Note;
            public Text Cancel;
        }

        [Serializable]
        public class Buttons
        {
            public Button Cancel;
        }

        private void Awake()
        {
            // Socket handlers stay subscribed for the component's whole lifetime, so they fire
            // even while the panel is hidden; OnDestroy removes each one.
            m_Buttons.Cancel.onClick.AddListener(OnClick_Cancel);
            // The panel starts hidden until Show is called.
            m_CanvasGroup.SetActiveWithAlpha(false);
            // socket event
            ClientData.Instance.Socket_MatchStart += OnSocket_MatchStart;
            ClientData.Instance.Socket_MemberCancel += OnSocket_MemberCancel;
            ClientData.Instance.Socket_KickFromTeam += OnSocket_KickFromTeam;
            ClientData.Instance.Socket_ReadyCancel += OnSocket_ReadyCancel;
            ClientData.Instance.Socket_TeamShutdown += OnSocket_TeamShutdown;
            ClientData.Instance.Socket_TeamInfo += OnSocket_TeamLeave;
            m_Texts.Title.text = Localization.Get("等待配桌/配桌提示");
            m_Texts.Note.text = Localization.Get("等待配桌/尚須秒數");
            m_Texts.Cancel.text = Localization.Get("介面文字/取消");
        }

        private void OnDestroy()
        {
            m_Buttons.Cancel.onClick.RemoveListener(OnClick_Cancel);
            // The back listener is also removed here, because the object can be destroyed while
            // shown, when HidePanel never ran.
            GlobalBack.RemoveListener(OnClick_Cancel);
            ClientData.Instance.Socket_MatchStart -= OnSocket_MatchStart;
            ClientData.Instance.Socket_MemberCancel -= OnSocket_MemberCancel;
            ClientData.Instance.Socket_KickFromTeam -= OnSocket_KickFromTeam;
            ClientData.Instance.Socket_ReadyCancel -= OnSocket_ReadyCancel;
            ClientData.Instance.Socket_TeamShutdown -= OnSocket_TeamShutdown;
            ClientData.Instance.Socket_TeamInfo -= OnSocket_TeamLeave;
        }

        private void OnSocket_MatchStart(SMatchStart _data)
        {
            // On a successful start the panel stays up but the Cancel button is removed, so the
            // player can no longer back out; a failed start closes the panel at once.
            if (_data.IsSucceed)
            {
                m_Buttons.Cancel.gameObject.SetActive(false);
            }
            else
            {
                HidePanel();
            }
        }

        private void OnSocket_MemberCancel(SMemberCancel _data)
        {
            HidePanel();
        }

        private void OnSocket_KickFromTeam()
        {
            HidePanel();            
        }

        private void OnSocket_ReadyCancel(bool _result)
        {
            HidePanel();
        }

        private void OnSocket_TeamShutdown()
        {
            HidePanel();            
        }

        private void OnSocket_TeamLeave(STeamInfo _teamInfo)
        {
            // A null team info counts as having left the team; the enabled check keeps ordinary
            // team updates from running HidePanel while the panel is already closed.
            if (_teamInfo == null && m_Canvas.enabled)
            {
                HidePanel();
            }
        }

        /// <summary>
        /// waitPeople sets how many wait animations play; PlayWaitAnim clamps it to the number of
        /// animations.
        /// </summary>
        public void Show(int waitPeople = 1)
        {
            m_Canvas.enabled = true;
            m_Buttons.Cancel.gameObject.SetActive(true);
            m_CanvasGroup.SetActiveWithAlpha(true);
            PlayWaitAnim(waitPeople);
            // wait start loading
            mWait_start_loading = ClientData.Instance.WaitCommand("start_loading");
            // Subscribed on each Show; HidePanel removes it so a later start_loading does not
            // reach a closed panel.
            mWait_start_loading.Event_OnDone += OnStartLoading;
            m_CanvasGroup.SetActiveWithAlpha(true);
            // 開始計時
            if (mCountCo != null)
                StopCoroutine(mCountCo);
            mCountCo = StartCoroutine(Count_co());
            // global back
            GlobalBack.AddListener(OnClick_Cancel);
        }

        private void PlayWaitAnim(int _people)
        {
            // Clamping keeps the loop within the array. For example, with 4 animations and
            // waitPeople 3, indices 0 to 2 play and index 3 is hidden. With waitPeople 6 all 4
            // play, and with 0 or less none do.
            if (_people > m_WaitAnims.Length)
                _people = m_WaitAnims.Length;

            m_WaitAnimRoot.SetActive(true);

            for (int i = 0; i < m_WaitAnims.Length; i++)
            {
                if (i >= _people)
                {
                    m_WaitAnims[i].gameObject.SetActive(false);
                }
                else
                {
                    m_WaitAnims[i].gameObject.SetActive(true);
					m_WaitAnims[i].PlaySection("play", -1);
                }
            }
        }

        private void StopWaitAnim()
        {
            // Every animation is stopped, not only the ones PlayWaitAnim started, since the count
            // can differ between Show calls.
            m_WaitAnimRoot.SetActive(false);
			for (int i = 0; i < m_WaitAnims.Length; i++)
			{
				m_WaitAnims[i].Stop();
			}
        }

        private void OnStartLoading(string _c, string _a)
        {
            HidePanel();
        }

        /// <summary>
        /// Shared teardown for every close path. It can run when the panel is already hidden, for
        /// example when several socket events arrive in a row.
        /// </summary>
        private void HidePanel()
        {
            try
            {
                if (mWait_start_loading != null)
                {
                    mWait_start_loading.Event_OnDone -= OnStartLoading;
                }
                m_Canvas.enabled = false;
                m_CanvasGroup.SetActiveWithAlpha(false);
                StopWaitAnim();
                if (mCountCo != null)
                {
                    StopCoroutine(mCountCo);
                    mCountCo = null;
                }
                // remove back listener
                GlobalBack.RemoveListener(OnClick_Cancel);
            }
            catch 
            {
            }
        }

        private void OnClick_Cancel()
        {
            // The cancel request is sent without waiting for a reply, and the panel hides straight
            // away.
            SocketRequestFactory.Create(SocketReqMode.Background, "match_cancel").Send();
            HidePanel();
        }

        /// <summary>
        /// Recomputes the elapsed time from the start time each second rather than counting ticks,
        /// so late frames do not make the display drift.
        /// </summary>
        IEnumerator Count_co()
        {
            float startTime = Time.time;
            while (true)
            {
                int delta = Mathf.FloorToInt(Time.time - startTime);
                // delta is an int, so delta / 60 is whole minutes and delta % 60 is the remaining
                // seconds. For example, 125 seconds gives m = 2 and s = 5, shown as 02:05.
                int m = Mathf.FloorToInt(delta / 60);
                int s = Mathf.FloorToInt(delta % 60);
                m_Texts.Context.text = string.Format("{0:00}:{1:00}", m, s);
                yield return new WaitForSeconds(1);
            }
        }

    }
}
