/*
 * Adapts a character's CharacterStatus.PlayerStatus to the IBotData interface used by the bot
 * code. Most properties read live through to the player status, so they follow its changes; RID
 * and the character table row are fixed at construction. A RoleMove is created only for players
 * that are not IsMine, otherwise MoveControl stays null.
 */
using Ixvirex.AI.Bots;
using Ixvirex.Role;
using UnityEngine;

namespace Ixvirex.AI
{
	public class CharacterAIData : IBotData
	{
		private CharacterStatus.PlayerStatus mPlayerData;
		private Data_Character mTable;

		public CharacterAIData(CharacterStatus.PlayerStatus _playerData)
		{
			RID = _playerData.PlayerID;
			mPlayerData = _playerData;
			mTable = Data.Character[_playerData.CharacterID];
			if(!_playerData.IsMine)
			{
				MoveControl = new RoleMove();
				MoveControl.InitRoleMove(mPlayerData.TargetGameObj(), false);
			}
		}

		public int RID { get; private set; }
		public int Team { get { return mPlayerData.Team; } }
		public bool IsCharacterAI { get { return true; } }
		public bool IsAlive { get { return mPlayerData.IsAlive; } }
		/// <summary>
		/// Blood and Stamina are scaled by 100, so Blood 0.8 reads as 80; TimeRevertHelper
		/// multiplies back by 0.01.
		/// </summary>
		public float HP { get { return mPlayerData.Blood * 100; } }
		public float SP { get { return mPlayerData.Stamina * 100; } }
		public float MaxHP { get { return mPlayerData.GetMaxEnergy(0) * 100; } }
		public float MaxSP { get { return mPlayerData.GetMaxEnergy(1) * 100; } }
		public float MagSpeed{get{return mPlayerData.Buff.GetParam(CharacterStatus.ParamType.Speed);}}
		public RoleMove MoveControl { get; private set; }
		public CapsuleCollider Collider { get; set; }
		public GameObject Root { get { return mPlayerData.TargetGameObj(); } }
		public Transform Body { get { return mPlayerData.TargetBody(); } }
		public Transform Head { get { return mPlayerData.TargetHead(); } }
		public Transform ShotPoint { get { return mPlayerData.WeaponOper.GetUsingShootPoint(); } }
		public float AvatarHeight { get { return mTable.站立時膠囊高度; } }
		public IUnitStatus BotStatus { get { return mPlayerData; } }
		public ILockableTarget LockableTarget { get { return mPlayerData; } }

		/// <summary>
		/// Works through CharacterStatus.Instance by RID rather than on mPlayerData directly,
		/// filling HP and SP before setting the ALIVE state and applying the buff.
		/// </summary>
		public void Respawn()
		{
			CharacterStatus statusMain = CharacterStatus.Instance;
			statusMain.SetPlayerHpToMax(RID);
			statusMain.SetPlayerSPToMax(RID);
			statusMain.SetAliveState(RID, CharacterStatus.PlayerStatus.AliveState.ALIVE);
			BotManager.SetBuff(RID, "55006", 4);
		}
	}
}
