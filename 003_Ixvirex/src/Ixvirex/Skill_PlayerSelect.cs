/*
 * Base for skills that lock onto one player or lockable target while the button is held. On each
 * update it either searches, or clears the lock, hides the mark and despawns the area alarm. A
 * search closes the camera lock for 0.5, shows an alarm ring and tries the screen-centre ray
 * first. If that finds nothing, it keeps the current target while it stays valid, or else scans
 * all players and lock items for the nearest valid one. mSelectGroup, Enemy by default, decides
 * which teams and layers count.
 */
using UnityEngine;

namespace Ixvirex
{
    public abstract class Skill_PlayerSelect : Skillbase
    {
        //查找玩家判定距离 查看3D世界的玩家距离
        protected ILockableTarget mLockTarget;
        /// <summary>
        /// Alarm ring shown while searching; it is spawned on the first search update and despawned
        /// when searching stops.
        /// </summary>
        protected AreaAlarmUnit mAlarmUnit;
        protected UILockMark mLockMark;

        protected Transform mTargetTrans;
        protected emSelectGroup mSelectGroup = emSelectGroup.Enemy;

        /// <summary>
        /// Shortest distance accepted so far. It is reset to the maximum at the start of each
        /// search and lowered by CheckTargetValid, so later candidates must be no farther away.
        /// </summary>
        protected float mMinDis = float.MaxValue;

        private const string mAlarmPrefab = "EF_Hurt_Alert02";



        public Skill_PlayerSelect() { }
        public Skill_PlayerSelect(SkillData _data)
            : base(_data)
        {
            mLockMark = UIManager.Instance.MarksUI.CreateLockMarkUI();
            // The main camera transform supplies the alarm ring's horizontal position in each
            // search.
            mTargetTrans = CameraControlManager.Instance.MainCamTrans;
        }



        /// <summary>
        /// Raycast mask for the centre ray. Ally hits players and default colliders, Enemy hits
        /// enemies and default colliders, and any other group hits all three. Default colliders can
        /// therefore block the ray before it reaches a target.
        /// </summary>
        private int mTestLayer
        {
            get
            {
                switch (mSelectGroup)
                {
                    case emSelectGroup.Ally: return LayerManager.PlayerLayer | LayerManager.DefaultLayer;
                    case emSelectGroup.Enemy: return LayerManager.EnemyLayer | LayerManager.DefaultLayer;
                    default: return LayerManager.EnemyLayer | LayerManager.PlayerLayer | LayerManager.DefaultLayer;
                }
            }
        }

