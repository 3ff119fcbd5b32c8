/*
 * Fills the role statistics block of the members panel. Localize sets the fixed labels once. Show
 * activates the block and writes level, experience, HP and SP, and for non-mock roles also the
 * weapon rank, weapon name and fire power. Mock roles switch the block to a shorter layout that
 * hides the full-parameter rows. The class is serializable so its view references are assigned on
 * the owning panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Localization = Ixvirex.Localization;

namespace Ixvirex.UI.Lobby.Members
{
    [Serializable]
    public class MemberRoleParam
    {
        [SerializeField]
        private GameObject m_Root;
        [SerializeField]
        private RectTransform m_BGTransform;
        [SerializeField]
        private RectTransform m_LayoutTransform;
        [SerializeField]
        private Image m_Rank;
        [SerializeField]
        private Text m_WeaponText;
        [SerializeField]
        private Text m_ExpText;
        [SerializeField]
        private Text m_HPText;
        [SerializeField]
        private Text m_SPText;
        [SerializeField]
        private Text m_ForceText;
        [SerializeField]
        private Text m_PowerText;
        [SerializeField]
        private Text m_Level;
        [SerializeField]
        private Image m_ExpBar;
        [SerializeField]
        private Text m_ExpValue;
        [SerializeField]
        private Text m_HPValue;
        [SerializeField]
        private Text m_SPValue;
        [SerializeField]
        private Text m_PowerValue;
        /// <summary>
        /// Objects visible only in the full layout; NormalLayout and MiniLayout toggle them.
        /// </summary>
        [SerializeField]
        private GameObject[] m_FullParamRoots = new GameObject[0];

        public void Localize()
        {
            m_ExpText.text = Localization.Get("成員/Exp", "Exp");
            m_HPText.text = Localization.Get("成員/HP", "HP");
            m_SPText.text = Localization.Get("成員/SP", "SP");
            m_ForceText.text = Localization.Get("lobby/共用好友開戰/介面訊息03");
            m_PowerText.text = Localization.Get("lobby/共用好友開戰/介面訊息02");
        }

        public void Show(RoleData _role)
        {
            m_Root.SetActive(true);

            UpdateData(_role);
        }

        public void Hide()
        {
            m_Root.SetActive(false);
        }

        /// <summary>
        /// _role and _role.Detail must be non-null. The level reads as current/cap, for example
        /// 12/30.
        /// </summary>
        private void UpdateData(RoleData _role)
        {
            m_Level.text = string.Format("{0}/{1}", _role.Level, _role.Detail.角色等級上限);

            UpdateExpBar(_role.Exp, _role.Level);

            m_HPValue.text = _role.GetParameterValue(RoleData.Parameter.HP).ToString();
            m_SPValue.text = _role.GetParameterValue(RoleData.Parameter.SP).ToString();

            // Mock roles leave the rank, weapon text and fire power untouched and get the compact
            // layout.
            if (!_role.IsMock)
            {
                m_Rank.sprite = Ixvirex.Lobby.GetWeaponRankSprite(_role.GunData.Detail.品級);
                m_WeaponText.text = Localization.GetFormat("道具名稱/{0}", _role.GunData.Id);
                m_PowerValue.text = _role.GetParameterValue(RoleData.Parameter.RoleFirePower).ToString();

                NormalLayout();
            }
            else
            {
                MiniLayout();
            }
        }

        private void UpdateExpBar(int _exp, int _roleLevel)
        {
            Data_CharacterRank _curRank = null;
            Data_CharacterRank _nextRank = null;

            // Rows are keyed by level as a string. Both the current and next level rows are
            // required, so a level with no next row falls through to an empty bar.
            if (Data.CharacterRank.TryGet(_roleLevel.ToString(), out _curRank)
                && Data.CharacterRank.TryGet((_roleLevel + 1).ToString(), out _nextRank))
            {
                // This measures progress inside the current level. With cumulative thresholds 1000
                // and 1500 and 1250 exp, Current 250 over Total 500 gives a fill of 0.5 and the
                // text 50.00%.
                float Current = (float)(_exp - _curRank.累積經驗值);

                //ensures a positive division
                if (Current < 0)
                    Current = 0;

                float Total = (float)(_nextRank.累積經驗值 - _curRank.累積經驗值);

                float rate = Current / Total;

                m_ExpBar.fillAmount = rate;
                m_ExpValue.text = (rate * 100).ToString("0.00") + "%";

                return;
            }

            // Used when either rank row is missing.
            m_ExpBar.fillAmount = 0;
            m_ExpValue.text = "0.00%";
        }

        private void NormalLayout()
        {
            for (int i = 0; i < m_FullParamRoots.Length; ++i)
            {
                m_FullParamRoots[i].SetActive(true);
            }

			// Full layout: the background sits at the origin and is 480 tall, and the inner layout
			// is 460 tall.
			m_BGTransform.anchoredPosition = Vector2.zero;
            m_BGTransform.SetHeight(480f);

            var _size = m_LayoutTransform.sizeDelta;
            _size.y = 460f;
            m_LayoutTransform.sizeDelta = _size;
        }

        private void MiniLayout()
        {
            for (int i = 0; i < m_FullParamRoots.Length; ++i)
            {
                m_FullParamRoots[i].SetActive(false);
            }

            // Compact layout: the background moves up 120 and is halved to 240, and the inner
            // layout is 220, keeping the same 20-unit difference as the full layout.
            m_BGTransform.anchoredPosition = new Vector2(0f, 120f);
            m_BGTransform.SetHeight(240f);

            var _size = m_LayoutTransform.sizeDelta;
            _size.y = 220f;
            m_LayoutTransform.sizeDelta = _size;
        }
    }
}
