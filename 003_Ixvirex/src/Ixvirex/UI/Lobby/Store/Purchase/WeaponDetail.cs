/*
 * Fills a panel of nine weapon stats whose slots are in a fixed order. Awake prepares a percent
 * format and sets the localized labels. Show looks up the cached weapon, relabels the rate and
 * reload slots for the weapon's type, and writes base stats plus bonus values into each slot.
 * m_Param must hold at least nine entries, because slots 0–8 are indexed directly.
 */
namespace Ixvirex.UI.Lobby.Store.Purchase
{
    using System;
	using UnityEngine;
    using UnityEngine.UI;

    public class WeaponDetail : MonoBehaviour
    {
        [SerializeField]
        private Param[] m_Param = default;

        private System.Globalization.NumberFormatInfo PERCENTAGE_FORMAT_INFO;
        
        private void Awake()
        {
            this.PERCENTAGE_FORMAT_INFO = new System.Globalization.NumberFormatInfo();
            // Pattern 1 writes positive percents with the sign directly after the number and no
            // space, so 0.125 formatted as "P2" becomes "12.50%".
            this.PERCENTAGE_FORMAT_INFO.PercentPositivePattern = 1;

            this.Localize();
        }

        private void Localize()
        {
            m_Param[0].Name.text = Localization.Get("調整武器/介面訊息31");
            m_Param[1].Name.text = Localization.Get("調整武器/介面訊息11");
            m_Param[2].Name.text = Localization.Get("調整武器/介面訊息18");
            m_Param[3].Name.text = Localization.Get("調整武器/介面訊息12");
            m_Param[4].Name.text = Localization.Get("調整武器/介面訊息13");
            m_Param[5].Name.text = Localization.Get("調整武器/介面訊息14");
            m_Param[6].Name.text = Localization.Get("調整武器/介面訊息16");
            m_Param[7].Name.text = Localization.Get("調整武器/介面訊息17");
            m_Param[8].Name.text = Localization.Get("調整武器/介面訊息19");
        }

        public void Show(string _weaponItemID)
        {
            WeaponItem weaponData = WeaponItem.GetCachedWeaponItem(_weaponItemID);
            // For an unknown ID the error is logged and the panel keeps its current visibility and
            // text.
            if (weaponData == null)
            {
                DebugHelper.LogErrorFormat("[商店購買視窗]找不到可兌換的武器資訊, 武器ID: {0}", _weaponItemID);
                return;
            }

            this.gameObject.SetActive(true);

            //因為道具的命名無法映射部件類型, 所以另外取得命名: 射速, 裝填時間
            this.m_Param[3].Name.text = WeaponItem.GetWeaponParameterText(weaponData.WeaponType, "射速");
            this.m_Param[5].Name.text = WeaponItem.GetWeaponParameterText(weaponData.WeaponType, "裝填時間");

            // "F1" rounds to one decimal place, so a base of 12 plus a bonus of 3.5 shows "15.5".
            this.m_Param[0].Value.text = (weaponData.Detail.攻擊力 + weaponData.Value.damage).ToString("F1");
            // "P2" multiplies by 100, so a base of 0.05 plus a bonus of 0.1 shows "15.00%".
            this.m_Param[1].Value.text = (weaponData.Detail.爆擊 + weaponData.Value.critical).ToString("P2", this.PERCENTAGE_FORMAT_INFO);
            // Accuracy here, and stability in slot 4, show only the base value with no bonus
            // added.
            this.m_Param[2].Value.text = (weaponData.Detail.精準度).ToString("P1", this.PERCENTAGE_FORMAT_INFO);
            this.m_Param[3].Value.text = (weaponData.Detail.射速 + weaponData.Value.rate).ToString("F1");
            this.m_Param[4].Value.text = weaponData.Detail.穩定性.ToString("F1");
            this.m_Param[5].Value.text = (weaponData.Detail.裝填速度 + weaponData.Value.reload).ToString("F1");
            this.m_Param[6].Value.text = (weaponData.Detail.穿透力 + weaponData.Value.penetrate).ToString("F1");
            // Warm-up time and clip size use the default ToString with no fixed decimals.
            this.m_Param[7].Value.text = (weaponData.Detail.預熱時間 + weaponData.Value.preheat).ToString();
            this.m_Param[8].Value.text = (weaponData.Detail.彈匣容量 + weaponData.Value.clip).ToString();
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Each slot pairs a label text with a value text.
        /// </summary>
        [Serializable]
        private class Param
        {
            public Text Name;
            public Text Value;
        }
    }
}
