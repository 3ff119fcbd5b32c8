/*
 * Defines the base data and cell view for a plain EnhancedScroller list. Cells carry a data index,
 * report clicks as an index through Event_OnClick, and call their Focus or Unfocus hook when told
 * which index snapped. Lock, Unlock, SetData and the focus hooks are empty here, to be filled in
 * by subclasses.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using EnhancedUI.EnhancedScroller;
using System;

using Random = System.Random;

namespace Ixvirex.UI.NormalScroller
{
	public class ContentBaseData
	{
		public ContentBaseData(int _dataIndex)
		{
			DataIndex = _dataIndex;
		}

		public virtual int DataIndex { get; private set;}
	}

	public class ScrollerContentBase : EnhancedScrollerCellView
	{
		public event Action<int> Event_OnClick;

		public virtual void SetData(ContentBaseData _data)
		{
		}

		public virtual void Unlock()
		{
		}

		public virtual void Lock()
		{
		}

		public virtual void Focus()
		{
		}

		public virtual void Unfocus()
		{
		}

		public virtual void OnClick()
		{
			if(TouchTool.IsMultiTouch())
			{
				return;
			}
				
			if(Event_OnClick != null)
			{
				Event_OnClick(dataIndex);
			}
		}

		/// <summary>
		/// Forwards an index chosen by the caller, without the multi-touch check that the
		/// parameterless overload makes.
		/// </summary>
		public virtual void OnClick(int _dataIndex)
		{
			if(Event_OnClick != null)
			{
				Event_OnClick(_dataIndex);
			}
		}

		/// <summary>
		/// Only the cell whose index matches gets Focus; every other cell gets Unfocus.
		/// </summary>
		public virtual void OnSnap(int _dataIndex)
		{
			if(_dataIndex == dataIndex)
			{
				Focus();
			}
			else
			{
				Unfocus();
			}
		}
	}
}
