/*
 * Shows one news entry inside the scroller. UpdateData stores a NewsCellViewData, and
 * RefreshCellView then shows one button per content slot, assigns any downloaded textures and
 * fills the two titles. Each slot's button raises CellClicked with the content at the same index
 * of the data bound at click time, so a rebound cell reports its current entry.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.News
{
    [AddComponentMenu("GunsRush/UI/Lobby/News/NewsCell")]
    public class NewsCell : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
    {
        [SerializeField]
        private NewsContent[] m_Contents;

        [SerializeField]
        private Text MainTitle;

        [SerializeField]
        private Text SubTitle;

        [System.Serializable]
        class NewsContent
        {
            public RawImage image;
            public Button button;
        }

        public class NewsCellViewData
        {
            public NewsData data;
            public Texture[] textures;
        }

        public event UnityEngine.Events.UnityAction<NewsData.NewsContent> CellClicked;

        void Awake()
        {
            for (int i = 0; i < m_Contents.Length; ++i)
            {
                // The copy gives each lambda its own index. A for-loop variable is shared by all
                // iterations, so capturing i directly would make every button use
                // m_Contents.Length as the index.
                int idx = i;
                m_Contents[i].button.onClick.AddListener(()=>
                {
                    if (this.CellClicked != null)
                    {
                        this.CellClicked(mData.data.Contents[idx]);
                    }
                });
            }
        }

        void OnDestroy()
        {
            for (int i = 0; i < m_Contents.Length; ++i)
            {
                m_Contents[i].button.onClick.RemoveAllListeners();
            }
            this.CellClicked = null;
        }

        NewsCellViewData mData;
        public void UpdateData(NewsCellViewData data)
        {
            this.mData = data;
            this.RefreshCellView();
        }

        public override void RefreshCellView ()
        {
            // If nothing has been bound yet, for example before UpdateData runs, the cell is left
            // unchanged.
            if (this.mData == null || this.mData.data == null)
                return;

            var contents = this.mData.data.Contents;
            int q = 0;
            // Example: with 3 slots and 2 contents, slots 0 and 1 are shown, and the next loop
            // resumes at q = 2 and hides slot 2. Textures can still be null here while their
            // downloads are running.
            for(; q < this.m_Contents.Length && q < contents.Count; ++q)
            {
                this.m_Contents[q].button.gameObject.SetActive(true);
                if(mData.textures != null)
                    this.m_Contents[q].image.texture = mData.textures[q];
            }
            for (; q < this.m_Contents.Length; ++q)
            {
                this.m_Contents[q].button.gameObject.SetActive(false);
            }

            if( null != MainTitle )
                MainTitle.text = mData.data.Title;

            if( null != SubTitle)
                SubTitle.text = mData.data.SubTitle;
        }

        public void TweenEffectOnce()
        {
        }


        private void FadeTween(float _value)
        {
            Color color = new Color(1, 1, 1, _value);
            MainTitle.color = color;
            SubTitle.color = color;
        }
    }
}
