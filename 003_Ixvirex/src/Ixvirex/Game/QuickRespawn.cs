/*
 * Tracks instant-respawn payments for one match. The constructor snapshots the backpack count of
 * item ITEM_ID, the diamond balance and the per-use diamond price from the Pay_Ui table. Use then
 * spends from those local snapshots, taking an item before diamonds, and the read-only properties
 * report what is left and what has been spent.
 */
using UnityEngine;


namespace Ixvirex.Game
{
    // 立即復活
    public class QuickRespawn{
        public const string ITEM_ID = "80006";

        IntCode mDiamondEachCost = new IntCode(0); // 每次消耗的鑽石
        IntCode mItemCount = new IntCode(0);
        IntCode mItemUsedCount = new IntCode(0);
        IntCode mDiamond = new IntCode(0);
        IntCode mDiamondCost = new IntCode(0);
        IntCode mTotalUsedCount = new IntCode(0);

        public int RemainItemCount { get { return mItemCount.Value; } }
        public int RemainDiamond { get { return mDiamond.Value; } }

        public int UsedItemCount { get { return mItemUsedCount.Value; } }
        public int DiamondCost { get { return mDiamondCost.Value; } }
        public int DiamondEachCost { get { return mDiamondEachCost.Value; } }
        public int TotalUsedCount { get { return mTotalUsedCount.Value; } }

        public bool HasItem { get { return RemainItemCount > 0; } }
        public bool HasEnoughDiamonds { get { return RemainDiamond >= mDiamondEachCost.Value; } }
        public QuickRespawn() {
            mItemCount.Value = ClientData.Instance.GetItemCountInBackpack(ITEM_ID, null);
            mDiamond.Value = ClientData.Instance.Diamond;
            mDiamondEachCost.Value = Data.Pay_Ui["立即復活"].總價;
        }
        /// <summary>
        /// Returns 0 while any item remains (item payment) and 1 otherwise (diamond payment),
        /// matching the branch Use will take.
        /// </summary>
        public int GetUsedType() {
            if(mItemCount.Value > 0) {
                return 0; // 道具
            } else {
                return 1;
            }
        }
        public int GetCount() {
            if(mItemCount.Value > 0) {
                return mItemCount.Value;
            } else {
                return mDiamond.Value;
            }
        }
        /// <summary>
        /// Example: with 1 item, 30 diamonds and a price of 10, two calls leave 0 items (1 used)
        /// and 20 diamonds (10 spent), with TotalUsedCount at 2.
        /// </summary>
        public void Use() {
            if(mItemCount.Value > 0) {
                mItemCount.Value--;
                mItemUsedCount.Value++;
            } else {
                var diamond = mDiamondEachCost.Value;
                mDiamond.Value -= diamond;
                mDiamondCost.Value += diamond;
            }
            mTotalUsedCount.Value++;
        }
    }

}
