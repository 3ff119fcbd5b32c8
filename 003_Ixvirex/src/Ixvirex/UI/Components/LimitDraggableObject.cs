/*
 * Limits a drag so the element stays inside a window of a view area, given as fractions and tested
 * separately per axis. On begin-drag it caches the view area size and half the element size. Each
 * move works out the proposed position and turns it into a center point measured from the view
 * area's left and top edges. It then accepts the new x or y only where that axis stays within the
 * min and max fractions.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ixvirex.UI.Components
{
    public class LimitDraggableObject : DraggableObject
    {
        [SerializeField]
        private Vector2 m_LimitedMin = Vector2.zero;
        [SerializeField]
        private Vector2 m_LimitedMax = Vector2.one;
        [SerializeField]
        private RectTransform m_ViewArea;
        [SerializeField]
        private bool m_SideCollision;

        /// <summary>
        /// Set in OnBeginDrag and read by Move, so a drag must begin before any move uses them.
        /// </summary>
        protected Vector2 mViewAreaSize;
        protected Vector2 mHalfOfElementSize;

        /// <summary>
        /// 拖曳前的準備
        /// </summary>
        public override void OnBeginDrag(BaseEventData _eventData)
        {
            mViewAreaSize = m_ViewArea.GetSize();
            mHalfOfElementSize = m_RectTrans.GetSize() * 0.5f;

            base.OnBeginDrag(_eventData);
        }

        protected override void Move(PointerEventData _eventData)
        {
            float scaleFactor = m_RootCanvas != null ? 1.0f / m_RootCanvas.scaleFactor : 1;

            float deltaX = (_eventData.position.x - mStartPoint.x) * scaleFactor;
            float deltaY = (_eventData.position.y - mStartPoint.y) * scaleFactor;

            Vector2 rootPos = m_RectTrans.anchoredPosition;
            Vector2 rootPos_calc = rootPos;
            rootPos_calc.x += deltaX;
            rootPos_calc.y += deltaY;

            // With a 1000x600 view, a proposed position of (100, 50) gives a center of (600, 250):
            // x is measured from the left edge, and y is flipped so it grows downward from the
            // top.
            Vector2 centerPos = new Vector2(rootPos_calc.x + (mViewAreaSize.x * 0.5f), mViewAreaSize.y - (rootPos_calc.y + (mViewAreaSize.y * 0.5f)));

            bool isHorizontal = IsMoveHorizontal(mViewAreaSize.x, mHalfOfElementSize.x, centerPos.x);
            bool isVertical = IsMoveVertical(mViewAreaSize.y, mHalfOfElementSize.y, centerPos.y);
            // A blocked axis keeps its old value, so the element slides along a limit instead of
            // stopping entirely.
            rootPos.x = isHorizontal ? rootPos_calc.x : rootPos.x;
            rootPos.y = isVertical ? rootPos_calc.y : rootPos.y;

            m_RectTrans.anchoredPosition = rootPos;
            mStartPoint = _eventData.position;
        }


        /// <summary>
        /// 是否能往水平方向移動
        /// </summary>
        protected virtual bool IsMoveHorizontal(float _viewAreaWidth, float _halfOfElementWidth, float _centerX)
        {
            // With side collision, both edges of the element must lie inside the limits; without
            // it, only the center must. A 1000-wide view, a half width of 100 and a center of 600
            // give edges at 0.5 and 0.7. Ratios are rounded to two decimals, so 0.994 counts as
            // 0.99.
            if (m_SideCollision)
            {
                float left = (float)System.Math.Round((_centerX - _halfOfElementWidth) / _viewAreaWidth, 2);
                float right = (float)System.Math.Round((_centerX + _halfOfElementWidth) / _viewAreaWidth, 2);

                return left >= m_LimitedMin.x && right <= m_LimitedMax.x;
            }
            else
            {
                float percentX = (float)System.Math.Round(_centerX / _viewAreaWidth, 2);

                return percentX >= m_LimitedMin.x && percentX <= m_LimitedMax.x;
            }
        }

        /// <summary>
        /// 是否能往垂直方向移動
        /// </summary>
        protected virtual bool IsMoveVertical(float _viewAreaHeight, float _halfOfElementHeight, float _centerY)
        {
            // Same test as the horizontal one, applied to the top-down y of the center and half
            // the element's height.
            if (m_SideCollision)
            {
                float up = (float)System.Math.Round((_centerY - _halfOfElementHeight) / _viewAreaHeight, 2);
                float bottom = (float)System.Math.Round((_centerY + _halfOfElementHeight) / _viewAreaHeight, 2);
                return up >= m_LimitedMin.y && bottom <= m_LimitedMax.y;
            }
            else
            {
                float percentY = (float)System.Math.Round(_centerY / _viewAreaHeight, 2);

                return percentY >= m_LimitedMin.y && percentY <= m_LimitedMax.y;
            }
        }
    }
}
