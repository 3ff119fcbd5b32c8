/*
 * Extends EnhancedScroller so a single cell can be resized in place, and so a jump can carry a
 * temporary content offset. JumpTo passes ContentOffset to the base jump and starts a timer. When
 * the tween time has passed, the timer clears the snap-jumping flag and both offsets through
 * InterruptJumpingTween.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

namespace EnhancedUI.EnhancedScroller
{
	[RequireComponent(typeof(UnityEngine.UI.ScrollRect))]
	public class EnhancedScrollerEx : EnhancedScroller
	{
		public float ContentOffset;

		private Coroutine mJumpCoroutine;

		/// <summary>
		/// Shifts the stored offset of this cell and of every later one by the size change;
		/// resizing from 100 to 120 adds 20 to each. An equal size returns early.
		/// </summary>
		public void ChangeSize(int dataIndex, float size)
		{
			float _oldSize = _cellViewSizeArray[dataIndex];

			if (_oldSize == size)
			{
				return;
			}

			_cellViewSizeArray[dataIndex] = size;

			float _diff = (size - _oldSize);

			for (int i = dataIndex; i < _cellViewOffsetArray.Count; i++)
			{
				_cellViewOffsetArray[i] += _diff;
			}
		}

		public void JumpTo(int dataIndex, float scrollerOffset = 0, float cellOffset = 0, bool useSpacing = true, TweenType tweenType = TweenType.immediate, float tweenTime = 0, Action jumpComplete = null)
		{
			// Stops the earlier timer so that it cannot reset the offsets in the middle of the new
			// jump.
			if (mJumpCoroutine != null)
			{
				StopCoroutine(mJumpCoroutine);
			}
			_snapJumping = true;
			_contentOffset = ContentOffset;
			JumpToDataIndex(dataIndex, scrollerOffset, cellOffset, useSpacing, tweenType, tweenTime, jumpComplete);
			mJumpCoroutine = StartCoroutine(Timer(tweenTime));
		}

		public void InterruptJumpingTween()
		{
			if (mJumpCoroutine != null)
			{
				StopCoroutine(mJumpCoroutine);
			}
				
			_snapJumping = false;
			_contentOffset = 0;
			ContentOffset = 0;
		}

		private IEnumerator Timer(float _time)
		{
			yield return new WaitForSeconds(_time);
			InterruptJumpingTween();
		}
	}
}
