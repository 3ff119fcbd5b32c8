/*
 * Tracks interactable objects, picks one current target, and times a hold-to-interact action
 * before reporting success. Objects register through AddInteractList and RemoveInteractObj;
 * SearchObj picks InteractObj from that list, UpdateUI shows the prompt and starts the action,
 * IsActionTimeOver adds up frame time, and TriggerAction fires the object's callback and the
 * static event, then clears the target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Ixvirex
{
	public sealed class InteractionManager : MonoBehaviour
	{
		private static InteractionManager MInstance = null;

		private float mActionTimeNow = 0f;

		private List<IInteractableObj> mAllInteractList = new List<IInteractableObj>();

		public static InteractionManager Instance
		{
			get
            {
                // Only logs; the null is still returned, so callers must check it.
                if(MInstance == null)
                {
                    DebugHelper.Log("InteractionManager物件無法取得");
                }
				return MInstance;
			}
		}
		public static event Action<InteractType> Event_InteractSuccess;

		public bool IsActing { get; private set; }

		public IInteractableObj InteractObj { get; private set; }

		public InteractType InteractType
		{
			get
			{
				if (InteractObj == null)
				{
					return InteractType.None;
				}

				return InteractObj.GetItemType();
			}
		}

		void Awake()
		{
			MInstance = this;
		}

		void OnDestroy()
		{
			// Drops every subscriber of the static event when the manager goes away.
			Event_InteractSuccess = null;
			MInstance = null;
		}

		public void SetInteractObj(IInteractableObj _obj)
		{
			InteractObj = _obj;

			// Only clearing the target resets the timer; switching straight to another object
			// keeps the elapsed time.
			if (InteractObj == null)
				mActionTimeNow = 0f;
		}

		public void AddInteractList(IInteractableObj _obj)
		{
			mAllInteractList.Add(_obj);
			// Re-sorts by the integer value of the item type after each add; OrderBy is stable, so
			// objects of the same type keep insertion order.
			mAllInteractList = mAllInteractList.OrderBy(c => Convert.ToInt32(c.GetItemType())).ToList();
		}

		public void RemoveInteractObj(IInteractableObj _obj)
		{
			mAllInteractList.Remove(_obj);
		}

		public void StartInteract()
		{
			// The IsActing guard means the repeated calls UpdateUI makes while the prompt is
			// visible start the action and zero the timer only once.
			if (InteractObj != null && !IsActing)
			{
				IsActing = true;
				InteractObj.InteractInit();
				mActionTimeNow = 0f;
			}
		}

		public void StopInteract()
		{
			IsActing = false;
		}

		private bool IsActionTimeOver()
		{
			// Clamps elapsed time at the interact time: with 2 s needed and 1.99 s elapsed, a 0.05
			// s frame gives 2 and the check returns true.
			mActionTimeNow = Mathf.Min(InteractObj.GetInteractTime(), mActionTimeNow + Time.deltaTime);
			return mActionTimeNow >= InteractObj.GetInteractTime();
		}

		private void TriggerAction()
        {

			if (InteractObj != null)
				InteractObj.InteractSuccess();

			// Raised before SetInteractObj(null), because InteractType reads InteractObj and would
			// report None once it is cleared.
			if (Event_InteractSuccess != null)
				Event_InteractSuccess(InteractType);

			DebugHelper.LogFormat("觸發互動事件:{0}", InteractType);
			SetInteractObj(null);
			IsActing = false;
		}

		private void SearchObj()
		{
			if (InteractObj != null && InteractObj.CanInteract())
				return;

			IInteractableObj mBestObj = null;
			foreach(var mItem in mAllInteractList)
            {
				if (mItem.CanInteract())
                {
					// The last interactable item in sorted order wins, unless a Rescue or
					// PickGranade item is reached first, which stops the scan.
					mBestObj = mItem;
					if (mItem.GetItemType() == InteractType.Rescue)
						break;
                    if (mItem.GetItemType() == InteractType.PickGranade)
						break;
				}
            }

			SetInteractObj(mBestObj);
		}

		private void UpdateUI()
		{
			if (MonoSingletonBase<UIManager>.Instance == null)
				return;

			bool mIsShowInteract = InteractObj != null;

			if (MonoSingletonBase<UIManager>.Instance.InteractionRoot != null)
				MonoSingletonBase<UIManager>.Instance.InteractionRoot.SetActive(mIsShowInteract);

			if (MonoSingletonBase<UIManager>.Instance.ActionInfo != null && mIsShowInteract)
			{
				string mInfoStr = string.Empty;
				switch (InteractType)
				{
					case InteractType.OpenSupply: mInfoStr = "Geting Supply..."; break;
					case InteractType.PickGranade: mInfoStr = "Throw Back..."; break;
					case InteractType.Rescue: mInfoStr = "Rescue..."; break;
					case InteractType.Construct: mInfoStr = "Building..."; break;
				}
				StartInteract();
				MonoSingletonBase<UIManager>.Instance.ActionInfo.text = mInfoStr;
			}

			if (MonoSingletonBase<UIManager>.Instance.ActionProgess != null && mIsShowInteract)
			{
				if (IsActing)
					MonoSingletonBase<UIManager>.Instance.ActionProgess.fillAmount = mActionTimeNow / InteractObj.GetInteractTime();
				else
					MonoSingletonBase<UIManager>.Instance.ActionProgess.fillAmount = 0f;
			}
		}
	}
}
