/*
 * Exposes the attachment points, renderers, LOD group, ragdoll and timing values set on a
 * character prefab in the inspector, and applies display changes to them. The nested serializable
 * classes only group those references, and the public properties read through them. The body and
 * hand points yield null when their whole group is missing. A target effect object can be attached
 * to the chest point and is then shown or hidden along with the renderers. An animation-end string
 * is passed on to whichever handler is stored in AnimationEventFunc.
 */
using UnityEngine;

namespace Ixvirex
{
	public class CharacterOperator : MonoBehaviour
	{
		/// <summary>
		/// Each body point reads null instead of throwing when the whole group is unassigned, but
		/// an assigned group can still hold null entries.
		/// </summary>
		public Transform RoleLookPt { get { return mBodyPt == null ? null : mBodyPt.RoleLookPt; } }
		public Transform RoleBodyPt { get { return mBodyPt == null ? null : mBodyPt.RoleBodyPt; } }
		public Transform RoleHeadPt { get { return mBodyPt == null ? null : mBodyPt.RoleHeadPt; } }
		public Transform RoleChestPt { get { return mBodyPt == null ? null : mBodyPt.RoleChestPt; } }
		public Transform Title { get { return mBodyPt == null ? null : mBodyPt.Title; } }

		public Transform RightHandPt { get { return mWeaponPt == null ? null : mWeaponPt.RightHandPt; } }
		public Transform LeftHandPt { get { return mWeaponPt == null ? null : mWeaponPt.LeftHandPt; } }

		public EffectPtData EffectPt { get { return mEffectPt; } }

		public AdditionAimPoint AddAimPoint { get { return mAdditionAimPoint; } }

		public ActionData ActData { get { return mActData; } }

		public CharacterRagDoll RagDollPt { get { return mRagDollPt; } }

		public Renderer[] RendererList { get { return mRendererList; } }

		public LODGroup LoD { get { return mLoD; } }

		[SerializeField]
		private BodyPtData mBodyPt;
		[System.Serializable]
		public class BodyPtData
		{
			public Transform RoleLookPt;
			public Transform RoleBodyPt;
			public Transform RoleHeadPt;
			public Transform RoleChestPt;
			public Transform Title;
		}

		[SerializeField]
		private WeaponPtData mWeaponPt;
		[System.Serializable]
		public class WeaponPtData
		{
			public Transform RightHandPt;
			public Transform LeftHandPt;
		}

		[SerializeField]
		private EffectPtData mEffectPt;
		[System.Serializable]
		public class EffectPtData
		{
			public Transform Root;
			public Transform Chest;
			public Transform Head;
			public Transform EffectLight01;
		}

		[SerializeField]
		private AdditionAimPoint mAdditionAimPoint;
		[System.Serializable]
		public class AdditionAimPoint
		{
			public Transform StandHead;
			public Transform CrouchLeft;
			public Transform CrouchRight;
			public Transform AgainstLeft;
			public Transform AgainstRight;
		}

		[SerializeField]
		private ActionData mActData;
		[System.Serializable]
		public class ActionData
		{
			/// <summary>
			/// AttackTime and ReloadTime start at 1 and ThrowOffset at 0 until the inspector sets
			/// them.
			/// </summary>
			public float ThrowOffset;
			public float AttackTime = 1f;
			public float ReloadTime = 1f;
		}

		[SerializeField]
		private CharacterRagDoll mRagDollPt;

		public delegate void AnimationEventTiming(string _ani);
		/// <summary>
		/// Holds the handler for animation-end strings; plain assignment replaces any earlier
		/// handler, and Clear drops it.
		/// </summary>
		public AnimationEventTiming AnimationEventFunc;

		[SerializeField]
		private Renderer[] mRendererList;

		[SerializeField]
		private LODGroup mLoD;

		private GameObject mTargetEffect;

		public void SetParentAndPosition(Transform _parent)
		{
			transform.parent = _parent;
			// The character snaps onto the parent's origin and orientation before the look point
			// is moved, so the look point is still at its place under the character when it
			// leaves.
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			// Setting parent keeps the world position, so the look point stays where the character
			// put it but sits directly under _parent, and later movement of the character no
			// longer carries it. This needs mBodyPt and its RoleLookPt assigned.
			mBodyPt.RoleLookPt.parent = _parent;
		}

		public void SetTargetEffectVisible(bool _visible)
		{
			if (mTargetEffect != null)
			{
				mTargetEffect.SetActive(_visible);
			}
		}
		public void SetTargetEffect(GameObject _targetEffect)
		{
			mTargetEffect = _targetEffect;
			// When mBodyPt is null, RoleChestPt is null and the effect goes to the scene root
			// instead of the chest.
			mTargetEffect.transform.SetParent(RoleChestPt);
			mTargetEffect.transform.ResetTransform();
		}

		public void OpenLoD(bool _isOpen)
		{
			if (mLoD != null)
			{
				// -1 hands level choice back to the group's normal distance-based selection, while
				// 0 pins the most detailed level, so false locks full detail.
				mLoD.ForceLOD(_isOpen ? -1 : 0);
			}
		}

		public void Clear()
		{
			AnimationEventFunc = null;
		}

		public void DisplayRole(bool _isDisplay)
		{
			// A null renderer list returns before the target effect is touched, so neither changes
			// in that case.
			if (mRendererList == null)
				return;
			if (mTargetEffect != null)
			{
				if (_isDisplay)
				{
					mTargetEffect.SetActive(true);
				}
				else
				{
					mTargetEffect.SetActive(false);
				}
			}
			foreach (Renderer _rend in mRendererList)
			{
				_rend.enabled = _isDisplay;
			}
		}

		public bool IsVisibled()
		{
			// True only when every renderer was seen by some camera; an empty list gives true and
			// a null list gives false.
			if (mRendererList == null)
				return false;

			for (int i = 0; i < mRendererList.Length; i++)
			{
				if (!mRendererList[i].isVisible)
					return false;
			}
			return true;
		}

		void OnAnimationEnd(string _act)
		{
			// Does nothing when no handler is set.
			if (AnimationEventFunc != null)
			{
				AnimationEventFunc(_act);
			}
		}
	}
}
