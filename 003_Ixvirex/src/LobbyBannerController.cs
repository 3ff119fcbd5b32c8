/*
 * Runs the lobby news banner carousel. Awake sends a background "news_v2" request and subscribes
 * to the reply. Each successful reply rebuilds the banner list from the news items whose time
 * window contains Time.unscaledTime, with one indicator dot per item. The EnhancedScroller draws
 * banners through this delegate, and images download lazily into each item's texture slots. A
 * SimpleTimer advanced in Update steps to the next banner every five seconds, wrapping around.
 * Drags pause the timer and, on release, step one banner in the dragged direction;
 * currentDataIndex is shared by all of these paths.
 */
using EnhancedUI.EnhancedScroller;
using Ixvirex;
using Ixvirex.UI.Lobby.Information;
using Ixvirex.UI.Lobby.News;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LobbyBannerController : MonoBehaviour, IEndDragHandler, IBeginDragHandler, IEnhancedScrollerDelegate
{
    private const float autoPlayTime = 5f;

    [SerializeField]
    private EnhancedScroller m_EnhancedScroller;
    [SerializeField]
    private EnhancedScrollerCellView m_BannerCellPrefab;
    [SerializeField]
    private GameObject m_BannerSmallPointPrefab;
    [SerializeField]
    private Transform m_BannerSmallPointsRoot;
    [SerializeField]
    private InformationManager m_InfoPanel;

    private readonly List<NewsCell.NewsCellViewData> mAllData = new List<NewsCell.NewsCellViewData>();
    private List<BannerSmallPointIcon> mSmallIconPoints;
    private SimpleTimer mAutoPlayTimer;
    /// <summary>
    /// Scroll position captured at drag start; OnScrollerScrolled compares against it to set the
    /// direction flags.
    /// </summary>
    private float checksSrollPosition;
    private bool isForward = false;
    private bool isBackward = false;
    private int currentDataIndex = 0;
    private static bool IsAlreadyTween = false;
    
    private void Awake()
    {
        m_EnhancedScroller.Delegate = this;
        mSmallIconPoints = new List<BannerSmallPointIcon>();

        mAutoPlayTimer = new SimpleTimer();
        mAutoPlayTimer.SetIntervalEvent(OnAutoPlayBanner);

        ClientData.Instance.Socket_NewsV2 += RefreshNewsList;
        m_EnhancedScroller.scrollerScrolled = OnScrollerScrolled;        
        SocketRequestFactory.Create(SocketReqMode.Background, "news_v2").Send();
    }

    /// <summary>
    /// The interval and first start happen here, after Awake has created the timer.
    /// </summary>
    private void Start()
    {
        mAutoPlayTimer.SetIntervalTime(autoPlayTime);
        mAutoPlayTimer.Initial();
    }

    private void OnDestroy()
    {
        m_EnhancedScroller.Delegate = null;
        ClientData.Instance.Socket_NewsV2 -= RefreshNewsList;
        m_EnhancedScroller.scrollerScrolled = null;
        mAutoPlayTimer = null;
    }

    /// <summary>
    /// A _result of 1 means success; any other value leaves the current banners unchanged. Dots are
    /// destroyed and recreated along with the data so their count matches the filtered items.
    /// </summary>
    void RefreshNewsList(int _result)
    {
        if (_result == 1)
        {
            List<NewsData> allNews = ClientData.Instance.NewsV2;
            mAllData.Clear();

            ClearAllSmallIcons();
            float curTime = Time.unscaledTime;
            for (int i = 0; i < allNews.Count; i++)
            {
                if (curTime >= allNews[i].StartTime && curTime < allNews[i].EndTime)
                {
                    // One texture slot per content entry; RetriveNewsPhoto fills these slots
                    // later.
                    NewsCell.NewsCellViewData data = new NewsCell.NewsCellViewData() { data = allNews[i], textures = new Texture[allNews[i].Contents.Count] };
                    mAllData.Add(data);

                    BannerSmallPointIcon icon = Instantiate(m_BannerSmallPointPrefab).GetComponent<BannerSmallPointIcon>();
                    if (null != icon)
                    {
                        RectTransform rectTx = icon.GetComponent<RectTransform>();
                        rectTx.SetParent(m_BannerSmallPointsRoot, false);
                        rectTx.ResetAnchorAll();
                        rectTx.offsetMin = Vector2.zero;
                        rectTx.offsetMax = Vector2.zero;
                        mSmallIconPoints.Add(icon);
                    }
                }
            }
            
            // After the reload, the dot for the scroller's start index is lit; the range check
            // covers an empty list.
            m_EnhancedScroller.ReloadData();
            currentDataIndex = m_EnhancedScroller.StartDataIndex;
            if (currentDataIndex >= 0 && currentDataIndex < mSmallIconPoints.Count)
            {
                mSmallIconPoints[currentDataIndex].SetOnOff(true);
            }
        }
    }

    void ClearAllSmallIcons()
    {
        for (int i = 0; i < mSmallIconPoints.Count; i++)
        {
            Destroy(mSmallIconPoints[i].gameObject);
        }

        mSmallIconPoints.Clear();
    }

    /// <summary>
    /// Uses scaled deltaTime while the timer is active, so a drag (which disables it) or a time
    /// scale of 0 pauses autoplay.
    /// </summary>
    void Update()
    {
        if (mAutoPlayTimer != null && mAutoPlayTimer.IsActive)
        {
            mAutoPlayTimer.AddTime(Time.deltaTime);
        }
    }

    /// <summary>
    /// Movement past the drag-start position sets isForward, and anything else, including no
    /// change, sets isBackward. Both flags can be set in one drag.
    /// </summary>
    void OnScrollerScrolled(EnhancedScroller scroller, Vector2 val, float scrollPosition)
    {
        if (scrollPosition > checksSrollPosition)
        {
            isForward = true;
        }
        else
        {
            isBackward = true;
        }

    }

    /// <summary>
    /// Restarting the timer after each step makes banners advance every autoPlayTime seconds.
    /// </summary>
    void OnAutoPlayBanner()
    {
        PlayNext();
        mAutoPlayTimer.Initial();
    }
    
    #region IEnhancedScroll implementation

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return mAllData.Count;
    }

    /// <summary>
    /// Every banner is a fixed 1200 units along the scroll axis.
    /// </summary>
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 1200;
    }

    /// <summary>
    /// Each time a cell is shown, a download coroutine starts for that item. Slots that already
    /// hold a texture are skipped, so only missing images are fetched.
    /// </summary>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        NewsCell cell = scroller.GetCellView(m_BannerCellPrefab) as NewsCell;
        cell.UpdateData(mAllData[dataIndex]);
        StartCoroutine(RetriveNewsPhoto(mAllData[dataIndex], true));
        
        if(!IsAlreadyTween)
        {
            cell.TweenEffectOnce();    
        }

        return cell;
    }
    
    /// <summary>
    /// The click handler is attached once, when a pooled cell is created, not on every reuse.
    /// </summary>
    public EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
    {
        var cell = Instantiate(m_BannerCellPrefab).GetComponent<NewsCell>();
        cell.CellClicked += CellButton_OnClick;
        return cell;
    }

    /// <summary>
    /// Loads images one at a time in content order and skips empty URLs. A failed download leaves
    /// its slot null, so a later call tries it again. When _refreshView is set, visible cells
    /// refresh after each loaded image.
    /// </summary>
    IEnumerator RetriveNewsPhoto(NewsCell.NewsCellViewData data, bool _refreshView = false)
    {
        List<NewsData.NewsContent> contents = data.data.Contents;
        for (int i = 0; i < contents.Count; i++)
        {
            if (string.IsNullOrEmpty(contents[i].img_url))
            {
                continue;
            }

            if (data.textures[i] == null)
            {
                using (WWW www = new WWW(contents[i].img_url))
                {
                    yield return www;

                    if (www.isDone && string.IsNullOrEmpty(www.error))
                    {
                        data.textures[i] = www.texture;
                        if (_refreshView)
                        {
                            m_EnhancedScroller.RefreshActiveCellViews();
                        }
                    }
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Maps the content's action code to a lobby action; codes not listed do nothing. The store and
    /// multiplayer jumps also replace that page's back action so that going back lands on the main
    /// page.
    /// </summary>
    void CellButton_OnClick(NewsData.NewsContent content)
    {
        System.Action fallbackCB = null;
        switch ((NewsData.NewsContent.ActionEventType)content.action)
        {
            case NewsData.NewsContent.ActionEventType.None:
                break;

            case NewsData.NewsContent.ActionEventType.Jump_Link:
                Application.OpenURL(content.target_url);
                break;

            case NewsData.NewsContent.ActionEventType.GotoStore:
                Lobby.Instance.SwitchPage(LobbyPage.Store);
                fallbackCB = () => {
                    Lobby.Instance.SwitchPage(LobbyPage.Main); };
                Lobby.Instance.ReplacePageBackAction(LobbyPage.Store, fallbackCB);
                
                break;

            case NewsData.NewsContent.ActionEventType.BuyDiamond:
                Lobby.Instance.SwitchPage(LobbyPage.Iap, 1);
                break;

            case NewsData.NewsContent.ActionEventType.GotoMatch5Game:
                Lobby.Instance.SwitchPage(LobbyPage.MultiPlayGame);
                fallbackCB = () => {
                    Lobby.Instance.SwitchPage(LobbyPage.Main); };
                Lobby.Instance.ReplacePageBackAction(LobbyPage.MultiPlayGame, fallbackCB);
                break;

            case NewsData.NewsContent.ActionEventType.Webview:
                m_InfoPanel.OpenWebView(content.target_url);
                break;

            case NewsData.NewsContent.ActionEventType.DirectPurchase:
                m_InfoPanel.StartDirectPurchase();
                break;
        }
    }

    /// <summary>
    /// The next index wraps: with 3 banners at index 2, toIdx 3 is not below 3, so it becomes 0.
    /// </summary>
    private void PlayNext()
    {
        if (mAllData.Count == 0)
        {
            return;
        }

        int toIdx = currentDataIndex + 1;
        if (GetNumberOfCells(m_EnhancedScroller) <= toIdx)
        {
            toIdx = 0;
        }
        GotoBanner(currentDataIndex, toIdx);
    }

    /// <summary>
    /// Turns off the old dot, jumps to the target with the scroller's snap settings, lights the new
    /// dot and stores the index. Both indices must be valid positions in mSmallIconPoints.
    /// </summary>
    private void GotoBanner(int fromIndex, int toIndex)
    {
        mSmallIconPoints[fromIndex].SetOnOff(false);
        m_EnhancedScroller.JumpToDataIndex(toIndex, 0, m_EnhancedScroller.snapCellCenterOffset, m_EnhancedScroller.snapUseCellSpacing, m_EnhancedScroller.snapTweenType, m_EnhancedScroller.snapTweenTime, null);
        mSmallIconPoints[toIndex].SetOnOff(true);
        currentDataIndex = toIndex;
    }

    /// <summary>
    /// Unlike PlayNext, manual steps stop at the ends instead of wrapping.
    /// </summary>
    public void OnForward()
    {
        if (GetNumberOfCells(m_EnhancedScroller) > currentDataIndex + 1)
        {
            GotoBanner(currentDataIndex, currentDataIndex + 1);
            mAutoPlayTimer.Initial();
        }
    }

    public void OnBackward()
    {
        if (0<=currentDataIndex-1)
        {
            GotoBanner(currentDataIndex, currentDataIndex - 1);
            mAutoPlayTimer.Initial();
        }
    }

    public void OnBeginDrag(PointerEventData _data)
    {
        isForward = false;
        isBackward = false;
        checksSrollPosition = m_EnhancedScroller.ScrollPosition;
        mAutoPlayTimer.Disable();
    }
    
    /// <summary>
    /// A drag in one clear direction steps one banner, while mixed or no movement snaps back to the
    /// current banner. The timer restarts in every case.
    /// </summary>
    public void OnEndDrag(PointerEventData _data)
    {
        if (isForward && !isBackward)
        {            
            OnForward();
        }
        else if (!isForward && isBackward)
        {
            OnBackward();
        }
        else
        {
            m_EnhancedScroller.JumpToDataIndex(currentDataIndex, 0, m_EnhancedScroller.snapCellCenterOffset, m_EnhancedScroller.snapUseCellSpacing, m_EnhancedScroller.snapTweenType, m_EnhancedScroller.snapTweenTime, null);
        }

        mAutoPlayTimer.Initial();
    }
}
