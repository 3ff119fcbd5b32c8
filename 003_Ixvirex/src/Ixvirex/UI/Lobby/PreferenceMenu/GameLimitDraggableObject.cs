/*
 * Draggable element that centres its pivot and anchors on start. It shows its dragging-hint
 * objects only between a press and a release.
 */
using Ixvirex.UI.Components;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ixvirex.UI.Lobby.PreferenceMenu
{
	public class GameLimitDraggableObject : LimitDraggableObject
	{
		[SerializeField]
		private GameObject[] m_DraggingHint = new GameObject[0];

		protected override void Start()
		{
			base.Start();
			RectTransform rectTransform = base.GetComponent<RectTransform>();
			rectTransform.SetPivotAndAnchors(new Vector2(0.5f, 0.5f));
		}

		protected override void OnEnable()
		{
			// Hints are hidden on every enable so none stay visible from an earlier press.
			base.OnEnable();
			Hide();
		}
		
		public void Hide()
		{
			for (int i = 0; i < m_DraggingHint.Length; i++)
			{
				m_DraggingHint[i].SetActive(false);
			}
		}

        public override void OnPointDown(BaseEventData _eventData)
        {
			base.OnPointDown(_eventData);
			for (int i = 0; i < m_DraggingHint.Length; i++)
			{
				m_DraggingHint[i].SetActive(true);
			}
        }

        /// <summary>
        /// Not an override; it hides the hints the same way Hide does.
        /// </summary>
        public void OnPointUp(BaseEventData _eventData)
		{
			Hide();
		}
	}
}
