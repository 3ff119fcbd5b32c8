/*
 * Measures this object's RectTransform in screen pixels and hands that rectangle to a
 * CustomClickThroughImageEx as the hole through which input passes, together with the drag-over
 * setting. The measurement runs each time the object is enabled, so a moved or resized area needs
 * another call to SetClickThrough.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Extensions/CustomClickThrough/CustomClickThroughArea")]
    public class CustomClickThroughArea : MonoBehaviour
    {
        [SerializeField]
        private Canvas m_Canvas;
        
        [SerializeField]
        private CustomClickThroughImageEx m_Target;
        
        [SerializeField]
        private bool m_CanDragOver = true;
        
        private RectTransform mRectTrans;
        
        private void Awake()
        {
            mRectTrans = GetComponent<RectTransform>();
        }
        
        private void OnEnable()
        {
            SetClickThrough();
        }
        
        public void SetClickThrough()
        {
            Vector3[] fourCorners = new Vector3[ 4 ];
            // GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in that
            // order, so indices 0 and 2 are opposite corners.
            mRectTrans.GetWorldCorners( fourCorners );

            // The canvas camera maps the world corners into screen pixels, the same space as the
            // points the image tests.
            Vector2 bottomLeft = RectTransformUtility.WorldToScreenPoint( m_Canvas.worldCamera, fourCorners[ 0 ] );
            Vector2 topRight = RectTransformUtility.WorldToScreenPoint( m_Canvas.worldCamera, fourCorners[ 2 ] );

            Rect clickArea = new Rect();
            clickArea.xMin = bottomLeft.x;
            clickArea.yMin = bottomLeft.y;
            clickArea.xMax = topRight.x;
            clickArea.yMax = topRight.y;
            
            m_Target.SetClickThroughArea( clickArea );
            m_Target.CanDragOver = m_CanDragOver; //可以允許拖拉穿越黑幕
        }
    }
}
