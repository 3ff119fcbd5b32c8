/*
 * Lobby panel that lists one character's chapter sections and scrolls to a starting one. Show
 * records the character and picks the chapter and section from its arguments or from the
 * character's latest stage. It hands them to the scroller control, then plays the show tween and
 * enables scrolling. Hide reverses this and also closes the detail panel's sweep view. Awake must
 * create the tweener before Start hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixvirex.UI.Lobby.ChapterSelect;

namespace Ixvirex
{
    public class ChapterSelectPanel : PanelEx
    {
        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private RectTransform m_RectTransform;
        [SerializeField]
        private ChapterScrollerControl m_ChapterScrollerControl;
        [SerializeField]
        private ChapterDetailPanel m_DetailPanel;
        [SerializeField]
        private ScrollRect m_ScrollRect;

        private LobbyPageTweener mShowTweener;

        private string mCurrentCharacter = string.Empty;

        private int mChapter = -1;
        private int mSection = -1;

        /// <summary>
        /// character, chapter(-1), section(-1)
        /// </summary>
        public override void Show(params object[] args)
        {
            // args[0] is required. Chapter and section are read only when at least three arguments
            // are passed, so a two-argument call leaves both at -1.
            mCurrentCharacter = args[0].ToString();
            mChapter = args.Length > 2 ? (int)args[1] : -1;
            mSection = args.Length > 2 ? (int)args[2] : -1;

            // If either index is missing, the latest section is used instead. If that lookup
            // returns null, both stay -1 and the scroller receives -1, -1.
            if (mChapter < 0 || mSection < 0)
            {
                StageData stage = ChapterModel.GetLatestSection(mCurrentCharacter);
                if (stage != null)
                {
                    mChapter = stage.Chapter;
                    mSection = stage.Section;
                }
            }

            m_ChapterScrollerControl.LoadData(mCurrentCharacter, mChapter, mSection);

            mShowTweener.Show();
            m_ScrollRect.enabled = true;
        }

        public override void Hide()
        {
            m_DetailPanel.Hide();
            mShowTweener.Hide();
            m_ScrollRect.enabled = false;
        }

        protected override void Awake()
        {
            mShowTweener = LobbyPageTweener.CreateClassPanelTweener(m_Canvas, m_CanvasGroup, 0.4f).Init();
        }

        protected override void Start()
        {
            base.Start();
            mShowTweener.Hide();
            m_ScrollRect.enabled = false;
        }

        void ShowHideTween_Execute(float value)
        {
            Vector2 tmp = m_RectTransform.anchoredPosition;
            tmp.x = value;
            m_RectTransform.anchoredPosition = tmp;
        }
    }
}
