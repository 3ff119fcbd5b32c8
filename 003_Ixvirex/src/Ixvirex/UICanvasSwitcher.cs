/*
 * Shows or hides a UI screen by toggling a Canvas's enabled flag and a CanvasGroup's alpha and
 * input together. Context-menu entries cover on, off and the serialized default. Either reference
 * may be left empty in the inspector, and it is then looked up on the same GameObject.
 */
using UnityEngine;

namespace Ixvirex
{
    public class UICanvasSwitcher : MonoBehaviour
    {
        [SerializeField] Canvas m_Canvas;
        [SerializeField] CanvasGroup m_CanvasGroup;
        [SerializeField] bool m_DefaultStatus;

        #region Life Cycle Methods
        void Awake()
        {
            GetCanvas();
        }
        #endregion

        /// <summary>
        /// 開啟畫面
        /// </summary>
        [ContextMenu("on")]
        public void On()
        {
            SetCanvas(true);
        }

        /// <summary>
        /// 關閉畫面
        /// </summary>
        [ContextMenu("off")]
        public void Off()
        {
            SetCanvas(false);
        }

        /// <summary>
        /// 還原設定為m_DefaultStatus
        /// </summary>
        [ContextMenu("reset")]
        public void ResetToDefault()
        {
            SetCanvas(m_DefaultStatus);
        }

        /// <summary>
        /// 自動取得物件
        /// </summary>
        public void GetCanvas()
        {
            if (m_Canvas == null)
            {
                m_Canvas = GetComponent<Canvas>();
            }

            if (m_CanvasGroup == null)
            {
                m_CanvasGroup = GetComponent<CanvasGroup>();
            }
        }

        /// <summary>
        /// 設定畫面狀態
        /// </summary>
        /// <param name="_active"></param>
        public void SetCanvas(bool _active)
        {
            // Looked up again on every call, so SetCanvas also works before Awake has run. A
            // component missing from the object is skipped by the null checks below.
            GetCanvas();

            if (m_Canvas)
            {
                m_Canvas.enabled = _active;
            }

            if (m_CanvasGroup)
            {
                m_CanvasGroup.SetActiveWithAlpha(_active);
            }
        }
    }

}
