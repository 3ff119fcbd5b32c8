/*
 * Base for damageable map zones keyed by an inspector-set ID. The Durability setter clamps writes
 * at zero, ignores them while IsUnbreakable is true and calls OnDurabilityChange only when the
 * stored value actually changes. SetNewID swaps in a new ID, keeps the old one in RawID and
 * updates the attached FieldItem. Subclasses supply Init, IsUnbreakable and OnDurabilityChange.
 */
using UnityEngine;

namespace Ixvirex
{
    public class ZoneBase : MonoBehaviour
    {
        public const float MAXHP = 100f;

        [SerializeField]
        protected int mZoneID;

        public int RawID
        {
            get;
            private set;
        }

        public int ZoneID
        {
            get
            {
                return mZoneID;
            }
        }

        [SerializeField]
        protected GameObject mZoneOB;

        public GameObject ZoneOB
        {
            get
            {
                return mZoneOB;
            }
        }

        protected FieldItem mFieldItem;

        [SerializeField]
        protected float mDurability = MAXHP;

        public float Durability
        {
            get
            {
                return mDurability;
            }
            set
            {
                if (IsUnbreakable)
                {
                    return;
                }

                // For example, writing -20 stores 0, and writing the current value again triggers
                // nothing.
                float current = value < 0 ? 0 : value;

                if (mDurability != current)
                {
                    mDurability = current;
                    OnDurabilityChange();
                }
            }
        }

        public virtual bool IsUnbreakable
        {
            get
            {
                return false;
            }
        }

        public float DurabilityRate
        {
            get
            {
                // Measured against the fixed 100 rather than the inspector starting value; for
                // example, durability 40 gives 0.4.
                return mDurability / MAXHP;
            }
        }

        public void SetNewID(int _newID, int _rawID)
        {
            // The ID changes only when _rawID matches the current ID, but the FieldItem's RID is
            // updated either way.
            if (this.ZoneID == _rawID)
            {
                this.RawID = this.ZoneID;
                this.mZoneID = _newID;
            }

            if (null != mFieldItem)
            {
                mFieldItem.SetRID(_newID);
            }
        }

        public virtual void Init()
        {

        }

        protected virtual void OnDurabilityChange()
        {

        }
    }
}
