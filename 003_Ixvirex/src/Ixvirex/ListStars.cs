/*
 * Fills a row of stage stars and their condition texts. Each star's earned state comes from the
 * medal status bit for star number i+1. An earned star gets the first sprite and the active text
 * colour; an unearned one gets the second sprite and the grey colour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    [System.Serializable]
    internal class ListStars
    {
        [SerializeField]
        private UnityEngine.UI.Image[] m_StarImgs;
        [SerializeField]
        private UnityEngine.UI.Text[] m_ConditionTexts;
        [SerializeField]
        private UnityEngine.Sprite[] m_StarSprites;

        [SerializeField]
        private Color m_ConditionActiveColor = Color.white;

        [SerializeField]
        private Color m_ConditionDeactiveColor = new Color(0.625f, 0.625f, 0.625f);

        public void SetData(Data_Single_Section_2 _sectionData, int _medalStatus)
        {
            for (int i = 0; i < m_StarImgs.Length; i++)
            {
                // Star numbers are 1-based. m_ConditionTexts is indexed with the same i, so it
                // must have at least as many entries as m_StarImgs.
                bool _active = StageData.StarStatus(_medalStatus, i + 1);
                string _condistion = Localization.Utility.GetStarCondition(_sectionData, i + 1);

                SetCondistion(m_ConditionTexts[i], _condistion, _active);
                SetListStar(m_StarImgs[i], _active);
            }
        }

        private void SetCondistion(UnityEngine.UI.Text _txt, string _msg, bool _active)
        {
            _txt.text = _msg;
            _txt.color = _active ? m_ConditionActiveColor : m_ConditionDeactiveColor;
        }

        private void SetListStar(UnityEngine.UI.Image _img, bool _active)
        {
            // m_StarSprites[0] is the earned sprite and m_StarSprites[1] the unearned one.
            _img.sprite = _active ? m_StarSprites[0] : m_StarSprites[1];
        }
    }
}
