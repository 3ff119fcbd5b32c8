/*
 * Mode-selection page with three entry buttons: multiplayer, training and single play. It builds a
 * show/hide tween once in Awake, with the buttons sliding up on staggered delays and the panel
 * fade appended after them, and Show and Hide only drive that tween. Each button logs an analytics
 * event and asks the lobby to switch page; training reuses the multiplayer page with an extra true
 * argument. Every Show also refreshes a bonus-time marker from the activity singleton.
 */
namespace Ixvirex.UI.Lobby.Battle
{
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;
    //----------------------------------------------------------------
    // Class:           GameModePanel
    // Created Type:    AddComponent
    // Created Date:    2016/3/17
    // Description:     6.3 版「遊戲模式」分頁
    //----------------------------------------------------------------
    [AddComponentMenu("GunsRush/UI/Lobby/Game/GameModePanel")]    
    public class GameModePanel : PanelEx
    {       
        /*****************************************************************/        
        /********************        Constant        *********************/
        /*****************************************************************/
        private const float BOTTOM_BUTTON_Y = -195f;
        private const float TOP_BUTTON_Y = -176f;
        private const float BUTTON_Y_OFFSET = 624f;
        /// <summary>
        /// Duration in seconds passed to the page tweener.
        /// </summary>
        private const float TWEEN_DURATION = 0.4f;
        
        /*****************************************************************/        
        /*********************        Editor        **********************/
        /*****************************************************************/
        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private Button m_MultiPlayButton;
        [SerializeField]
        private Text m_MultiPlayTitleText;
        [SerializeField]
        private Text m_MultiPlayHintText;
        [SerializeField]
        private Button m_TrainingButton;
        [SerializeField]
        private Text m_TrainingTitleText;
        [SerializeField]
        private Text m_TrainingHintText;
        [SerializeField]
        private Button m_SinglePlayButton;
        [SerializeField]
        private Text m_SinglePlayTitleText;
        [SerializeField]
        private Text m_SinglePlayHintText;
        [SerializeField]
        private GameObject m_BonusTimePoint;
        
        /*****************************************************************/        
        /********************        Variables        ********************/
        /*****************************************************************/
        /// <summary> 「多人競技」按鈕Transform </summary>
        private RectTransform mMultiPlayButtonTransform;
        /// <summary> 「練習模式」按鈕Transform </summary>
        private RectTransform mTrainingButtonTransform;
        /// <summary> 「單人闖關」按鈕Transform </summary>
        private RectTransform mSinglePlayButtonTransform;

        /// <summary>
        /// Built once in Awake and reused, so Show and Hide never rebuild the tween steps.
        /// </summary>
        private LobbyPageTweener mShowTweener;

        /*****************************************************************/
        /*******************        Overriding        ********************/
        /*****************************************************************/
        protected override void Awake()
        {
            // The page starts invisible and does not block input, and the tween's panel step is
            // expected to bring it in.
            m_Canvas.enabled           = false;
            m_CanvasGroup.alpha        = 0f;
            m_CanvasGroup.blocksRaycasts = false;                             
           
            mMultiPlayButtonTransform   = m_MultiPlayButton.GetComponent<RectTransform>();
            mSinglePlayButtonTransform  = m_SinglePlayButton.GetComponent<RectTransform>();
            mTrainingButtonTransform    = m_TrainingButton.GetComponent<RectTransform>();

            // Labels are filled once in Awake, so a language change needs a new instance to show
            // here.
            m_MultiPlayTitleText.text   = Localization.Get("開始遊戲/多人競技");
            m_MultiPlayHintText.text    = Localization.Get("開始遊戲/多人競技說明");
            m_TrainingTitleText.text    = Localization.Get("開始遊戲/練習模式", "練習模式");
            m_TrainingHintText.text     = Localization.Get("開始遊戲/練習模式說明");
            m_SinglePlayTitleText.text  = Localization.Get("開始遊戲/單人闖關");
            m_SinglePlayHintText.text   = Localization.Get("開始遊戲/單人闖關說明");

            mShowTweener = new LobbyPageTweener(TWEEN_DURATION);
            // The multiplayer button rises from -800 with no delay; training and single play rise
            // from -819 after 0.1 s and 0.12 s, so they follow in sequence.
            mShowTweener.AddTweenPosY(mMultiPlayButtonTransform,    -800.0f, TOP_BUTTON_Y, 0.00f);
            mShowTweener.AddTweenPosY(mTrainingButtonTransform, -819f, BOTTOM_BUTTON_Y, 0.1f);
            mShowTweener.AddTweenPosY(mSinglePlayButtonTransform,   -819f, BOTTOM_BUTTON_Y, 0.12f);
            // Appended after the button tweens and then initialised, so Init sees every step.
            mShowTweener.AppendTweenPanel(m_Canvas, m_CanvasGroup);
            mShowTweener.Init();

            m_MultiPlayButton.onClick.AddListener(MultiPlay_Click);
            m_TrainingButton.onClick.AddListener(TrainingPlay_Click);
            m_SinglePlayButton.onClick.AddListener(SinglePlay_Click);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // RemoveAllListeners drops every listener on these buttons, not only the ones added in
            // Awake.
            m_MultiPlayButton.onClick.RemoveAllListeners();
            m_TrainingButton.onClick.RemoveAllListeners();
            m_SinglePlayButton.onClick.RemoveAllListeners();
        }

        //************************************
        // Overloading Method   : Show
        // Parameter            : Object[] args
        //************************************
        public override void Show(params System.Object[] args)
        {
            // Arguments are ignored; each show replays the tween and rechecks the bonus time.
            mShowTweener.Show();
            this.ShowBonusTimeNotify();
        }

        //************************************
        // Overloading Method   : Hide
        //************************************
        public override void Hide()
        {
            mShowTweener.Hide();
        }

        /// <summary>
        /// 「多人對戰」按鈕事件
        /// </summary>
        private void MultiPlay_Click()
        {
            GoogleAnalyticsHelper.LogEvent("模式選擇事件", "多人連線");
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MultiPlayGame);
        }

        /// <summary>
        /// 「練習模式」按鈕事件
        /// </summary>
        private void TrainingPlay_Click()
        {
            GoogleAnalyticsHelper.LogEvent("模式選擇事件", "練習模式");
            // Same page as multiplayer; the extra true is what separates training from a normal
            // match there.
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.MultiPlayGame, true);
        }


        /// <summary>
        /// 「單人闖關」按鈕事件
        /// </summary>
        private void SinglePlay_Click()
        {
            GoogleAnalyticsHelper.LogEvent("模式選擇事件", "單人闖關");
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.SinglePlayRole);
        }

        /// <summary>
        /// The marker is visible exactly while ActivityTime returns true; it is checked on each
        /// Show, not continuously.
        /// </summary>
        public void ShowBonusTimeNotify()
        {
            if (SingletonBase<ActivityBonus>.Instance.ActivityTime() == true)
                m_BonusTimePoint.SetActive(true);
            else
                m_BonusTimePoint.SetActive(false);
        }
    }
}
