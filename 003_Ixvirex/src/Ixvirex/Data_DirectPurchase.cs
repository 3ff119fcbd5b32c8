using System;

namespace Ixvirex
{
    /// <summary>
    /// 直購商品Data
    /// </summary>
    [Serializable]
    public class Data_DirectPurchase : DataUnit
    {
        /// <summary>
        /// 是否開放
        /// </summary>
        [DataMapping("是否開放")]
        public bool IsOpen;

        /// <summary>
        /// 排序
        /// </summary>
        [DataMapping("排序")]        
        public string SortOrder;

        /// <summary>
        /// Icon Image的路徑
        /// </summary>
        [DataMapping("ICON圖名")]        
        public string IconPath;

        /// <summary>
        /// ProductID
        /// </summary>
        [DataMapping("Product_x0020_ID")]
        public string ProductID;

        /// <summary>
        /// 顯示地區
        /// </summary>
        [DataMapping("顯示地區")]
        public string DisplayArea;

        /// <summary>
        /// 商品類型
        /// </summary>
        [DataMapping("商品類別")]
        public int ItemCategory;

        /// <summary>
        /// 效期
        /// </summary>
        [DataMapping("效期")]        
        public int ValidityPeriod;

        /// <summary>
        /// 帳號EXP加成
        /// </summary>
        [DataMapping("帳號EXP加成")]
        public int UserExpBonus;

        /// <summary>
        /// 英雄EXP加成
        /// </summary>
        [DataMapping("英雄EXP加成")]
        public int HeroExpBonus;

        /// <summary>
        /// 遊戲幣加成
        /// </summary>
        [DataMapping("遊戲幣加成")]
        public int CoinBonus;

        /// <summary>
        /// 掉寶箱寶箱數量加成
        /// </summary>
        [DataMapping("結算寶箱掉落加成")]
        public int DropBonus;

        /// <summary>
        /// 返還物品1
        /// </summary>
        [DataMapping("返還物品1")]
        public string ReturnItem1;

        /// <summary>
        /// 返還數量1
        /// </summary>
        [DataMapping("返還數量1")]
        public string ReturnCount1;

        /// <summary>
        /// 返還物品2
        /// </summary>
        [DataMapping("返還物品2")]
        public string ReturnItem2;

        /// <summary>
        /// 返還數量2
        /// </summary>
        [DataMapping("返還數量2")]
        public string ReturnCount2;

        /// <summary>
        /// 返還物品3
        /// </summary>
        [DataMapping("返還物品3")]
        public string ReturnItem3;

        /// <summary>
        /// 返還數量3
        /// </summary>
        [DataMapping("返還數量3")]
        public string ReturnCount3;

        /// <summary>
        /// 返還物品4
        /// </summary>
        [DataMapping("返還物品4")]
        public string ReturnItem4;

        /// <summary>
        /// 返還數量4
        /// </summary>
        [DataMapping("返還數量4")]
        public string ReturnCount4;

        /// <summary>
        /// 給予物品1
        /// </summary>
        [DataMapping("給予物品1")]
        public string GiveItem1;

        /// <summary>
        /// 給予數量1
        /// </summary>
        [DataMapping("給予數量1")]
        public string GiveCount1;

        /// <summary>
        /// 折扣1
        /// </summary>
        [DataMapping("折扣1")]
        public string Discount1;

        /// <summary>
        /// 給予物品2
        /// </summary>
        [DataMapping("給予物品2")]
        public string GiveItem2;

        /// <summary>
        /// 給予數量2
        /// </summary>
        [DataMapping("給予數量2")]
        public string GiveCount2;

        /// <summary>
        /// 折扣2
        /// </summary>
        [DataMapping("折扣2")]
        public string Discount2;

        /// <summary>
        /// 給予物品3
        /// </summary>
        [DataMapping("給予物品3")]
        public string GiveItem3;

        /// <summary>
        /// 給予數量3
        /// </summary>
        [DataMapping("給予數量3")]
        public string GiveCount3;

        /// <summary>
        /// 折扣3
        /// </summary>
        [DataMapping("折扣3")]
        public string Discount3;

        /// <summary>
        /// 給予物品4
        /// </summary>
        [DataMapping("給予物品4")]
        public string GiveItem4;

        /// <summary>
        /// 給予數量4
        /// </summary>
        [DataMapping("給予數量4")]
        public string GiveCount4;

        /// <summary>
        /// 折扣4
        /// </summary>
        [DataMapping("折扣4")]
        public string Discount4;

        /// <summary>
        /// 給予物品5
        /// </summary>
        [DataMapping("給予物品5")]
        public string GiveItem5;

        /// <summary>
        /// 給予數量5
        /// </summary>
        [DataMapping("給予數量5")]
        public string GiveCount5;

        /// <summary>
        /// 折扣5
        /// </summary>
        [DataMapping("折扣5")]
        public string Discount5;

        /// <summary>
        /// 給予物品6
        /// </summary>
        [DataMapping("給予物品6")]
        public string GiveItem6;

        /// <summary>
        /// 給予數量6
        /// </summary>
        [DataMapping("給予數量6")]
        public string GiveCount6;

        /// <summary>
        /// 折扣6
        /// </summary>
        [DataMapping("折扣6")]
        public string Discount6;

        /// <summary>
        /// 上架日
        /// </summary>
        [DataMapping("限時上架")]
        public string LimitOnShopDate;

        /// <summary>
        /// 下架日
        /// </summary>
        [DataMapping("限時下架")]
        public string LimitOffShopDate;

        /// <summary>
        /// 標籤
        /// </summary>
        [DataMapping("標籤")]
        public string Tag;

    }
}
