/*
 * Rewinds the local player along their recent path. While the skill updates, it raises a static
 * event every 0.5, and each subscribed instance snapshots the player's HP, SP, position and
 * rotation into bounded lists. When SkillManager reports this skill used by a player this client
 * maintains, a coroutine freezes the player, restores the oldest energy record in single mode, and
 * lerps the body back through the stored positions. ReleaseSkill removes the three event
 * subscriptions made in the constructor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Ixvirex
{
	public class Skill_TimeRevert : Skillbase
	{
		public class csTransRecord
		{
			public Vector3 Pos;
			public Quaternion Rot;
			
			public csTransRecord(Vector3 _pos, Quaternion _rot)
			{
				Pos = _pos;
				Rot = _rot;
			}
		}
		
		/// <summary>
		/// HP and SP are read as energy types 0 and 1.
		/// </summary>
		public class csEnergyRecord
		{
			public float HP;
			public float SP;
			
			public csEnergyRecord(float _hp, float _sp)
			{
				HP = _hp;
				SP = _sp;
			}
		}
		
		/// <summary>
		/// The skill counts as usable from this time: first construction, then every time this
		/// client's player becomes ALIVE.
		/// </summary>
		private float mInitTime;
		private float mRecordingTime;
		/// <summary>
		/// With mReverseTime at 4, the lists keep (int)(4 / 0.5) = 8 entries.
		/// </summary>
		private float mRecordingGap = 0.5f;
		/// <summary>
		/// Length of the kept history, and also the cap on total rewind time in TimeRevert_co.
		/// </summary>
		private float mReverseTime = 4;
		private List<csEnergyRecord> mEnergyRecordList = new List<csEnergyRecord>();
		private List<csTransRecord> mTransRecordList = new List<csTransRecord>();
		
		
		public Skill_TimeRevert() { }
		public Skill_TimeRevert(SkillData _data) : base(_data)
		{
			mInitTime = Time.time;
			mUseTrans = CharacterStatus.Instance.GetPlayerOperator(mUser).EffectPt.Root;
			
			// The event is static, so each subscribed instance records on every tick raised by any
			// instance.
			Event_TimeRecord += OnTimeRecord;
			SkillManager.Event_SomebodyUseSkill += OnTimeRevert;
			CharacterStatus.Event_RoleAliveChanged += OnRoleAliveChange;
		}
		
		public static event System.Action<int> Event_TimeRecord;
		
		protected override void UseSkill()
		{
			base.UseSkill();
			
			SendUseSkill(mUseTrans.position, Quaternion.LookRotation(mUseTrans.forward), null);
		}
		
		public override bool CanUseSkill()
		{
			if(base.CanUseSkill() == false)
				return false;
			
			// Use is blocked until 4.5 after mInitTime, which gives the history time to fill its 8
			// slots.
			if(Time.time - mInitTime < mReverseTime + 0.5f)
				return false;
			
			return true;
		}
		
		public override void UpdateSkill()
		{
			base.UpdateSkill();
			
			if(Time.time - mRecordingTime >= mRecordingGap)
			{
				Recording();
			}
		}
		
		public override void ReleaseSkill()
		{
			base.ReleaseSkill();
			
			Event_TimeRecord -= OnTimeRecord;
			SkillManager.Event_SomebodyUseSkill -= OnTimeRevert;
			CharacterStatus.Event_RoleAliveChanged -= OnRoleAliveChange;
		}

		public override void PerformSkillEffect(UseSkillData _data)
		{
			CharacterOperator chOperator = CharacterStatus.Instance.GetPlayerOperator(_data.User);
			Transform optionPt = (chOperator == null) ? null : chOperator.EffectPt.Root;
			
			SkillManager.Instance.CreateSimpleEffect(
				_data.User,
				_data.Pos, _data.Rot,
				_data.SkillData,
				optionPt,
				SkillEffectType.Use,
				"effect/skill_effect"
			);
		}
		
		
		
		//**************************************
		// Private
		//**************************************
		private void Recording()
		{
			if(Event_TimeRecord != null)
			{
				Event_TimeRecord((int)(mReverseTime / mRecordingGap));
			}
			
			mRecordingTime = Time.time;
		}
		
		private void OnTimeRecord(int _keepNumber)
		{
			if( (CharacterStatus.Instance == null) ||
				(CharacterStatus.Instance.Table[CharacterStatus.Instance.MinePlayerID] == null) )
				return;
			
			float nowHp = CharacterStatus.Instance.GetPlayerEnergy(CharacterStatus.Instance.MinePlayerID, 0, false);
			float nowSp = CharacterStatus.Instance.GetPlayerEnergy(CharacterStatus.Instance.MinePlayerID, 1, false);
			mEnergyRecordList.Add(new csEnergyRecord(nowHp, nowSp));
			
			GameObject obj = CharacterStatus.Instance.GetPlayerObj(CharacterStatus.Instance.MinePlayerID);
			mTransRecordList.Add(new csTransRecord(obj.transform.position, obj.transform.rotation));
			
			// New entries go on the end and the first one is removed once the count passes
			// _keepNumber, so index 0 is always the oldest snapshot.
			if(mEnergyRecordList.Count > _keepNumber)
				mEnergyRecordList.RemoveAt(0);
			if(mTransRecordList.Count > _keepNumber)
				mTransRecordList.RemoveAt(0);
		}
		
		private void OnTimeRevert(int _user, string _skillID, SkillType _type, int _skItemID)
		{
			// The handler acts only when the skill ID matches and this client maintains the user;
			// the coroutine runs on SkillManager's instance.
			if(GameLogic.IsMaintainByMine(_user) && (_skillID == SData.SkillID))
			{
				SkillManager.Instance.StartCoroutine(TimeRevert_co());
			}
		}
		
		private void OnRoleAliveChange(int _playerID, CharacterStatus.PlayerStatus.AliveState _aliveStatus)
		{
			if(!GameLogic.IsMaintainByMine(_playerID))
				return;
			
			// 允許重生後才使用時光回溯
			if(_aliveStatus == CharacterStatus.PlayerStatus.AliveState.ALIVE)
			{
				mInitTime = Time.time;
			}
		}
		
		private IEnumerator TimeRevert_co()
		{
			// 這邊同時也順便阻止玩家的move動作
			CharacterStatus.Instance.SetPlayerFreeze(CharacterStatus.Instance.MinePlayerID, true);
			
			// revertEnergy is set only in single mode with at least one record, to the oldest
			// entry; otherwise HP and SP are left unchanged.
			csEnergyRecord revertEnergy = null;
			Vector3 revertPos = Vector3.zero;
			Quaternion revertRot = Quaternion.identity;
			float duringTime = 0;
			
			// 拿最遠的那筆Record
			if(mEnergyRecordList.Count > 0)
				revertEnergy = (GameLogic.IsSingleMode)? mEnergyRecordList[0] : null;
			GameObject myObj = CharacterStatus.Instance.GetPlayerObj(CharacterStatus.Instance.MinePlayerID);
			// The copy keeps snapshots added while the coroutine yields out of the list being
			// walked.
			List<csTransRecord> revertData = new List<csTransRecord>(mTransRecordList);
			
			// 血量要先恢復，以免被攻擊中斷
			if(CharacterStatus.Instance.IsMineAlive())
			if(revertEnergy != null)
			{
				CharacterStatus.Instance.SetPlayerHP(CharacterStatus.Instance.MinePlayerID, revertEnergy.HP);
				CharacterStatus.Instance.SetPlayerSP(CharacterStatus.Instance.MinePlayerID, revertEnergy.SP);
			}
			
			// 如果現在的位置和要回復的位置不同，就開始做復歸動作
			for(int i = revertData.Count - 1; i > 0; i--)
			{
				// Records are visited newest first, and each target is approached until it is
				// within 0.5 units.
				revertPos = revertData[i].Pos;
				revertRot = revertData[i].Rot;
				
				while(Vector3.Distance(myObj.transform.position, revertPos) > 0.5f)
				{
					if(CharacterStatus.Instance.IsMineAlive() == false)
						break;
					
					// duringTime adds up across all records, so the whole rewind stops after 4 of
					// frame time; death also ends it.
					if(duringTime >= mReverseTime)
						break;
					// Each frame covers 15% of the remaining gap: a gap of 2 units shrinks to 1.7,
					// so the motion slows near each target.
					myObj.transform.position = Vector3.Lerp(myObj.transform.position, revertPos, 0.15f);
					myObj.transform.rotation = Quaternion.Lerp(myObj.transform.rotation, revertRot, 0.15f);
					duringTime += Time.deltaTime;
					
					yield return null;
				}
			}
			
			// The player is unfrozen however the walk ended.
			CharacterStatus.Instance.SetPlayerFreeze(CharacterStatus.Instance.MinePlayerID, false);
		}
		
	}
}
