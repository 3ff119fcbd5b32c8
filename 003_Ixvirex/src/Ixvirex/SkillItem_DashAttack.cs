/*
 * Extends trigger-damage handling for a dash skill item so the local player's camera locks onto
 * someone the dash hit. After the base despawn runs, the owning client scans the colliders the
 * item touched. It keeps those carrying a NetworkFrame whose player is alive, and hands the last
 * one to the camera as a lock target.
 */
namespace Ixvirex
{
    using System.Collections.Generic;

    using UnityEngine;

    public class SkillItem_DashAttack : SkillItem_TriggerDamage
    {

        #region Public Methods
        public override void Despawn()
        {
            base.Despawn();
            // Only the local player's own item drives its camera, so other controllers stop here.
            if (mController != emControlMaster.MePlayer) return;

            List<NetworkFrame> targets = new List<NetworkFrame>();
            for (int i = 0; i < mColliders.Count; i++)
            {
                NetworkFrame targetP = null;
                // Any exception while reading the component is treated the same as having no
                // NetworkFrame, and that collider is skipped.
                try
                {
                    targetP = mColliders[i].GetComponent<NetworkFrame>();
                }
                catch
                {
                    targetP = null;
                }

                if (targetP == null) continue;

                if (CharacterStatus.Instance.GetAliveState(targetP.PlayerID) != CharacterStatus.PlayerStatus.AliveState.ALIVE) continue;

                targets.Add(targetP);
            }

            if (targets.Count > 0)
            {
                // When several live targets were hit, the one collected last wins.
                int targetID = targets[targets.Count - 1].PlayerID;
                if(CharacterStatus.Instance != null && CameraControlManager.Instance != null)
                {
                    ILockableTarget lockT = CharacterStatus.Instance.Table[targetID];
                    // Enables the camera's temporary back search before setting the lock.
                    CameraControlManager.Instance.TempOpenBackSearch(2);
                    CameraControlManager.Instance.SetLockTarget(new csLockInfo(lockT, lockT.TargetBody()));                    
                }
            }
        }
        #endregion Public Methods
    }
}
