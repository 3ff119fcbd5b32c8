/*
 * Base for skill items that choose an attack target every frame. SearchTarget keeps the current
 * AttackTarget while it stays available, then tries the nearest mimic player carrying m_SearchTag,
 * then the nearest character. CalcNearestPlayerCom is a separate search over players only.
 * RetrieveKeepingData snapshots the skill name, remaining life and position for
 * IHasKeepingUnitDetail.
 */
using System.Linq;
using UnityEngine;

namespace Ixvirex
{
	public class SkillItem_SearchTarget : SkillItemBase, IHasKeepingUnitDetail
	{
		[SerializeField] private string m_SearchTag = "HitMask";

        /// <summary>
        /// No unit or player is bound to this item, so the interface gets null and 0.
        /// </summary>
        public string BiindingUnitID
        {
            get
            {
                return null;
            }
        }

        public int BiindingPlayerID
        {
            get
            {
                return 0;
            }
        }

        #region Override Func

        public override void SetData(int _userID, int _skItemID, string _skillID, float _lifeTime, Skillbase _linkSkill, int _weaponIndex, bool _isServerObject)
		{
			base.SetData(_userID, _skItemID, _skillID, _lifeTime, _linkSkill, _weaponIndex, _isServerObject);

			// Set after base.SetData, so it holds whatever the base setup assigns.
			mIsAttackItem = true;
		}

		protected override void Update() {
			base.Update();

			SearchTarget ();
		}

		#endregion

		public void SearchTarget()
		{
			ILockableTarget chara = null;

			// The current target is kept up to TargetProtectRange plus 偵測半徑: with 2 and 20 that is
			// 22, while the searches below pass 2 and 18.
			chara = CheckLockedTargetIsAvailable(AttackTarget, transform.position, TargetProtectRange + RawData.偵測半徑);
			if (chara != null)
			{
				SetAttackTarget(chara);
				return;
			}

			chara = CalcNearestEnemy(TargetProtectRange, RawData.偵測半徑 - TargetProtectRange, LockTargetType.MimicPlayer, m_SearchTag);
			if (chara != null)
			{
				SetAttackTarget(chara);
				return;
			}

			chara = CalcNearestEnemy(TargetProtectRange, RawData.偵測半徑 - TargetProtectRange, LockTargetType.Character);
			// Called even when chara is null, which clears the target when nothing qualifies.
			SetAttackTarget(chara);
		}
        
		public CharacterStatus.PlayerStatus CalcNearestPlayerCom(CharacterStatus.PlayerStatus _own_player, float _minDistance, float _maxDistance)
		{
			// Returns null when the owner or its network frame is missing.
			if (_own_player == null || _own_player.networkFrame == null)
				return null;

			CharacterStatus.PlayerStatus _last_player = AttackTarget as CharacterStatus.PlayerStatus;
			CharacterStatus.PlayerStatus _target = null;

			if (_last_player != null && _last_player.networkFrame != null)
			{
				var distance = Vector3.Distance(transform.position, _last_player.networkFrame.transform.position);

				// The previous target is kept only while its distance from this item lies within
				// [_minDistance, _maxDistance] and CanBeAttact allows it from the owner's
				// position.
				if (distance >= _minDistance && distance <= _maxDistance && _last_player.CanBeAttact(_own_player.transform.position))
				{
					_target = _last_player;
				}
			}

			if (_target == null)
			{
				foreach (var _other_player in CharacterStatus.Instance.Table.Values.Where(c => c.networkFrame != null).OrderByDescending(c => (c.networkFrame.transform.position - _own_player.transform.position).magnitude))
				{
					var distance = Vector3.Distance(transform.position, _other_player.transform.position);

					// This scan ignores _minDistance and _maxDistance and uses 偵測半徑 instead. It
					// takes the first player who is not the owner, is on another team and can be
					// attacked.
					if (_own_player != _other_player && _own_player.Status.Team != _other_player.Status.Team && distance <= RawData.偵測半徑 && _other_player.CanBeAttact(_own_player.transform.position))
					{
						_target = _other_player;
						break;
					}
				}
			}

			return _target;
		}

        public KeepingUnitDetail RetrieveKeepingData() {
            KeepingUnitDetail _data = new KeepingUnitDetail();
            _data.BindingSkillName = SkillID;
            _data.LiftTime = LifeTime;
            //技能位置
            _data.Pos = transform.position;
            //重生結束位置
            _data.TargetPos = null;
			// Only the skill name, life time and position are recorded; TargetPos and Scale stay
			// null.
			_data.Scale = null;
            return _data;
        }
    }
}
