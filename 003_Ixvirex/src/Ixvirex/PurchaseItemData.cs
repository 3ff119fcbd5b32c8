/*
 * Abstract base for a purchasable item: subclasses set the protected fields and SortOrder and
 * implement CheckTableData, while callers only read them through the getters.
 */
namespace Ixvirex
{
    // 目前資料結構無法適應不同平台，所以把平台相關資料提升到這層
    public abstract class PurchaseItemData
    {
        protected int mCategory;
        protected string mId;
        protected string mItemId;
        protected string mTag;
        protected double mFreeUnixTime;

        protected abstract void CheckTableData();

        // 分類
        public int Category { get { return mCategory; } }

        // 直購ID
        public string Id { get { return mId; } }

        // 道具ID
        public string ItemId { get { return mItemId; } }

        // TAG
        public string Tag { get { return mTag; } }

        // 免費的時間
        public double FreeUnixTime { get { return mFreeUnixTime; } }

        // 排序
        public string SortOrder { get; protected set; }
    }
}
