/*
 * Keeps one role's transform in step across the network and handles the RPCs received for that
 * role. InitRoleSync stores the transform, the player id, an optional direction callback and an
 * animator controller, then registers with GSNetworking. The local player's instance becomes the
 * active observer and other instances become passive observers. OnObserve exchanges position and
 * yaw with the stream. UpdateSync, for remote roles only, eases the transform toward the last
 * received values. The remaining members are invoked by name as RPCs and forward to managers or
 * the animator controller.
 */
using System;
using System.Collections;
using UnityEngine;
using VoiceChat;
using static Ixvirex.GameNetwork;

namespace Ixvirex.Role
{
    /// <summary>
    /// 角色同步處理
    /// </summary>
    public class RoleSync : GSObservable
    {
        /// <summary>
        /// Gap in world units at or beyond which LerpPosition jumps straight to the target. The
        /// same value also scales the lerp factor.
        /// </summary>
        protected const float SYNC_DISTANCE_MAX = 6.0f;

        protected bool mInited = false;

        /// <summary> 角色的Transform </summary>
        protected Transform mRoleTransform;

        /// <summary>
        /// Stays -1 until InitRoleSync. A negative id skips every network registration, yet the
        /// object still counts as inited.
        /// </summary>
        protected int mPlayerID = -1;

        /// <summary> 最終同步位置 </summary>
        protected Vector3 mEndPosition = Vector3.zero;

        /// <summary> 最終同步轉向 </summary>
        protected Quaternion mEndQuaternion = Quaternion.identity;

        /// <summary> 當前方向(給模型設定用的) </summary>
        protected Vector2 mSyncDirection = Vector2.zero;


        /// <summary> 是不是自己 </summary>
        protected bool mIsLocalPlayer;

        /// <summary>
        /// Receives the move direction from UpdateSync, with world x and z in the vector's x and y.
        /// It may be null.
        /// </summary>
        protected Action<Vector2> mSyncDirectionCallback;

        protected IAnimatorController mAnimatorController;

        public RoleSync() { }

        /// <summary>
        /// Reading this before InitRoleSync logs an error on every read. Each sender and handler
        /// that checks it therefore leaves a trace when called too early.
        /// </summary>
        public bool Inited
        {
            get
            {
                if(!mInited)
                {
                    DebugHelper.LogError("RoleSync is not inited");
                }
                
                return mInited;
            }
        }
        
        public void InitRoleSync(Transform _roleTransform, int _playerID, bool _isLocalPlayer, Action<Vector2> _callbck = null, IAnimatorController _animatorController = null)
        {
            mRoleTransform = _roleTransform;
            mPlayerID = _playerID;
            mIsLocalPlayer = _isLocalPlayer;

            mSyncDirectionCallback = _callbck;
            mAnimatorController = _animatorController;

            // Local and remote instances both become the RPC target for the id; only the observer
            // role differs.
            if(mPlayerID >= 0)
            {
                GSNetworking.SetRPCTarget(mPlayerID, this);

                if (_isLocalPlayer)
                {
                    GSNetworking.SetActiveObserver(mPlayerID, this);
                }
                else
                {
                    GSNetworking.SetPassiveObserver(mPlayerID, this);
                }

            }

            mInited = true;
        }

        #region 同步
        public void OnObserve(GSStream _stream, bool _writing)
        {
            if (this == null || !Inited)
            {
                return;
            }

            Vector3 pos = mRoleTransform.position;
            // Only the yaw is synced, sent in radians, so pitch and roll never cross the network.
            float angle = mRoleTransform.rotation.eulerAngles.y * Mathf.Deg2Rad;

            // pos and angle are passed by ref, so one pair of calls serves both writing and
            // reading, and the code below uses whatever values they hold afterwards.
            _stream.Serialize(ref pos);
            _stream.Serialize(ref angle);
            
            if (_writing)
            {
                mEndPosition = pos;
                // On the writing side the targets simply mirror the local pose, and UpdateSync
                // never applies them for the local player.
                mEndQuaternion = Quaternion.Euler(new Vector3(0, angle * Mathf.Rad2Deg, 0));
            }
            else
            {
                mEndPosition = pos;
                if(angle != float.NaN) {
                    mEndQuaternion = Quaternion.Euler(new Vector3(0, angle * Mathf.Rad2Deg, 0));
                }
            }
        }

