/*
 * Lets the player compose a guild badge from three layers, pattern, frame and background, each
 * chosen by a ChooseIcon stepper that walks every picture-and-color combination. Any change in a
 * stepper calls back into RebuildImage, which copies the three layers' pictures and tints into the
 * preview and packs them into mIcon. Confirm hands mIcon to Event_SaveGuildIcon and hides the
 * panel; Close and the global back action only hide it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.Guild
{
    public class EditGuildIconPanel : PanelEx
    {
		[SerializeField]
		private CanvasGroup m_CanvasGroup;

		[SerializeField]
		private Text m_PreviewTitle;

        [SerializeField]
        private RawImage m_PreviewIcon;

        [SerializeField]
        private RawImage m_PreviewFrame;
        
        [SerializeField]
        private RawImage m_PreviewBackground;

        [SerializeField]
        private ChooseIcon m_Icon;

        [SerializeField]
        private ChooseIcon m_IconFrame;

        [SerializeField]
        private ChooseIcon m_IconBackground;

        [SerializeField]
        private Button m_ConfirmButton;

        [SerializeField]
        private Text m_ConfirmButtonText;

		[SerializeField]
		private Button m_CloseButton;

        public System.Action<string[]> Event_SaveGuildIcon = delegate { };

        // 圖片名稱
        private string IconPath = string.Empty;
        private string IconFramePath = string.Empty;
        private string IconBackgroundPath = string.Empty;

        // 顏色
        private string IconColorString = string.Empty;
        private string IconFrameColorString = string.Empty;
        private string IconBackgroundColorString = string.Empty;

        // 儲存
        private string[] mIcon;

        // 圖片總數量
        private int ICON_COUNT = 5;
        private int ICON_FRAME_COUNT = 5;
        private int ICON_BACKGROUND_COUNT = 1;
        
        // 讀圖
        protected IconLoader mIconLoader1;
        protected IconLoader mIconLoader2;
        protected IconLoader mIconLoader3;

        protected override void Awake()
        {
            base.Awake();

            m_PreviewTitle.text = Localization.GetFormat("介面文字/徽章預覽");
            m_Icon.Title.text = Localization.GetFormat("介面文字/圖案");
            m_IconFrame.Title.text = Localization.GetFormat("介面文字/花紋");
            m_IconBackground.Title.text = Localization.GetFormat("介面文字/底色");
            m_ConfirmButtonText.text = Localization.GetFormat("介面文字/確認");

            // Each layer uses the same path template, with the picture number filled into {0}.
            IconPath = "pic/item/item_00{0}";
			IconFramePath = "pic/item/item_00{0}";
			IconBackgroundPath = "pic/item/item_00{0}";

            // The preview loaders are created before the steppers' Init calls, because Init loads
            // a first image and at once runs RebuildImage, which uses these loaders.
            mIconLoader1 = new IconLoader(m_PreviewIcon, this);
            mIconLoader2 = new IconLoader(m_PreviewFrame, this);
            mIconLoader3 = new IconLoader(m_PreviewBackground, this);

            // The picture counts are 5 patterns, 5 frames and 1 background, each multiplied by
            // that stepper's color count.
            m_Icon.Init(this, IconPath, ICON_COUNT, RebuildImage);
            m_IconFrame.Init(this, IconFramePath, ICON_FRAME_COUNT, RebuildImage);
            m_IconBackground.Init(this, IconBackgroundPath, ICON_BACKGROUND_COUNT, RebuildImage);

            m_ConfirmButton.onClick.AddListener(ConfirmButton_OnClick);
			m_CloseButton.onClick.AddListener(OnClick_Close);
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            m_Icon.Destroy();
            m_IconFrame.Destroy();
            m_IconBackground.Destroy();

            m_ConfirmButton.onClick.RemoveAllListeners();
            m_CloseButton.onClick.RemoveAllListeners();

            // Reset to an empty delegate rather than null, so the null check in
            // ConfirmButton_OnClick still passes and the call does nothing.
            Event_SaveGuildIcon = delegate { };
        }

        public override void Show(params object[] args)
        {
            m_Canvas.enabled = true;
			m_CanvasGroup.alpha = 1;
			m_CanvasGroup.blocksRaycasts = true;

            // Refreshing on show keeps mIcon in step with the steppers before anything can be
            // confirmed.
            RebuildImage();

			// Paired with the removal in Hide, so the back action closes the panel only while it
			// is shown.
			GlobalBack.AddListener(OnClick_Close);
        }

        public override void Hide()
        {
            m_Canvas.enabled = false;
			m_CanvasGroup.alpha = 0;
			m_CanvasGroup.blocksRaycasts = false;

			GlobalBack.RemoveListener (OnClick_Close);
        }

        private void RebuildImage()
        {
            mIconLoader1.Load(m_Icon.IconPath, "pic/item/item_001");
            mIconLoader2.Load(m_IconFrame.IconPath, "pic/item/item_001");
            mIconLoader3.Load(m_IconBackground.IconPath, "pic/item/item_001");

            m_PreviewIcon.color = m_Icon.m_Image.color;
            m_PreviewFrame.color = m_IconFrame.m_Image.color;
            m_PreviewBackground.color = m_IconBackground.m_Image.color;

            // ToHtmlStringRGBA gives eight hex digits without a sign, so '#' is prepended; opaque
            // red becomes #FF0000FF.
            IconColorString = "#" + ColorUtility.ToHtmlStringRGBA(m_Icon.m_Image.color);
            IconFrameColorString = "#" + ColorUtility.ToHtmlStringRGBA(m_IconFrame.m_Image.color);
            IconBackgroundColorString = "#" + ColorUtility.ToHtmlStringRGBA(m_IconBackground.m_Image.color);

            // Layout: pattern, frame and background paths, then their colors in the same order.
            mIcon = new string[] { m_Icon.IconPath, m_IconFrame.IconPath, m_IconBackground.IconPath, IconColorString, IconFrameColorString, IconBackgroundColorString };
        }

        /// <summary>
        /// 確認 Button
        /// </summary>
        private void ConfirmButton_OnClick()
        {
            if (Event_SaveGuildIcon != null)
            {
                // The handler gets the array built by the last RebuildImage, before Hide runs.
                Event_SaveGuildIcon(mIcon);
            }
            Hide();
        }

        private void OnClick_Close()
        {
            Hide();
        }

        [System.Serializable]
        private class ChooseIcon
        {
            [SerializeField]
            public Text Title;

			[SerializeField]
			public RawImage m_Image;

            [SerializeField]
            private Button m_LeftButton;

            [SerializeField]
            private Button m_RightButton;

            [SerializeField]
            public Text m_Number;

            [SerializeField]
            public Color[] m_color = new Color[] { };

            private IconLoader mIconLoader;
            /// <summary>
            /// Index over all picture-and-color pairs, from 0 to maxImageCount - 1; it starts at 0,
            /// so the first picture in the first color shows after Init.
            /// </summary>
            private int mIndex;

            public string IconPath { get; private set; }

            private int imageCount = 1;
            private int maxImageCount = 1;

            private int currentImageNum = 1;
            private int currentColor = 1;

            private System.Action mCallback;

            private string mIconPathPart = string.Empty;

            public void Init(MonoBehaviour _mono, string _iconPath, int _imageCount, System.Action _callback = null)
            {

                mCallback = _callback;
                mIconPathPart = _iconPath;

                imageCount = _imageCount;
                // m_color needs at least one entry, since LoadImage divides by its length.
                maxImageCount = imageCount * m_color.Length;

                // Each stepper has its own loader for its thumbnail, separate from the panel's
                // preview loaders.
                mIconLoader = new IconLoader(m_Image, _mono);
                LoadImage();

                m_LeftButton.onClick.AddListener(LeftButton_Click);
                m_RightButton.onClick.AddListener(RightButton_Click);
            }

            public void Destroy()
            {
                m_LeftButton.onClick.RemoveListener(LeftButton_Click);
                m_RightButton.onClick.RemoveListener(RightButton_Click);
            }

            private void LeftButton_Click()
            {
                // Stops at the first combination instead of wrapping.
                if (mIndex > 0)
                {
                    mIndex--;
                    LoadImage();
                }

                Debug.LogWarning("LB_onclick  mIndex = " + mIndex);
            }

            private void RightButton_Click()
            {
                // Stops at the last combination instead of wrapping.
                if (mIndex + 1 < maxImageCount)
                {
                    mIndex++;
                    LoadImage();
                }

                Debug.LogWarning("RB_onclick  mIndex = " + mIndex);
            }

            private void LoadImage()
            {
                // Colors vary fastest: with 3 colors, mIndex 7 gives picture 7/3+1 = 3 and color
                // 7%3 = 1, so the path becomes item_003 in the second color and, for 5 pictures,
                // the counter reads 8/15.
                currentImageNum = mIndex / m_color.Length + 1;
                currentColor = mIndex % m_color.Length;

                IconPath = string.Format(mIconPathPart, currentImageNum);

                mIconLoader.Load(IconPath);
                m_Image.color = m_color[currentColor];

                m_Number.text = string.Format("{0}/{1}", mIndex + 1, maxImageCount);
                // The owner's callback runs after the path and tint are set, so RebuildImage reads
                // the new values.
                if (mCallback != null)
                {
                    mCallback();
                }
            }
        }
    }
}
