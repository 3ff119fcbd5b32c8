/*
 * Runs a one-shot blast skill item that stays on its owner's effect root. SetData first draws ray
 * effects from the owner to each character carrying the RawData.判斷buff buff that the owner
 * applied. It then at once calls SkillShoot with SpecialSelectTarget from the item's current
 * position and forward.
 */
using UnityEngine;

namespace Ixvirex
{
    public class SkillItem_BurningBlast : SkillItemBase
    {
        [SerializeField]
        string m_RayBulletEffect = string.Empty;
        //攻擊啟動位置
        Transform mFollowTrans;

        public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
        {
            base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);

            // Looked up once here; Update then keeps the item on this point every frame.
            mFollowTrans = CharacterStatus.Instance.GetPlayerOperator(UserID).EffectPt.Root;

            CreateFakeBullet();
            SendAttack();
        }

        protected override void Update()
        {
            base.Update();

            if (mFollowTrans != null)
                this.transform.position = mFollowTrans.position;
        }

        void CreateFakeBullet()
        {
            // Only the local player's item spawns the rays. Nothing here hits anything, since the
            // shot itself is made by SendAttack.
            if (mController == emControlMaster.MePlayer)
            {
                var tablt = CharacterStatus.Instance.Table;
                foreach (var key in tablt)
                {
                    // Checks the buff on each character entry with the owner as its source, so
                    // only characters the owner has marked get a ray.
                    if (MonoSingletonBase<BuffManager>.Instance.HasBuff(key.Key, UserID, RawData.判斷buff))
                    {
                        var pos = CharacterStatus.Instance.GetPlayerOperator(UserID).RoleBodyPt.position;
                        var targetPos = key.Value.CharacterOper.RoleBodyPt.position;
                        var rot = Quaternion.LookRotation(targetPos - pos);
                        var bullet = SpawnManager.Instance.SpawnUnit("effect/gun_effect", m_RayBulletEffect, pos, rot) as RayBulletUnit;
                        // A spawned unit that is not a RayBulletUnit is given no destination.
                        if (bullet != null)
                        {
                            bullet.SetDestination(targetPos);
                        }
                    }

                }

            }

        }

        void SendAttack()
        {
            MonoSingletonBase<SkillManager>.Instance.SkillShoot(UserID, SkillItemRID, SkillID, transform.position, transform.forward, ShootType.SpecialSelectTarget, WeaponIndex);
        }

    }
}
