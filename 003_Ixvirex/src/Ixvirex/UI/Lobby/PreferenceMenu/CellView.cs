/*
 * Fills one menu cell from a CellViewVO. The data index picks the icon texture from
 * m_BannerMapping, and the index plus one builds the title and description localization keys.
 */
using Ixvirex.UI.Components;
using Ixvirex.UI.NormalScroller;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.PreferenceMenu
{
    public class CellView : ScrollerContentBase
    {
        [SerializeField]
        private RawImage m_Icon;
        [SerializeField]
        private Text m_Title;
        [SerializeField]
        private Text m_Description;
        [SerializeField]
        private ElementSticker m_Sticker;
        /// <summary>
        /// Indexed directly by DataIndex, so it needs an entry for every index the menu can pass,
        /// or SetData throws.
        /// </summary>
        [SerializeField]
        private Texture2D[] m_BannerMapping = new Texture2D[0];

        public override void SetData(ContentBaseData _data)
        {
            // The data must be a CellViewVO; any other type leaves data null and SetLang fails on
            // it.
            CellViewVO data = _data as CellViewVO;
            dataIndex = _data.DataIndex;
            m_Icon.texture = m_BannerMapping[_data.DataIndex];
            SetLang(data);
        }

        private void SetLang(CellViewVO _data)
        {
            // Keys are 1-based: DataIndex 0 looks up key number 1.
            int no = _data.DataIndex + 1;
            m_Title.text = Localization.GetFormat("設定選單/{0}", no);
            m_Description.text = Localization.GetFormat("設定選單提示/{0}", no);
            m_Sticker.Sort();
        }

        public override void Unlock()
        {

        }

        public override void Lock()
        {

        }
    }
}
