/*
 * Spawns a ring of radius RawData.偵測半徑 that fires a ray shot at each enemy, or each mimic target,
 * when they cross its edge. SetData scales and colours the ring and records the local player's
 * side. For the owning player, it calls Init to reset per-target tracking. CheckDistance runs each
 * Update on the owner. It compares each target's distance with the edge, R/2 − 0.2, against the
 * side stored in its csData. It calls SkillHit when the side changes or the target stands on the
 * rim. The tracking dictionaries are static, so every instance of this item shares them. A new
 * Init resets the state for all of them.
 */
namespace Ixvirex
{
    using System.Collections.Generic;

    using UnityEngine;

    public class SkillItem_JumpThenDmgStun : SkillItemBase
    {
        #region Public Fields
        [SerializeField]
        private GameObject alliesObj;
        [SerializeField]
        private GameObject ememiesObj;
        [SerializeField]
        private string ballName;
        #endregion Public Fields

#region Private Fields
        /// <summary>
        /// Maps player ID to its status; it is refilled by Init.
        /// </summary>
        private static Dictionary<int, ILockableTarget> _keyMapILock;

        #endregion Private Fields

        /// <summary>
        /// Per-enemy side and hit state, keyed by player status. Entries survive Init and are reset
        /// rather than removed.
        /// </summary>
        private static Dictionary<ILockableTarget, csData> dict;
        /// <summary>
        /// Per-mimic side and hit state, cleared on each Init.
        /// </summary>
        private static Dictionary<ILockableTarget, csData> mimicDict;
        private static csData dataTemp;


        #region Public Methods

        public SkillItem_JumpThenDmgStun()
        {
        }

        protected override void Update()
        {
            base.Update();
            CheckDistance();
        }

        #endregion Public Methods

        public override void SetData(int _userID, int _skItemID, string _skillID,
                                     float _lifeTime, Skillbase _linkSkill, int _weaponIndex,
                                     bool _isServerObject)
        {
            base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);
            gameObject.transform.rotation = Quaternion.identity;
            // Only x and z are scaled. With RawData.偵測半徑 = 10, the edge used below is 10/2 − 0.2 =
            // 4.8 units from the centre.
            gameObject.transform.localScale = new Vector3(RawData.偵測半徑, 1, RawData.偵測半徑);
            alliesObj.gameObject.SetActive(false);
            ememiesObj.SetActive(false);
            // A caster on the local player's team shows ememiesObj; anyone else shows alliesObj.
            if(CharacterStatus.Instance.IsTeammate(_userID)){
                ememiesObj.SetActive(true);
            }
            else{
                alliesObj.SetActive(true);
            }
            // Shared scratch entry, created once and reused.
            dataTemp = dataTemp ?? new csData();
            int minID = CharacterStatus.Instance.MinePlayerID;
            CharacterOperator minCO = CharacterStatus.Instance.GetPlayerOperator(minID);
            dataTemp.mState = (Vector3.Distance(minCO.transform.position, transform.position) <= (RawData.偵測半徑 / 2 - 0.2f)) ?
                csData.state.Inside : csData.state.Outside;

            // Only the caster's own client tracks targets and sends shots.
            if (mController != emControlMaster.MePlayer) return;

            Init();
        }

        #region Private Methods
        private void Init()
        {
            _keyMapILock = _keyMapILock ?? new Dictionary<int, ILockableTarget>();
            _keyMapILock.Clear();
            mimicDict = mimicDict ?? new Dictionary<ILockableTarget, csData>();
            mimicDict.Clear();
            List<ILockableTarget> LockItemList = SkillManager.Instance.LockItemList;
            foreach (var item in LockItemList)
            {
                // Only mimic-player lock targets are tracked here; enemy players are handled
                // below.
                if (item.GetTargetType() != LockTargetType.MimicPlayer)
                {
                    continue;
                }
                if(!mimicDict.ContainsKey(item))
                {
                    mimicDict.Add(item, new csData());
                    mimicDict[item].mState = (Vector3.Distance(transform.position, item.TargetGameObj().transform.position)
                        <= (RawData.偵測半徑 / 2 - 0.2f)) ? csData.state.Inside : csData.state.Outside;
                    mimicDict[item].isHit = false;
                }

            }
            // Only two teams are assumed: team 1 fights team 2, and any other value fights team 1.
            int enemyTeam = CharacterStatus.MyTeam == 1 ? 2 : 1;
            List<CharacterStatus.PlayerStatus> enemyList = enemyTeam == 1 ? CharacterStatus.Instance.Team1Tables : CharacterStatus.Instance.Team2Tables;
            dict = dict ?? new Dictionary<ILockableTarget, csData>();
            foreach (var cs in enemyList)
            {
                // Reuses existing entries and resets their state and hit flag. Enemies that join
                // later are added by CheckDistance.
                csData temp = dict.ContainsKey(cs) ? dict[cs] : new csData();
                if (!dict.ContainsKey(cs))
                {
                    dict.Add(cs, temp);
                }

                temp.mState = (Vector3.Distance(transform.position, cs.Frame.transform.position)
                        <= (RawData.偵測半徑 / 2 - 0.2f)) ? csData.state.Inside : csData.state.Outside;
                temp.isHit = false;
                if (!_keyMapILock.ContainsKey(cs.PlayerID))
                {
                    _keyMapILock[cs.PlayerID] = cs;
                }
            }
        }

