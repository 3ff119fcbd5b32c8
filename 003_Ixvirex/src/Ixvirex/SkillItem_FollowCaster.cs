/*
 * Keeps a skill item positioned on a character, either on _tTransform as assigned or on
 * targetrOper's right hand point. It hides the item once t, counted up each frame, passes remainT
 * seconds. Update does nothing until targetrOper is set, and it does not call the base Update.
 */
using UnityEngine;

namespace Ixvirex
{
	/// <summary>
	/// 跟隨裝填道具
	/// </summary>
	public class SkillItem_FollowCaster : SkillItemBase
	{
		public enum FollowType
		{
			Root = 0,

			RHand = 1
		}

		/// <summary>
		/// 跟隨類縣
		/// 0.玩家原點	
		/// 1右手	
		/// </summary>
		[SerializeField]
		private FollowType fType;

		/// <summary>
		/// 跟隨目標物件
		/// </summary>
		public CharacterOperator targetrOper;

		//跟隨目標Transform
		public Transform _tTransform;

		//保留時間
		public float remainT;
		public float t;

		protected override void Update()
		{
			if (targetrOper == null) return;
			//持續時間
			t += Time.deltaTime;
			if (t > remainT)
			{
				gameObject.SetActive(false);
				return;
			}
			switch (fType)
			{
				case FollowType.Root:
					break;
				case FollowType.RHand:
					_tTransform = targetrOper.RightHandPt;
					break;
			}
			transform.position = _tTransform.position;
		}
	}
}
