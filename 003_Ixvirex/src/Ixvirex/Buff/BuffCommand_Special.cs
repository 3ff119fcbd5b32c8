/*
 * Adjusts the owner's lock-blood and life-link values for the buff's lifetime, and End undoes the
 * same amounts. Both parameters are read as absolute percentages. While the life-link part is
 * active in single mode, each time the owner is damaged, the sender takes that damage scaled by
 * the owner's life-link value for that sender.
 */
using Ixvirex;
using UnityEngine;

namespace Ixvirex.Buff
{
    public class BuffCommand_Special : BuffCommand
    {
        #region Tools
        private bool mIsSingleMode;

        private float mLifeLinkValue;
        #endregion

        public BuffCommand_Special(BuffEffectUnit _owner, int[] _param, int _cmd) : base(_owner, _param, _cmd)
        {
            // The sign is dropped, e.g. -25 and 25 both become 0.25, so End subtracts exactly what
            // Begin added.
            mParam1 = Mathf.Abs(_param[0] / 100f);

            mParam2 = Mathf.Abs(_param[1] / 100f);

            mIsSingleMode = GameLogic.IsSingleMode;
        }

        #region Parameter
        private float mParam1 { get; set; }

        private float mParam2 { get; set; }
        #endregion

        public override void Begin()
        {
            if (!CharacterStatus.IsExists || mOwner == null)
                return;

            CharacterStatus.Instance.AddLockBloodAdjusting(mOwner.Owner, mParam1);

            if (mParam2 > 0)
            {
                mLifeLinkValue = CharacterStatus.Instance.GetLifeLinkAdjusting(mOwner.Owner);

                // Below 1 the current value is scaled; otherwise the parameter is used directly.
                // For example, a current value of 0.5 with parameter 30 adds 0.15. The result is
                // stored so End removes the same amount.
                mLifeLinkValue = (mLifeLinkValue < 1) ? mLifeLinkValue * mParam2 : mParam2;

                CharacterStatus.Instance.AddLifeLinkAdjusting(mOwner.Owner, mOwner.Sender, mLifeLinkValue);

                if (mIsSingleMode)
                    CharacterStatus.Event_RoleDamaged += OnOwnerDamaged;
            }
        }

        public override void End()
        {
            if (!CharacterStatus.IsExists || mOwner == null)
                return;

            CharacterStatus.Instance.AddLockBloodAdjusting(mOwner.Owner, -mParam1);

            if (mParam2 > 0)
            {
                CharacterStatus.Instance.AddLifeLinkAdjusting(mOwner.Owner, mOwner.Sender, -mLifeLinkValue);

                CharacterStatus.Event_RoleDamaged -= OnOwnerDamaged;
            }
        }

        public override void OnDestroy()
        {
            CharacterStatus.Event_RoleDamaged -= OnOwnerDamaged;
        }

        private void OnOwnerDamaged(int _shooter, int _hitPlayer, emHitType _hitType, float _damage)
        {
            if (!CharacterStatus.IsExists || mOwner == null)
                return;

            if (mOwner.Owner != _hitPlayer)
                return;

            float _lifeLink = CharacterStatus.Instance.GetLifeLinkBySenderId(mOwner.Owner, mOwner.Sender);
            float _finalDmg = _damage * _lifeLink;

            // Detached while dealing damage so the DamagePlayer call cannot re-enter this handler
            // through the same event, then reattached.
            CharacterStatus.Event_RoleDamaged -= OnOwnerDamaged;
            /// 造成傷害
            CharacterStatus.Instance.DamagePlayer(mOwner.Sender, mOwner.Sender, _finalDmg, emHitType.Normal, true);
            CharacterStatus.Event_RoleDamaged += OnOwnerDamaged;
        }
    }

}
