/*
 * Scroller cell that shows one character skill's icon and reports pointer down and up on it. Awake
 * adds pointer down and up entries to the EventTrigger. Pointer down raises CellPointerDown with
 * the cell's current data; pointer up raises CellPointerUp with no data. InitIconLoader must run
 * before UpdateData, since RefreshCellView loads the icon through mIconLoader, and each loaded
 * texture is written back into the current CellData.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Ixvirex
{
	[AddComponentMenu("GunsRush/UI/Lobby/Game/MultiPlay/MultiPlayRoleSkillCell")]
	public class MultiPlayRoleSkillCell : EnhancedScrollerCellView
	{
		[SerializeField]
		private RawImage m_IconImage;
		[SerializeField]
		private EventTrigger m_EventTrigger;

		public class CellData
		{
			public Data_CharacterSkill skill;
			/// <summary>
			/// Filled from the raw image once the loader reports the icon as loaded.
			/// </summary>
			public Texture icon;
		}
		private CellData mData;
		private IconLoader mIconLoader;

		public event UnityAction<CellData> CellPointerDown;
		public event UnityAction CellPointerUp;

		private void Awake()
		{
			var pointEntryDown = new EventTrigger.Entry()
			{
				eventID = EventTriggerType.PointerDown
			};
			pointEntryDown.callback.AddListener(CellButton_OnPointerDown);
			var pointEntryUp = new EventTrigger.Entry()
			{
				eventID = EventTriggerType.PointerUp
			};
			pointEntryUp.callback.AddListener(CellButton_OnPointerUp);
			m_EventTrigger.triggers.Add(pointEntryDown);
			m_EventTrigger.triggers.Add(pointEntryUp);
		}
		private void OnDestroy()
		{
			m_EventTrigger.triggers.Clear();
			// Setting the events to null drops all external subscribers along with the cell.
			CellPointerDown = null;
			CellPointerUp = null;
		}
		private void CellButton_OnPointerDown(BaseEventData e)
		{
			if (CellPointerDown != null) CellPointerDown.Invoke(mData);
		}
		private void CellButton_OnPointerUp(BaseEventData e)
		{
			if (CellPointerUp != null) CellPointerUp.Invoke();
		}
		public void InitIconLoader(MonoBehaviour _mono)
		{
			// Only the first call creates the loader; later calls keep the existing loader and its
			// coroutine host.
			if (mIconLoader == null)
			{
				mIconLoader = new IconLoader(m_IconImage, _mono);
				mIconLoader.Event_Loaded += () =>
				{
					// Writes into whichever CellData the cell holds at the moment loading
					// finishes.
					mData.icon = m_IconImage.texture;
				};
			}
		}
		public void UpdateData(CellData data)
		{
			mData = data;
			RefreshCellView();
		}
		public override void RefreshCellView()
		{
			// The icon path is the skill's icon number placed under pic/character_skill.
			string path = string.Format("pic/character_skill/{0}", mData.skill.ICON圖號);
			mIconLoader.Load(path);
		}
	}
}
