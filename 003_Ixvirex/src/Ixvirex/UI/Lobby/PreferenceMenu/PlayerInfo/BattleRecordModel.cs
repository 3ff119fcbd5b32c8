/*
 * Builds the ordered list of entries that the battle-record scroller displays for one player.
 * LoadData clears the list and refills it from a PlayerDetailData in a fixed order: one rank
 * entry, a multiplayer subtitle with eight stat rows, a split line, then a single-player subtitle
 * with two rows, fourteen entries in all. Every entry implements IData. Its Type picks the cell
 * view and its Size gives the cell's size, so BattleRecordScrollerControl can read both from Data
 * by index. The same list object is kept and refilled, so the reference returned by Data never
 * changes between loads.
 */
using System.Collections.Generic;
using EnhancedUI;
using UnityEngine;

namespace Ixvirex.UI.Lobby.PreferenceMenu.PlayerInfo
{
    class BattleRecordModel
    {
        /// <summary>
        /// One list lives as long as the model, so anyone holding the Data reference sees each
        /// reload in place.
        /// </summary>
        private SmallList<IData> mData = new SmallList<IData>();

        public BattleRecordModel()
        {
        }

        public SmallList<IData> Data { get { return mData; } }

        public void LoadData(ClientData.PlayerDetailData _playerData)
        {
            // Clearing first stops repeated loads from appending a second copy of every entry.
            mData.Clear();

            var myMultiGame = _playerData.GameRecord.multi;
            // The rank entry is added first, so it becomes the top cell of the scroller. It holds
            // a reference to the player's RankRecord dictionary; the entries are not copied.
            var rankData = new RankData
            {
                RankGroup = _playerData.RankGroup,
                RankRecord = _playerData.RankRecord,
            };
            mData.Add(rankData);

            mData.Add(new SubTitleData
            {
                Title = Localization.Get("個人資訊/多人"),
            });

            mData.Add(new RowData
            {
                Title = Localization.Get("個人資訊/勝場數"),
                Value = myMultiGame.win.ToString(),
            });

            // Formatted with two decimals, so a kd of 1.5 shows as "1.50".
            mData.Add(new RowData
            {
                Title = Localization.Get("個人資訊/KD"),
                Value = myMultiGame.kd.ToString("0.00"),
            });

            mData.Add(new RowData
            {
                Title = Localization.Get("個人資訊/爆頭"),
                Value = myMultiGame.headshot.ToString(),
            });

            mData.Add(new RowData
            {
                Title = Localization.Get("個人資訊/擊殺"),
                Value = myMultiGame.player_kills.ToString(),
            });

            mData.Add(new RowData
            {
                Title = Localization.Get("個人資訊/最高擊殺"),
                Value = myMultiGame.one_game_kills.ToString(),
            });

            mData.Add(new RowData
            {
                Title = Localization.Get("個人資訊/總助攻數", "總助攻數"),
                Value = myMultiGame.total_assist.ToString(),
            });

            mData.Add(new RowData
            {
                Title = Localization.Get("個人資訊/單場最高助攻", "單場最高助攻"),
                Value = myMultiGame.max_assist.ToString(),
            });

            mData.Add(new RowData
            {
                Title = Localization.Get("個人資訊/手榴彈"),
                Value = myMultiGame.grenade_kills.ToString(),
            });

            var mySingleGame = _playerData.GameRecord.single;

            // The split line separates the multiplayer block from the single-player block.
            mData.Add(new SplitLineData());
            mData.Add(new SubTitleData
            {
                Title = Localization.Get("個人資訊/單人"),
            });

            mData.Add(new RowData
            {
                Title = Localization.Get("個人資訊/三星"),
                Value = mySingleGame.prefect_stage.ToString(),
            });

            // Shows owned over total, so own_medal 12 and all_medal 30 give "12/30".
            mData.Add(new RowData
            {
                Title = Localization.Get("個人資訊/星數"),
                Value = string.Format("{0}/{1}", mySingleGame.own_medal, mySingleGame.all_medal),
            });
        }

        /// <summary>
        /// Tells the scroller controller which prefab to use for an entry. In GetCellView, any
        /// value other than Row, SubTitle and RankInfo falls through to the split-line view.
        /// </summary>
        public enum CellType
        {
            SubTitle,
            Row,
            SplitLine,
            RankInfo,
        }

        public class SubTitleData : IData
        {
            public string Title;

            public CellType Type
            {
                get
                {
                    return CellType.SubTitle;
                }
            }

            public float Size
            {
                get
                {
                    return 70f;
                }
            }
        }

        public class RowData : IData
        {
            public string Title;
            public string Value;

            public CellType Type
            {
                get
                {
                    return CellType.Row;
                }
            }

            public float Size
            {
                get
                {
                    return 60f;
                }
            }
        }

        public class SplitLineData : IData
        {
            public CellType Type
            {
                get
                {
                    return CellType.SplitLine;
                }
            }

            public float Size
            {
                get
                {
                    return 60f;
                }
            }
        }

        public class RankData : IData
        {
            /// <summary>
            /// RankGroup selects the icon. RankRecord must hold keys for all five groups from
            /// Bronze to Diamond, because CellView_Rank reads each of them with the dictionary
            /// indexer.
            /// </summary>
            public RankGroupType RankGroup;
            public Dictionary<RankGroupType, int> RankRecord;

            public CellType Type
            {
                get
                {
                    return CellType.RankInfo;
                }
            }

            public float Size
            {
                get
                {
                    return 440f;
                }
            }
        }

        /// <summary>
        /// Every list entry meets this contract. GetCellView uses Type to choose the cell view
        /// prefab, and GetCellViewSize returns Size as that cell's size along the scroll axis, so
        /// the 70, 60 and 440 values above set the cells' sizes.
        /// </summary>
        public interface IData
        {
            CellType Type { get; }
            float Size { get; }
        }
    }
}
