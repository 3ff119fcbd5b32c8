/*
 * Models the gacha store. Each GatchaSlot is filled from the Data.Gacha row named by its key, with
 * the table's type and currency text turned into enums. GatchaInfo keeps the flat slot list plus
 * the groups built from it. AllGachaSlotList must be filled before ConvertMachineToGroup is
 * called, because that call rebuilds AllGachaGroups from scratch. Cooldowns are held in seconds,
 * and NormalizeCDTime turns the remaining one into clock text.
 */
using Ixvirex.UI.Lobby.Store.Gatcha;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ixvirex
{
    public class GachaData
    {
        public class GatchaInfo
        {
            public int FreeDraw_Diamond { get; set; }           //抽卡免費剩餘時間
            public int FreeDraw_DiamondCD { get; set; }   //抽卡免費剩餘時間
            public int FreeDraw_DiamondCD_Unixtime { get; set; }//抽卡免費輸入時間
            public int FreeDraw_Gold { get; set; }           //抽卡免費剩餘時間
            public int FreeDraw_GoldCD { get; set; }   //抽卡免費剩餘時間
            public int FreeDraw_Gold_Unixtime { get; set; }//抽卡免費輸入時間

            public List<GatchaSlot> AllGachaSlotList = new List<GatchaSlot>();
            public List<GatchGroup> AllGachaGroups = new List<GatchGroup>();

            /// <summary>
            /// Buckets slots into groups by GroupName, in list order. A group is created by the
            /// first slot of its name and copies that slot's Icon, Type and TypeTxt. Slots with a
            /// null or empty GroupName are dropped. Example: A("x", FreeDraw 1), B("x", 0) and
            /// C("", 0) give one group "x" with FreeSlot A and GachaSlotList [B], while C is
            /// skipped.
            /// </summary>
            public void ConvertMachineToGroup()
            {
                AllGachaGroups.Clear();
                for (int j = 0; j < AllGachaSlotList.Count; j++)
                {
                    GatchGroup gatchGroup = null;
                    GatchaSlot gachaSlot = AllGachaSlotList[j];
                    // Group names are unique, since a group is only added when no match exists, so
                    // this scan finds at most one group even without stopping early.
                    for (int i = 0; i < AllGachaGroups.Count; i++)
                    {
                        if (AllGachaGroups[i].Name == gachaSlot.GroupName)
                        {
                            gatchGroup = AllGachaGroups[i];
                        }
                    }
                    if (gatchGroup != null)
                    {
                        //找到了
                        gatchGroup.GachaSlotList.Add(gachaSlot);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(gachaSlot.GroupName))
                        {
                            //找不到，要產生
                            gatchGroup = new GachaData.GatchGroup();
                            gatchGroup.Name = gachaSlot.GroupName;
                            gatchGroup.Icon = gachaSlot.Icon;
                            gatchGroup.Type = gachaSlot.Type;
                            gatchGroup.TypeTxt = gachaSlot.TypeTxt;
                            // Only the slot that creates a group can become its FreeSlot. A later
                            // slot of the same name with FreeDraw above zero still goes into
                            // GachaSlotList through the found branch.
                            if (gachaSlot.FreeDraw > 0)
                            {
                                gatchGroup.FreeSlot = gachaSlot;
                            }
                            else
                            {
                                gatchGroup.GachaSlotList.Add(gachaSlot);
                            }
                            AllGachaGroups.Add(gatchGroup);
                        }
                    }
                }
                LoggerBase<Willy>.LogFormat("Gacha Group num: {0}", AllGachaGroups.Count);
            }
        }

        /// <summary>
        /// A named bucket of slots built by ConvertMachineToGroup. FreeSlot is set only when the
        /// group's first slot has FreeDraw above zero, otherwise it stays null.
        /// </summary>
        public class GatchGroup
        {
            public string Name { get; set; }
            public string Icon { get; set; }
            public GachaType Type;
            public string TypeTxt { get; set; }
            public GatchaSlot FreeSlot;
            public List<GatchaSlot> GachaSlotList = new List<GatchaSlot>();
        }

        public class GatchaSlot
        {
            public string PK { get; set; }

            /// <summary>
            /// 組別名稱
            /// </summary>
            public string GroupName { get; set; }            //Key 組別名稱
            public string Icon { get; set; }

            /// <summary>
            /// 機台編號
            /// </summary>
            public string SlotID { get; set; }           //機台編號

            public Currency Currency = Currency.Gold;

            /// <summary>
            /// VIP數量
            /// </summary>
            public int VIPLevel { get; set; }                 //VIP數量

            /// <summary>
            /// 機台類型
            /// </summary>
            public GachaType Type;
            public string TypeTxt { get; set; }                    //機台類型

            /// <summary>
            /// 消費代幣數量
            /// </summary>
            public int Cost { get; set; }                     //消費代幣數量

            /// <summary>
            /// 剩餘免費數量
            /// </summary>
            public int NowFreeDraw { get; set; }              //剩餘免費數量

            /// <summary>
            /// 剩餘免費CD
            /// </summary>
            public int NowFreeDrawCD { get; set; }

            public int FreeDraw { get; set; }                 //FreeDraw設定免費數量
            public int FreeDrawCD { get; set; }

            /// <summary>
            /// 機台0上架時間
            /// </summary>
            public string StartDate { get; set; }             //機台0上架時間

            /// <summary>
            /// 機台0下架時間
            /// </summary>
            public string EndDate { get; set; }               //機台0下架時間

            /// <summary>
            /// Looks the key up in Data.Gacha. When no row matches, only PK is set and every other
            /// field keeps its default: Currency stays Gold and GroupName stays null, so
            /// ConvertMachineToGroup skips the slot.
            /// </summary>
            public GatchaSlot(string _pk)
            {
                PK = _pk;
                Data_Capsule_Type dataGacha;
                if (Data.Gacha.TryGet(PK, out dataGacha))
                {
                    GroupName = dataGacha.MachineGroup;            //Key 組別名稱
                    Icon = dataGacha.Icon;
                    SlotID = dataGacha.MachineID.ToString();  //Key 機台編號
                    VIPLevel = dataGacha.VIPLevel;
                    TypeTxt = dataGacha.MachineType;                   //機台類型
                    Type = ConvertGachaType(dataGacha.MachineType);    //機台類型
                    Currency = ConvertCurrency(dataGacha.Currency);
                    Cost = dataGacha.Cost;                   //消費代幣數量
                    FreeDraw = dataGacha.FreeDraw;               //每天免費數量
                    FreeDrawCD = dataGacha.FreeDrawCD;           //每天免費CD
                    StartDate = dataGacha.StartDate;              //機台0上架時間
                    EndDate = dataGacha.EndDate;                //機台0下架時間
                }
            }

            /// <summary>
            /// Any text other than the three listed, null included, falls back to Normal, the same
            /// as "一般".
            /// </summary>
            public static GachaType ConvertGachaType(string _type)
            {
                switch (_type)
                {
                    case "一般":
                        return GachaType.Normal;
                    case "特殊":
                        return GachaType.Special;
                    case "稀有":
                        return GachaType.Rare;
                    default:
                        return GachaType.Normal;
                }
            }

            /// <summary>
            /// Anything other than "鑽石", null included, yields Gold.
            /// </summary>
            public static Currency ConvertCurrency(string _currency)
            {
                switch (_currency)
                {
                    case "金幣":
                        return Currency.Gold;
                    case "鑽石":
                        return Currency.Diamond;
                    default:
                        return Currency.Gold;
                }
            }

            /// <summary>
            /// Splits NowFreeDrawCD, in seconds, into hours, minutes and seconds, with hours
            /// neither padded nor capped. Example: 3725 gives 1, 125 / 60 = 2 and 3725 % 60 = 5, so
            /// "1:02:05". 90000 gives "25:00:00".
            /// </summary>
            public string NormalizeCDTime()
            {
                int hour = NowFreeDrawCD / 3600;
                int minute = (NowFreeDrawCD % 3600) / 60;
                int second = (NowFreeDrawCD % 60);

                return hour.ToString() + ":" + minute.ToString("00") + ":" + second.ToString("00");
            }
        }
    }
}
