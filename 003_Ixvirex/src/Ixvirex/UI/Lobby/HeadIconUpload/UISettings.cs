/*
 * Switches the head-icon dialog's shared layout between three pages. Apply gets a VisualSettings
 * preset from SetPage, which also writes the localized title and button texts. Apply then turns
 * the four roots on or off and moves the title to the preset's anchor position. The presets are
 * serialized, so the visibility of each page is set on the component instead of in code.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.HeadIconUpload
{
    [Serializable()]
    public class VisualSettings
    {
        [SerializeField]
        public bool m_Button1Visible;
        [SerializeField]
        public bool m_Button2Visible;
        [SerializeField]
        public bool m_IconVisible;
        [SerializeField]
        public bool m_RotationButtonVisible;
        [SerializeField]
        public Vector2 m_TitleAnchorPosition = new Vector2(0, 265);
    }

    public class UISettings : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_Button1Root;
        [SerializeField]
        private GameObject m_Button2Root;
        [SerializeField]
        private GameObject m_IconRoot;
        [SerializeField]
        private GameObject m_RotationButtonRoot;
        [SerializeField]
        private RectTransform m_TitleRoot;

        [SerializeField]
        private VisualSettings m_MainPage;
        [SerializeField]
        private VisualSettings m_UploadPage;
        [SerializeField]
        private VisualSettings m_UploadPage2;

        [SerializeField]
        private Text m_Button1Title;
        [SerializeField]
        private Text m_Button2Title;
        [SerializeField]
        private Text m_Title;


        /// <summary>
        /// SetPage must run before the roots are toggled, because it both writes the texts and
        /// picks the preset.
        /// </summary>
        public void Apply(Page _type)
        {
            var _settings = this.SetPage(_type);

            this.m_Button1Root.SetActive(_settings.m_Button1Visible);
            this.m_Button2Root.SetActive(_settings.m_Button2Visible);
            this.m_IconRoot.SetActive(_settings.m_IconVisible);
            this.m_RotationButtonRoot.SetActive(_settings.m_RotationButtonVisible);
            this.m_TitleRoot.anchoredPosition = _settings.m_TitleAnchorPosition;
        }

        /// <summary>
        /// The default label falls through to MainPage, so any unlisted value shows the main page.
        /// UploadPage2 sets no second button title, so that label keeps whatever text an earlier
        /// page gave it.
        /// </summary>
        private VisualSettings SetPage(Page _type)
        {

            switch (_type)
            {
                default:
                case Page.MainPage:
                    this.m_Title.text = Localization.Get("介面文字/更換大頭貼提示");
                    this.m_Button1Title.text = Localization.Get("介面文字/上傳大頭貼");
                    this.m_Button2Title.text = Localization.Get("介面文字/選擇預設圖");
                    return this.m_MainPage;

                case Page.UploadPage:
                    this.m_Title.text = Localization.Get("介面文字/選擇來源");
                    this.m_Button1Title.text = Localization.Get("介面文字/相簿");
                    this.m_Button2Title.text = Localization.Get("介面文字/相機");
                    return this.m_UploadPage;

                case Page.UploadPage2:
                    this.m_Title.text = Localization.Get("介面文字/上傳大頭貼提示");
                    this.m_Button1Title.text = Localization.Get("介面文字/上傳");
                    return this.m_UploadPage2;
            }
        }




    }
}
