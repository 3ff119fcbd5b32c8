/*
 * Shows a matchmaking wait overlay with an elapsed-time counter and a cancel button. Awake hooks
 * the cancel button and ClientData's match-start and member-cancel socket events for the panel's
 * whole lifetime, and sets the fixed texts. Show enables the overlay, starts waiting for a
 * start_loading command and restarts the one-second counter. HidePanel is reached from cancel, a
 * failed match start, a member cancel or start_loading. It disables the overlay, detaches the
 * start_loading handler and stops the counter.
 */
using Ixvirex.Networking;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    public class WaitPanel : MonoBehaviour
    {
        [System.Serializable]
        public class Texts
        {
            public Text     Title;
            public Text     Context;
            public Text     Note;
            public Text     Cancel;
        }

        [System.Serializable]
        public class Buttons
        {
            public Button    Cancel;
        }


        [SerializeField]
        private Canvas m_Canvas;
        
        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private Texts   m_Texts;

        [SerializeField]
        private Buttons m_Buttons;

        private Coroutine   mCountCo;
        private ClientData.WaitUnit mWait_start_loading;


        private void Awake()
        {
            m_Buttons.Cancel.onClick.AddListener(OnClick_Cancel);
            m_CanvasGroup.SetActiveWithAlpha(false);
            
            ClientData.Instance.Socket_MatchStart   += OnSocket_MatchStart;
            ClientData.Instance.Socket_MemberCancel += OnSocket_MemberCancel;
            
            m_Texts.Title.text = Localization.Get("等待配桌/配桌提示");
            m_Texts.Note.text  = Localization.Get("等待配桌/尚須秒數");
        }

        private void OnSocket_MatchStart(SMatchStart _data)
        {
            // A successful match start only hides the cancel button. The overlay stays up until
            // start_loading or another hide path runs.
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

        private void OnDestroy()
        {
            m_Buttons.Cancel.onClick.RemoveListener(OnClick_Cancel);
            ClientData.Instance.Socket_MatchStart   -= OnSocket_MatchStart;
            ClientData.Instance.Socket_MemberCancel -= OnSocket_MemberCancel;
        }

        public void Show(bool autoDetectMatchCancel = false)
        {
            m_Canvas.enabled = true;
            m_Buttons.Cancel.gameObject.SetActive(true);
            m_CanvasGroup.SetActiveWithAlpha(true);
            // Each Show requests a new wait on start_loading and overwrites the stored reference.
            // HidePanel unsubscribes from whichever wait is stored at that moment.
            mWait_start_loading = ClientData.Instance.WaitCommand("start_loading");
            mWait_start_loading.Event_OnDone += OnStartLoading;
            m_CanvasGroup.SetActiveWithAlpha(true);

            // Stopping any running counter first keeps two counters from running at once, and the
            // clock restarts at 00:00.
            if (mCountCo != null)
            {
                StopCoroutine(mCountCo);
            }
            mCountCo = StartCoroutine(Count_co());
        }

        private void OnStartLoading(string _c, string _a)
        {
            HidePanel();
        }

        private void HidePanel()
        {
            if(mWait_start_loading != null)
            {
                mWait_start_loading.Event_OnDone -= OnStartLoading;
            }
            
            m_Canvas.enabled = false;
            m_CanvasGroup.SetActiveWithAlpha(false);
            
            if(mCountCo != null)
            {
                StopCoroutine(mCountCo);
                mCountCo = null;
            }
        }
            

        private void OnClick_Cancel()
        {
            // The server is sent "match_cancel", and the panel hides right away without waiting
            // for a reply.
            NetworkManager.Instance.WriteSocket("match_cancel");
            HidePanel();
        }

        
        /// <summary>
        /// Redraws mm:ss from whole seconds since the coroutine started, until HidePanel or Show
        /// stops it. For example, 125 seconds gives delta 125, m 2 and s 5, shown as "02:05".
        /// Time.time and WaitForSeconds both follow the time scale.
        /// </summary>
        private IEnumerator Count_co()
        {            
            var startTime   = Time.time;
            while (true)
            {
                var delta   = Mathf.FloorToInt(Time.time - startTime);
                // delta / 60 is already integer division, so FloorToInt does not change the
                // result.
                var m       = Mathf.FloorToInt(delta / 60);
                var s       = Mathf.FloorToInt(delta % 60);
                m_Texts.Context.text = string.Format("{0:00}:{1:00}", m, s);
                
                yield return new WaitForSeconds(1);
            }
        }
    }
}
