/*
 * Builds, runs and tears down character skills for the local player and relays skill use from all
 * players. When the role data is ready, one skill list is built per role and stored both by model
 * name and in a flat list. The model currently in use picks which list the UI, cooldowns and
 * searches use, while Update ticks every list. Skill use goes through UseSkill or CreateSkillItem,
 * and shots either go through an RPC or run locally. Spawned skill items are stored by ID in
 * SkillItemCollect so that later shots and targeting can find them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ixvirex.UI.Game;

namespace Ixvirex
{
	/// <summary>
	/// 單次射擊資料
	/// </summary>
	public class SkillShotDetail
	{
		public int SkillItemID;
		public Vector3 Pos;
		public Vector3 Dir;
		public string SkillID;
		public int WeaponIndex;
		public int User = int.MinValue; //方便判斷是否已被填入
		
		public SkillShotDetail(int _user, int _skillItemID, Vector3 _pos, Vector3 _dir, string _skillID, int _weaponIndex)
		{
			User = _user;
			SkillItemID = _skillItemID;
			Pos = _pos;
			Dir = _dir;
			SkillID = _skillID;
			WeaponIndex = _weaponIndex;
		}
	}
	
	/// <summary>
	/// 技能管理
	/// </summary>
	public sealed class SkillManager : MonoSingletonBase<SkillManager>
	{
		public static event Action<SkillType> Event_MeUseSkill;
		public static event Action<int, string, SkillType, int> Event_SomebodyUseSkill;
		public static event Action<int, string, int[]> Event_UseSkillTarget;

		/// <summary>
		/// Null until the current model name has an entry, which includes the start, when mModelNow
		/// is empty; callers must check for null.
		/// </summary>
		public List<ISkill> MyBattleSkillList { get { return mAllBattleSkillDict.ContainsKey(mModelNow) ? mAllBattleSkillDict[mModelNow] : null; } }
		public Skillbase LinkAttackSkill { get; private set; }
		/// <summary>
		/// Counted down by Update and held at zero; only MeUseSkill sets it, and only with a
		/// positive block time.
		/// </summary>
		public float ActionBlockTimer { get; private set; }

		/// <summary>
		/// Reflection prefix joined with the SkillType enum name, so SkillType.HexagramHand
		/// resolves to the class "Ixvirex.Skill_HexagramHand".
		/// </summary>
		private const string SkillClassPrefix = "Ixvirex.Skill_";
		private string mModelNow = string.Empty;
		/// <summary>
		/// Both collections are rebuilt together in InitBattleSkillData and share the same list
		/// objects, so the name lookup and the flat list that Update walks stay in step.
		/// </summary>
		private Dictionary<string, List<ISkill>> mAllBattleSkillDict = new Dictionary<string, List<ISkill>>();
		private List<List<ISkill>> mAllBattleSkillList = new List<List<ISkill>>();
		public Dictionary<Skillbase, UISkillButton> SkillUIDict = new Dictionary<Skillbase, UISkillButton>();
		private Seeker mSeeker;
		/// <summary>
		/// Keyed by skill item ID and filled by CreateSingleSkillItem; SkillShoot and the targeting
		/// methods read it to find a spawned item.
		/// </summary>
		public Dictionary<int, SkillItemBase> SkillItemCollect = new Dictionary<int, SkillItemBase>();
		public List<ILockableTarget> LockItemList = new List<ILockableTarget>();
		
		private void Awake()
		{
			mInstance = this;
			InitEvents();
		}

		private void Start()
		{
			if (mSeeker == null)
				mSeeker = this.gameObject.AddComponent<Seeker>();
		}

		private void Update()
		{
			UpdateSkill();
			// The timer goes down by frame time but never below zero, so a 0.5 block time clears
			// after about half a second of frames.
			ActionBlockTimer = Mathf.Max(0, ActionBlockTimer - Time.deltaTime);
		}

		private void OnDestroy()
		{
			mInstance = null;
			CancelEvents();
		}

		/// 自己恢復 傳入 blockTime 來自己管自己，若無 blockTime 送進來的話，則由外面處理
		public void MeUseSkill(SkillType _skillType, float _blockTime)
		{
			// A zero or negative block time leaves the current timer as it is.
			if (_blockTime > 0f)
			{
				ActionBlockTimer = _blockTime;
			}
			if (Event_MeUseSkill != null)
				Event_MeUseSkill(_skillType);
		}

		/// <summary>
		/// 技能發射，分有射線、實彈
		/// </summary>
		public void UseSkill(UseSkillData _data)
		{
			// The event fires first for every caller, even when neither a matching skill nor a
			// skill class is found afterwards.
			var data = _data.SkillData;
			var type = (SkillType)data.技能群組;

			DebugHelper.LogFormat("Player {0} UseSkill {1} at {2}", _data.User, type, _data.Pos);
			if (Event_SomebodyUseSkill != null)
				Event_SomebodyUseSkill(_data.User, _data.SkillID, type, _data.SkItemID);
			
			// A matching local instance is preferred; otherwise a new effect object is built by
			// reflection with its parameterless constructor.
			var iSkillEffect = SearchSkill(_data);
			if (iSkillEffect != null)
			{
				iSkillEffect.PerformSkillEffect(_data);
			}
			else
			{
				// Type.GetType with a namespace-qualified name and no assembly name only looks in
				// the calling assembly and mscorlib.
				var skillClassName = SkillManager.SkillClassPrefix + type;
				var t = Type.GetType(skillClassName);
				if (t != null)
				{
					object obj = Activator.CreateInstance(t);
					ISkillEffect iSkillEffect_1 = (ISkillEffect)obj;
					iSkillEffect_1.PerformSkillEffect(_data);
				}
				else
				{
					LoggerBase<Norvebex>.ErrorFormat("UseSkill ISkillEffect 找不到的skillClassName : {0}", skillClassName);
				}
			}

			// Target events and buffs run whether or not an effect was performed.
			SkillTargetBuff(_data.User, _data.TargetRID, data);
		}

		private ISkillEffect SearchSkill(UseSkillData _data)
		{
			// Only the current model's list is searched, so another user's skill or a skill of
			// another role falls through to reflection.
			var list = this.MyBattleSkillList;
			if (list == null)
				return null;

			for (int i = 0; i < list.Count; i++)
			{
				// Both the user and the skill ID must match.
				if (list[i].User == _data.User && list[i].SData.SkillID.Equals(_data.SkillID))
					return (ISkillEffect)list[i];
			}
			return null;
		}
		
		/// <summary>
		/// Only the first skill with this ID in the current model's list gets the cooldown, and
		/// nothing happens when there is no list.
		/// </summary>
		public void SetSkillCD(string _skillID, float _cdTime)
		{
			if (MyBattleSkillList == null)
				return;

			for (int i = 0; i < MyBattleSkillList.Count; i++)
			{
				if (MyBattleSkillList[i].SData.SkillID == _skillID)
				{
					MyBattleSkillList[i].SetSkillCD(_cdTime);
					break;
				}
			}
		}

		/// 計算技能造成的傷害(有遞減之類的效果)
		/// return = 一、二、三階段傷害 (為支援槓桿硬幣才需處理 3個return)
		public float[] GetSkillDamage(int _user, IWeapon _weapon, string _skillID, bool _isDistanceDecay, float _hitDistance)
		{
			// Returns three values: the first two hold the damage and the third the demolish
			// damage. A null weapon gives all zeros.
			float[] ret = new float[3];
			if (_weapon == null)
				return ret;
			
			float damageRatio = 1;
			//計算遞減
			if (_isDistanceDecay)
			{
				// Decay starts only past the weapon's base range. For example, base range 10 and a
				// hit at 15 give a distance of 5.
				float _distance = _hitDistance - _weapon.WData.BaseRange;
				if (_distance > 0)
				{
					// With a decreasing range of 20 and a distance of 5, the ratio is (20 - 5) /
					// 20 = 0.75. Past the full decay range it holds at 0.001 instead of reaching
					// zero.
					damageRatio = Mathf.Clamp((_weapon.WData.DamageDecreasingRange - _distance) / _weapon.WData.DamageDecreasingRange, 0.001f, 1);
				}
			}
			float damageAdjusting = MonoSingletonBase<CharacterStatus>.Instance.GetDamageAdjusting(_user);
			float demolishAdjusting = MonoSingletonBase<CharacterStatus>.Instance.GetDemolishAdjusting(_user);

			//技能傷害加成
			var skillData = Data.CharacterSkill[_skillID];
			// A NaN bonus counts as 0, which makes the final damage zero.
			float _skillDamageAdjusting = float.IsNaN(skillData.傷害加成) ? 0 : skillData.傷害加成;
			// The death multiplier applies only when the caster is not alive, and it falls back to
			// 1 when the table value is NaN.
			float _modelDeadAdjusting = MonoSingletonBase<CharacterStatus>.Instance.IsPlayerAlive(_user) ? 1 :
				float.IsNaN(skillData.施放者死亡傷害加成) ? 1 : skillData.施放者死亡傷害加成;
			
			/// 隨buff人數計算，加在最上面
			/// 加觸發傷害
			if (!string.IsNullOrEmpty(skillData.判斷buff) && !float.IsNaN(skillData.隨buff人數傷害加成))
			{
				// Each buff stack after the first adds one more bonus step. With a bonus of 0.1,
				// three stacks and a base of 1, the result is 0.1 × 2 + 1 = 1.2. One or zero
				// stacks add nothing.
				_skillDamageAdjusting = skillData.隨buff人數傷害加成 * Mathf.Max(0, MonoSingletonBase<BuffManager>.Instance.GetBuffCount(_user, skillData.判斷buff) - 1) + _skillDamageAdjusting;
			}

			// The weapon damage is negated, so a hit comes out as a negative value. The two
			// results differ only in the damage or demolish adjusting factor.
			float damage = -_weapon.WData.Damage * _skillDamageAdjusting * _modelDeadAdjusting * damageRatio * damageAdjusting;
			float demolishDamage = -_weapon.WData.Damage * _skillDamageAdjusting * _modelDeadAdjusting * damageRatio * demolishAdjusting;

			ret[0] = ret[1] = damage; ret[2] = demolishDamage;

			return ret;
		}

		public void SetAttackSkill()
		{
			// The found skill came from SkillUIDict's keys, so the indexer lookup that follows has
			// a matching entry.
			var attackSkill = GetAttackSkill();
			if (attackSkill != null)
			{
				MonoSingletonBase<UIManager>.Instance.SkillUI.SetLinkSkill(SkillUIDict[attackSkill].UsingPic);
				LinkAttackSkill = attackSkill;
			}
			else
			{
				MonoSingletonBase<UIManager>.Instance.SkillUI.SetLinkSkill(null);
				LinkAttackSkill = null;
			}
		}

		public int GetAttackSkillOrder()
		{
			// -1 means no linked attack skill is usable right now. IndexOf also returns -1 when
			// the linked skill is not in the current model's list.
			if (LinkAttackSkill == null || LinkAttackSkill.CanUseSkill() == false)
				return -1;

			if (MyBattleSkillList == null)
				return -1;

			return MyBattleSkillList.IndexOf(LinkAttackSkill);
		}
		
		/// <summary>
		/// 取得使用、擊中、特殊效果的名字
		/// </summary>
		public string GetEffectFullName(int _user, Data_CharacterSkill _rawData, SkillEffectType _effectType = SkillEffectType.Use)
		{
			// A null row gives an empty name, and an empty effect field is returned without a skin
			// suffix.
			if (_rawData == null)
				return String.Empty;

			string effectName = String.Empty;
			switch (_effectType)
			{
				case SkillEffectType.Use:
					effectName = _rawData.使用效果;
					break;
				case SkillEffectType.Hit:
					effectName = _rawData.擊中效果;
					break;
				case SkillEffectType.Special:
					effectName = _rawData.特殊效果;
					break;
			}
			if (String.IsNullOrEmpty(effectName))
				return effectName;
			
			//如果必須要更換Skin名稱，例如圖檔名為「ani_icedog_001」和「ani_icedog_031」
			string skinFileName = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerModelSkin(_user);
			// The skin suffix is added only when the row asks for it and the skin is not "001".
			// For example, skin "031" turns "ani_icedog" into "ani_icedog_031".
			if (_rawData.隨Skin更換效果 && skinFileName != "001")
				skinFileName = "_" + skinFileName;
			else
				skinFileName = string.Empty;
			
			effectName = String.Format("{0}{1}", effectName, skinFileName);
			return effectName;
		}

		public void SeekPath(Vector3 _startPos, Vector3 _endPos, OnPathDelegate _callBack)
		{
			if (mSeeker == null)
			{
				DebugHelper.Log("seeker不存在");
				return;
			}

			// Without an active A* graph, the request is dropped without a callback.
			if (AstarPath.active == null)
				return;

			mSeeker.StartPath(_startPos, _endPos, _callBack);
		}

		public void SetSkillItemTarget_None(SkillItemBase _skItem, SkillType _type, SSkillTarget _data) //實行無位移效果
		{
			// Setting HP to zero is the whole handling of the no-movement case.
			_skItem.SetHP(0f);
		}

		public void SetSkillItemTarget_TargetRID(SkillItemBase _skItem, SkillType _type, SSkillTarget _data) // 瞄準目標技能
		{
			CharacterStatus.PlayerStatus _tPlayerStatus;
			ZoneBase _tZone;
			SkillItemBase _tSkillItem;
			// The lookup order is players, then zones, then recorded skill items. An ID found in
			// none of them leaves the item unchanged.
			if (MonoSingletonBase<CharacterStatus>.Instance.Table.TryGetValue(_data.targetRID, out _tPlayerStatus))
			{
				// 如果有目標為玩家，則追蹤該玩家為目標
				_skItem.AttackTarget = _tPlayerStatus;
				_skItem.AttachObject = null;
			}
			else if (ZoneManager.Instance.Table.TryGetValue(_data.targetRID, out _tZone))
			{
				// hitPosition is read as x, y, z, so it needs at least three elements.
				Vector3 _targetPos = new Vector3(_data.hitPosition[0], _data.hitPosition[1], _data.hitPosition[2]);
				_skItem.AttackTarget = null;
				_skItem.AttachObject = _tZone.ZoneOB;
				_skItem.transform.position = _targetPos;
			}
			else if (SkillItemCollect.TryGetValue(_data.targetRID, out _tSkillItem))
			{
				Vector3 _targetPos = new Vector3(_data.hitPosition[0], _data.hitPosition[1], _data.hitPosition[2]);
				// A skill item that can be locked onto is tracked as a target; any other item only
				// gets its GameObject attached.
				ILockableTarget _lockTarget = _tSkillItem as ILockableTarget;

				if (_lockTarget != null)
				{
					_skItem.AttackTarget = _lockTarget;
					_skItem.AttachObject = null;
				}
				else
				{
					_skItem.AttackTarget = null;
					_skItem.AttachObject = _tSkillItem.gameObject;
				}

				_skItem.transform.position = _targetPos;
			}
		}

		public void SetSkillItemTarget_Pos(SkillItemBase _skItem, SkillType _type, SSkillTarget _data) // 指定位置技能
		{
			// Unlike the target case, this uses SetPosition rather than writing the transform
			// directly, and it clears both the target and the attachment.
			Vector3 _targetPos = new Vector3(_data.hitPosition[0], _data.hitPosition[1], _data.hitPosition[2]);
			_skItem.SetPosition(_targetPos);
			_skItem.AttackTarget = null;
			_skItem.AttachObject = null;
		}

		/// <summary>
		/// 外觀技能效果，【技能發射可以直接用它改】
		/// </summary>
		public SpawnUnit CreateSimpleEffect(int _user, Vector3 _pos, Quaternion _rot, Data_CharacterSkill _data, Transform _father, SkillEffectType _effectType = SkillEffectType.Use, string _assetType = "effect/skill_effect")
		{
			// The parent may be null, and the use sound plays at the given position whether or not
			// the spawn succeeds.
			string effectName = GetEffectFullName(_user, _data, _effectType);
			var spawnEffect = SpawnManager.Instance.SpawnUnit(_assetType, effectName, _pos, _rot, _father);

			string _sound = _data.施放音效;
			AudioMixerManager.Instance.PlaySound(_pos, null, _sound, "sound/skill_sound", "sound");
			
			return spawnEffect;
		}
		
		//換角 改變技能
		private void ChangeRoleSkills(string _modelID)
		{
			LoggerBase<Dean>.Log("技能更換 : ", _modelID);
			// A repeated model name returns before the UI is rebuilt, so the buttons are built
			// once per actual change.
			if (_modelID == mModelNow)
				return;
			mModelNow = _modelID;
			CreateUI();
		}

		private Skillbase GetAttackSkill()
		{
			Skillbase ret = null;

			//依按鈕尋找有無連動槍皮的。用按鈕是因為會有第二個AttackSkill
			foreach (var skillUI in SkillUIDict)
			{
				// Only the first IsAttackLink button found is used; the search goes over the
				// button dictionary rather than the skill list.
				if (skillUI.Key.IsAttackLink)
				{
					ret = skillUI.Key;
					break;
				}
			}

			return ret;
		}
		
		private void SkillTargetBuff(int _user, int[] _targets, Data_CharacterSkill _data)
		{
			// Listeners get the target list in every mode, before the single-mode check.
			if (Event_UseSkillTarget != null)
				Event_UseSkillTarget(_user, _data.Id, _targets);

			// 這個極怪異special function 現只有單機模式才會用到
			if (GameLogic.IsSingleMode == false)
				return;

			// A null target array ends here, after the event has already fired with null.
			if (_targets == null)
				return;

			// The caster's team is read once and compared with each target's team.
			int user_team = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerTeam(_user);

			for (int i = 0, max = _targets.Length; i < max; ++i)
			{
				int target_rid = _targets[i];
				LoggerBase<Dean>.Log("Skill目標s : " + target_rid);

				// 自己
				if (_user == target_rid)
				{
					// The buff time from the table is multiplied by 0.001, so 3000 becomes 3.
					MonoSingletonBase<BuffManager>.Instance.SetPlayerBuff(target_rid, _user, _data.選定自己buff, _data.選定自己buff時間 * 0.001f);
				}
				else if (MonoSingletonBase<CharacterStatus>.Instance.Table.ContainsKey(target_rid))
				{
					// Targets missing from the player table, such as zones or skill items, get no
					// buff.
					int target_team = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerTeam(_targets[i]);
					if (user_team == target_team)
					{ // 隊友
						MonoSingletonBase<BuffManager>.Instance.SetPlayerBuff(target_rid, _user, _data.選定隊友buff, _data.選定隊友buff時間 * 0.001f);
					}
					else
					{ // 敵人
						MonoSingletonBase<BuffManager>.Instance.SetPlayerBuff(target_rid, _user, _data.選定敵人buff, _data.選定敵人buff時間 * 0.001f);
					}
				}
			}

			return;
		}

		private void UpdateSkill()
		{
			// No skill ticks until a model has been chosen, even though every model's list is
			// updated after that.
			if (string.IsNullOrEmpty(mModelNow))
				return;

			for (int i = 0; i < mAllBattleSkillList.Count; i++)
			{
				List<ISkill> _singleModelSkill = mAllBattleSkillList[i];
				for (int j = 0; j < _singleModelSkill.Count; j++)
				{
					_singleModelSkill[j].UpdateSkill();
				}
			}
		}

		private void ResetAllSkills()
		{
			// Resets every role's skills, not only the current model's.
			for (int i = 0; i < mAllBattleSkillList.Count; i++)
			{
				var singleModelSkill = mAllBattleSkillList[i];
				for (int j = 0; j < singleModelSkill.Count; j++)
				{
					singleModelSkill[j].ResetSkill();
				}
			}
		}
		
		private void CreateUI()
		{
			// The button build depends on the current model already having a skill list and on a
			// UI manager existing.
			if (!mAllBattleSkillDict.ContainsKey(mModelNow))
				return;

			if (MonoSingletonBase<UIManager>.Instance == null)
				return;

			MonoSingletonBase<UIManager>.Instance.SkillUI.CreateSkillButton();
		}

		/// 初始化各角色所裝備的技能
		private void InitBattleSkillData()
		{
			// Fresh collections drop any earlier build without releasing those skills.
			mAllBattleSkillDict = new Dictionary<string, List<ISkill>>();
			mAllBattleSkillList = new List<List<ISkill>>();
			GameRoleData _gameRoleData = ClientData.Instance.GameRoom.RoleInfo[GameNetwork.MyRid];

			for (int i = 0; i < _gameRoleData.RoleList.Count; i++)
			{
				// BattleSkillList is indexed in step with RoleList, so the skill list at position
				// i belongs to role i.
				var _allBattleSkillData = _gameRoleData.BattleSkillList;
				List<ISkill> _singleModelSkill = new List<ISkill>();

				// An empty BattleSkillList gives every role an empty skill list rather than
				// skipping the role.
				if (_allBattleSkillData.Count != 0)
				{
					//每個角色code，分別處理
					for (int j = 0; j < _allBattleSkillData[i].Count; j++)
					{
						//將每個角code的技能實體化
						ISkill _initSkill = InitSingleData(_allBattleSkillData[i][j]);

						if (_initSkill != null)
						{
							_singleModelSkill.Add(_initSkill);
							LoggerBase<Dean>.WarningFormat("角色{0}加入技能{1}", _gameRoleData.RoleList[i], _allBattleSkillData[i][j]);
						}
					}
				}

				// Dictionary.Add throws on a repeated role name.
				mAllBattleSkillDict.Add(_gameRoleData.RoleList[i], _singleModelSkill);
				mAllBattleSkillList.Add(_singleModelSkill);
			}

			CreateUI();
		}

		//初始化技能
		private ISkill InitSingleData(string _skillID)
		{
			// Null or empty IDs, rows that are not found and unknown classes all return null, and
			// the caller skips them.
			if (string.IsNullOrEmpty(_skillID))
				return null;

			ISkill tISkill = null;
			var data_skill = Data.CharacterSkill[_skillID];

			if (data_skill == null)
			{
				DebugHelper.LogErrorFormat("初始化技能失敗 技能ID:{0}", _skillID);
				return null;
			}
			
			var type = (SkillType)data_skill.技能群組;
			var skillClassName = SkillManager.SkillClassPrefix + type;
			// The class is found the same way as in UseSkill, but here it is built with the
			// extracted SkillData as its constructor argument.
			var t = Type.GetType(skillClassName);

			if (t != null)
			{
				// Activator picks the constructor that matches the SkillData argument.
				object obj = Activator.CreateInstance(t, ExtractData(data_skill));
				tISkill = (ISkill)obj;
			}
			else
			{
				LoggerBase<Norvebex>.ErrorFormat("找不到的skillClassName : {0}", skillClassName);
				return null;
			}

			return tISkill;
		}

		private SkillData ExtractData(Data_CharacterSkill _raw)
		{
			// Time fields are multiplied by 0.001, so a CD of 1500 becomes 1.5. CD and kill
			// reduction are held at zero or above. NaN damage ratio and height become 0, and
			// OffsetY is half of 召喚物1高度.
			var sData = new SkillData
			{
				SkillID = _raw.Id,
				IconName = _raw.ICON圖號,
				SType = (SkillType)_raw.技能群組,
				Level = _raw.等級,
				CDTime = Mathf.Max(0f, _raw.CD時間 * 0.001f),
				AliveTime = _raw.效果時間 * 0.001f,
				EffectGap = _raw.作用間隔 * 0.001f,

				//value
				DamageRatio = float.IsNaN(_raw.傷害加成) ? 0f : _raw.傷害加成,
				DetectRadius = _raw.偵測半徑,
				StartAngle = _raw.初始角度,
				Radius = _raw.影響半徑,
				Length = _raw.影響長度,
				FieldMax = _raw.數量上限,
				TargetMax = _raw.目標上限,
				Speed = _raw.移動速度,
				AngleSpeed = _raw.轉速,
				HPMax = _raw.招喚物HP,

				BuffId_1 = _raw.自身buff,
				BuffTime_1 = _raw.自身buff時間 * 0.001f,
				KillReduceCD = Mathf.Max(0f, _raw.冷卻減免 * 0.001f),
				OffsetY = float.IsNaN(_raw.召喚物1高度) ? 0f : _raw.召喚物1高度 * 0.5f,

				SelectBuff_Self = _raw.選定自己buff,
				SelectBuff_Ally = _raw.選定隊友buff,
				SelectBuff_Enemy = _raw.選定敵人buff,
			};
			
			return sData;
		}

		private void InitEvents()
		{
			// Every handler subscribed here is removed in CancelEvents, which OnDestroy calls.
			CharacterStatus.Event_RoleModelChanged += this.OnRoleChange;
			CharacterStatus.Event_RoleAliveChanged += this.OnRoleAliveChange;
			AttackManager.Event_Holding += this.OnAttackHolding;
			RoleController.Event_MyRoleDataReady += OnMyRoleDataReady;	
			DebugTestButtonPage.Event_ResetAllSkills += this.OnResetAllSkills;
		}

		private void CancelEvents()
		{
			CharacterStatus.Event_RoleModelChanged -= this.OnRoleChange;
			CharacterStatus.Event_RoleAliveChanged -= this.OnRoleAliveChange;
			AttackManager.Event_Holding -= this.OnAttackHolding;
			RoleController.Event_MyRoleDataReady -= OnMyRoleDataReady;	
			DebugTestButtonPage.Event_ResetAllSkills -= this.OnResetAllSkills;;

			// The manager's own static events are cleared, so all outside listeners are dropped on
			// destroy.
			Event_MeUseSkill = null;
			Event_SomebodyUseSkill = null;
			Event_UseSkillTarget = null;

			// Every role's skills are released, not only the current model's.
			for (int i = 0; i < mAllBattleSkillList.Count; i++)
			{
				List<ISkill> _singleModelSkill = mAllBattleSkillList[i];
				for (int j = 0; j < _singleModelSkill.Count; j++)
				{
					_singleModelSkill[j].ReleaseSkill();
				}
			}
		}

		private void OnMyRoleDataReady()
		{
			//所有選角場景結算完畢
			InitBattleSkillData();
		}

		private void OnRoleChange(int _playerID)
		{
			// Only a model change of the local player switches the skill set.
			if (MonoSingletonBase<CharacterStatus>.Instance == null || MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID != _playerID)
				return;

			string _modelIDName = MonoSingletonBase<CharacterStatus>.Instance.GetPlayerModelName(_playerID);

			if (string.IsNullOrEmpty(_modelIDName))
				return;

			ChangeRoleSkills(_modelIDName);
		}

		private void OnRoleAliveChange(int _playerID, CharacterStatus.PlayerStatus.AliveState _aliveState)
		{
			// Only players this client maintains reset on respawn, and the other alive states are
			// ignored.
			if (!GameLogic.IsMaintainByMine(_playerID)) 
				return;

			switch (_aliveState)
			{
				case CharacterStatus.PlayerStatus.AliveState.ALIVE:
					ResetAllSkills();
					break;
			}
		}

		#region Event Listener

		private void OnAttackHolding(bool _isHolding)
		{
			if (!_isHolding)
				return;

			// Holding attack triggers the linked skill, if there is one, each time the event
			// reports holding.
			if (LinkAttackSkill != null)
				LinkAttackSkill.TriggerSkill();
		}

		private void OnResetAllSkills()
		{
			// This reset exists for the debug button and is ignored in online games.
			if (ClientData.Instance.GameRoom.NetworkType == ClientType.OnlineGame)
				return;
			
			ResetAllSkills();
		}
		
		public void SyncSkillItemInfo(string _data)
		{
			// The JSON is an array of objects with the keys U, IID, KID, T, WI, Pt, Rt and SO.
			System.Collections.ArrayList _arrayList = Tools.ToArrayList(MiniJSON.Decode(_data));

			foreach (object _item in _arrayList)
			{
				System.Collections.Hashtable _hash = Tools.ToHashtable(_item);
				int _user = Tools.ToInt32(_hash["U"]);
				int _skillItemID = Tools.ToInt32(_hash["IID"]);
				string _skillID = Tools.ToString(_hash["KID"]);
				float _lifeTime = Tools.ToSingle(_hash["T"]);
				int _weaponIndex = Tools.ToInt32(_hash["WI"]);
				Vector3 _pos = Tools.ToVector3(_hash["Pt"]);
				Quaternion _rot = Tools.ToQuaternion(_hash["Rt"]);
				bool _isServerObject = Tools.ToBoolean(_hash["SO"]);
				var _data_CharacterSkill = Data.CharacterSkill[_skillID];

				// Items whose ID is already recorded are skipped inside CreateSkillItem.
				CreateSkillItem(_user, _skillItemID, _pos, _rot, _data_CharacterSkill, _weaponIndex, _isServerObject, _lifeTime);
			}
		}

		public SkillItemBase CreateSkillItem(
			int _user, int _skItemID, Vector3 _pos, Quaternion _rot, Data_CharacterSkill _data, int _weaponIndex, bool _isServerObject, float _lifeTime = 0f
		)
		{
			// A repeated item ID returns null before anything is spawned or played.
			if (MonoSingletonBase<SkillManager>.Instance.SkillItemCollect.ContainsKey(_skItemID))
				return null;

			SkillItemBase skItem = null;

			if (_data.技能群組 == (int)SkillType.HexagramHand)
			{
				//因為八卦技能需同時創出多個道具(八卦炮)
				//八卦技能一定要有複數目標上限，所以依複數目標上限的數量產生當下多個SkillItem
				float _radSeparate = 12.5f;
				// This spreads the items evenly around the original heading. With 目標上限 at 3, the
				// offset is 2 × -0.5 × 12.5 = -12.5, which gives yaw angles of -12.5, 0 and 12.5.
				float offsetRad = (_data.目標上限- 1) * - 0.5f * _radSeparate;
				// All copies share one item ID and are not recorded, so SkillShoot cannot find
				// them by ID, and this branch returns null.
				for (int i = 0; i < _data.目標上限; i++)
				{
					//射出角度(分佈看TD和v2表)
					Quaternion _halfRot = Quaternion.Euler(new Vector3(0, i * _radSeparate + offsetRad, 0)) * _rot;
					//產生拉炮管(HexagramHand)
					CreateSingleSkillItem(_user, _skItemID, _pos, _halfRot, _data, _weaponIndex, _isServerObject, _lifeTime, false);
				}
			}
			else
			{
				// Only this branch returns the spawned item, and only this branch records it.
				skItem = CreateSingleSkillItem(_user, _skItemID, _pos, _rot, _data, _weaponIndex, _isServerObject, _lifeTime);
			}

			//產生上面判斷後的 HexagramHand 或被丟到 SingleSkillItem 的技能
			string _sound = _data.施放音效;
			// The cast sound plays once per call, even when several items are spawned.
			AudioMixerManager.Instance.PlaySound(_pos, null, _sound, "sound/skill_sound", "sound");

			return skItem;
		}

		public SpawnUnit ImmediateAttack(
			int _user, int _skillItemID, string _skillID, Vector3 _pos, Quaternion _rot, Data_CharacterSkill _data, ShootType _shootType, int _weaponIndex, string _assetType = "effect/gun_effect")
		{
			// Every client shows the use effect.
			var spawnEffect = CreateSimpleEffect(_user, _pos, _rot, _data, null, SkillEffectType.Use, _assetType);
			// Only the maintaining client or an AI user sends the shot, so the damage path runs
			// from a single sender.
			if (GameLogic.IsMaintainByMine(_user) || GameLogic.IsAI(_user))
			{
				SendSkillShoot(_user, _skillItemID, _pos, _rot * Vector3.forward, _skillID, _shootType, _weaponIndex);
			}

			return spawnEffect;
		}

		public void CreateSkillExtension(int _user, Vector3 _pos, Quaternion _rot, string _effect, int _wpIndex, string _skillID, SkillType _skillType, int _skItemID)
		{
			// The cast to SkillExtension gives null if the spawned unit is of another type.
			SkillExtension skillExtension = SpawnManager.Instance.SpawnUnit("effect/skill_effect", "SkillExtension", _pos, _rot) as SkillExtension;
			skillExtension.InitData(_user, _effect, _wpIndex, _skillID, _skillType, _skItemID);
		}

		public void AddLockItem(ILockableTarget _lockItem)
		{
			// The checks keep each target in the list only once.
			if (!LockItemList.Contains(_lockItem)) // if non-exist, add.
				LockItemList.Add(_lockItem);
		}

		public void RemoveLockItem(ILockableTarget _lockItem)
		{
			if (LockItemList.Contains(_lockItem)) // exist, remove.
				LockItemList.Remove(_lockItem);
		}

		public void SendSkillShoot(int _user, int _skillItemID, Vector3 _pos, Vector3 _dir, string _skillID, ShootType _shootType, int _weaponIndex)
		{
			// The direction is normalized before it is sent or used.
			_dir = _dir.normalized;

			// Online, the RPC goes to all clients, each of which runs the shot. Offline,
			// SkillShoot is called directly with the weapon index.
			if (ClientData.Instance.GameRoom.NetworkType == ClientType.OnlineGame)
			{
				GameNetwork.RPC("RPC_SkillShoot", GSRPCMode.All, _user, _skillItemID, _skillID, _pos, _dir, (byte)_shootType);
			}
			else
			{
				MonoSingletonBase<SkillManager>.Instance.SkillShoot(_user, _skillItemID, _skillID, _pos, _dir, _shootType, _weaponIndex);
			}
		}

		/// <summary>
		/// 各技能開火動作
		/// </summary>
		public void SkillShoot(int _user, int _skillItemID, string _skillID, Vector3 _pos, Vector3 _dir, ShootType _shootType, int _weaponIndex = 0)
		{
			SkillShotDetail _result = new SkillShotDetail(_user, _skillItemID, _pos, _dir, _skillID, _weaponIndex);
			// The skill row is looked up by ID, and the fire sound at the end plays for every
			// shoot type, including the default.
			Data_CharacterSkill _skillData = Data.CharacterSkill[_result.SkillID];

			switch (_shootType)
			{
				case ShootType.Ray:
					//--------------------------------------------Ray--------------------------------------------
					bool _bIsDecay = _skillData.是否隨武器傷害遞減;
					// Ray damage is worked out before the item is looked up, so the hits count
					// even when no recorded item exists for this ID.
					Ray _ray = new Ray(_result.Pos, _result.Dir);
					csRayHitResult[] _rayHitResult = MonoSingletonBase<AttackManager>.Instance.CalculateDamage_Ray(_result.User, _result.WeaponIndex, _result.SkillID, DamageSource.Skill, new Ray[] { _ray }, _bIsDecay);

					//建立技能實體
					SkillItemBase temp_SItem;
					// The item only shows the shot; an unrecorded ID skips the visuals.
					if (SkillItemCollect.TryGetValue(_result.SkillItemID, out temp_SItem))
					{
						temp_SItem.Shot(_result, _ray, _rayHitResult);
					}

					break;
				case ShootType.EntityBullet:
				case ShootType.EntityBullet_Gravity:
					//--------------------------------------------實彈(重力)--------------------------------------------
					SkillItemBase temp_SItem2;
					if (SkillItemCollect.TryGetValue(_result.SkillItemID, out temp_SItem2))
					{
						// Bullets need a recorded item that returns a bullet; otherwise nothing is
						// fired.
						EntityBulletUnit entityBullet = temp_SItem2.Shot(_result);

						if (entityBullet != null)
						{
							//武器資料須自行帶入
							WeaponData eData = new WeaponData()
							{
								ID = _skillID,
								EntityBulletLifeTime = _skillData.影響長度 / _skillData.移動速度,
								HitRadius = _skillData.影響半徑,
								EntityBulletRadius = _skillData.實彈半徑,
								EntityBulletSpeed = _skillData.移動速度,
								ExplosionEffectName = _skillData.擊中效果
							};
							// The bullet's lifetime is 影響長度 divided by 移動速度, so 20 and 10 give 2.
							var _bulletInfo = new BulletInfo(_user, 0);

							entityBullet.SetParam(_bulletInfo, eData, _weaponIndex, DamageSource.Skill);

							// The plain bullet gets 0 gravity, while the gravity variant uses 9.8.
							if (_shootType == ShootType.EntityBullet)
							{
								entityBullet.SetBehaviour(_result.Dir, 0);
							}
							else
							{
								entityBullet.SetBehaviour(_result.Dir, 9.8f);
							}
						}
					}

					break;
				case ShootType.Explosion_Sphere:
					//--------------------------------------------直接爆炸球--------------------------------------------
					MonoSingletonBase<AttackManager>.Instance.CalculateDamage_Sphere(_result.User, _result.WeaponIndex, _result.SkillID, DamageSource.Skill, _result.Pos, _result.Dir, _skillData.影響半徑, -1f);
					break;
				case ShootType.Explosion_Capsule_Horizontal:
				case ShootType.Explosion_Capsule_Vertical:
					//--------------------------------------------直接爆炸圓柱--------------------------------------------
					MonoSingletonBase<AttackManager>.Instance.CalculateDamage_Capsule(_result.User, _result.WeaponIndex, _result.SkillID, DamageSource.Skill, _result.Pos, _result.Dir, _skillData.影響長度, _skillData.影響半徑);
					break;
				case ShootType.Explosion_HalfSphere:
					//--------------------------------------------直接爆炸半圓球--------------------------------------------
					MonoSingletonBase<AttackManager>.Instance.CalculateDamage_Sphere(_result.User, _result.WeaponIndex, _result.SkillID, DamageSource.Skill, _result.Pos, _result.Dir, _skillData.影響半徑, 0f);
					break;
				case ShootType.SpecialSelectTarget:
					//--------------------------------------------指定對象技能 直接爆炸區域內 帶入特殊計算--------------------------------------------
					MonoSingletonBase<AttackManager>.Instance.CalculateDamage_SpecialSelectRole(_result.User, _result.WeaponIndex, _result.SkillID, DamageSource.Skill, _result.Pos, _result.Dir, _skillData.影響半徑, _skillData.判斷buff);
					break;
				default:
					DebugHelper.LogError("沒有對應的SkillShoot處理");
					break;
			}

			//開火音效
			AudioMixerManager.Instance.PlaySound(_pos, null, _skillData.開火音效, "sound/skill_sound", "sound");

		}

		//產SkillItem (發射道具)
		private SkillItemBase CreateSingleSkillItem(int _user, int _skItemID,
			Vector3 _pos, Quaternion _rot, Data_CharacterSkill _rawData, int _weaponIndex, bool _isServerObject, float _lifeTime, bool _isRecord = true)
		{
			// The effect name comes from the row's use effect, with the skin suffix added.
			string effectName = GetEffectFullName(_user, _rawData);
			SkillItemBase skItem = null;

			//統一產生SkillItem
			skItem = SpawnManager.Instance.SpawnUnit("effect/skill_effect", effectName, _pos, _rot) as SkillItemBase;
			// The owning Skillbase is found only for the local player, so cooldown links exist
			// only for local skills.
			Skillbase skill = null;

			// 區分所有權，用來計算cd用
			if (_user == MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID)
			{
				for (int i = 0; i < this.MyBattleSkillList.Count; i++)
				{
					if (this.MyBattleSkillList[i].SData.SkillID == _rawData.Id)
					{
						skill = (Skillbase)this.MyBattleSkillList[i];
						break;
					}
				}
			}

			if (skItem != null)
			{
				// Unrecorded items, such as the HexagramHand copies, still get their data set but
				// stay out of SkillItemCollect.
				if (_isRecord)
				{
					MonoSingletonBase<SkillManager>.Instance.SkillItemCollect.Add(_skItemID, skItem);
				}

				// A failed spawn or a failed cast leaves skItem null, so nothing is recorded and
				// no data is set.
				skItem.SetData(_user, _skItemID, _rawData.Id, _lifeTime, skill, _weaponIndex, _isServerObject);
			}

			return skItem;
		}

		#endregion
	}
}
