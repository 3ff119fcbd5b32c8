/*
 * A damage-over-time buff whose per-tick damage is a percentage of the sender's weapon damage,
 * worked out once when the buff is built. Begin applies one tick at once. Exec sends it to players
 * through SetPlayerDamage and to monsters through DebuffDamage, under the same connection and
 * ownership check as the HP buff, and dispelling zeroes the amount.
 */
using UnityEngine;

namespace Ixvirex
{
    public class BuffCommand_WeaponDamageOverTime : BuffCommand
    {
        /// <summary>
        /// Stays 0 when the sender is no one or has no weapon data, and Exec then returns early.
        /// </summary>
        private int mDamagePerTimes;

        private float mWeaponDamage;

        public BuffCommand_WeaponDamageOverTime( BuffEffectUnit _owner, int _param1 )
            : base( _owner )
        {
            if ( !RidManager.IsNoOne( _owner.Sender ) )
            {
                IWeapon weapon = AttackManager.Instance.GetPlayerWeapon( _owner.Sender, 0 );

                if ( weapon != null && weapon.WData != null )
                {
                    mWeaponDamage = weapon.WData.Damage;

                    float factor = (float) _param1 / 100.0f;

                    // Reads weapon index 0. For example, weapon damage 40 and _param1 25 give 40 ×
                    // 0.25 = 10 per tick.
                    mDamagePerTimes = Mathf.RoundToInt( mWeaponDamage * factor );
                }
            }
        }

        public override void Begin()
        {
            Exec();
        }

        public override void End()
        {
            base.End();
        }

        public override void Exec()
        {
            if ( CharacterStatus.Instance == null || mOwner == null || mDamagePerTimes == 0 )
            {
                return;
            }

            bool isAI = GameLogic.IsAI( mOwner.Owner );
            bool isMonster = GameLogic.IsMonster( mOwner.Owner );

            // 遊戲沒連線、擁有者不為自己 且 不是 AI 且 不是 Monster 時 不作 DoT
            if ( !GameLogic.Inited || ( !GameLogic.IsMaintainByMine( mOwner.Owner ) && !isAI && !isMonster ) )
            {
                return;
            }

            // A player is passed the positive value as damage and a monster the negated one, in
            // contrast to the signed roll used by the regenerate buff.
            if ( isMonster )
            {
                TutorialMonsterCore.DebuffDamage( mOwner.Sender, mOwner.Owner, -mDamagePerTimes );
            }
            else
            {
                CharacterStatus.Instance.SetPlayerDamage( mOwner.Owner, mOwner.Sender, mDamagePerTimes, string.Empty, emHitType.Buff );
            }
        }

        public override bool OnDispelBuff()
        {
            // With a zero amount, Exec returns at its first check.
            mDamagePerTimes = 0;

            return true;
        }
    }
}
