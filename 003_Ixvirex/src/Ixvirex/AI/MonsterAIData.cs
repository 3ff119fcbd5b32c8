/*
 * Adapts a MonsterCore to the IBotData interface so bot code can treat monsters like characters.
 * Most properties read live from the core; RID is fixed at construction, and a RoleMove is always
 * created on the monster's root object. SP, MaxSP, Shield and MaxShield have private setters that
 * nothing here assigns, so they read 0. Respawn is passed through to the core.
 */
using Ixvirex.AI.Bots;
using Ixvirex.Role;
using UnityEngine;

namespace Ixvirex.AI
{
	public class MonsterAIData : IBotData
	{
		private MonsterCore mMonsterData;

		public MonsterAIData(MonsterCore _monsterData)
		{
			RID = _monsterData.RID;
			mMonsterData = _monsterData;
			MoveControl = new RoleMove();
			MoveControl.InitRoleMove(_monsterData.TargetGameObj(), false);
		}

		public int RID { get; private set; }
		public int Team { get { return mMonsterData.Team; } }
		public bool IsCharacterAI { get { return false; } }
		public bool IsAlive { get { return mMonsterData.IsAlive; } }
		public Animator Animator { get { return mMonsterData.Animator; } }
		public GameObject Root { get { return mMonsterData.MainTransform.gameObject; } }
		public Transform Head { get { return mMonsterData.HeadTransform; } }
		public Transform Body { get { return mMonsterData.BodyTransform; } }
		public Transform ShotPoint { get { return mMonsterData.ShootPoint; } }
		public ILockableTarget LockableTarget { get { return mMonsterData; } }
		public IUnitStatus BotStatus { get { return mMonsterData; } }
		/// <summary>
		/// Unlike CharacterAIData, HP and MaxHP are read without any scaling by 100.
		/// </summary>
		public float HP { get { return mMonsterData.CurrentHP; } }
		public float MaxHP { get { return mMonsterData.MaxHP; } }
		public float MagSpeed{get{return mMonsterData.MagSpeed;}}
		public Data_Monster MonsterTable { get { return mMonsterData.MonsterTable; } }
		public Data_Monster_Skill SkillTable { get { return mMonsterData.SkillTable; } }
		public RoleMove MoveControl { get; private set; }
		public CapsuleCollider Collider { get { return mMonsterData.Collider; } }
		/// <summary>
		/// Taken from the collider's height, whereas CharacterAIData reads a table value.
		/// </summary>
		public float AvatarHeight { get { return mMonsterData.Collider.height; } }
		public float SP { get; private set; }
		public float MaxSP { get; private set; }
		public float Shield { get; private set; }
		public float MaxShield { get; private set; }
		public void Respawn()
		{
			mMonsterData.Respawn();
		}
	}
}
