/*
 * Manages one settings screen, loaded from a Resources prefab and stretched over a given root.
 * Show lays out the main page for the lobby or for in-game use, and in game it registers Hide with
 * GlobalBack. Hide saves the settings. If a restart is needed, it asks through HintPanel and then
 * either switches to the Launcher scene or continues closing. HideProcess shows a saving tip,
 * waits one frame in DelayToChange, applies resolution and texture quality, and then disables the
 * canvas. The static instance is cleared in OnDestroy so that CreateInstance can build a new one.
 */
namespace Ixvirex.UI
{
    using Ixvirex.UI.Common.SystemSettings;
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    public class SystemSettingsUI : MonoBehaviour
    {
        private static SystemSettingsUI mInstance;
         /// <summary>
         /// Layout applied in Show: the in-game page is 144 units narrower than the lobby page and
         /// sits 72 units further right.
         /// </summary>
         private readonly Vector2 mLobbyMainPageSize = new Vector2(0f, -330f);
        private readonly Vector2 mLobbyMainAnchorPosition = new Vector2(0f, 25f);
        private readonly Vector2 mGameMainPageSize = new Vector2(-144f, -330f);
        private readonly Vector2 mGameMainAnchorPosition = new Vector2(72f, 25f);
        [SerializeField] private Canvas m_Canvas;
        [SerializeField] private CanvasGroup m_CanvasGroup;
        [SerializeField] private RectTransform m_MainPageRectTrans;
        [SerializeField] private MainSettings m_MainSettings;
        [SerializeField] private Button m_BackButton;
        [SerializeField] private RawImage m_Bg;
        [SerializeField] private GameObject m_SavingTip;
        [SerializeField] private Text m_SavingTipTitle;
        private HintPanel mHintPanel;

        /// <summary>
        /// Starts as an empty delegate, so invoking it needs no null check.
        /// </summary>
        public Action Event_Restart = () => { };

        public static SystemSettingsUI CreateInstance(Transform _root)
        {
            // A second call logs an error and returns the existing instance, ignoring the _root it
            // was given.
            if (mInstance != null)
            {
                DebugHelper.LogErrorFormat("SystemSettingsUI已建立實體", new object[0]);
                return mInstance;
            }

            //Create Instance
            var prefabs = Resources.Load("Prefabs/UI/Common/SystemSettingsUI") as GameObject;
            var obj = Instantiate(prefabs);

            //Set Instance
            var objRect = obj.GetComponent<RectTransform>();
            objRect.SetParent(_root);
            // Zero size delta with full-range anchors stretches the panel to fill _root exactly.
            objRect.sizeDelta = Vector2.zero;
            objRect.anchorMin = Vector2.zero;
            objRect.anchorMax = Vector2.one;
            objRect.anchoredPosition = Vector2.zero;
            objRect.pivot = new Vector2(0.5f, 0.5f);
            objRect.SetDefaultScale();

            // Round-tripping through a Vector2 drops z, which sets the local z position to 0.
            Vector2 pos = objRect.transform.localPosition;
            objRect.transform.localPosition = pos;
            mInstance = obj.GetComponent<SystemSettingsUI>();
            return mInstance;
        }

        private void Awake()
        {
            m_BackButton.onClick.AddListener(OnClick_BackButton);
            m_SavingTipTitle.text = Localization.Get("系統訊息/處理中");
        }

        private void OnDestroy()
        {
            m_BackButton.onClick.RemoveListener(OnClick_BackButton);
            GlobalBack.RemoveListener(Hide);
            mInstance = null;
        }

        public void Show(bool _isLobby)
        {
            if (!_isLobby)
            {
                // Only in-game use gets the back listener and back button; the lobby relies on its
                // own navigation.
                GlobalBack.AddListener(Hide);
            }

            m_Canvas.enabled = true;
            m_CanvasGroup.SetActiveWithAlpha(true);
            m_SavingTip.SetActive(false);
            m_Bg.color = _isLobby ? Color.white : new Color(0, 0, 0, 0.8f);
            m_MainPageRectTrans.sizeDelta = _isLobby ? mLobbyMainPageSize : mGameMainPageSize;
            m_MainPageRectTrans.anchoredPosition = _isLobby ? mLobbyMainAnchorPosition : mGameMainAnchorPosition;
            m_BackButton.gameObject.SetActive(!_isLobby);
            m_MainSettings.Show(_isLobby);
        }

        public void Hide()
        {
            // Saves before NeedRestart is read, so the restart check reflects the values just
            // saved.
            m_MainSettings.SaveData(false);
            
            if (m_MainSettings.NeedRestart)
            {
                HintPanel.Show(Localization.Get("設定/重新啟動標題"), Localization.Get("設定/重新啟動說明"), HintPanel.ButtonType.None, 40);
                HintPanel.Instance.CustomSetButton(0, Localization.Get("語系更改/btn1"), null);
                HintPanel.Instance.CustomSetButton(1, Localization.Get("語系更改/btn2"), null);
                // Event_RestartCheck unsubscribes itself on the first close, so each Hide that
                // needs a restart handles exactly one dialog result.
                HintPanel.Event_OnClosed += Event_RestartCheck;
            }
            else
            {
                HideProcess();
            }
        }

        private void HideProcess()
        {
            m_SavingTip.SetActive(true);
            // StartCoroutine needs this object to be active. The canvas is hidden only after the
            // coroutine finishes.
            StartCoroutine(this.DelayToChange());
            GlobalBack.RemoveListener(Hide);
        }

        private IEnumerator DelayToChange()
        {
            // Waiting one frame keeps the saving tip on screen for at least one frame before the
            // settings are applied.
            yield return null;
            SystemSettings.RefreshResolution();
            SystemSettings.ChangeTextureQuality();
            m_SavingTip.SetActive(false);
            m_Canvas.enabled = false;
            m_CanvasGroup.SetActiveWithAlpha(false);
        }

        private void OnClick_BackButton()
        {
            Hide();
        }

        private void Event_RestartCheck(HintPanel.ButtonType _type)
        {
            HintPanel.Event_OnClosed -= Event_RestartCheck;
            // Only the confirm button restarts; any other close result falls through to a normal
            // hide.
            if (_type == HintPanel.ButtonType.確認)
            {
                SceneSwitch.SwitchTo("Launcher", "OnVersionVerifyResult, case 0");
            }
            else
            {
                HideProcess();
            }
        }
    }
}