        /// <summary>
        /// Meant to be called every frame. For the local player it returns at once, because that
        /// instance is the source of the pose.
        /// </summary>
        public void UpdateSync()
        {
            if (mIsLocalPlayer) return;

            // A fixed factor of 0.5 per call roughly halves the remaining rotation each time, so a
            // 90 degree gap becomes about 45 and then about 22.5.
            mRoleTransform.rotation = Quaternion.Lerp(mRoleTransform.rotation, mEndQuaternion, 0.5f);
            // The direction is taken before moving, so it still points at the target when
            // LerpPosition jumps. It is zero once the role has arrived.
            Vector3 moveDir =  (mEndPosition - mRoleTransform.position).normalized;
            mRoleTransform.position = LerpPosition(mRoleTransform.position, mEndPosition);
            
            mSyncDirection.x = moveDir.x;
            mSyncDirection.y = moveDir.z;

            if (mSyncDirectionCallback != null)
            {
                mSyncDirectionCallback(mSyncDirection);
            }
        }

        private Vector3 LerpPosition(Vector3 _from, Vector3 _to)
        {
            float distance = Vector3.Distance(_from, _to);
            // The factor is distance divided by 6, clamped to 0.2..0.65. At 0.6 units away it is
            // 0.1, raised to 0.2. At 3 units it is 0.5. At 4.5 units it is 0.75, capped at 0.65.
            float curveValue = Mathf.Clamp((distance / SYNC_DISTANCE_MAX), 0.2f, 0.65f);
            // Gaps under 1e-05, or of 6 units or more, jump straight to the target instead of
            // easing.
            return (distance > 1e-05f && distance < SYNC_DISTANCE_MAX) ? Vector3.Lerp(_from, _to, curveValue) : _to;
        }
        #endregion

        #region RPCs

        /// <summary>
        /// 給RPC用，設定角色動畫狀態
        /// </summary>
        public void SendSetActionState(ActionState _state, params int[] _params)
        {
            if (!Inited) return;
            
            // The state goes out as an int, followed by the extra ints, to every other client,
            // where RPC_SetActionState casts it back.
            GameNetwork.RPC("RPC_SetActionState", GSRPCMode.Others, (int)_state, _params);
        }
        
        public void SendSetRolePose(RolePose _pose)
        {
            if (!Inited) return;
            
            GameNetwork.RPC("RPC_SetRolePose", GSRPCMode.Others, (int)_pose);
        }

        /// <summary>
        /// 設定角色動畫狀態
        /// </summary>
        public void RPC_SetActionState(GSRPCInfo _info, int _state, params int[] _params)
        {
            // Instances set up without an animator controller ignore the animation RPCs.
            if (!Inited || mAnimatorController == null) {
                return;
            }

            mAnimatorController.SetActionState((ActionState)_state, _params);
        }

        public void RPC_SetRolePose(GSRPCInfo _info, int _pose)
        {
            if (!Inited || mAnimatorController == null) {
                return;
            }

            mAnimatorController.SetRolePose((RolePose)_pose);
        }
        
        /// <summary>
        /// Sends only from the local player's instance and only once GameNetwork is inited;
        /// otherwise the call is dropped without notice.
        /// </summary>
        protected void CallRPC_Others(string _funcName, params object[] _params)
        {
            if (!mIsLocalPlayer || !GameNetwork.Inited)
                return;

            GameNetwork.RPC(_funcName, GSRPCMode.Others, _params);
        }

        public void RPC_PlayerShoot(GSRPCInfo _info, Vector3 _pos, Vector3 _dir, byte _shootType)
        {
            if( AttackManager.Instance != null) {
                // The shooter id comes from the RPC info's Rid, not from the arguments.
                AttackManager.Instance.PlayerShoot(_info.Rid, _pos, _dir, _shootType, 0);
            }
        }

        public void RPC_EmotionFace(GSRPCInfo _info, int _sender, int _emoType)
        {
            if(UIManager.Instance != null)
            {
                UIManager.Instance.EmoUI.PlayEmotionFace(_sender, (EmotionType)_emoType);
            }
        }

        public void RPC_SkillShoot(GSRPCInfo _info, int _user, int _skillitemID, string _skillID, Vector3 _pos, Vector3 _dir, byte _shootType)
        {
            if (SkillManager.Instance != null)
                SkillManager.Instance.SkillShoot(_user, _skillitemID, _skillID, _pos, _dir, (ShootType)_shootType, 0);
        }

        public void RPC_SkillExtension(GSRPCInfo _info, int _rid, Vector3 _pos, Quaternion _rot, string _effect, int _wpIndex, string _skillID, int _skillType, int _skItemID)
        {
            if (SkillManager.Instance != null)
                SkillManager.Instance.CreateSkillExtension(_rid, _pos, _rot, _effect, _wpIndex, _skillID, (SkillType)_skillType, _skItemID);
        }

