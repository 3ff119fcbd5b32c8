/*
 * Drives the panel for performance and sensitivity settings. Events from
 * SystemSettingsEventDispatcher choose which of two roots is visible and open the panel, and the
 * sliders are filled from PlayerPrefsManager. Confirm or back saves the values and closes the
 * panel. The FPS and sensitivity sliders also write PlayerPrefsManager while they move, but
 * resolution and texture values are written only by SaveData. A reset request fills every slider
 * with recommended or fixed defaults and saves them at once. Opening also opens GameSettingModal,
 * and the modal is closed only after the hide tween ends while IsOpen is false.
 */
using Ixvirex.UI.Lobby;
using Ixvirex.UI.Lobby.PreferenceMenu;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Common.SystemSettings
{
    public class AdvancedSettings : MonoBehaviour
    {
        [SerializeField] private CanvasGroup m_CanvasGroup;
        [SerializeField] private Text m_Title;
        [SerializeField] private GameObject m_PerformanceSettingsRoot;
        [SerializeField] private GameObject m_SensitivitySettingsRoot;

        [SerializeField] private Button m_ConfirmButton;

        [SerializeField] private SettingBar m_Resolution;
        [SerializeField] private SettingBar m_FPS;
        [SerializeField] private CustomRangeSettingBar m_TexturesFilter;

        [SerializeField] private SettingBar m_NormalSensitivity;
        [SerializeField] private SettingBar m_SniperSensitivity;

        [SerializeField] private Text m_ResolutionTitle;
        [SerializeField] private Text m_TexturesFilterTitle;
        [SerializeField] private Text m_NormalSensitivityTitle;
        [SerializeField] private Text m_SniperSensitivityTitle;
        [SerializeField] private Text m_ConfirmButtonTitle;

        public bool IsOpen
        {
            get;
            private set;
        }

        /// <summary>
        /// An alpha-only tweener on m_CanvasGroup. Its end event is where GameSettingModal gets
        /// closed after a hide.
        /// </summary>
        private LobbyPageTweener mShowTweener;

        private void Awake()
        {
            // The dispatcher events are static, so these subscriptions are removed in OnDestroy.
            // Without that, the events would still call into this component after it is destroyed.
            SystemSettingsEventDispatcher.Event_OpenPerformanceSettings += Event_OpenPerformanceSettings;
            SystemSettingsEventDispatcher.Event_OpenSensitivitySettings += Event_OpenSensitivitySettings;
            SystemSettingsEventDispatcher.Event_CloseAdvancedSettingsFromGameSettingModal += Event_CloseAdvancedSettingsFromGameSettingModal;
            SystemSettingsEventDispatcher.Event_LoadDefaultSettings += Event_LoadDefaultSettings;
            m_ConfirmButton.onClick.AddListener(OnClick_ConfirmButton);

            // Init must run before any SetValue because it captures the slider min and max that
            // SetValue uses for its ratio. Only FPS and the two sensitivity bars get a callback,
            // so resolution and texture changes stay in the sliders until SaveData runs.
            m_Resolution.Init();
            m_FPS.Init(OnValueChanged_FPS);
            m_TexturesFilter.Init();
            m_NormalSensitivity.Init(OnValueChanged_Sensitivity);
            m_SniperSensitivity.Init(OnValueChanged_SniperSensitivity);

            m_ResolutionTitle.text = Localization.Get("介面文字/解析度");
            m_TexturesFilterTitle.text = Localization.Get("介面文字/材質精細度");
            m_NormalSensitivityTitle.text = Localization.Get("設定/靈敏度");
            m_SniperSensitivityTitle.text = Localization.Get("設定/狙擊槍靈敏度");
            m_ConfirmButtonTitle.text = Localization.Get("介面文字/確認");

            mShowTweener = LobbyPageTweener.CreateAlphaOnlyTweener(null, m_CanvasGroup).Init();
            mShowTweener.Event_OnTweenEnd += Event_TweenEnd;

            // The panel starts hidden. Open shows it through the tweener.
            m_CanvasGroup.SetActiveWithAlpha(false);
        }

        private void OnDestroy()
        {
            SystemSettingsEventDispatcher.Event_OpenPerformanceSettings -= Event_OpenPerformanceSettings;
            SystemSettingsEventDispatcher.Event_OpenSensitivitySettings -= Event_OpenSensitivitySettings;
            SystemSettingsEventDispatcher.Event_CloseAdvancedSettingsFromGameSettingModal -= Event_CloseAdvancedSettingsFromGameSettingModal;
            SystemSettingsEventDispatcher.Event_LoadDefaultSettings -= Event_LoadDefaultSettings;

            mShowTweener.Event_OnTweenEnd -= Event_TweenEnd;
            // Removed here as well, because the GlobalBack listener added in Open stays registered
            // if the panel is destroyed while it is open.
            GlobalBack.RemoveListener(OnClick_ConfirmButton);
            m_ConfirmButton.onClick.RemoveListener(OnClick_ConfirmButton);

            m_Resolution.Destroy();
            m_FPS.Destroy();
            m_TexturesFilter.Destroy();
            m_NormalSensitivity.Destroy();
            m_SniperSensitivity.Destroy();
        }

        /// <summary>
        /// Hides only when something is visible. It then raises CloseAdvancedSettings for other
        /// listeners; this class does not subscribe to that event itself.
        /// </summary>
        public void Close()
        {
            IsOpen = false;

            if (m_CanvasGroup.alpha != 0)
            {
                mShowTweener.Hide();
            }

            SystemSettingsEventDispatcher.CloseAdvancedSettings();
        }

        /// <summary>
        /// Shared by both open events after they pick the visible root and the title. LoadData runs
        /// after Show, so every opening resets the sliders to the stored values and drops any
        /// resolution or texture change that was never confirmed.
        /// </summary>
        private void Open()
        {
            IsOpen = true;

            GameSettingModal.Open();

            // Lets the global back action work like the confirm button, which saves and closes.
            GlobalBack.AddListener(OnClick_ConfirmButton);

            mShowTweener.Show();

            LoadData();
        }

        /// <summary>
        /// With _isReset true, the sliders are ignored and the recommended resolution, FPS and
        /// texture values are written, along with sensitivity 100 and sniper sensitivity 2.
        /// Otherwise the slider values are written, with FPS rounded and clamped to 30..60 (72.3
        /// becomes 60, 24 becomes 30) and texture quality rounded to an int.
        /// </summary>
        private void SaveData(bool _isReset = false)
        {
            PlayerPrefsManager.ResolutionScaleRate = _isReset ? Ixvirex.SystemSettings.GetRecommandResolutionScaleRate() : m_Resolution.Value;
            PlayerPrefsManager.FPS = _isReset ? Ixvirex.SystemSettings.GetRecommandFPS() : Mathf.Clamp(Mathf.RoundToInt(m_FPS.Value), 30, 60);
            PlayerPrefsManager.TexturesQuality = _isReset ? Ixvirex.SystemSettings.GetRecommandTextureQuality() : Mathf.RoundToInt(m_TexturesFilter.Value);

            // 靈敏度預設值
            PlayerPrefsManager.NormalSensitivity = _isReset ? 100f : m_NormalSensitivity.Value;
            PlayerPrefsManager.SniperSensitivity = _isReset ? 2f : m_SniperSensitivity.Value;
        }

        /// <summary>
        /// Pushes values into the sliders. Each SetValue assigns Slider.value, and Unity raises
        /// onValueChanged when that value changes, so loading can also fire the FPS and sensitivity
        /// callbacks and write PlayerPrefsManager.
        /// </summary>
        private void LoadData(bool _isReset = false)
        {
            if (_isReset)
            {
                m_Resolution.SetValue(Ixvirex.SystemSettings.GetRecommandResolutionScaleRate());
                m_FPS.SetValue(Ixvirex.SystemSettings.GetRecommandFPS());
                m_TexturesFilter.SetValue(Ixvirex.SystemSettings.GetRecommandTextureQuality());
            }
            else
            {
                m_Resolution.SetValue(PlayerPrefsManager.ResolutionScaleRate);
                m_FPS.SetValue(PlayerPrefsManager.FPS);
                m_TexturesFilter.SetValue(PlayerPrefsManager.TexturesQuality);
            }

            m_NormalSensitivity.SetValue(_isReset ? 100f : PlayerPrefsManager.NormalSensitivity);
            m_SniperSensitivity.SetValue(_isReset ? 2f : PlayerPrefsManager.SniperSensitivity);

            // A reset is written at once instead of waiting for confirm. A later confirm then
            // saves the same slider values again.
            if (_isReset)
            {
                SaveData(true);
            }
        }

        #region EventCallback
        /// <summary>
        /// The confirm button, GlobalBack and a close request from the game setting modal all end
        /// here. The GlobalBack listener is removed first so that a later back press does not save
        /// and close a panel that is already closed.
        /// </summary>
        private void OnClick_ConfirmButton()
        {
            GlobalBack.RemoveListener(OnClick_ConfirmButton);

            SaveData();
            Close();
        }

        private void OnValueChanged_FPS(float _value)
        {
            // Applies the frame rate live and saves it in the same step. For example, a slider
            // value of 59.6 rounds to 60, so targetFrameRate and PlayerPrefsManager.FPS both
            // become 60.
            Application.targetFrameRate = PlayerPrefsManager.FPS = Mathf.Clamp(Mathf.RoundToInt(_value), 30, 60);
        }

        /// <summary>
        /// Saved on every slider move, before the sensitivity change event is raised.
        /// </summary>
        private void OnValueChanged_Sensitivity(float _value)
        {
            PlayerPrefsManager.NormalSensitivity = _value;

            // 同步送出靈敏度改變訊號
            Ixvirex.Game.GameEventDispatcher.OnSensitivityChange();
        }

        private void OnValueChanged_SniperSensitivity(float _value)
        {
            PlayerPrefsManager.SniperSensitivity = _value;

            // 同步送出靈敏度改變訊號
            Ixvirex.Game.GameEventDispatcher.OnSensitivityChange();
        }

        /// <summary>
        /// Only one of the two roots is active at a time, so the panel shows either the performance
        /// controls or the sensitivity controls, under a matching title.
        /// </summary>
        private void Event_OpenPerformanceSettings()
        {
            m_PerformanceSettingsRoot.SetActive(true);
            m_SensitivitySettingsRoot.SetActive(false);
            m_Title.text = Localization.Get("介面文字/效能");
            Open();
        }

        private void Event_OpenSensitivitySettings()
        {
            m_PerformanceSettingsRoot.SetActive(false);
            m_SensitivitySettingsRoot.SetActive(true);
            m_Title.text = Localization.Get("設定/靈敏度");
            Open();
        }

        private void Event_CloseAdvancedSettingsFromGameSettingModal()
        {
            OnClick_ConfirmButton();
        }

        /// <summary>
        /// The reset path: LoadData(true) fills the sliders and saves the defaults without opening
        /// or closing the panel.
        /// </summary>
        private void Event_LoadDefaultSettings()
        {
            LoadData(true);
        }

        /// <summary>
        /// Fires after both show and hide tweens. The IsOpen check limits closing the modal to the
        /// hide that Close started.
        /// </summary>
        private void Event_TweenEnd()
        {
            if (!IsOpen)
            {
                GameSettingModal.Close();
            }
        }
        #endregion

        /// <summary>
        /// 一般設定bar
        /// 按比例計算出要顯示的數值
        /// </summary>
        [System.Serializable]
        private class SettingBar
        {
            [SerializeField] private Slider m_Bar;
            [SerializeField] private Text m_Value;

            /// <summary>
            /// The range that the slider position maps onto for the label. It is separate from the
            /// slider's own min and max, so the stored Value stays in slider units.
            /// </summary>
            [SerializeField] private float m_DisplayMinValue;
            [SerializeField] private float m_DisplayMaxValue = 1f;
            /// <summary>
            /// Optional string.Format pattern that receives the number as {0}. When empty, the bare
            /// number is shown.
            /// </summary>
            [SerializeField] private string m_DisplayFormat = string.Empty;

            public float Value
            {
                get;
                private set;
            }

            private System.Action<float> mCallback;

            /// <summary>
            /// Slider bounds captured in Init. SetValue divides by their difference.
            /// </summary>
            private float mSliderMinValue;
            private float mSliderMaxValue;

            public void Init(System.Action<float> _callback = null)
            {
                mCallback = _callback;

                this.mSliderMinValue = m_Bar.minValue;
                this.mSliderMaxValue = m_Bar.maxValue;

                m_Bar.onValueChanged.AddListener(OnValueChanged);
            }

            public void Destroy()
            {
                m_Bar.onValueChanged.RemoveListener(OnValueChanged);
            }

            public void SetValue(float _value)
            {
                Value = _value;
                m_Bar.value = _value;
                // Equals (value - min) / (max - min), clamped to 0..1. Example: with slider 0..1,
                // display 0..100 and value 0.257, the rate is 0.257, the display value is 25.7,
                // and the label shows 25 after FloorToInt.
                float valueRate = Mathf.Clamp01(1 - (mSliderMaxValue - _value) / (mSliderMaxValue - mSliderMinValue));
                float displayValue = Mathf.Clamp(m_DisplayMinValue + (m_DisplayMaxValue - m_DisplayMinValue) * valueRate, m_DisplayMinValue, m_DisplayMaxValue);
                string displayValueString = Mathf.FloorToInt(displayValue).ToString();
                m_Value.text = string.IsNullOrEmpty(m_DisplayFormat) ? displayValueString : string.Format(m_DisplayFormat, displayValueString);
            }

            /// <summary>
            /// Slider listener. It refreshes Value and the label, then passes the raw slider value
            /// to the callback, not the display value.
            /// </summary>
            private void OnValueChanged(float _value)
            {
                SetValue(_value);

                if (mCallback != null)
                {
                    mCallback(_value);
                }
            }
        }

        /// <summary>
        /// 自訂範圍設定bar
        /// 直接使用指定的數值作為顯示資訊與savedata
        /// 例如10,20,30
        /// </summary>
        [System.Serializable]
        private class CustomRangeSettingBar
        {
            [SerializeField] private Slider m_Bar;
            [SerializeField] private Text m_Value;
            /// <summary>
            /// The values the label can show, picked by slider position. SetValue needs at least
            /// one entry.
            /// </summary>
            [SerializeField] private int[] m_DisplayValues = new int[0];
            [SerializeField] private string m_DisplayFormat = string.Empty;

            public float Value
            {
                get;
                private set;
            }

            private System.Action<float> mCallback;

            private float mSliderMinValue;
            private float mSliderMaxValue;

            public void Init(System.Action<float> _callback = null)
            {
                mCallback = _callback;

                this.mSliderMinValue = m_Bar.minValue;
                this.mSliderMaxValue = m_Bar.maxValue;

                m_Bar.onValueChanged.AddListener(OnValueChanged);
            }

            public void Destroy()
            {
                m_Bar.onValueChanged.RemoveListener(OnValueChanged);
            }

            /// <summary>
            /// Uses the same rate as SettingBar, but the label comes from m_DisplayValues. Value
            /// stays the raw slider value, which SaveData rounds and stores.
            /// </summary>
            public virtual void SetValue(float _value)
            {
                Value = _value;
                m_Bar.value = _value;
                float valueRate = Mathf.Clamp01(1 - (mSliderMaxValue - _value) / (mSliderMaxValue - mSliderMinValue));
                // CeilToInt rounds the index up, so a position just past an entry's point moves to
                // the next entry. With values {10,20,30}: rate 0 shows 10, rate 0.4 gives
                // ceil(0.8) = 1 and shows 20, and rate 0.51 gives ceil(1.02) = 2 and shows 30.
                int index = Mathf.CeilToInt((m_DisplayValues.Length - 1) * valueRate);
                int pickValue = m_DisplayValues[index];
                string displayValueString = Mathf.FloorToInt(pickValue).ToString();
                m_Value.text = string.IsNullOrEmpty(m_DisplayFormat) ? displayValueString : string.Format(m_DisplayFormat, displayValueString);
            }

            private void OnValueChanged(float _value)
            {
                SetValue(_value);

                if (mCallback != null)
                {
                    mCallback(_value);
                }
            }
        }
    }

    /// <summary>
    /// Static event hub. Each raiser invokes its event only when it has subscribers, so raising an
    /// event with no panel present does nothing.
    /// </summary>
    public class SystemSettingsEventDispatcher
    {
        public static event System.Action Event_OpenPerformanceSettings;
        public static event System.Action Event_OpenSensitivitySettings;
        public static event System.Action Event_CloseAdvancedSettingsFromGameSettingModal;
        public static event System.Action Event_CloseAdvancedSettings;

        public static event System.Action Event_LoadDefaultSettings;

        /// <summary>
        /// Clears every subscriber of all five events, including subscribers that never unsubscribe
        /// themselves.
        /// </summary>
        public static void RemoveAllListeners()
        {
            Event_OpenPerformanceSettings = null;
            Event_OpenSensitivitySettings = null;
            Event_CloseAdvancedSettingsFromGameSettingModal = null;
            Event_CloseAdvancedSettings = null;
            Event_LoadDefaultSettings = null;
        }

        public static void OpenPerformanceSettings()
        {
            if (Event_OpenPerformanceSettings != null)
            {
                Event_OpenPerformanceSettings();
            }
        }

        public static void OpenSensitivitySettings()
        {
            if (Event_OpenSensitivitySettings != null)
            {
                Event_OpenSensitivitySettings();
            }
        }

        public static void CloseAdvancedSettingsFromGameSettingModal()
        {
            if (Event_CloseAdvancedSettingsFromGameSettingModal != null)
            {
                Event_CloseAdvancedSettingsFromGameSettingModal();
            }
        }

        public static void CloseAdvancedSettings()
        {
            if (Event_CloseAdvancedSettings != null)
            {
                Event_CloseAdvancedSettings();
            }
        }

        public static void LoadDefaultSettings()
        {
            if (Event_LoadDefaultSettings != null)
            {
                Event_LoadDefaultSettings();
            }
        }
    }
}
