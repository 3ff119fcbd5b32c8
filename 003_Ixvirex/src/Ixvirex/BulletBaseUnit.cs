namespace Ixvirex
{
    /// <summary>
    /// A pooled bullet object: it knows who shot it, with which weapon data and weapon slot, and
    /// whether a weapon, skill or item fired it, so its hits are counted to the right source.
    /// </summary>
    public abstract class BulletBaseUnit : SpawnUnit
    {
        protected BulletInfo mInfo;
        protected WeaponData mData;
        protected DamageSource mSource = DamageSource.Weapon;
        protected int mWeaponIndex = -1;

        public virtual void SetParam(BulletInfo _info)
        {
            mInfo = _info;
        }

        public virtual void SetParam(BulletInfo _info, WeaponData _data, int _weaponIndex = -1, DamageSource _source = DamageSource.Weapon)
        {
            SetParam(_info);
            mData = _data;
            mWeaponIndex = _weaponIndex;
            mSource = _source;
        }
    }
}
