/*
 * Picks the nearest valid enemy within 偵測半徑 as AttackTarget. It keeps the current target while
 * that target still passes TestTarget, unless mContinueSearchTarget forces a fresh search.
 */
using UnityEngine;

namespace Ixvirex
{
	public class SkillItem_SearchTarget : SkillItemBase
	{
		protected bool mContinueSearchTarget;

		protected virtual void SearchTarget()
		{
			//若非不尋找、已有鎖定目標且符合條件，則不尋找
			if (!mContinueSearchTarget && AttackTarget != null && TestTarget(AttackTarget))
				return;
			var dist = RawData.偵測半徑;
			var getTarget = default(ILockableTarget);
			foreach (var ply in MonoSingletonBase<CharacterStatus>.Instance.Table.Values)
			{
				if (!TestTarget(ply))
					continue;
				var playerDist = Vector3.Distance(ply.TargetBody().position, transform.position);
				// dist serves as the running bound, so the loop ends with the closest player that
				// passes the test, or null when none is in range.
				if (playerDist <= dist)
				{
					getTarget = ply;
					dist = playerDist;
				}
			}
			AttackTarget = getTarget;
		}

		protected virtual bool TestTarget(ILockableTarget _target)
		{
			if (_target.TargetBody() == null) return false;
			if (!_target.IsTargetAlive()) return false;
			//相同隊伍的不會被鎖定
			if (_target.GetTeam() == MonoSingletonBase<CharacterStatus>.Instance.GetPlayerTeam(UserID))
				return false;
			var distance = Vector3.Distance(_target.TargetBody().position, transform.position);
			if (distance > RawData.偵測半徑) return false;
			//確認Target與自己之間有無障礙物
			RaycastHit _hit;
			if (Physics.Linecast(transform.position, _target.TargetBody().position, out _hit, LayerManager.ObstacleLayer))
			{
				// An obstacle blocks the line only if it is some other object; hitting this item's
				// own collider does not count.
				if (_hit.collider.gameObject != gameObject) return false;
			}
			return true;
		}
	}
}
