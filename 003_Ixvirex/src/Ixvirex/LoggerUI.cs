/*
 * Paged viewer over LogManager.AllLog, showing 20 rows a page. Start builds the 20 rows from a
 * sample, draws the first page and then sets mInited. The page buttons, page input and simple-mode
 * toggle call RefreshLog, which clamps the page, copies that page's entries and starts
 * RefreshLog_co. The coroutine waits for initialization, picks the LogBuilder style and fills or
 * hides each row. Long-pressing a row shows its entry in the detail view.
 */
#define ENABLE_DEBUG_LOG

using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using Ixvirex.DebugTools.Log;

namespace Ixvirex
{
    /// <summary>
    /// Wraps a button so each click raises Event_OnClick with Index; Index is read at click time,
    /// so changing it later changes the reported value.
    /// </summary>
    class ListButtonInvokeUnit
    {
        public int Index;
        public event System.Action<int> Event_OnClick = delegate { };
        public ListButtonInvokeUnit(int _index, Button _btn)
        {
            Index = _index;
            _btn.onClick.AddListener(delegate
            {
                Event_OnClick(Index);
            });
        }
    }
    class LoggerUI : FunctionUIBase
    {
        public override string Title { get { return "log"; } }

        [Serializable] class Buttons
        {
            public Button PrePage;
            public Button NextPage;
            public Button Close;
            public Button Open;
            public Button FirstPage;
            public Button LastPage;
            public Button Send;
            public Button Clear;
        }
        [Serializable]
        class Toggles
        {
            public Toggle SimpleMode;
            public Toggle AutoScrolling;
            public Toggle Smoothing;
        }
        [SerializeField]
        LogUnitUI m_LogSample;
        [SerializeField]
        Buttons m_Buttons;
        [SerializeField]
        Toggles m_Toggles;
        [SerializeField]
        InputField m_CurrentPageInput;
        [SerializeField]
        CanvasGroup m_PageCtrlCanvas;
        [SerializeField]
        LogSender m_LogSender;
        [SerializeField]
        LogDetail m_LogDetail;

        const int LOG_COUNT_PRE_PAGE = 20;

        List<LogData> mDataListForShow = new List<LogData>();
        List<LogUnitUI> mLogList = new List<LogUnitUI>();

        List<LogData> mAllDataList
        {
            get { return LogManager.AllLog; }
        }
        /// <summary>
        /// Integer division gives the last zero-based page index. For example, 45 entries give 45 /
        /// 20 = 2, with pages 0 to 2 holding 20, 20 and 5 entries. Exactly 40 entries also give 2,
        /// so page 2 is then empty. An empty log gives 0.
        /// </summary>
        int mMaxPage
        {
            get
            {
                return mAllDataList.Count / LOG_COUNT_PRE_PAGE;
            }
        }
        /// <summary>
        /// Starts at -1; RefreshLog clamps it to 0 before it is used.
        /// </summary>
        int mCurrentPage = -1;
        bool mInited;
        /// <summary>
        /// True while RefreshLog_co runs; the first, last, previous and next buttons return early
        /// while it is set.
        /// </summary>
        bool mRefeshing;

        private void Awake()
        {
            m_Buttons.NextPage.onClick.AddListener(this.NextPage);
            m_Buttons.PrePage.onClick.AddListener(this.PrePage);
            m_Buttons.FirstPage.onClick.AddListener(this.FirstPage);
            m_Buttons.LastPage.onClick.AddListener(this.LastPage);
            m_Buttons.Send.onClick.AddListener(this.Send);
            m_Buttons.Clear.onClick.AddListener(this.Clear);
            m_CurrentPageInput.onEndEdit.AddListener(this.OnCurrentPageInputEndEdit);
            m_Toggles.SimpleMode.onValueChanged.AddListener(this.OnShowTimeToggleChanged);
            // Wires the sender's own confirm and send buttons once, when this panel wakes.
            m_LogSender.Init();
        }
        private void OnDestroy()
        {
            // RemoveAllListeners clears every runtime listener on these events, not only the ones
            // added in Awake.
            m_Buttons.NextPage.onClick.RemoveAllListeners();
            m_Buttons.PrePage.onClick.RemoveAllListeners();
            m_Buttons.FirstPage.onClick.RemoveAllListeners();
            m_Buttons.LastPage.onClick.RemoveAllListeners();
            m_Buttons.Send.onClick.RemoveAllListeners();
            m_Buttons.Clear.onClick.RemoveAllListeners();
            m_CurrentPageInput.onEndEdit.RemoveAllListeners();
            m_Toggles.SimpleMode.onValueChanged.RemoveAllListeners();
        }
        IEnumerator Start()
        {
            mLogList.Clear();

            int countForYield = 0;

            RectTransform sampleTrans = m_LogSample.GetComponent<RectTransform>();
            for (int i = 0; i < LOG_COUNT_PRE_PAGE; i++)
            {
                LogUnitUI unit = Instantiate(m_LogSample);
                unit.Event_OnLongPress += unit_Event_OnLongPress;
                RectTransform unitTrans = unit.GetComponent<RectTransform>();
                unitTrans.SetParent(sampleTrans.parent);
                unitTrans.SetDefaultScale();
                mLogList.Add(unit);

                
                // The post-increment test yields on rows 0, 4, 8, 12 and 16, so building the 20
                // rows spans five frames.
                if (countForYield++ % 4 == 0)
                    yield return null;
            }

            // RefreshLog is called before mInited is set, but its coroutine yields a frame first
            // and then waits on mInited.
            RefreshLog();
            mInited = true;
        }

