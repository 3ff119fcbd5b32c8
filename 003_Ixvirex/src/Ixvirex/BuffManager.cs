/*
 * Tracks which buff effect units each player carries and drives their life cycle. Table maps a
 * player ID to that player's units, keyed by buff ID, or by sender and buff ID for coexisting
 * buffs. mUpdateBuffList holds the same units for ticking. OpenPlayerEffect spawns or refreshes a
 * unit; FixedUpdate updates each unit and closes any whose Duration has reached zero;
 * ClosePlayerEffect ends, despawns and unlists a unit. Static events report each change, and mock
 * buffs live in a separate dictionary that is never ticked.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Ixvirex
{
	public class BuffManager : MonoSingletonBase<BuffManager> 
	{
        /// <summary>
        /// Describes one buff change: Rid is the player carrying the buff, Who is the sender, and
        /// IsOpen tells whether it was added or removed.
        /// </summary>
        public struct BuffData
		{
			public int Rid;
			public int Who;
			public string BuffID;
			public bool IsOpen;
			public float Duration;
		}

		private const string DEFAULT_BUFF = "EF_Buff";

		/// <summary>
		/// Created on first use by Table; each inner dictionary uses the keys from
		/// GetPlayerEffectIDFromBuff.
		/// </summary>
		private Dictionary<int, Dictionary<string, BuffEffectUnit>> mTable = null;
        /// <summary>
        /// Every unit in a Table entry is also here: it is added on first open and removed on
        /// close, which is how FixedUpdate reaches it.
        /// </summary>
        private List<BuffEffectUnit> mUpdateBuffList = new List<BuffEffectUnit>();
		private List<int> mCachedPlayerIDs = new List<int>();

        /// <summary>
        /// Read once in Awake and passed to each unit's UpdateBuff.
        /// </summary>
        private bool mIsSingleMode = false;

		/// <summary>
		/// 主角buff改變(buffID,senderID是否加上)
		/// </summary>
		public static event Action<string, int, bool> Event_MineBuffChanged = (a,b,c) => { };

		/// <summary>
		/// 角色buff改變
		/// </summary>
		public static event Action<BuffData> Event_RoleEffectChanged = (a) => { };

		/// <summary>
		/// Buff恢復(同buff重複吃)
		/// </summary>
		public static event Action<BuffData> Event_BuffResume = (a) => { };

        #region MonoBehaviour functions
        /// <summary>
        /// The death handler is subscribed only in single mode, so outside it, buffs are not
        /// cleared here when a player dies.
        /// </summary>
        private void Awake()
        {
            mInstance = this;
            if(GameLogic.IsSingleMode)
            {
                CharacterStatus.Event_RoleAliveChanged += OnRoleAliveChanged;
            }
                //在Update之前初始化
            mIsSingleMode = GameLogic.IsSingleMode;
        }

        void OnDestroy()
        {
            // Resets the static events to empty handlers, so subscribers don't stay attached past
            // this instance and later invocations still need no null check.
            Event_RoleEffectChanged = (a) => { };
            Event_MineBuffChanged = (a, b, c) => { };
            Event_BuffResume = (a) => { };

            //清事件
            CharacterStatus.Event_RoleAliveChanged -= OnRoleAliveChanged;
            mMockBuffDict.Clear();
            mInstance = null;
        }

        void FixedUpdate()
		{
			if(!CharacterStatus.IsExists) return;
            UpdateAllBuff();
        }
        #endregion
        #region Callback functions
        void OnRoleAliveChanged(int _playerID, CharacterStatus.PlayerStatus.AliveState _aliveState)
		{
			if(_aliveState == CharacterStatus.PlayerStatus.AliveState.DIED)
			{
				RemoveAllBuff(_playerID);
			}
        }
		#endregion

		#region private functions

		/// <summary>
		/// 列出所有buff的更新資訊
		/// </summary>
		void UpdateAllBuff()
		{
            for (int i = 0; i < mUpdateBuffList.Count; ++i)
            {
                BuffEffectUnit unit = mUpdateBuffList[i];
                if (null == unit)
                {
                    continue;
                }

                // A Duration at or below zero, for example one set by DispelBuff or
                // ClearPlayerAllBuff, closes the unit instead of updating it.
                if (unit.Duration <= 0)
                {
                    ClosePlayerEffect(unit.Owner, unit.Sender, unit.BuffID);
                }
                else
                {
                    unit.UpdateBuff(Time.fixedDeltaTime,mIsSingleMode);
                }

            }
        }

		#endregion

		#region public functions
		/// <summary>
		/// 玩家的buff表
		/// </summary>
		public Dictionary<int, Dictionary<string, BuffEffectUnit>> Table
		{
			get
			{
				if(mTable == null) mTable = new Dictionary<int, Dictionary<string, BuffEffectUnit>>();
				return mTable;
			}
		}

		/// <summary>
		/// 取得buff列表
		/// </summary>
		public CharacterStatus.BuffData[] GetPlayerBuffList(int _playerID)
		{
			Dictionary<string, BuffEffectUnit> dict = null;
			// Returns null, not an empty array, for a player with no table entry.
			if(!Table.TryGetValue(_playerID, out dict)) return null;

			// The array is sized by the dictionary count. Null units are skipped without moving
			// index, so that many trailing slots keep their default value.
			CharacterStatus.BuffData[] list = new CharacterStatus.BuffData[dict.Count];
			int index = 0;
			foreach(var unit in dict)
			{
				if(unit.Value == null) continue;
				list[index] = new CharacterStatus.BuffData();
				list[index].BuffID = unit.Value.BuffID;
				list[index].SenderID = unit.Value.Sender;
				list[index].Duration = unit.Value.Duration;
                index++;
            }
			return list;
		}

		/// <summary>
		/// 尋找該玩家身上是否有該buff
		/// </summary>
		public bool HasBuff(int _playerID, int _senderID, string _buffID)
		{
            Dictionary<string, BuffEffectUnit> dict = null;

            if(!Table.TryGetValue(_playerID, out dict)) return false;

			// Scans the values rather than looking up a key, because the key holds the sender only
			// for coexisting buffs; both buff ID and sender must match.
			foreach(var unit in dict)
			{
				BuffEffectUnit buff = unit.Value;
				if(buff != null && string.Equals(_buffID, buff.BuffID) && _senderID == buff.Sender)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 取得buff的個數
		/// </summary>
		public int GetBuffCount(int _senderID, string _buffID)
		{
			int count = 0;
			// Counts across every player. Each player has at most one matching unit per sender and
			// buff, so this tells how many players carry the buff.
			foreach(var dict in Table.Values)
			{
				foreach(var buff in dict.Values)
				{
					if(buff.Sender == _senderID && string.Equals(_buffID, buff.BuffID)) count++;
				}
			}
			return count;
		}

		/// <summary>
		/// 讓該角色抖掉所有buff
		/// </summary>
		public void ClearPlayerAllBuff(int _playerID)
		{
			Dictionary<string, BuffEffectUnit> dict = null;
			if(!Table.TryGetValue(_playerID, out dict)) return;

			// Only sets Duration to zero. The units are closed by the next UpdateAllBuff, so their
			// events fire one fixed step later, not during this call.
			BuffEffectUnit[] effects = dict.Values.ToArray();
			for(int i = 0, imax = effects.Length; i < imax; i++)
			{
				if(effects[i] == null) continue;

				effects[i].Duration = 0f;
			}
		}

		/// <summary>
		/// 移除全部buff
		/// </summary>
		void RemoveAllBuff(int _playerID)
		{
			Dictionary<string, BuffEffectUnit> dict = null;
			if(!Table.TryGetValue(_playerID, out dict)) return;

			// Copied to an array first because ClosePlayerEffect removes entries from this
			// dictionary, which would break enumeration over it.
			KeyValuePair<string, BuffEffectUnit>[] effectData = dict.Where(unit => { return unit.Value != null && unit.Value.Owner == _playerID; }).ToArray();
			for(int i = 0, imax = effectData.Length; i < imax; i++)
			{
				ClosePlayerEffect(_playerID, effectData[i].Value.Sender, effectData[i].Value.BuffID);
			}
        }



		/// <summary>
		/// 提早移除buff
		/// </summary>
		public void DispelBuff(int _playerID)
		{			
			Dictionary<string, BuffEffectUnit> dict = null;
			if(!Table.TryGetValue(_playerID, out dict)) return;

			//尋找並刪除buff
			foreach(var buff in dict.Values)
			{
				if(buff == null) continue;
				// Same deferred removal as ClearPlayerAllBuff: closing waits for the next
				// FixedUpdate.
				buff.Duration = 0f;
			}
		}
		#endregion

		#region 伺服器方法
		/// <summary>
		/// 設定玩家的buff
		/// </summary>
		public void SetPlayerBuff(int _playerID, int _senderID, string _buffID, float _buffTime)
		{
            // Refuses outside single mode, and refuses empty or unknown buff IDs, dead players and
            // players carrying Invincible_Lv3.
            if (!GameLogic.IsSingleMode || !CharacterStatus.IsExists) return;

			if(string.IsNullOrEmpty(_buffID)) return;
			if(Data.Buff[_buffID] == null) 
			{
				DebugHelper.LogErrorFormat("不存在的 BUFF ID : {0}", _buffID);
				return;
			}
			if(!CharacterStatus.Instance.IsPlayerAlive(_playerID))
			{
				DebugHelper.LogFormat("[{0}]死亡無法加上 BUFF", _playerID);
				return;
			}
			if(CharacterStatus.Instance.HasBuff(_playerID, BuffStatus.Invincible_Lv3))
			{
				DebugHelper.LogFormat("[{0}]絕對無敵抵銷所有 BUFF", _playerID);
				return;
			}

            // With no SBuff passed, a new unit initialises from the buff ID; a buff already
            // present is only refreshed with the new duration.
            BuffData data = new BuffData();
			data.Rid = _playerID;
			data.Who = _senderID;
			data.IsOpen = true;
			data.BuffID = _buffID;
			data.Duration = _buffTime;

			//打開buff特效
			OpenPlayerEffect(data, null);
		}

		/// <summary>
		/// 接收buff攻擊
		/// </summary>
		public bool RecvPlayerBuff(SBuff _data)
		{
            BuffData buff = new BuffData();
			buff.Rid = _data.rid;
			buff.Who = _data.who;
			buff.IsOpen = true;
			buff.BuffID = _data.id;
			// The server duration is converted with Tools.TableTimeToSecend before use.
			buff.Duration = Tools.TableTimeToSecend(_data.duration);

            // True only when the buff was newly added; a refresh or a failure gives false.
            return OpenPlayerEffect(buff, _data);
        }

		/// <summary>
		/// 最後當buff該顯示時才使用實際角色,因為角色是可映射的
		/// 但特效是獨立存在的且可複數
		/// </summary>
		bool GetPlayerEffectIDFromBuff(string _buffID, int _senderID, out string _tableID)
		{
			_tableID = string.Empty;
			// Coexist 1 gives one entry per sender, so sender 7 and buff 501 give key 7_501.
			// Otherwise the key is the buff ID alone: every sender shares and refreshes one entry,
			// and closing it with any sender's ID removes it.
			Data_Buff buff = Data.Buff[_buffID];
			if(buff != null)
			{
                //unique id to eliminate different buff of same effect.
				if(buff.Coexist == 1)//共存buff
                {
					_tableID = _senderID.ToString() + "_" + _buffID;
				}
				else //唯一buff
                {
					_tableID = _buffID;
				}
				return true;
			}

			DebugHelper.LogError("找不到Buff: " + _buffID);
			return false;
		}
		#endregion
		#region 玩家buff功能

		/// <summary>
		/// Mock buffs are kept per CharacterOperator outside Table and mUpdateBuffList, so they
		/// never tick, expire or raise events. One unit per buff ID is spawned once and reused;
		/// later calls only show it and attach it again.
		/// </summary>
		public void OpenMockBuff(CharacterOperator _playerOp, FollowBuff.FollowPt _followPt, string _buffID, int _who)
		{
			//初始化
			if(!mMockBuffDict.ContainsKey(_playerOp))
			{
				mMockBuffDict.Add(_playerOp, new Dictionary<string, BuffEffectUnit>());
			}
			var _dict = mMockBuffDict[_playerOp];
			FollowBuff _buffEffect = null;

			if(!_dict.ContainsKey(_buffID))
			{
				SpawnUnit spawn = SpawnManager.Instance.SpawnUnit("effect/buff_effect", GetEffect(_buffID, _who), Vector3.zero, Quaternion.identity, null, 30f);
				// The spawn result is stored even when the cast gives null or it is not a
				// FollowBuff, so later calls for this ID log the warning again without spawning.
				_dict.Add(_buffID, spawn as BuffEffectUnit);
			}
			_buffEffect = _dict[_buffID] as FollowBuff;

			if(_buffEffect != null)
			{
				_buffEffect.IsVisibled = true;
                _buffEffect.SetLayer(LayerManager.PlayerLayerValue);
                _buffEffect.SetFollowTarget(_playerOp, _followPt);
                mMockBuffDict[_playerOp] = _dict;
			}
			else
			{
				DebugHelper.LogWarningFormat("找不到buff特效 {0}", _buffID);
			}
        }

		public void CloseMockBuff(CharacterOperator _playerOp, string _buffID)
		{
			if(mMockBuffDict.ContainsKey(_playerOp))
			{
				var _dict = mMockBuffDict[_playerOp];
				if(_dict.ContainsKey(_buffID))
				{
					// Only hides the unit; it stays in the dictionary for reuse until OnDestroy
					// clears it.
					_dict[_buffID].IsVisibled = false;
                }
            }
        }

		private Dictionary<CharacterOperator, Dictionary<string, BuffEffectUnit>> mMockBuffDict = new Dictionary<CharacterOperator, Dictionary<string, BuffEffectUnit>>();

		/// <summary>
		/// 開啟 buff 特效
		/// </summary>
        public bool OpenPlayerEffect(BuffData _buffData, SBuff _SData = null)
		{
			if(string.IsNullOrEmpty(_buffData.BuffID) || !CharacterStatus.IsExists) return false;

            //取得玩家的buff表
            Dictionary<string, BuffEffectUnit> dict = null;
			// The player's inner table is created before the buff ID is checked, so an unknown
			// buff still leaves an empty entry for that player.
			if(!Table.TryGetValue(_buffData.Rid, out dict))
			{
				dict = new Dictionary<string, BuffEffectUnit>();
				Table.Add(_buffData.Rid, dict);
                mCachedPlayerIDs.Add(_buffData.Rid);
            }

			//取得buff的key ID
			string id = string.Empty;
			if(!GetPlayerEffectIDFromBuff(_buffData.BuffID, _buffData.Who, out id)) 
			{
				return false; //玩家死亡或是不存在的buff
            }

			BuffEffectUnit unit = null;
			//是否是第一次開啟
			bool isFirstTime = false;
            // A present key means a refresh: the existing unit gets the new owner, sender,
            // duration and stamp, but is not begun or listed again.
            bool isTableHasBuff = dict.ContainsKey(id);
            if (!isTableHasBuff)
            {
                string buffEffect = GetEffect(_buffData.BuffID, _buffData.Who);
                SpawnUnit spawn = SpawnManager.Instance.SpawnUnit("effect/buff_effect",
				                                     buffEffect,
				                                     Vector3.zero, Quaternion.identity, null,
                                                     30f
				                                     );
                // If spawning fails, unit stays null and the call ends with a warning and false.
                if (spawn != null)
                {
                    spawn.gameObject.name = buffEffect + "_" + _buffData.BuffID;
                    unit = spawn as BuffEffectUnit;					
                }

                isFirstTime = true;
            }
            else//已經重複用過該buff
            {
                unit = dict[id];
                isFirstTime = false;
            }
				
			//是否有取得buff的特效
            if (unit != null)
			{
                //更新buff
                unit.Owner = _buffData.Rid;
                unit.Sender = _buffData.Who;
                unit.Duration = _buffData.Duration; 
				// Stamp records when the buff last arrived; UpdateEffectVisbled shows the unit
				// with the latest stamp in its group.
				unit.Stamp = Time.time;

				// A new unit is initialised from the server data when there is any, otherwise from
				// the buff ID. It is added to Table and the update list only after Begin.
				if(isFirstTime) //第一次加上特效
				{
					//初始化buff
                    if (_SData != null)
                    {                        
                        unit.Initial(_SData);
                    }
                    else
                    {
                        unit.Initial(_buffData.BuffID);
                    }

                    unit.Begin();
					dict.Add(id, unit);
                    mUpdateBuffList.Add(unit);
                }
                else if (_SData != null)
                {
                    // A refresh with server data passes it on to the existing unit; a local
                    // refresh changes only the fields set above.
                    unit.UpdateCmdData(_SData);
                }

            }
			else //未取得特效
			{
				DebugHelper.LogWarningFormat("找不到buff特效 {0}", _buffData.BuffID);
				return false;
			}
			
            bool _isTeammate = CharacterStatus.Instance.IsTeammate(_buffData.Rid);
			// Teammates' effects go on the player layer and everyone else's on the enemy layer,
			// set again on each open.
			unit.SetLayer(_isTeammate? LayerManager.PlayerLayerValue : LayerManager.EnemyLayerValue);
            UpdateEffectVisbled(dict, unit.Group);

            // A new buff raises Event_MineBuffChanged for the local player or
            // Event_RoleEffectChanged for others; a refresh raises Event_BuffResume for anyone.
            if(isFirstTime)
            {
				if(CharacterStatus.IsMe(_buffData.Rid))
				{                    
					Event_MineBuffChanged(_buffData.BuffID, _buffData.Who, true);
				}
				else
				{
					Event_RoleEffectChanged(_buffData);
				}
			}
			else
			{
				Event_BuffResume(_buffData);
			}

			return isFirstTime;
		}

		/// <summary>
		/// 關閉 buff 特效
		/// </summary>
		public void ClosePlayerEffect(SBuff _data)
		{
			int _playerID = _data.rid;
			int _senderID = _data.who;
			string _buffID = _data.id;
			ClosePlayerEffect(_playerID, _senderID, _buffID);
        }

        public void ClosePlayerEffect(int _playerID, int _senderID, string _buffID)
        {
            if (string.IsNullOrEmpty(_buffID))
            {
                return;
            }

            Dictionary<string, BuffEffectUnit> dict = null;
            if (!Table.TryGetValue(_playerID, out dict))
            {
                return;
            }

            //取得buff的key ID
            string id = string.Empty;
            if (!GetPlayerEffectIDFromBuff(_buffID, _senderID, out id))
            {
                return;
            }

            BuffEffectUnit unit = null; //取得實際buff
            //移除buff
            if (dict.TryGetValue(id, out unit))
            {
                // The despawn runs in the callback handed to End, so End decides when the unit
                // actually disappears.
                unit.End(
                    //停掉粒子特效動畫
                    (_unit) =>
                        {
                            _unit.Despawn();
                        }
                    );

                //移出表格
                dict.Remove(id);

                // This runs once the closing unit is out of the table, so the newest remaining unit
                // of its group becomes the visible one.
                UpdateEffectVisbled(dict, unit.Group);

                //移除更新
                mUpdateBuffList.Remove(unit);
                //清理
                unit = null;
            }

            // The change events fire even when no unit was found under the key, so listeners may
            // hear about a buff that was already gone.
            if (CharacterStatus.IsMe(_playerID))
            {
                Event_MineBuffChanged(_buffID, _senderID, false);
            }
            else
            {
                BuffData data = new BuffData();
                data.Rid = _playerID;
                data.Who = _senderID;
                data.BuffID = _buffID;
                data.IsOpen = false;
                data.Duration = 0f;

                Event_RoleEffectChanged(data);
            }
        }

        /// <summary>
        /// 將群組中其他buff隱藏只顯示剛進來的buff
        /// </summary>
        void UpdateEffectVisbled(Dictionary<string, BuffEffectUnit> _effectTable, int _group)
        {
            // Group 0 means no sharing, so all its units stay visible. Any other group shows just
            // one unit, the one with the latest Stamp.
            BuffEffectUnit[] effects = _effectTable.Values.Where(unit => { return unit.Group == _group; }).ToArray();
            if (effects.Length == 0) 
                return;

            //不隱藏
            if (_group == 0) 
            {
                for (int i = 0; i < effects.Length; ++i) 
                {
                    if (effects[i] != null) 
                        effects[i].IsVisibled = true;
                }
                return;
            }
                
            float stamp = 0;
            int index = 0;
            for (int i = 0; i < effects.Length; ++i)
            {
                if (effects[i] != null)
                {
                    effects[i].IsVisibled = false;
                    // The <= lets later entries win ties: stamps 3.0, 5.2 and 5.2 show the third
                    // unit.
                    if (stamp <= effects[i].Stamp)
                    {
                        //timestamp
                        stamp = effects[i].Stamp;
                        index = i;
                    }
                }

            }
            if (effects[index] != null) effects[index].IsVisibled = true;
        }

        /// <summary>
        /// Falls back to DEFAULT_BUFF when the buff has no table row or an empty effect name.
        /// </summary>
        private string GetEffect(string _buffID, int _who)
        {
            if(Data.Buff[_buffID] == null)
            {
                DebugHelper.LogErrorFormat("buff table內找不到 Buff {0}", _buffID);
                return DEFAULT_BUFF;
            }

            if (string.IsNullOrEmpty(Data.Buff[_buffID].獲得特效))
            {
                return DEFAULT_BUFF;
            }

            // Skin variants use the sender's first role and skin: with effect EF_X, role R1 and
            // skin 002, the name is EF_X_R1_002. Skin 001, an unset table flag or an unknown
            // sender gives the plain effect name.
            if (ClientData.Instance.GameRoom.RoleInfo.ContainsKey(_who))
            {
                GameRoleData _grData = ClientData.Instance.GameRoom.RoleInfo[_who];
                string _skinCol = _grData.SkinList[0];
                string _roleCol = _grData.RoleList[0];

                if (Data.Buff[_buffID].隨Skin更換效果 && _skinCol != "001")
                {
                    return Data.Buff[_buffID].獲得特效 + "_" + _roleCol + "_" + _skinCol;
                }
            }
            return Data.Buff[_buffID].獲得特效;
        }

        #endregion
    }

}
