/*
 * Builds the characters and pooled effects for a match from ClientData.Instance.GameRoom, whose
 * RoleInfo maps each player rid to role data; only the first entry of each per-role list is used.
 * CreateMineRole_co spawns the local player once. PreCreateOtherRole_co spawns a rival object for
 * each other rid not already in CharacterStatus, and PreCreateObjects_co pre-spawns sound, weapon,
 * skill and buff effects through SpawnManager. The coroutines run their sub-steps on the GameLogic
 * Instance, so GameLogic must already be created. The step field and SetStep used by GameLogic's
 * init also live here.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using Ixvirex.Role;
using Ixvirex.Game;
using System.Collections.Generic;

namespace Ixvirex
{
    internal partial class GameLogic
    {
        #region fields

        /// <summary>
        /// Selects which branch CreateMineRole_co takes; as declared it is false, so the
        /// prefab-based branch runs.
        /// </summary>
        static bool enableNewRoleSystem = false;
        /// <summary>
        /// Holds the local player's object. Once it is set, CreateMineRole_co returns immediately,
        /// and a failed prefab load leaves it null so a later call can retry.
        /// </summary>
        static GameObject MyRoleGo;
        #endregion fields

        Step mCurrentStep = Step.None;
        public Step CurrentStep
        {
            get { return mCurrentStep; }
        }

        /// <summary>
        /// Steps may only move forward: an equal or lower step is logged and ignored without
        /// raising Event_OnStep. For example, from CreateObjects (3), a request for WorldManager
        /// (2) or for CreateObjects again changes nothing, while GameBegin (7) is accepted.
        /// </summary>
        void SetStep(Step _s)
        {
            if (_s <= mCurrentStep)
            {
                DebugHelper.LogErrorFormat("嘗試倒退步驟從 {0} => {1}", mCurrentStep, _s);
                return;
            }
            mCurrentStep = _s;
            if (Event_OnStep != null) Event_OnStep(this);
        }

        #region public static methods
        /// <summary>
        /// _fixedSpawnPoint picks GetUnrepeatableSpawnPoint_Cube with index 0 instead of
        /// GetSpawnPoint_Cube. With no SpawnPointManager, or no transform returned, the role stays
        /// where it was parked.
        /// </summary>
        public static IEnumerator CreateMineRole_co(bool _fixedSpawnPoint = false)
        {
            if (MyRoleGo != null)
            {
                // 已經有了...
                yield break;
            }

            if (enableNewRoleSystem)
            {
                CharacterStatus.PlayerStatus roleState = CreatePlayerStatus(GameNetwork.MyRid);
                GameObject newRole = new GameObject("Player" + GameNetwork.MyRid);

                // 初始設定
                newRole.transform.position = new Vector3(0, -200, 0);
                newRole.transform.rotation = Quaternion.identity;

                // Owner and IsMine are set on the status before InitRole runs, and spawn placement
                // happens only after InitRole finishes.
                var roleControl = newRole.AddComponent<RoleControlByPlayer>();
                roleState.Owner = newRole;
                roleState.IsMine = true;
                yield return Instance.StartCoroutine(roleControl.InitRole(roleState));


                if (SpawnPointManager.IsExists) // 進到房間不一定有spawn點
                {
                    SpawnPointManager spawnManager = SpawnPointManager.Instance;
                    Transform spawnTrans = _fixedSpawnPoint ? spawnManager.GetUnrepeatableSpawnPoint_Cube(GameNetwork.MyRid, 0)
                                                            : spawnManager.GetSpawnPoint_Cube(GameNetwork.MyRid);

                    if (spawnTrans != null)
                    {
                        Vector3 startPos = spawnTrans.position;
                        newRole.transform.position = startPos;
                        newRole.transform.rotation = spawnTrans.rotation;
                    }

                }
                MyRoleGo = newRole;
            }
            else
            {


                string playerPrefab = "Prefabs/PlayerPrefab";
                ResourceRequest req = Res.LoadAsyc<GameObject>(playerPrefab);
                yield return req;

                // A missing prefab logs and stops before anything is instantiated or stored.
                if (req.asset == null)
                {
                    DebugHelper.LogErrorFormat("Load {0} failed!", playerPrefab);
                    yield break;
                }

                GameObject go = Instantiate(req.asset) as GameObject;
                // 在show role之前，先至於溝外
                go.transform.position = new Vector3(0, -200, 0);
                go.transform.rotation = Quaternion.identity;
                yield return null;

                // The status is built one frame after instantiation; unlike the other branch,
                // placement here is done before the controller is initialised.
                var roleStatus = CreatePlayerStatus(GameNetwork.MyRid);

                if (SpawnPointManager.IsExists) // 進到房間不一定有spawn點
                {
                    SpawnPointManager spawnManager = SpawnPointManager.Instance;

                    if (spawnManager != null)
                    {
                        Transform spawnTrans = _fixedSpawnPoint ? spawnManager.GetUnrepeatableSpawnPoint_Cube(GameNetwork.MyRid, 0)
                                                                : spawnManager.GetSpawnPoint_Cube(GameNetwork.MyRid);

                        if (spawnTrans != null)
                        {
                            Vector3 startPos = spawnTrans.position;
                            go.transform.position = startPos;
                            go.transform.rotation = spawnTrans.rotation;
                        }
                    }
                }

                yield return Instance.StartCoroutine(go.GetComponent<RoleController>().InitRoleController_co(roleStatus));

                // A local player loaded with zero or negative current HP is marked DIED at once
                // and given a respawn time of 50, so it enters the respawn flow instead of
                // spawning alive. This is skipped when CharacterStatus does not exist.
                if (CharacterStatus.IsExists && roleStatus.Blood <= 0) // 死掉了，直接執行死掉流程
                {
                    CharacterStatus.Instance.SetAliveState(roleStatus.PlayerID, CharacterStatus.PlayerStatus.AliveState.DIED);
                    roleStatus.RespawnTime = 50f; // 需要設定成重生期間了
                }

                MyRoleGo = go;
            }
        }

        /// <summary>
        /// Rivals already present in CharacterStatus.Table are skipped, so running this again only
        /// creates the missing ones. Each rival is parked below the level, given a frame, then
        /// initialised by RivalController with its own status.
        /// </summary>
        public static IEnumerator PreCreateOtherRole_co()
        {
            var roomData = ClientData.Instance.GameRoom;
            var roleKeys = roomData.RoleInfo.Keys;
            foreach (int roleId in roleKeys)
            {
                if (roleId == roomData.Rid) continue; // 這是自己的，以上實做

                if (CharacterStatus.Instance != null && CharacterStatus.Instance.Table.ContainsKey(roleId))
                {
                    continue;
                }

                ResourceRequest req = Res.LoadAsyc<GameObject>("Prefabs/RivalPrefab");
                yield return req;

                GameObject newCharacter = Instantiate(req.asset) as GameObject;
                newCharacter.transform.position = new Vector3(0, -200, 0);
                newCharacter.transform.rotation = Quaternion.identity;
                yield return null;

                var roleStatus = CreatePlayerStatus(roleId);
                yield return Instance.StartCoroutine(newCharacter.GetComponent<RivalController>().Init(roleStatus));
            }
        }
        #endregion public static methods
        #region private static methods
        /// <summary>
        /// Builds a PlayerStatus from index 0 of the role, skin, current HP, max HP, max SP and max
        /// GP lists, then stamps the rid, the first weapon's item id and the team.
        /// </summary>
        static CharacterStatus.PlayerStatus CreatePlayerStatus(int _rid) {
            GameRoleData role = ClientData.Instance.GameRoom.RoleInfo[_rid];
            var roleStatus = CharacterStatus.CreatePlayerStatus(role.RoleList[0],
                                                                role.SkinList[0],
                                                                role.HpNowList[0],
                                                                role.HpMaxList[0],
                                                                role.SpMaxList[0],
                                                                role.GpMaxList[0]);
            roleStatus.PlayerID = _rid;
            roleStatus.WeaponID = role.WeaponList[0].ItemID;
            roleStatus.SetTeam(role.Team);

            return roleStatus;
        }
        #endregion private static methods
        
        /// <summary>
        /// Does nothing before GameLogic exists. It pre-spawns the sound unit first, then for each
        /// role in the room the four weapon effects, the effects of the skills in its first skill
        /// list and the acquire effects of up to four buffs per skill, awaiting each
        /// PreSpawnUnit_co call in turn.
        /// </summary>
        public static IEnumerator PreCreateObjects_co() {
            if (!Inited) {
                yield break;
            }
            GameLogic logic = Instance;
            SpawnManager spawn = SpawnManager.Instance;
            // Each weapon-effect call rechecks logic and spawn; the skill block checks logic only
            // and the buff blocks check neither.
            if (logic != null && spawn != null) {
                yield return logic.StartCoroutine(spawn.PreSpawnUnit_co("sound/game_sound", "SoundPlayUnit", 20, 1));
            }
            foreach (var role in ClientData.Instance.GameRoom.RoleInfo.Values) {
                // The weapon is the first entry of WeaponList, and its item row supplies the four
                // effect names pre-spawned below.
                var weaponData = Data.Item[role.WeaponList[0].ItemID];
                // 子彈
                if (logic != null && spawn != null) {
                    yield return logic.StartCoroutine (spawn.PreSpawnUnit_co ("effect/gun_effect", weaponData.子彈特效, 3, 1));
                }
                // 槍火
                if (logic != null && spawn != null) {
                    yield return logic.StartCoroutine (spawn.PreSpawnUnit_co ("effect/gun_effect", weaponData.鎗火特效, 3, 1));
                }
                if (logic != null && spawn != null) {
                    yield return logic.StartCoroutine (spawn.PreSpawnUnit_co ("effect/hit_effect", weaponData.擊中特效, 3, 1));
                }
                if (logic != null && spawn != null) {
                    yield return logic.StartCoroutine (spawn.PreSpawnUnit_co ("effect/hit_effect", weaponData.爆炸特效, 3, 1));
                }

                // Empty skill ids in the role's first skill list are skipped, as are skills with
                // no row or an empty use-effect name.
                foreach (var skillID in role.BattleSkillList[0]) {
                    if (string.IsNullOrEmpty(skillID)) {
                        continue;
                    }
                    var skill = Data.CharacterSkill[skillID];
                    if (skill != null && !string.IsNullOrEmpty(skill.使用效果)) {
                        var skinName = role.SkinList[0];
                        // Skill effects get a skin suffix only when the skill follows skin changes
                        // and the skin is not "001". For example, effect "Fx" with skin "002"
                        // becomes "Fx_002"; with skin "001", or with the flag off, it stays "Fx".
                        if (skill.隨Skin更換效果 && skinName != "001") {
                            skinName = "_" + skinName;
                        } else {
                            skinName = string.Empty;
                        }
                        string spawnName = string.Format("{0}{1}", skill.使用效果, skinName);

                        string assetType = string.Empty;
                        // The bundle is chosen by substring, checking Bullet first, so a name
                        // containing both Bullet and Hit goes to gun_effect. Names with neither
                        // land in skill_effect.
                        if(spawnName.Contains("Bullet")) {
                            assetType = "effect/gun_effect";
                        } else if(spawnName.Contains("Explosion") || spawnName.Contains("Hit")) {
                            assetType = "effect/hit_effect";
                        } else {
                            assetType = "effect/skill_effect";
                        }

                        if (logic != null) {
                            yield return logic.StartCoroutine(spawn.PreSpawnUnit_co(assetType, spawnName, 1, 1));
                        }

                        // The four buff ids from the skill row are handled identically: each
                        // non-empty id pre-spawns that buff's acquire effect from buff_effect.
                        string _b1 = skill.自身buff;
                        string _b2 = skill.敵人buff;
                        string _b3 = skill.隊友buff;
                        string _b4 = skill.判斷buff;
                        if (!string.IsNullOrEmpty(_b1)) {
                            //尋找技能目前施放的buff特效有沒有需要Skin更換
                            skinName = role.SkinList[0];
                            // Buff suffixes also include the role id: with role "R1" and skin
                            // "002", acquire effect "Buff" becomes "Buff_R1_002". Skin "001", or
                            // the flag off, adds nothing.
                            if (Data.Buff[_b1].隨Skin更換效果 && skinName != "001") {
                                skinName = "_" + role.RoleList[0] + "_" + skinName;
                            } else {
                                skinName = string.Empty;
                            }

                            //初始化獲得、受擊、擊中特效
                            string _effId = string.Format("{0}{1}", Data.Buff[_b1].獲得特效, skinName);
                            // The id is built before this check, but nothing is pre-spawned when
                            // the buff has no acquire effect.
                            if (!string.IsNullOrEmpty(Data.Buff[_b1].獲得特效)) {
                                yield return logic.StartCoroutine(spawn.PreSpawnUnit_co("effect/buff_effect", _effId, 2, 1));
                            }
                        }
                        if (!string.IsNullOrEmpty(_b2)) {
                            //尋找技能目前施放的buff特效有沒有需要Skin更換
                            skinName = role.SkinList[0];
                            if (Data.Buff[_b2].隨Skin更換效果 && skinName != "001") {
                                skinName = "_" + role.RoleList[0] + "_" + skinName;
                            } else {
                                skinName = string.Empty;
                            }

                            //初始化獲得、受擊、擊中特效
                            string _effId = string.Format("{0}{1}", Data.Buff[_b2].獲得特效, skinName);
                            
                            if (!string.IsNullOrEmpty(Data.Buff[_b2].獲得特效)) 
                            {
                                yield return logic.StartCoroutine(spawn.PreSpawnUnit_co("effect/buff_effect", _effId, 2, 1));
                            }
                        }
                        if (!string.IsNullOrEmpty(_b3)) {
                            //尋找技能目前施放的buff特效有沒有需要Skin更換
                            skinName = role.SkinList[0];
                            if (Data.Buff[_b3].隨Skin更換效果 && skinName != "001") {
                                skinName = "_" + role.RoleList[0] + "_" + skinName;
                            } else {
                                skinName = string.Empty;
                            }

                            //初始化獲得、受擊、擊中特效
                            string _effId = string.Format("{0}{1}", Data.Buff[_b3].獲得特效, skinName);
                            if (!string.IsNullOrEmpty(Data.Buff[_b3].獲得特效))
                            {
                                yield return logic.StartCoroutine(spawn.PreSpawnUnit_co("effect/buff_effect", _effId, 2, 1));
                            }
                        }
                        if (!string.IsNullOrEmpty(_b4)) {
                            //尋找技能目前施放的buff特效有沒有需要Skin更換
                            skinName = role.SkinList[0];
                            if (Data.Buff[_b4].隨Skin更換效果 && skinName != "001") {
                                skinName = "_" + role.RoleList[0] + "_" + skinName;
                            } else {
                                skinName = string.Empty;
                            }

                            //初始化獲得、受擊、擊中特效
                            string _effId = string.Format("{0}{1}", Data.Buff[_b4].獲得特效, skinName);
                            if (!string.IsNullOrEmpty(Data.Buff[_b4].獲得特效)) {
                                yield return logic.StartCoroutine(spawn.PreSpawnUnit_co("effect/buff_effect", _effId, 2, 1));
                            }
                        }
                    }
                }
            }
        }
    }

}