        private void CheckDistance()
        {
            if (mController != emControlMaster.MePlayer) return;

            int team = CharacterStatus.MyTeam;
            List<CharacterStatus.PlayerStatus> enemyList =team == 1 ? CharacterStatus.Instance.Team2Tables : CharacterStatus.Instance.Team1Tables;

            List<ILockableTarget> LockItemList = SkillManager.Instance.LockItemList;

            foreach(var item in LockItemList)
            {
                if (item.GetTargetType() != LockTargetType.MimicPlayer)
                {
                    continue;
                }
                Vector3 itemPos = item.TargetGameObj().transform.position;
                csData temp = null;
                if (mimicDict.ContainsKey(item))
                {
                    temp = mimicDict[item];
                }
                else
                {
                    temp = new csData();

                    temp.mState = (Vector3.Distance(transform.position, item.TargetGameObj().transform.position)
                            <= (RawData.偵測半徑 / 2 - 0.2f)) ? csData.state.Inside : csData.state.Outside;
                    mimicDict.Add(item, temp);
                }
                if (temp.isHit)
                {
                    continue;
                }
                // For mimics, a hit needs the side to differ from the one stored at Init. The
                // state is not updated afterwards, and isHit then blocks any later hit.
                if ((Vector3.Distance(transform.position, itemPos) <= (RawData.偵測半徑 / 2 - 0.2f)) && temp.mState == csData.state.Inside)
                {
                    continue;
                }
                else if ((Vector3.Distance(transform.position, itemPos) > RawData.偵測半徑 / 2 - 0.2f) && temp.mState == csData.state.Outside)
                {
                    continue;
                }
                else
                {
                    SkillHit(item.TargetGameObj().transform, temp);
                }
            }
            foreach (var item in enemyList)
            {
                Vector3 enemyPos = item.Frame.transform.position;
                csData temp;
                if (!dict.TryGetValue(item, out temp))
                {
                    temp = new csData();
                    temp.mState = (Vector3.Distance(transform.position, enemyPos)
                            <= (RawData.偵測半徑 / 2 - 0.2f)) ? csData.state.Inside : csData.state.Outside;
                    dict.Add(item, temp);
                }

                //engage: 使子彈在誤差處保持一次
                if (temp.isHit)
                {
                    continue;
                }
                else if (Vector3.Distance(transform.position, enemyPos) > ((RawData.偵測半徑 / 2) - 0.5f) &&
                         Vector3.Distance(transform.position, enemyPos) < ((RawData.偵測半徑 / 2) + 0.5f))
                {
                    // Skips the hit only when the enemy is more than 1 unit above the ring. For an
                    // enemy below, the square root of a negative is NaN, the comparison is false,
                    // and the hit goes ahead.
                    if (Mathf.Sqrt(enemyPos.y - transform.position.y) > 1)
                        continue;

                    SkillHit(item, temp);
                }
                else if (Vector3.Distance(transform.position, enemyPos) <= (RawData.偵測半徑 / 2 - 0.2f))
                { 
                    if(temp.mState == csData.state.Inside)
                        continue;

                    // An enemy that crosses inward while too high has its side updated without a
                    // shot, so that crossing is used up.
                    if (Mathf.Sqrt(enemyPos.y - transform.position.y) > 1){
                        temp.mState = csData.state.Inside;
                        continue;
                    }
                    temp.mState = csData.state.Inside;
                    SkillHit(item, temp);
                }
                else if (Vector3.Distance(transform.position, enemyPos) > RawData.偵測半徑 / 2 - 0.2f)
                {
                    if (temp.mState == csData.state.Outside)
                     continue;

                    if (Mathf.Sqrt(enemyPos.y - transform.position.y) > 1)
                    {
                 temp.mState = csData.state.Outside;
                        continue;
                    }
                    temp.mState = csData.state.Outside;
                    SkillHit(item, temp);
                }
            }
        }

        private void SkillHit(CharacterStatus.PlayerStatus _cs, csData _data)
        {
   
            // An Invincible_Lv3 target is skipped without setting isHit, so it can still be hit on
            // a later frame once the buff is gone.
            if (CharacterStatus.Instance.HasBuff(_cs.PlayerID, BuffStatus.Invincible_Lv3))
            {
                return;
            }

            CharacterOperator oper = _cs.Frame.transform.GetComponentInChildren<CharacterOperator>();
            Vector3 pos = new Vector3(oper.transform.position.x, oper.transform.position.y + 1f, oper.transform.position.z);
            Vector3 dir = oper.transform.forward;
            // The shot starts 1 unit above the character and 1 unit behind it, and fires along its
            // facing direction so the ray passes through the body.
            pos = new Ray(pos, -dir).GetPoint(1f);
            SkillManager.Instance.SendSkillShoot(UserID, SkillItemRID, pos, dir, SkillID, ShootType.Ray, WeaponIndex);
            // Marks the target so CheckDistance never hits it again until the next Init.
            _data.isHit = true;
        }

        private void SkillHit(Transform _t, csData _data)
        {
            // Mimics are shot from 0.5 units above their origin along their own forward, with no
            // backward offset.
            Vector3 pos = new Vector3(_t.position.x, _t.position.y + 0.5f, _t.position.z);
            Vector3 dir = _t.forward;
            SkillManager.Instance.SendSkillShoot(UserID, SkillItemRID, pos, dir, SkillID, ShootType.Ray, WeaponIndex);
            _data.isHit = true;

        }

        #endregion Private Methods

        /// <summary>
        /// record inside state and Use state
        /// </summary>
        private class csData
        {
            public csData()
            {
            }

            #region Public Fields
            public int ID;

            public state mState;
            #endregion Public Fields

            public bool isHit;

            #region Nested Types
            /// <summary>
            /// New entries start as Default until a distance check classifies them.
            /// </summary>
            public enum state
            {
                Default,
                Inside,
                Outside
            }
            #endregion Nested Types
        }
    }
}
