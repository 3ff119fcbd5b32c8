/*
 * Shows one team's block of the scoreboard: localized column headers for the room's game mode, up
 * to a fixed number of player rows, and a win, loss or tie badge. ResultPanel sets IsMyTeam and
 * pushes the team's player list through UpdatePlayerResult. On the final screen it also passes the
 * team's result to SetData, and PopupMode hides the badge for the in-match popup. Rows are filled
 * in list order, and rows without a player are hidden.
 */
using System.Collections.Generic;
using Ixvirex.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    public class TeamResultPanel : MonoBehaviour
    {
        [SerializeField]
        private PlayerResultCell[] m_PlayerResultCells;

        /// <summary>
        /// The serialized value is only a default. ResultPanel.Refresh overwrites it on every
        /// refresh that has data for this panel's team.
        /// </summary>
        [SerializeField]
        private bool m_IsMyTeam;

        [SerializeField]
        private Image m_ResultImage;

        [SerializeField]
        private MiniSpriteSheet m_SpriteSheet;

        [SerializeField]
        private Texts m_TopTexts;

        [System.Serializable]
        private class Texts
        {
            public Text Name;

            public Text Title1;
            public Text Title2;
            public Text Title3;
            public Text Title4;
        }

        /// <summary>
        /// Headers must stay in step with the columns PlayerResultCell.RefreshData writes for the
        /// same mode. Occupy and DeathMatch show kills, assists and a mode stat, while other modes
        /// show kills, deaths and assists.
        /// </summary>
        private void Awake()
        {
            m_TopTexts.Name.text = Localization.Get("結算文字/暱稱");

            switch (ClientData.Instance.GameRoom.GameMode) {
                case GameMode.Occupy:
                    m_TopTexts.Title1.text = Localization.Get("結算文字/擊殺");
                    m_TopTexts.Title2.text = Localization.Get("結算文字/助攻");
                    m_TopTexts.Title3.text = Localization.Get("結算文字/佔領");
                    m_TopTexts.Title4.text = Localization.Get("結算文字/佔領總分");
                    break;
                case GameMode.DeathMatch:
                    m_TopTexts.Title1.text = Localization.Get("結算文字/擊殺");
                    m_TopTexts.Title2.text = Localization.Get("結算文字/助攻");
                    m_TopTexts.Title3.text = Localization.Get("結算文字/死鬥");
                    m_TopTexts.Title4.text = Localization.Get("結算文字/死鬥總分");
                    break;
                default:
                    m_TopTexts.Title1.text = Localization.Get("結算文字/擊殺");
                    m_TopTexts.Title2.text = Localization.Get("結算文字/死亡");
                    m_TopTexts.Title3.text = Localization.Get("結算文字/助攻");
                    m_TopTexts.Title4.text = Localization.Get("結算文字/分數");
                    break;
            }
        }

        public bool IsMyTeam
        {
            get { return m_IsMyTeam; }
            set { m_IsMyTeam = value; }
        }

        /// <summary>
        /// Matches on the rid a row last displayed and returns the first match, or null if none.
        /// </summary>
        public PlayerResultCell GetSinglePlayerCell(int _rid)
        {
            for (int i = 0; i < m_PlayerResultCells.Length; ++i) 
            {
                if (m_PlayerResultCells[i].LastRid == _rid) 
                {
                    return m_PlayerResultCells[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Row i shows player i. When the list has more players than rows, the extra players are
        /// not shown. The local player's row gets a white background, other rows use the own-team
        /// or foe colour. IsMe is set before RefreshData, and the add-friend button is evaluated
        /// only on the final screen.
        /// </summary>
        public void UpdatePlayerResult(List<PlayerKD> _list, bool _isFinal)
        {
            if (_list == null) {
                return;
            }

            for (int i = 0; i < m_PlayerResultCells.Length; ++i) {
            
                PlayerResultCell cell = m_PlayerResultCells[i];

                if (i < _list.Count) {

                    PlayerKD data = _list[i];
                    cell.IsMe = CharacterStatus.IsMe(data.Rid);
                    
                    if (cell.IsMe) {
                        cell.BackgroundColor = Color.white;
                    }
                    else {
                        cell.BackgroundColor = m_IsMyTeam ? ColorSetting.MyTeamBG : ColorSetting.FoeTeamBG;
                    }
                
                    cell.RefreshData(data);

                    if (_isFinal) {
                        cell.ShowAddFriendBtn();
                    }

                    cell.gameObject.SetActive(true);
                }
                else {
                    cell.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Result code 1 is win, -1 is loss and 0 is tie. Any other code disables the badge.
        /// SetNativeSize resizes the image to the chosen sprite.
        /// </summary>
        public void SetData(SFinal.TeamResultUnit _r)
        {
            m_ResultImage.enabled = true;
            switch (_r.result) 
            {
                case 1:
                    m_ResultImage.sprite = m_SpriteSheet.GetSprite("pic_win");
                    break;

                case -1:
                    m_ResultImage.sprite = m_SpriteSheet.GetSprite("pic_loss");
                    break;

                case 0:
                    m_ResultImage.sprite = m_SpriteSheet.GetSprite("pic_tie");
                    break;

                default:
                    m_ResultImage.enabled = false;
                    break;
            }

            m_ResultImage.SetNativeSize();
        }

        public void PopupMode()
        {
            m_ResultImage.enabled = false;
        }
    }
}