        protected void RPC_CreateEff(GSRPCInfo _info, int _sender, string _effID)
        {
            // Effect ids containing Explosion load from effect/hit_effect and all others from
            // effect/skill_effect. The effect spawns at this role's current position and rotation,
            // with 30.0 passed to SpawnUnit.
            string prefab_path = _effID.Contains("Explosion") ? "effect/hit_effect" : "effect/skill_effect";
            SpawnManager.Instance.SpawnUnit(prefab_path, _effID, mRoleTransform.position, mRoleTransform.rotation, null, 30.0f);
        }

        public void RPC_SkillItemInfo(GSRPCInfo _info, string _data)
        {
            DebugHelper.LogFormat("收到SkillItemInfo:{0}", _data);

            SkillManager.Instance.SyncSkillItemInfo(_data);
        }

        public void RPC_KillSkillItem(GSRPCInfo _info, int _itemID)
        {
            SkillItemBase skill_item;
            // Server-owned items are left alive with a warning. Other items are killed by setting
            // HP to 0. Unknown ids only produce a warning.
            if (SkillManager.Instance.SkillItemCollect.TryGetValue(_itemID, out skill_item))
            {
                if (skill_item.IsServerObject)
                {
                    Dean.WarningFormat("技能物件 {0} 的生死由Server控制!!!", _itemID);
                }
                else
                {
                    skill_item.SetHP(0);
                }
            }
            else
            {
                Dean.WarningFormat(string.Format("由玩家 {0} 毀滅到不存在的SkillItem {1}", _info.CommandSeq.Rid, _itemID));
            }
        }


        public void PRC_SetSkillItemTarget(GSRPCInfo _info, int _itemID, int _targetID, int _targetType)
        {
            if (SkillManager.Instance.SkillItemCollect.ContainsKey(_itemID))
            {
                // A target id of 0 or a type of -1 clears the target. Only the Player type is
                // resolved; other types leave the current target unchanged.
                if(_targetID == 0 || _targetType == -1)
                {
                    SkillManager.Instance.SkillItemCollect[_itemID].AttackTarget = null;
                }
                else
                {
                    LockTargetType attackType = (LockTargetType)_targetType;
                    switch (attackType)
                    {
                        case LockTargetType.Player:
                            if (CharacterStatus.Instance.Table.ContainsKey(_targetID))
                                SkillManager.Instance.SkillItemCollect[_itemID].AttackTarget = CharacterStatus.Instance.Table[_targetID];
                            else
                                DebugHelper.LogFormat("找不到對應的Character {0}，無法設定Target", _targetID);
                            break;
                    }
                }
            }
            else
            {
                DebugHelper.LogFormat("找不到對應的SkillItem {0}，無法設定Target", _itemID);
            }
        }

        public void RPC_VoiceChat(GSRPCInfo _info, byte _compression, int _length, byte[] _chatData)
        {
            int from = _info.Rid;
            // Samples from a sender for which GameLogic.IsMaintainByMine returns true are skipped.
            // All others are wrapped in a packet and fed to that sender's VoiceChatPlayer.
            if (GameLogic.IsMaintainByMine(from))
                return;

            VoiceChatPlayer player = CharacterStatus.Instance.GetChat(from);
            VoiceChatPacket chat = new VoiceChatPacket();
            chat.Compression = (VoiceChatCompression)_compression;
            chat.Length = _length;
            chat.Data = _chatData;

            player.OnNewSample(chat);
        }

        public void RPC_RebuildZone(GSRPCInfo _info, int _zoneId)
        {
            // Rebuilding sets Durability back to 100; unknown zone ids are only logged.
            if (ZoneManager.Instance.Table.ContainsKey(_zoneId))
                ZoneManager.Instance.Table[_zoneId].Durability = 100f;
            else
                DebugHelper.LogFormat("重建到不存在的Zone {0}", _zoneId);
        }

        public void RPC_RoleInfo(GSRPCInfo _info, string _data)
        {
            DebugHelper.LogWarningFormat("收到RPC_RoleInfo:{0}", _data);
            // JSON that is missing or not an object gives null, and the call returns. The payload
            // is applied only when its PlayerID equals this role's id.
            Hashtable data = MiniJSON.Decode(_data) as Hashtable;

            if (data == null || mAnimatorController == null) return;

            int playerID = Tools.ToInt32(data["PlayerID"]);
            if (playerID == mPlayerID)
            {
                int attackType = Tools.ToInt32(data["AttackType"]);
                int actState = Tools.ToInt32(data["ActState"]);
                int rolePose = Tools.ToInt32(data["RolePose"]);

                // AttackType is passed as the single extra parameter of SetActionState.
                mAnimatorController.SetActionState((ActionState)actState, attackType);
                mAnimatorController.SetRolePose((RolePose)rolePose);
            }
        }
        #endregion
    }
}