        public override void UpdateSkill()
        {
            base.UpdateSkill();

            UpdateTarget();
        }
        protected virtual bool CanSearchTarget()
        {
            // Searching needs the button held and the skill usable at that moment.
            return mIsPressingButton && CanUseSkill();
        }
        private void UpdateTarget()
        {
            if (CanSearchTarget())
            {
                // Called on each searching update with 0.5.
                CameraControlManager.Instance.TempCloseLock(0.5f);

                mMinDis = float.MaxValue;

                var ray = CameraControlManager.Instance.MainCam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
                var pos = mTargetTrans.position;
                // The ring sits at the camera's x and z but at the player's height.
                pos.y = mMyOperator.transform.position.y;
                if (mAlarmUnit == null)
                {
                    mAlarmUnit = SpawnManager.Instance.SpawnUnit("effect/other_effect", mAlarmPrefab, pos, Quaternion.identity, null, 30) as AreaAlarmUnit;
                }
                else
                {
                    // SetParam is applied only on updates after the spawning one, with twice
                    // DetectRadius as its first argument.
                    mAlarmUnit.SetParam(SData.DetectRadius * 2, 1000, AreaAlarmUnit.emColorType.Neutral);
                    mAlarmUnit.transform.position = pos;
                }

                var retInfo = new RaycastHit();
                // The centre ray only reaches DetectRadius. If its first hit is on the player or
                // enemy layer, the search ends here, even when that target fails the test. The
                // previous lock and mark are then left as they were.
                if (Physics.Raycast(ray, out retInfo, SData.DetectRadius, mTestLayer))
                {
                    if (retInfo.collider.gameObject.layer == LayerManager.PlayerLayerValue || retInfo.collider.gameObject.layer == LayerManager.EnemyLayerValue)
                    {
                        ILockableTarget _target = null;
                        NetworkFrame _frame = null;
                        // Networked players are resolved through their PlayerID in the status
                        // table; other colliders must carry an ILockableTarget component.
                        if ((_frame = retInfo.collider.GetComponent<NetworkFrame>()) != null)
                        {
                            _target = CharacterStatus.Instance.Table[_frame.PlayerID];
                        }
                        else
                        {
                            _target = retInfo.collider.GetComponent<ILockableTarget>();
                        }
                        if (_target != null && TestTarget(_target))
                        {
                            mLockTarget = _target;
                            mLockMark.SetFollowTrans(mLockTarget.TargetBody());
                        }
                        return;
                    }
                }
                // Without a direct hit, the existing lock is kept if it still passes; TestTarget
                // also lowers mMinDis to its distance.
                if (mLockTarget != null && TestTarget(mLockTarget))
                {
                    mLockMark.SetFollowTrans(mLockTarget.TargetBody());
                }
                else
                {
                    mLockTarget = null;
                    // The fallback scan keeps the last target that passes, and each pass lowers
                    // mMinDis, so the result is the nearest. For example, distances 8, 5 and 6 in
                    // that order lock the target at 5.
                    foreach (var _target in CharacterStatus.Instance.Table.Values)
                    {
                        if (TestTarget(_target)) mLockTarget = _target;
                    }
                    foreach (var _target in SkillManager.Instance.LockItemList)
                    {
                        if (TestTarget(_target)) mLockTarget = _target;
                    }
                    mLockMark.SetFollowTrans(mLockTarget == null ? null : mLockTarget.TargetBody());
                }
            }
            else
            {
                mLockTarget = null;
                mLockMark.SetFollowTrans(null);
                if (mAlarmUnit != null)
                {
                    mAlarmUnit.Despawn();
                    mAlarmUnit = null;
                }
            }
        }
        private bool TestTarget(ILockableTarget _target)
        {
            // Targets maintained by this client are never selected.
            if (GameLogic.IsMaintainByMine(_target.TargetID())) return false;

            // Only Player and MimicPlayer targets qualify. Enemy requires another team and Ally
            // requires this team; any other group skips the team check.
            switch (_target.GetTargetType())
            {
                case LockTargetType.Player:
                    if (mSelectGroup == emSelectGroup.Enemy)
                    {
                        if (_target.GetTeam() == CharacterStatus.MyTeam) return false;  //只检查敌人 不为自己队伍
                    }
                    else if (mSelectGroup == emSelectGroup.Ally)
                    {
                        if (_target.GetTeam() != CharacterStatus.MyTeam) return false;  //只检查友方 不为其他队伍
                    }
                    break;
                case LockTargetType.MimicPlayer:
                    if (mSelectGroup == emSelectGroup.Enemy)
                    {
                        if (_target.GetTeam() == CharacterStatus.MyTeam) return false;  //只检查敌人 不为自己队伍
                        // For a MimicPlayer, a configured select buff for the group excludes the
                        // target entirely.
                        if (!string.IsNullOrEmpty(SData.SelectBuff_Enemy)) return false;//Buff技能对敌方非立即技能，不检测伪装玩家需求
                    }
                    else if (mSelectGroup == emSelectGroup.Ally)
                    {
                        if (_target.GetTeam() != CharacterStatus.MyTeam) return false;  //只检查友方 不为其他队伍
                        if (!string.IsNullOrEmpty(SData.SelectBuff_Ally)) return false;//Buff技能对己方非立即技能，不检测伪装玩家需求
                    }
                    break;
                default: return false;
            }
            return CheckTargetValid(_target);
        }
        protected virtual bool CheckTargetValid(ILockableTarget _target)
        {
            if (!_target.IsTargetAlive()) return false;
            if (_target.TargetBody() == null) return false;
            // Targets with the Stealth or Invincible_Lv3 buff are excluded.
            if (CharacterStatus.Instance.HasBuff(_target.TargetID(), BuffStatus.Stealth) || CharacterStatus.Instance.HasBuff(_target.TargetID(), BuffStatus.Invincible_Lv3))
            {
                return false;
            }

            var startPos = _target.TargetBody().position;
            var rayTrans = CameraControlManager.Instance.MainCamTrans;
            var normal = (startPos - rayTrans.position).normalized;
            // The target must lie within about 31.8 degrees of the camera's forward direction,
            // since 0.85 is the cosine of 31.8 degrees.
            if (Vector3.Dot(rayTrans.forward, normal) < 0.85f) return false;

            // Any default-layer collider between the camera and the target rejects it.
            if (Physics.Linecast(rayTrans.position, startPos, LayerManager.DefaultLayer)) return false;

            var dis = Vector3.Distance(rayTrans.position, startPos);
            if (dis > SData.DetectRadius) return false;
            // An equal distance still passes, so on ties the later candidate wins. A pass also
            // lowers mMinDis as a side effect.
            if (dis > mMinDis) return false;
            mMinDis = dis;
            return true;
        }

    }
}
