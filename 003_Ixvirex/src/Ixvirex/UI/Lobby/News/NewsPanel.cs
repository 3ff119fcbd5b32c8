/*
 * Lobby news page that fetches the news list over the socket, keeps only the entries inside their
 * time window, and supplies them to an EnhancedScroller as its delegate. RefreshNewsList rebuilds
 * mData when a news reply arrives and reuses existing view data by Id, so images already
 * downloaded are kept. GetCellView picks a prefab by StereoType, binds the data and starts a
 * coroutine that downloads missing images and refreshes the visible cells. A PlayerPrefs timestamp
 * written on Show decides whether the page notice lights up for news that started since the last
 * visit.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

namespace Ixvirex.UI.Lobby.News
{
    [AddComponentMenu("GunsRush/UI/Lobby/News/NewsPanel")]
    public class NewsPanel : PanelEx, EnhancedUI.EnhancedScroller.IEnhancedScrollerDelegate
    {
        /// <summary>
        /// Holds the Unix time of the last Show, which is compared with each news item's
        /// StartUnixTime.
        /// </summary>
        private const string PREFS_LAST_READ_NEWS_TIME = "prefs_news_last_read_time";

        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private NewsCell[] m_NewsCellPrefabs;

        [SerializeField]
        private EnhancedUI.EnhancedScroller.EnhancedScroller m_EnhancedScroller;

        bool mInitialized = false;

        private LobbyPageTweener mShowTweener;

        /// <summary>
        /// Holds one entry per visible news item, in the order the server sent them; the list index
        /// is the scroller's dataIndex.
        /// </summary>
        private readonly List<NewsCell.NewsCellViewData> mData = new List<NewsCell.NewsCellViewData>();



        // Use this for initialization
        protected override void Awake()
        {
            base.Awake();

            mShowTweener = LobbyPageTweener.CreateClassPanelTweener
            (
                m_Canvas,
                m_CanvasGroup,
                0.4f
            );

            mShowTweener.Init();

            Hide();

            m_EnhancedScroller.Delegate = this;

            // The handler is attached before the request is sent, so the reply is not missed.
            ClientData.Instance.Socket_News += this.RefreshNewsList;
            SocketRequestFactory
                .Create(SocketReqMode.Background, "news")
                .Send();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ClientData.Instance.Socket_News -= this.RefreshNewsList;
        }

        void RefreshNewsList(int ret)
        {
            if (ret == 1)
            {
                var currentNews = ClientData.Instance.News;
                Dictionary<string, NewsCell.NewsCellViewData> dataBuffer = new Dictionary<string, NewsCell.NewsCellViewData>();

                // The buffer is keyed by Id, so an entry with a duplicate Id replaces the earlier
                // one.
                for (int q = 0; q < mData.Count; ++q)
                    dataBuffer[mData[q].data.Id] = mData[q];

                mData.Clear();

                LobbyEventDispatcher.SetPageNotice(LobbyPage.News, false);
                NewsCell.NewsCellViewData buffer = null;
                // A missing key gives 0, so on a first run every visible item counts as unread.
                // Example: with a last read time of 1000, an item starting at 1200 turns the
                // notice on and one starting at 900 does not.
                int lastTime = PlayerPrefs.GetInt(PREFS_LAST_READ_NEWS_TIME, 0);
                float currentTime = Time.unscaledTime;

                for (int i = 0; i < currentNews.Count; ++i)
                {
                    // An item is kept only when StartTime < unscaled time < EndTime; both bounds
                    // are exclusive.
                    if (currentTime > currentNews[i].StartTime && currentTime < currentNews[i].EndTime)
                    {
                        DebugHelper.LogFormat("currentTime: {0}, startTime: {1}, endTime: {2}", currentTime, currentNews[i].StartUnixTime, currentNews[i].EndUnixTime);

                        if( currentNews[i].StartUnixTime >= lastTime )
                            LobbyEventDispatcher.SetPageNotice(LobbyPage.News, true);

                        // Reusing the old view data keeps its textures array, so its images are
                        // not fetched again. A new item gets one empty texture slot per content.
                        if (dataBuffer.TryGetValue(currentNews[i].Id, out buffer) && buffer!=null)
                            this.mData.Add(buffer);
                        else
                            this.mData.Add(new NewsCell.NewsCellViewData()
                            {
                                data = currentNews[i],
                                textures = new Texture[currentNews[i].Contents.Count]
                            });
                    }
                }

                mInitialized = true;
                // While the panel is hidden the list is only stored; Show reloads the scroller
                // later.
                if (m_Canvas.enabled)
                {
                    m_EnhancedScroller.ReloadData();
                    LobbyModal.Instance.LoadingModal.Hide();
                }
            }
        }

        private void CellContentButton_Clicked(NewsData.NewsContent content)
        {
            DebugHelper.LogFormat("action = {0}", content.action);

            // Action 0 only logs, 1 logs and opens target_url, and 2 switches to the store page;
            // any other value does nothing.
            switch (content.action)
            {
                case 0:
                    GoogleAnalyticsHelper.LogEvent("最新消息事件", "最新消息內容點擊", "預設");
                    break;
                case 1:
                    GoogleAnalyticsHelper.LogEvent("最新消息事件", "最新消息內容點擊", "前往網址"+content.target_url);
                    Application.OpenURL(content.target_url);
                    break;
                case 2:
                    GoogleAnalyticsHelper.LogEvent("最新消息事件", "最新消息內容點擊", "前往商店");
                    Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.Store);
                    break;
            }
        }

        private System.Collections.IEnumerator RetriveNewsPhoto(NewsCell.NewsCellViewData data)
        {
            var contents = data.data.Contents;
            for (int i = 0; i < contents.Count; ++i)
            {
                if (string.IsNullOrEmpty(contents[i].img_url))
                    continue;

                // Slots with no URL or an already loaded texture are skipped, so repeated calls
                // from GetCellView fetch only what is missing. Downloads run one after another.
                if (data.textures[i] != null)
                    continue;

                using (var www = new WWW(contents[i].img_url))
                {
                    DebugHelper.LogFormat("Downloading news photo from url {0}", www.url);
                    yield return www;
                    if (www.isDone && string.IsNullOrEmpty(www.error))
                    {
                        DebugHelper.LogFormat("News photo has downloaded from {0}", www.url);
                        data.textures[i] = www.texture;
                        // Refreshing the active cells makes them read the textures array again and
                        // show the new image.
                        m_EnhancedScroller.RefreshActiveCellViews();
                    }
                    else
                    {
                        try
                        {
                            var u = (www == null) ? ("N/A") : (www.url);
                            var e = (www == null) ? ("N/A") : (www.error);
                            GoogleAnalyticsHelper.LogEventThread("WWW", u, e);
                        }
                        catch
                        {

                        }
                        DebugHelper.LogError(www.error);
                    }
                }
            }
        }

        public override void Show(params object[] args)
        {
            mShowTweener.Show();

            // Once a reply has arrived but left no visible items, Show requests the news again in
            // Default mode. Otherwise it scrolls to the top and reloads the current list.
            if ( mInitialized && mData.Count == 0)
            {
                var pCom = "news";
                SocketRequestFactory.Create(SocketReqMode.Default, pCom).Send();
            }
            else
            {
                m_EnhancedScroller.ScrollRect.verticalNormalizedPosition = 1.0f;
                m_EnhancedScroller.ReloadData();
            }
            // Saving the current time marks every current item as read. The notice stays off until
            // a reply contains an item that starts later.
            PlayerPrefs.SetInt(PREFS_LAST_READ_NEWS_TIME, (int)Utility.GetUnixTime( DateTime.Now ));
            LobbyEventDispatcher.SetPageNotice(LobbyPage.News, false);
        }

        public override void Hide()
        {
            mShowTweener.Hide();
        }

        public int GetNumberOfCells(EnhancedUI.EnhancedScroller.EnhancedScroller scroller)
        {
            return this.mData.Count;
        }

        public float GetCellViewSize(EnhancedUI.EnhancedScroller.EnhancedScroller scroller, int dataIndex)
        {
            var e = this.mData[dataIndex];

            // Odd types 1 to 7 get 360, even types 2 to 8 get 560, and any other value gets 0.
            switch (e.data.StereoType)
            {
                case 1:
                case 3:
                case 5:
                case 7:
                    return 360.0f;
                case 2:
                case 4:
                case 6:
                case 8:
                    return 560.0f;
            }

            return 0.0f;
        }

        public EnhancedUI.EnhancedScroller.EnhancedScrollerCellView GetCellView(EnhancedUI.EnhancedScroller.EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            var data = this.mData[dataIndex];
            // StereoType counts from 1, so type 1 uses prefab 0. Example: type 3 with two prefabs
            // gives index 2, which is out of range, so no cell is returned.
            var stereoIndex = data.data.StereoType - 1;
            if (stereoIndex < 0 || stereoIndex >= m_NewsCellPrefabs.Length)
            {
                return null;
            }
            var prefab = scroller.GetCellView(m_NewsCellPrefabs[stereoIndex]) as NewsCell;

            StartCoroutine(RetriveNewsPhoto(data));
            prefab.UpdateData(data);

            return prefab;
        }


        public EnhancedUI.EnhancedScroller.EnhancedScrollerCellView InstantiateCellView(EnhancedUI.EnhancedScroller.EnhancedScroller scroller, EnhancedUI.EnhancedScroller.EnhancedScrollerCellView prefab)
        {
            var cell = ((EnhancedUI.EnhancedScroller.EnhancedScrollerCellView)GameObject.Instantiate(prefab)).GetComponent<NewsCell>() ;
            // The handler is added at creation because GetCellView runs every time a cell is
            // shown; subscribing there could attach the same handler to one cell more than once.
            cell.CellClicked += CellContentButton_Clicked;
            return cell;
        }

    }
}
