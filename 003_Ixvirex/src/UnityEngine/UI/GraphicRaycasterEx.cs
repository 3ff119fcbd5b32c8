/*
 * Graphic raycaster that only raycasts when handleRaycast is set, which is off by default. Its
 * sort priority can be set: overlay canvases use the canvas sorting order, while other render
 * modes use the serialized value, whose default int.MinValue ranks it lowest.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Extensions/GraphicRaycasterEx")]
    public class GraphicRaycasterEx : GraphicRaycaster {

        protected Canvas m_CachedCanvas = null;

        [SerializeField]
        protected bool m_HandleRaycast = false;

        [SerializeField]
        protected int m_SortOrderPriority = int.MinValue;

        protected virtual Canvas canvas {
            get {
                // The Canvas lookup is cached, so GetComponent runs again only while the cache is
                // still null.
                if ( m_CachedCanvas != null) {
                    return m_CachedCanvas;
                }
                return m_CachedCanvas = GetComponent<Canvas>();
            }
        }

        public virtual bool handleRaycast {
            get { return m_HandleRaycast; }
            set { m_HandleRaycast = value; }
        }

        /// <summary>
        /// GraphicRayCaster.sortOrderPriority (render order)
        /// 如為UI Render Mode = Screen Space Camera 可提高priority以置前
        /// </summary>
        public virtual int sortingOrderPriority {
            get {
                // UIのみ
                if (canvas.renderMode == RenderMode.ScreenSpaceOverlay) {
                    // sortingLayerIDは未対応
                    return canvas.sortingOrder;
                }
                return m_SortOrderPriority;
            }
            set {
                m_SortOrderPriority = value;
            }
        }

        public override int sortOrderPriority {
            get {
                return sortingOrderPriority;
            }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) {
            // With m_HandleRaycast false nothing is added to the list, so this canvas's graphics
            // are never hit.
            if (m_HandleRaycast) {
                base.Raycast(eventData, resultAppendList);
            }
        }
    }
}
