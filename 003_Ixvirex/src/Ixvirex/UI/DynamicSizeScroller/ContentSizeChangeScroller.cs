/*
 * Drives a vertical EnhancedScroller in which the top cell is expanded to a maximum height and the
 * next cell grows as the top one shrinks. All other cells stay collapsed. ScrollerPanel is the
 * scroller's delegate. On every scroll callback it recomputes each cell's size from the normalized
 * position, resizes the cell through EnhancedScrollerEx.ChangeSize, and broadcasts the top and
 * second scales to the ScrollerContent views it has handed out. After a drag, click or scroller
 * snap it jumps to the top cell or the next one. Once motion settles it reports the focused index
 * through each cell's OnSnap and Event_Snapped.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using EnhancedUI;
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections.Generic;

namespace Ixvirex.UI.DynamicSizeScroller
{
	/// <summary>
	/// Per-item model holding its index and current size. GetCellViewSize returns that size for
	/// non-top cells, and the snap logic divides it by the maximum size.
	/// </summary>
	public class ContentBaseData
	{
		public ContentBaseData(int _dataIndex)
		{
			DataIndex = _dataIndex;
		}

		public virtual int DataIndex { get; private set;}
		public virtual float ContentSize { get; private set;}

		public virtual void SetContentSize(float _contentSize)
		{
			ContentSize = _contentSize;
		}
	}

	/// <summary>
	/// Snapshot of one scroll step: the top index and the 0–1 scales of the top cell and the cell
	/// below it. ScrollerPanel reuses a single instance, so listeners get the same object,
	/// overwritten on each scroll.
	/// </summary>
	public class ScrolledBaseData
	{
		public ScrolledBaseData()
		{
		}

		public virtual int TopIndex { get; private set;}
		public virtual float TopSize { get; private set;}
		public virtual float SecondSize { get; private set;}	

		public virtual void Record(int _topIndex, float _topSize, float _secondSize)
		{
			TopIndex = _topIndex;
			TopSize = _topSize;
			SecondSize = _secondSize;
		}
	}

	/// <summary>
	/// Base cell view. Subclasses override SetSize and OnSnap to react to the panel's broadcasts.
	/// </summary>
	public class ScrollerContent : EnhancedScrollerCellView
	{
		public event Action<int> Event_OnClick;

		protected ContentBaseData mContentData;

		public virtual void SetData(ContentBaseData _data)
		{
			mContentData = _data;
		}

		public virtual void SetSize(float _percent)
		{
		}

		public virtual void OnClick()
		{
			// Clicks during a multi-touch are dropped. Otherwise the cell reports its own data
			// index to the panel, which subscribed to it in GetCellView.
			if(TouchTool.IsMultiTouch())
			{
				return;
			}

			if(Event_OnClick != null)
			{
				Event_OnClick(dataIndex);
			}
		}

		public virtual void OnScroll(ScrolledBaseData _scrollData)
		{
			// The top cell gets TopSize, the next index gets SecondSize, and every other cell gets
			// 0, so each view scales itself from a 0–1 fraction.
			if(_scrollData.TopIndex == dataIndex)
			{
				SetSize(_scrollData.TopSize);
			}
			else if(_scrollData.TopIndex+1 == dataIndex)
			{
				SetSize(_scrollData.SecondSize);
			}
			else
			{
				SetSize(0);
			}
		}

		public virtual void OnSnap(int _topDataIndex)
		{
		}
	}

	/// <summary>
	/// Awake must run before any scrolling, because that is where the scroll and snap callbacks are
	/// hooked up.
	/// </summary>
	public class ScrollerPanel : MonoBehaviour, IEnhancedScrollerDelegate
	{
		public event Action Event_OnBeginDrag = delegate {};
		public event Action<ScrolledBaseData> Event_Scrolled;
		public event Action<int> Event_Snapped;
		public event Action Event_Unfocus;

		[SerializeField]
		protected EnhancedScrollerEx m_Scroller;

		[SerializeField]
		protected EnhancedScrollerCellView m_CellViewPrefab;

		[SerializeField]
		protected ScrollRect m_ScrollRect;

		/// <summary>
		/// Height of the expanded top cell. Start and the snap checks divide by it, so it must not
		/// be zero.
		/// </summary>
		[SerializeField]
		protected float m_ContentMaximizeSize;

		/// <summary>
		/// Height of a collapsed cell. The difference between maximum and minimum is the range
		/// across which the top and second cells scale.
		/// </summary>
		[SerializeField]
		protected float m_ContentMinimizeSize;

		[SerializeField]
		protected bool m_UsedInertia = true;

		/// <summary>
		/// Copied into the scroller's snapWatchOffset for forward movement; reverse movement uses 0
		/// instead.
		/// </summary>
		[SerializeField]
		protected float m_SnapWatchOffset = 0.2f;

		/// <summary>
		/// Longer tween, used for clicks, for advancing to the next cell, and for realigning a
		/// half-collapsed top cell.
		/// </summary>
		[SerializeField]
		protected float m_CustomSnapTweenTime = 0.4f;

		/// <summary>
		/// Short tween, used for small corrections when the top cell is mostly expanded or mostly
		/// collapsed.
		/// </summary>
		[SerializeField]
		protected float m_MicroSnapTweenTime = 0.02f;


		/// <summary>
		/// Set in Start. ScrolledCallback subtracts it from the content height to get the range
		/// that maps onto cell bands, and the end-of-list check adds it back.
		/// </summary>
		protected float mPaddingBottomOffset;

		protected RectTransform mScrollRectTrans;

		protected SmallList<ContentBaseData> mData;

		protected float mMinimizeScale;
		protected float mScrolledAvgGap;
		protected float mEndScrolledPos;

		/// <summary>
		/// Index, band start and band end of the top cell, plus the current position. Each
		/// ScrolledCallback stores them, and SnappingCalculate, the snap handlers and OnEndDrag
		/// read them later.
		/// </summary>
		protected int mTopDataIndex;
		protected float mTopStartPos;
		protected float mTopEndPos;
		protected float mCurrentPos;

		/// <summary>
		/// mIsSnapped is true while the list is at rest. ScrolledCallback overwrites it on every
		/// scroll with whether motion was stopped.
		/// </summary>
		protected bool mIsDragging;
		protected bool mIsSnapped;

		/// <summary>
		/// Each cell view the scroller has returned, listed once even when handed back again, so
		/// scroll and snap broadcasts reach all of them.
		/// </summary>
		protected List<ScrollerContent> mCellList = new List<ScrollerContent>();
		protected ScrolledBaseData mScrollData = new ScrolledBaseData();
		protected SingleTouch mTouchData = new SingleTouch();



		protected virtual void Awake()
		{
			mScrollRectTrans = m_ScrollRect.GetComponent<RectTransform>();

			// Plain assignment replaces any scrolled or snapped handler already set on the
			// scroller.
			m_Scroller.scrollerScrolled = ScrolledCallback;
			m_Scroller.scrollerSnapped = SnapCallback;
		}

		protected virtual void Start()
		{
			// With a viewport of 1000, a maximum of 400 and spacing of 10, the bottom padding
			// becomes 600 and mPaddingBottomOffset becomes 610, which lets the last expanded cell
			// reach the top.
			mMinimizeScale = m_ContentMinimizeSize / m_ContentMaximizeSize;
			mPaddingBottomOffset = mScrollRectTrans.GetHeight() - m_ContentMaximizeSize + m_Scroller.spacing;
			SetPadding(mScrollRectTrans.GetHeight() - m_ContentMaximizeSize);
		}

		public virtual int GetNumberOfCells(EnhancedScroller _scroller)
		{
			return mData.Count;
		}

		public virtual float GetCellViewSize(EnhancedScroller _scroller, int _dataIndex)
		{
			// The current top cell always reports the full maximum. An index past the data falls
			// back to the minimum, and any other index returns its model's ContentSize.
			if(_dataIndex == mTopDataIndex)
			{
				return m_ContentMaximizeSize;
			}

			if(mData.Count <= _dataIndex)
			{
				return m_ContentMinimizeSize;
			}

			ContentBaseData _data = mData[_dataIndex];

			return _data.ContentSize;
		}

		public virtual EnhancedScrollerCellView InstantiateCellView(EnhancedScroller scroller, EnhancedScrollerCellView prefab)
		{
			return null;
		}

		public virtual EnhancedScrollerCellView GetCellView(EnhancedScroller _scroller, int _dataIndex, int _cellIndex) 
		{
			// Reuses a view from the scroller, subscribes to its click only once per distinct
			// view, and binds the data for this index.
			ScrollerContent _cellView = m_Scroller.GetCellView(m_CellViewPrefab) as ScrollerContent;
			if(!mCellList.Contains(_cellView))
			{
				mCellList.Add(_cellView);
				_cellView.Event_OnClick += OnClick;
			}
			ContentBaseData _data = mData[_dataIndex];
			_cellView.SetData(_data);

			return _cellView;
		}

		/// <summary>
		/// Resizes every cell from the scroll position, checks whether motion has reached either
		/// end, and fires the unfocus or completion step when that state changes.
		/// </summary>
		protected virtual void ScrolledCallback(EnhancedScroller _scroller, Vector2 _scroll2dPos, float _scrollPosition)
		{
			if(m_ScrollRect.content == null)
			{
				return;
			}
				
			bool _isStopScrolling = false;

			int _cellCount = m_Scroller.NumberOfCells;
			// At or beyond mEndScrolledPos the last cell is treated as the top; otherwise the
			// scroller's position lookup picks it. The second index is -1 when the top cell is the
			// last one.
			int _topDataIndex = (_scrollPosition >= mEndScrolledPos) ? _cellCount - 1 : m_Scroller.GetCellViewIndexAtPosition(_scrollPosition);
			int _secondDataIndex = (_topDataIndex+1 < _cellCount) ? _topDataIndex+1 : -1;

			float _scaleDiff = m_ContentMaximizeSize - m_ContentMinimizeSize;

			float _spacing = m_Scroller.spacing;

			float _contentBoundSize = m_ScrollRect.content.GetHeight() - mPaddingBottomOffset;
			// In a ScrollRect, y is 1 at the top of the content, so this position runs from 0 at
			// the top to _contentBoundSize at the bottom.
			float _currentBottomPos = (1 - _scroll2dPos.y) * _contentBoundSize;

			// Each cell owns an equal band of the range. Example: a bound of 900 over 4 cells
			// gives 300. With spacing 10 the last cell's adjusted gap is 290, and the next step
			// widens the others to (3*300+10)/3 ≈ 303.3.
			float _assumedAveGap = _cellCount > 1 ? _contentBoundSize / (_cellCount - 1) : 0;
			float _adjustedAssumedAveGap = _assumedAveGap - _spacing;
			_assumedAveGap = ((_cellCount - 1)  * _assumedAveGap + _spacing) / (_cellCount - 1); 

			float _topStartPos = 0;
			float _topEndPos = 0;
			float _topScale = 0;
			float _secondScale = 0;

			for(int i=0; i<_cellCount; i++)
			{
				bool _isLastOne = (i + 1 == _cellCount);

				if(i == _topDataIndex)
				{
					_secondDataIndex = _isLastOne ? -1 : _secondDataIndex;
					float _height = _isLastOne ? _adjustedAssumedAveGap : _assumedAveGap;

					// Band of the top cell; middle cells are shifted by one spacing. Example with
					// a gap of 303.3 and spacing 10: cell 1 spans 313.3 to 596.7.
					_topStartPos = i * _height;
					_topEndPos = _topStartPos + _height - _spacing;

					if(i != 0 && !_isLastOne)
					{
						_topStartPos += _spacing;
						_topEndPos += _spacing;
					}

					if(_isLastOne)
					{
						_topScale = 1;
					}
					else
					{
						// Fraction of the band still ahead of the current position. At 450 in the
						// band above, (596.7-450)/293.3 = 0.5. The last cell is always fully
						// expanded.
						_topScale = Mathf.Clamp01((_topEndPos - _currentBottomPos) / (_height - _spacing));
					}

					// Size moves from minimum to maximum with the scale, and spacing is included
					// in every size except the last. Example: max 400, min 100, scale 0.5 gives
					// 250, plus 10 spacing = 260.
					m_Scroller.ChangeSize(i, m_ContentMaximizeSize - (1 - _topScale) * _scaleDiff + (_isLastOne ? 0 : _spacing));
				}
				else if(i == _secondDataIndex)
				{
					// The second cell grows as the top cell shrinks, so their two scales sum to 1.
					_secondScale = Mathf.Clamp01(1 - _topScale);
					m_Scroller.ChangeSize(i, m_ContentMaximizeSize - (1-_secondScale) * _scaleDiff + (_isLastOne ? 0 : _spacing));
				}
				else
				{
					m_Scroller.ChangeSize(i, m_ContentMinimizeSize + (_isLastOne ? 0 : _spacing));
				}
			}

			mScrolledAvgGap = (mScrolledAvgGap != _assumedAveGap) ? _assumedAveGap : mScrolledAvgGap;

			mTopDataIndex = _topDataIndex;
			mTopStartPos = _topStartPos;
			mTopEndPos = _topEndPos;
			mCurrentPos = _currentBottomPos;

			OnScroll(_topDataIndex, _topScale, _secondScale); 

			// Near the top (position under 0.001, or y at least 0.999) the list is pinned at 0 and
			// stopped.
			if(m_Scroller.ScrollPosition < 0.001f  || _scroll2dPos.y >= 0.999f)
			{
				m_Scroller.ScrollPosition = 0;
				m_ScrollRect.StopMovement();
				_isStopScrolling = true;
			}
			else if(mTopDataIndex == _cellCount - 1)
			{
				// With the last cell on top, motion stops when position plus maximum plus padding
				// offset reaches the content height. Comparing Floor against Ceil means the sum
				// must reach the whole number at or above that height.
				float _contentElongation = m_Scroller.ScrollPosition + m_ContentMaximizeSize + mPaddingBottomOffset;
	
				if(Mathf.Floor(_contentElongation) >= Mathf.Ceil(m_ScrollRect.content.GetHeight()))
				{
					m_ScrollRect.StopMovement();
					_isStopScrolling = true;
				}
			}

			// Leaving a stopped state raises Event_Unfocus and entering one runs
			// FineTuneCompleted, so each fires once per change.
			if(mIsSnapped && (_isStopScrolling == false))
			{
				if(Event_Unfocus != null)
				{
					Event_Unfocus();
				}
			}
			else if(!mIsSnapped && _isStopScrolling)
			{
				FineTuneCompleted();
			}

			mIsSnapped = _isStopScrolling;
		}

		protected virtual void SnapCallback(EnhancedScroller _scroller, int _cellIndex, int _dataIndex)
		{
			// Runs when the scroller finishes its own snap. Example with a maximum of 400: a top
			// cell of 300 (0.75) realigns with the short tween, 200 (0.5) realigns with the long
			// tween, 100 (0.25) moves to the next cell, and a full-size cell just completes.
			m_Scroller.snapping = false;
			m_ScrollRect.inertia = m_UsedInertia;

			float _scale = mData[mTopDataIndex].ContentSize;
			float _percent = _scale / m_ContentMaximizeSize;

			if(_percent < 0.999f && _percent >= 0.6f)
			{
				// Passing false ends the follow-up jump in FineTuneCompleted rather than
				// JumpCompleted, so no further correction runs.
				SelectTopContent(mTopDataIndex, m_MicroSnapTweenTime, false);
			}
			else if(_percent < 0.6f && _percent > 0.3f)
			{
				SelectTopContent(mTopDataIndex, m_CustomSnapTweenTime, false);
			}
			else if(_percent <= 0.3f)
			{
				SelectContent(mTopDataIndex+1, m_MicroSnapTweenTime, m_ContentMinimizeSize, false);
			}
			else if(!mIsSnapped)
			{
				mIsSnapped = true;
				FineTuneCompleted();
			}
		}

		/// <summary>
		/// Runs after a jump started as a first trigger, and corrects again only if the scroller
		/// has nearly stopped. Unlike SnapCallback, a top cell between 0.3 and 0.6 of full size
		/// advances to the next cell with the long tween.
		/// </summary>
		protected virtual void JumpCompleted()
		{
			float _scale = mData[mTopDataIndex].ContentSize;
			float _percent = _scale / m_ContentMaximizeSize;
		
			if(Mathf.Abs(m_Scroller.LinearVelocity) < m_Scroller.snapVelocityThreshold)
			{
				if(_percent < 0.999f && _percent >= 0.6f)
				{
					SelectTopContent(mTopDataIndex, m_MicroSnapTweenTime, false);
				}
				else if(_percent < 0.6f && _percent > 0.3f)
				{
					SelectContent(mTopDataIndex+1, m_CustomSnapTweenTime, m_ContentMinimizeSize, false);
				}
				else if(_percent <= 0.3f)
				{
					SelectContent(mTopDataIndex+1, m_MicroSnapTweenTime, m_ContentMinimizeSize, false);
				}
				else if(!mIsSnapped)
				{
					// A top cell that is already full is marked snapped, realigned with a short
					// tween, and reported at once.
					mIsSnapped = true;
					SelectTopContent(mTopDataIndex, m_MicroSnapTweenTime, false);
					FineTuneCompleted();
				}
			}
		}

		/// <summary>
		/// Tells every tracked cell, and then the Event_Snapped listeners, which index ended on
		/// top.
		/// </summary>
		protected virtual void FineTuneCompleted()
		{
			for(int i=0; i<mCellList.Count; i++)
			{
				mCellList[i].OnSnap(mTopDataIndex);
			}

			if(Event_Snapped != null)
			{
				Event_Snapped(mTopDataIndex);
			}
		}

		public virtual void OnPointerDown(BaseEventData _data)
		{
			// Each pointer handler acts only when mTouchData.IsTouched accepts the pointer id;
			// here the id is then recorded.
			PointerEventData _pointerData = _data as PointerEventData;
			bool _isTouch = mTouchData.IsTouched(_pointerData.pointerId);

			if(!_isTouch)
			{
				return;
			}

			mTouchData.Record(_pointerData.pointerId);
		}

		public virtual void OnPointerUp(BaseEventData _data)
		{
			PointerEventData _pointerData = _data as PointerEventData;
			bool _isTouch = mTouchData.IsTouched(_pointerData.pointerId);

			if(!_isTouch)
			{
				return;
			}

			mTouchData.Reset();
		}

		public virtual void OnBeginDrag(BaseEventData _data)
		{
			PointerEventData _pointerData = _data as PointerEventData;
			bool _isTouch = mTouchData.IsTouched(_pointerData.pointerId);

			if(!_isTouch)
			{
				return;
			}
				
			// Starting a drag cancels snapping and any running jump tween, and
			// InterruptJumpingTween resets that tween's offsets to zero.
			mIsDragging = true;
			m_Scroller.snapping = false;
			m_Scroller.InterruptJumpingTween();

			Event_OnBeginDrag();
		}

		public virtual void OnEndDrag(BaseEventData _data)
		{
			// On release, slow movement (speed under 5) is resolved at once. Negative velocity is
			// left to the scroller's re-enabled snapping with no watch offset. Fast positive
			// movement is stopped and jumped to the next cell.
			PointerEventData _pointerData = _data as PointerEventData;
			bool _isTouch = mTouchData.IsTouched(_pointerData.pointerId);

			if(!_isTouch)
			{
				return;
			}

			mIsDragging = false;
			mTouchData.Reset();

			m_Scroller.snapping = true;

			bool _isReverseScroll = m_Scroller.LinearVelocity < 0;

			if(Mathf.Abs(m_Scroller.LinearVelocity) < 5)
			{
				m_Scroller.snapWatchOffset =  _isReverseScroll ? 0 : m_SnapWatchOffset;
				SnappingCalculate();
			}
			else if(_isReverseScroll)
			{
				m_Scroller.snapWatchOffset = _isReverseScroll ? 0 : m_SnapWatchOffset;
			}
			else
			{
				m_Scroller.snapping = false;
				m_ScrollRect.velocity = Vector2.zero;

				float _scale = mData[mTopDataIndex].ContentSize;
				// Example: a top size of 300, minimum 100 and spacing 10 give a jump offset of
				// -190.
				float _adjustedScale = _scale - m_ContentMinimizeSize - m_Scroller.spacing;

				ManualSnapping(mTopDataIndex + 1, m_MicroSnapTweenTime, -_adjustedScale);
			}
		}

		protected virtual void OnClick(int _dataIndex)
		{
			// Clicks during a drag are ignored, as are clicks on the last cell when it is already
			// on top. Clicking the current top cell decides by position; any other cell is jumped
			// to.
			if(mIsDragging)
			{	
				return;
			}

			if(mTopDataIndex == _dataIndex && m_Scroller.NumberOfCells-1 == _dataIndex)
			{
				return;
			}
		
			m_Scroller.snapping = false;

			if(mTopDataIndex == _dataIndex)
			{
				SnappingCalculate();
				return;
			}

			m_Scroller.snapWatchOffset = m_SnapWatchOffset;

			SelectContent(_dataIndex, m_CustomSnapTweenTime);
		}

		protected virtual void OnScroll(int _topDataIndex, float _topScale, float _secondScale)
		{
			// The scales are written into the shared mScrollData before the cells and listeners
			// read it.
			mScrollData.Record(_topDataIndex, _topScale, _secondScale);

			for(int i=0; i<mCellList.Count; i++)
			{
				mCellList[i].OnScroll(mScrollData);
			}

			if(Event_Scrolled != null)
			{
				Event_Scrolled(mScrollData);
			}
		}

		protected virtual void UnFocus()
		{
			if(Event_Unfocus != null)
			{
				Event_Unfocus();
			}
		}

		protected void SnappingCalculate()
		{
			// Picks the next cell once the position has passed 80 percent of the top cell's band,
			// and otherwise the current top cell. For a band of 313.3–596.7 the checkpoint is 540.
			// Uses the values stored by the last ScrolledCallback.
			float _dataSize = mTopEndPos - mTopStartPos;
			float _checkPoint = mTopEndPos - _dataSize * 0.2f;
			if(mCurrentPos >= _checkPoint)
			{
				SelectContent(mTopDataIndex + 1, m_CustomSnapTweenTime);
			}
			else
			{
				SelectTopContent(mTopDataIndex, m_MicroSnapTweenTime);
			}
		}

		protected virtual void SelectTopContent(int _dataIndex, float _duration, bool _isFirstTrigger = true)
		{
			// Jumps with no content offset. A first trigger ends in JumpCompleted for one more
			// check; otherwise the jump ends in FineTuneCompleted.
			m_Scroller.ContentOffset = 0;

			if(_isFirstTrigger)
			{
				m_Scroller.JumpTo(_dataIndex, 0, 0, true, m_Scroller.snapTweenType, _duration, JumpCompleted);
			}
			else
			{
				m_Scroller.JumpTo(_dataIndex, 0, 0, true, m_Scroller.snapTweenType, _duration, FineTuneCompleted);
			}
		}

		public virtual void SelectContent(int _dataIndex, float _duration, float _posOffset = 0, bool _isFirstTrigger = true)
		{
			// Clears the snapped flag and offsets the jump by minus (maximum minus minimum minus
			// spacing), plus _posOffset. Example: 400, 100 and 10 give -290, and a _posOffset of
			// -100 makes it -390.
			mIsSnapped = false;

			EnhancedScroller.TweenType _curretType = m_Scroller.snapTweenType;

			m_Scroller.ContentOffset = -(m_ContentMaximizeSize - m_ContentMinimizeSize - m_Scroller.spacing);
			m_Scroller.ContentOffset = (_posOffset == 0) ? m_Scroller.ContentOffset : ( m_Scroller.ContentOffset + _posOffset);

			if(_isFirstTrigger)
			{
				m_Scroller.JumpTo(_dataIndex, 0, 0, true, _curretType, _duration, JumpCompleted);
			}
			else
			{
				m_Scroller.JumpTo(_dataIndex, 0, 0, true, _curretType, _duration, FineTuneCompleted);
			}
		}

		protected virtual void ManualSnapping(int _dataIndex, float _duration, float _posOffset)
		{
			// Unlike SelectContent, _posOffset here is the whole content offset, and the jump
			// always ends in JumpCompleted.
			EnhancedScroller.TweenType _curretType = m_Scroller.snapTweenType;
			m_Scroller.ContentOffset = _posOffset;
			m_Scroller.JumpTo(_dataIndex, 0, 0, true, _curretType, _duration, JumpCompleted);
		}

		protected virtual void SetPadding(float _offset)
		{
			// Only the bottom padding changes, rounded because RectOffset holds ints.
			RectOffset _offsetData = m_Scroller.padding;
			_offsetData.bottom = Mathf.RoundToInt(_offset);
			m_Scroller.padding = _offsetData;
		}
	}
}
