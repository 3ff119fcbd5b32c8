/*
 * Behavior tree action that fires the bot's weapon at the point held in CurrentAimPoint. OnAwake
 * resolves the bot data and the weapon AttackManager returns for index 0, and registers
 * FireReadyCallback with the motion adapter so readiness reports set mIsReady; OnStart stamps the
 * start time. OnUpdate fires once readiness is reported or TimeOutDuration has passed, whichever
 * comes first, and then succeeds. Shot builds a rotation from the shot point toward the aim point,
 * has AttackManager resolve the trajectory for the current pose's values against the shooter's hit
 * layer, and sends the resulting direction with a shoot type chosen from the weapon type.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using Ixvirex.Role;

namespace Ixvirex.AI.Bots.Behavior
{
    /// <summary>
    /// 攻擊
    /// </summary>
    [TaskCategory("單人Bot對戰")]
    public class AttackTarget : Action
    {
        //角色的編號
        public SharedInt RID;
        //角色動作管理器
        public SharedMotionAdapter RoleMotion;
        //當前要瞄準的點
        public SharedVector3 CurrentAimPoint;
        //最大等待時間
        public SharedFloat TimeOutDuration;
        //武器
        private IWeapon mWeapon;
        //角色資料
        private IBotData mPlayerData;
        //開始時間
        private float mStartTime;
        //攻擊準備
        bool mIsReady;

        public override void OnAwake()
        {
            mPlayerData = BotManager.BotDatas[RID.Value];
            mWeapon = MonoSingletonBase<AttackManager>.Instance.GetPlayerWeapon(RID.Value, 0);
            // mIsReady is set false only here; afterwards it holds whatever the callback last
            // reported, so a true left from before makes a later run fire on its first tick.
            mIsReady = false;

            // Without a weapon the callback is never registered and OnUpdate fails on every tick.
            if (mWeapon == null)
            {
                DebugHelper.LogErrorFormat("{0}的武器不存在", RID.Value);
                return;
            }
            RoleMotion.Value.SetReadyToAttackCallback(FireReadyCallback);
        }

        public override void OnStart()
        {
            mStartTime = Time.time;
        }

        public override TaskStatus OnUpdate()
        {
            if (mWeapon == null)
            {
                return TaskStatus.Failure;
            }
            //武器以執行時射擊
            if (mIsReady || Time.time - mStartTime >= TimeOutDuration.Value)
            {
                // The timeout lets the shot go out even if no readiness report arrives; with
                // TimeOutDuration 1.5 it fires 1.5 s after OnStart.
                Shot(mPlayerData, mWeapon);
                return TaskStatus.Success;
            }
            return TaskStatus.Running;
        }

        /// <summary>
        /// 射擊
        /// </summary>
        /// <param name="_myStatus"></param>
        /// <param name="_weapon"></param>
        private void Shot(IBotData _myStatus, IWeapon _weapon)
        {            
            int rid = RID.Value;
            //射擊點
            Transform shotPoint = _myStatus.ShotPoint;
            //射擊點
            Vector3 startPos = shotPoint.position;
            //射擊方向
            var dir = CurrentAimPoint.Value - startPos;
            //彈道旋轉
            var rot = Quaternion.FromToRotation(Vector3.forward, dir);
            //打的到目標的Layer
            var shooter_TargetLayer = MonoSingletonBase<AttackManager>.Instance.GetBulletHitLayer(rid, true);
            //彈道方向
            var targetDir = GetShotDir(startPos, _weapon, shooter_TargetLayer, rot);
            //武器編號
            var weaponID = MonoSingletonBase<AttackManager>.Instance.IndexOfPlayerWeapon(rid, _weapon);
            // Ray is the default for any weapon type the switch does not match.
            var shootType = ShootType.Ray;
            //攻擊方式
            switch (_weapon.WeaponType)
            {
                case WeaponType.Gun://如果是槍
                    //轉換成槍
                    var tmpGun = _weapon as IGun;
                    var tmpGunType = tmpGun.GunType;
                    //一般子彈射線                            
                    shootType = ShootType.Ray;
                    break;
                // Melee weapons send a horizontal capsule explosion instead of a ray.
                case WeaponType.Meele://如果是近戰
                    shootType = ShootType.Explosion_Capsule_Horizontal;
                    break;
            }
            //射擊
            MonoSingletonBase<AttackManager>.Instance.PlayerShoot(rid, startPos, targetDir, (byte)shootType, weaponID);
        }

        private Vector3 GetShotDir(Vector3 _pos, IWeapon _weapon, int _layer, Quaternion _rot)
        {
            // The trajectory array must hold at least four values, since indices 0 to 3 are read.
            var trajectory = GetFireTrajectory(_weapon, RoleMotion.Value.CurrentPose);
            var targetPos = AttackManager.CalculateTrajectory(_pos, _rot,
                                                              trajectory[0], trajectory[1],
                                                              trajectory[2], trajectory[3],
                                                              _layer, false);
            // The direction is not normalized; its length is the distance to the resolved point.
            return targetPos - _pos;
        }

        private float[] GetFireTrajectory(IWeapon _weapon, RolePose _pose)
        {
            // Crouch poses use TrajectoryR1, wall poses TrajectoryR2, and every other pose,
            // standing included, TrajectoryR3.
            switch (_pose)
            {
                case RolePose.CrouchL:
                case RolePose.CrouchR:
                    return _weapon.WData.TrajectoryR1;
                case RolePose.AgainstR:
                case RolePose.AgainstL:
                    return _weapon.WData.TrajectoryR2;
                default:
                    return _weapon.WData.TrajectoryR3;
            }
        }

        private void FireReadyCallback(bool _isReady)
        {
            mIsReady = _isReady;
        }
    }
}
