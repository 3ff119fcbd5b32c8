/*
 * Provides static access to a single settings modal. Awake registers the instance and OnDestroy
 * clears it. Initialize finds the instance if needed and reparents a given RectTransform as its
 * first child, stretched to fill it. Open and Close toggle the canvas and group and register the
 * back-key handler, which routes back through the system settings dispatcher.
 */
using UnityEngine;

namespace Ixvirex.UI.Lobby.PreferenceMenu {
    public class GameSettingModal : MonoBehaviour {
        private static GameSettingModal mInstance;

        [SerializeField]
        private Canvas m_Canvas;
        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        public static void Initialize(RectTransform _rectTrans) {
            // Falls back to a scene search when no instance has registered itself yet. If none is
            // found, Initialize does nothing.
            mInstance = mInstance ?? FindObjectOfType<GameSettingModal>();
            if (mInstance == null) {
                return;
            }
            mInstance.Init(_rectTrans);
        }

        public static void Open() {
            if (mInstance != null) {
                mInstance.Show();
            }
        }

        public static void Close() {
            if (mInstance != null) {
                mInstance.Hide();
            }
        }

        private void Awake() {
            mInstance = this;
        }

        private void OnDestroy() {
            mInstance = null;
        }

        private void Init(RectTransform _rectTrans) {
            _rectTrans.SetParent(transform);
            // As the first sibling it draws behind the modal's other children.
            _rectTrans.SetAsFirstSibling();
            // 調整大小和位置
            _rectTrans.sizeDelta = Vector2.zero;
            _rectTrans.anchorMin = Vector2.zero;
            _rectTrans.anchorMax = Vector2.one;
            _rectTrans.anchoredPosition = Vector2.zero;
            _rectTrans.pivot = new Vector2(0.5f, 0.5f);
            _rectTrans.SetDefaultScale();
            Vector2 originPos = _rectTrans.transform.localPosition;
            // Assigning a Vector2 sets the z of the local position to 0 and keeps x and y.
            _rectTrans.transform.localPosition = new Vector2(originPos.x, originPos.y);
        }

        public void Show() {
            GlobalBack.AddListener(OnClick_BackButton);
            m_Canvas.enabled = true;
            m_CanvasGroup.SetActiveWithAlpha(true);
        }

        public void Hide() {
            GlobalBack.RemoveListener(OnClick_BackButton);
            m_Canvas.enabled = false;
            m_CanvasGroup.SetActiveWithAlpha(false);
        }

        private void OnClick_BackButton() {
            // The back key does not hide the modal directly. It goes through the system settings
            // dispatcher.
            Common.SystemSettings.SystemSettingsEventDispatcher.CloseAdvancedSettingsFromGameSettingModal();
        }
    }
}