        void unit_Event_OnLongPress(LogUnitUI _u)
        {
            string txt = LogBuilder.Log(_u.Data, LogBuilder.StyleSetting.OutputStyle);
            m_LogDetail.Show(txt);
        }

        void FixedUpdate()
        {
            // Pressing F6 redraws the current page, which picks up entries added since the last
            // redraw.
            if(Input.GetKeyDown(KeyCode.F6))
            {
                RefreshLog();
            }
        }
        void FirstPage()
        {
            if (mRefeshing)
                return;
            mCurrentPage = 0;
            RefreshLog();
        }
        void LastPage()
        {
            if (mRefeshing)
                return;
            // Jumps to the page index from mMaxPage, which is empty when the count is an exact
            // multiple of 20.
            mCurrentPage = mMaxPage;
            RefreshLog();
        }
        void Send()
        {
            m_LogSender.Show();
        }
        void PrePage()
        {
            if (mRefeshing)
                return;
            // Going below page 0 gives -1, which RefreshLog clamps back to 0.
            mCurrentPage--;
            RefreshLog();
        }
        void NextPage()
        {
            if (mRefeshing)
                return;
            // Going past mMaxPage is clamped back to it by RefreshLog.
            mCurrentPage++;
            RefreshLog();
        }
        void Clear()
        {
            // Clears the list returned by LogManager.AllLog; the rows keep their old text until
            // the next refresh.
            mAllDataList.Clear();
        }
        void OnCurrentPageInputEndEdit(string _txt)
        {
            // Text that does not parse becomes page 0, which is then clamped like any other value.
            mCurrentPage = Tools.ToInt32Default(_txt, 0);
            RefreshLog();
        }
        void OnShowTimeToggleChanged(bool _active)
        {
            RefreshLog();
        }
        void RefreshLog()
        {
            mCurrentPage = Mathf.Clamp(mCurrentPage, 0, mMaxPage);

            m_CurrentPageInput.text = mCurrentPage.ToString();

            mDataListForShow.Clear();
            // Page 2 starts at entry 40 and copies up to entries 40 to 59, stopping early at the
            // end of the list.
            int start = mCurrentPage * LOG_COUNT_PRE_PAGE;
            for (int i = 0; i < LOG_COUNT_PRE_PAGE; i++)
            {
                int next = start + i;
                if (next >= mAllDataList.Count)
                    break;

                mDataListForShow.Add(mAllDataList[next]);
            }

            StartCoroutine(RefreshLog_co(mDataListForShow));
        }

        IEnumerator RefreshLog_co(List<LogData> _dataList)
        {
            mRefeshing = true;
            m_PageCtrlCanvas.interactable = false;
            // The row container is hidden during the redraw and shown again once every row has
            // been set.
            m_LogSample.transform.parent.gameObject.SetActive(false);

            yield return null;

            // Waits until Start has built all 20 rows, because the loop below indexes mLogList
            // from 0 to 19.
            if(mInited == false)
            {
                while (mInited == false)
                    yield return null;
            }

            // The style must be chosen before the loop, because LogUnitUI.Set formats each entry
            // with LogBuilder.Log.
            if (m_Toggles.SimpleMode.isOn)
                LogBuilder.UseSimpleStyle();
            else
                LogBuilder.UseOutputStyle();

            for(int i = 0; i < LOG_COUNT_PRE_PAGE; i++)
            {
                LogUnitUI unit = mLogList[i];
                if(i < _dataList.Count)
                {
                    LogData data = _dataList[i];
                    // The index passed is the row's position on the page, not the entry's position
                    // in the whole log.
                    unit.Set(i, data);
                    unit.Visible = true;
                }
                else
                {
                    unit.Visible = false;
                }

                // With Smoothing on, one row is filled per frame, so a full page takes 20 frames.
                if (m_Toggles.Smoothing.isOn)
                    yield return null;
            }

            m_LogSample.transform.parent.gameObject.SetActive(true);
            m_PageCtrlCanvas.interactable = true;
            mRefeshing = false;
        }
    }
}
