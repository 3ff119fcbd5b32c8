/*
 * Mirrors the player's stored preferences into a settings panel and writes changes back. `Show`
 * records whether the panel is open in the lobby, then `LoadData` pushes stored or default values
 * into small nested wrapper classes around buttons and sliders. When the user acts, each wrapper
 * calls back into a handler here, which applies the change at once (audio mixer, game events,
 * frame rate, `PlayerPrefsManager`). `SaveData` writes every widget value in one pass and flags
 * `NeedRestart` when the chosen language differs from the active one. `Awake` must run before any
 * load, because wrapper `Init` caches the slider ranges that `SetValue` uses.
 */
namespace Ixvirex.UI.Common.SystemSettings
{
    using Ixvirex.Game;
    using Ixvirex.UI.Lobby;
    using SystemSettings = Ixvirex.SystemSettings;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    public class MainSettings : MonoBehaviour
    {
        #region PublicProperties
        /// <summary>
        /// Set to true by `SaveData` when the chosen language differs from
        /// `Localization.CurrentLanguage`; nothing in this class sets it back to false.
        /// </summary>
        public bool NeedRestart { get; private set; }
        #endregion
        #region PrivateVariable
        /// <summary>
        /// Radio group whose selected index is cast to `SystemSettings.PerformanceType` when saving
        /// and set from the stored or recommended type when loading.
        /// </summary>
        [SerializeField] private CustomToggle m_Performance;
        /// <summary>
        /// Selected index is cast to `LanguageType` in `SaveData`. It has no callback, so a
        /// language pick takes effect only when `SaveData` runs.
        /// </summary>
        [SerializeField] private CustomToggle m_Language;

        [SerializeField] private CustomOption m_Music;
        [SerializeField] private CustomOption m_SFX;
        [SerializeField] private CustomOption m_Voice;
        [SerializeField] private CustomOption m_Location;
        [SerializeField] private CustomOption m_RecordVoice;

        [SerializeField] private CustomOption m_AimAssist;
        [SerializeField] private CustomOption m_Preload;

        [SerializeField] private Button m_CustomizeGameUIButton;
        [SerializeField] private Button m_ResetButton;
        [SerializeField] private Button m_ConfirmButton;

        [SerializeField] private SettingBar m_Resolution;
        [SerializeField] private SettingBar m_FPS;

        /// <summary>
        /// Unlike the other bars, its label shows an entry from a fixed list of integers instead of
        /// a linearly rescaled number.
        /// </summary>
        [SerializeField] private CustomRangeSettingBar m_TexturesFilter;
        [SerializeField] private SettingBar m_NormalSensitivity;
        [SerializeField] private SettingBar m_SniperSensitivity;

        /// <summary>
        /// Labels filled once from localization keys in `Start`.
        /// </summary>
        [SerializeField] private Texts m_Texts;

        [System.Serializable]
        private class Texts
        {
            public Text Performance;
            public Text Sensitivity;
            public Text Sound;
            public Text ETC;
            public Text Language;
            public Text Music;
            public Text SFX;
            public Text Voice;
            public Text AimAssist;
            public Text Preload;
            public Text High;
            public Text Medium;
            public Text Low;
            public Text Custom;
            public Text CustomizeGameUI;
            public Text Reset;
            public Text Confirm;
            public Text Resolution;
            public Text TexturesFilter;
            public Text NormalSensitivity;
            public Text SniperSensitivity;
            public Text PermissionLocation;
            public Text PermissionRecordAudio;
        }

        /// <summary>
        /// Grey used for the titles of unselected toggle buttons and of the inactive side of each
        /// on/off option.
        /// </summary>
        private static readonly Color DisabledColor = new Color(0.63f, 0.63f, 0.63f);
        /// <summary>
        /// Stored by `Show`; `SaveData` runs `PreloadBundlePanel.Check` only when this is true.
        /// </summary>
        private bool mIsLobby;
        #endregion

        #region PrivateClass
        /// <summary>
        /// Radio-style group: `m_Buttons`, `m_Icons` and `m_Titles` are parallel arrays, so entry i
        /// of each belongs to choice i.
        /// </summary>
        [System.Serializable]
        private class CustomToggle
        {
            /// <summary>
            /// Index of the selected choice; it changes only through `SetValue`, either directly or
            /// after a click.
            /// </summary>
            public int Value { get; private set; }

            [SerializeField] private UnityEngine.UI.Button[] m_Buttons = new UnityEngine.UI.Button[0];
            [SerializeField] private GameObject[] m_Icons = new GameObject[0];
            [SerializeField] private Graphic[] m_Titles = new Graphic[0];

            private System.Action mCallback = null;

            /// <summary>
            /// Stores the optional callback and wires every button to report its own index.
            /// </summary>
            public void Init(System.Action _callback = null)
            {
                this.mCallback = _callback;

                if (this.m_Buttons.Length != this.m_Icons.Length || this.m_Buttons.Length != this.m_Titles.Length)
                {
                    // Logging does not stop initialisation. `SetValue` later indexes icons and
                    // titles with every button index, so the arrays are expected to match.
                    global::DebugHelper.LogErrorFormat("數量不符, btn:{0}, icon:{1}, title:{2}", this.m_Buttons.Length, this.m_Icons.Length, this.m_Titles.Length);
                }

                for (int i = 0; i < this.m_Buttons.Length; i++)
                {
                    // A C# for-loop shares one variable across iterations. Without this copy every
                    // lambda would see the final value `m_Buttons.Length` instead of its own
                    // index.
                    int temp = i;
                    this.m_Buttons[i].onClick.AddListener(() => { this.OnClick_Button(temp); } );
                }
            }

            /// <summary>
            /// Clears every listener on these buttons, including any added outside this class.
            /// </summary>
            public void Destroy()
            {
                for (int i = 0; i < this.m_Buttons.Length; i++)
        		{
                    this.m_Buttons[i].onClick.RemoveAllListeners();
        		}
            }

            /// <summary>
            /// Visual-only update with no callback, so loading values never triggers the handlers.
            /// The chosen button is made non-interactable so clicking it again does nothing; its
            /// icon shows and its title turns white, while the others turn grey. An index outside
            /// the array, such as -1, leaves every button selectable, yet `Value` still stores it.
            /// </summary>
            public void SetValue(int _index)
            {
                this.Value = _index;

                for (int i = 0; i < this.m_Buttons.Length; i++)
        		{
                    bool isActive = (i == _index);

                    this.m_Buttons[i].interactable = !isActive;
                    this.m_Icons[i].SetActive(isActive);
                    this.m_Titles[i].color = isActive ? Color.white : MainSettings.DisabledColor;
        		}

            }

            /// <summary>
            /// User path: redraw first, then notify, so the callback sees the new `Value`.
            /// </summary>
            private void OnClick_Button(int _index)
            {
                this.SetValue(_index);

                if (this.mCallback != null)
                {
                    this.mCallback();
                }
            }
        }

        /// <summary>
        /// Two-state switch driven by a single button that flips between the `m_On` and `m_Off`
        /// visuals and titles.
        /// </summary>
        [System.Serializable]
        private class CustomOption
        {
            public bool IsOn { get; private set; }

            [SerializeField] private GameObject m_On = null;
            [SerializeField] private GameObject m_Off = null;
            [SerializeField] private Text m_OnTitle = null;
            [SerializeField] private Text m_OffTitle = null;
            [SerializeField] private Button m_Button = null;

            private System.Action<bool> mCallback = null;

            public void Init(System.Action<bool> _callback = null)
            {
                this.mCallback = _callback;
                this.m_Button.onClick.AddListener(this.OnButton_Click);
            }

            public void Destroy()
            {
                this.m_Button.onClick.RemoveListener(this.OnButton_Click);
            }

            /// <summary>
            /// Like `CustomToggle.SetValue`, this only updates state and visuals and fires no
            /// callback.
            /// </summary>
            public void SetValue(bool _isOn)
            {
                this.IsOn = _isOn;

                this.m_On.SetActive(_isOn);
                this.m_Off.SetActive(!_isOn);

                this.m_OnTitle.color = _isOn ? Color.white : MainSettings.DisabledColor;
                this.m_OffTitle.color = _isOn ? MainSettings.DisabledColor : Color.white;
            }

            /// <summary>
            /// Flips the state, redraws, then hands the new state to the callback. The handlers
            /// therefore receive the value the switch now shows.
            /// </summary>
            private void OnButton_Click()
            {
                this.IsOn = !this.IsOn;

                this.SetValue(this.IsOn);

                if (this.mCallback != null)
                {
                    this.mCallback(this.IsOn);
                }
            }
        }

        /// <summary>
        /// Wraps a `Slider`. `Value` and the callback carry the raw slider value, while the text
        /// shows that position rescaled into `m_DisplayMinValue`..`m_DisplayMaxValue` and floored
        /// to an integer.
        /// </summary>
        [System.Serializable]
        private class SettingBar
        {
            public float Value { get; private set; }

            [SerializeField] private Slider m_Bar = null;
            [SerializeField] private Text m_Value = null;
            /// <summary>
            /// Range used only for the label text; the slider keeps its own min and max.
            /// </summary>
            [SerializeField] private float m_DisplayMinValue = 0;
            [SerializeField] private float m_DisplayMaxValue = 1.0f;
            /// <summary>
            /// Composite format string with a `{0}` placeholder that receives the integer text;
            /// when empty, the bare number is shown.
            /// </summary>
            [SerializeField] private string m_DisplayFormat = string.Empty;

            private System.Action<float> mCallback = null;
            /// <summary>
            /// Filled from the slider in `Init`. Before that both are 0, so the ratio in `SetValue`
            /// would divide by zero.
            /// </summary>
            private float mSliderMinValue = 0;
            private float mSliderMaxValue = 0;

            public void Init(System.Action<float> _callback = null)
            {
                this.mCallback = _callback;
                this.mSliderMinValue = this.m_Bar.minValue;
                this.mSliderMaxValue = this.m_Bar.maxValue;
                this.m_Bar.onValueChanged.AddListener(this.OnValueChanged);
            }

            public void Destroy()
            {
                this.m_Bar.onValueChanged.RemoveListener(this.OnValueChanged);
            }

            /// <summary>
            /// Setting `Slider.value` to a different value raises `onValueChanged`, so a load can
            /// also reach `OnValueChanged` and the panel callback. That re-entry sets the same
            /// value again, which raises no further event.
            /// </summary>
            public void SetValue(float _value)
            {
                this.Value = _value;
                this.m_Bar.value = _value;

                // Converts the value to its position in the slider range, clamped to 0..1.
                // Example: slider 0..2 with value 0.5 gives 1 - (2 - 0.5) / 2 = 0.25, and a
                // display range of 0..100 then shows 25.
                float ratio = Mathf.Clamp01(1.0f - (this.mSliderMaxValue - _value) / (this.mSliderMaxValue - this.mSliderMinValue));
                float displayValue = Mathf.Clamp(this.m_DisplayMinValue + (this.m_DisplayMaxValue - this.m_DisplayMinValue) * ratio, this.m_DisplayMinValue, this.m_DisplayMaxValue);
                // Floors rather than rounds, so a display value of 99.9 shows as 99.
                string finalDisplay = Mathf.FloorToInt(displayValue).ToString();
                this.m_Value.text = string.IsNullOrEmpty(this.m_DisplayFormat) ? finalDisplay : string.Format(this.m_DisplayFormat, finalDisplay);
            }

            private void OnValueChanged(float _value)
            {
                this.SetValue(_value);

                if (this.mCallback != null)
                {
                    this.mCallback(_value);
                }
            }
        }

        /// <summary>
        /// Slider wrapper whose label picks one of `m_DisplayValues` according to the slider
        /// position, for bars whose steps map to fixed numbers.
        /// </summary>
        [System.Serializable]
        private class CustomRangeSettingBar
        {
            public float Value { get; private set; }

            [SerializeField] private Slider m_Bar = null;
            [SerializeField] private Text m_Value = null;
            /// <summary>
            /// Needs at least one entry: with an empty array the index below is 0 and the lookup
            /// throws.
            /// </summary>
            [SerializeField] private int[] m_DisplayValues = new int[0];
            [SerializeField] private string m_DisplayFormat = string.Empty;

            private System.Action<float> mCallback = null;
            private float mSliderMinValue = 0;
            private float mSliderMaxValue = 0;

            /// <summary>
            /// Same setup as `SettingBar.Init`: it caches the slider range before any `SetValue`
            /// uses it.
            /// </summary>
            public void Init(System.Action<float> _callback = null)
            {
                this.mCallback = _callback;
                this.mSliderMinValue = this.m_Bar.minValue;
                this.mSliderMaxValue = this.m_Bar.maxValue;
                this.m_Bar.onValueChanged.AddListener(this.OnValueChanged);
            }

            public void Destroy()
            {
                this.m_Bar.onValueChanged.RemoveListener(this.OnValueChanged);
            }

            public virtual void SetValue(float _value)
            {
                this.Value = _value;
                this.m_Bar.value = _value;

                // Same 0..1 slider position as in `SettingBar`.
                float ratio = Mathf.Clamp01(1.0f - (this.mSliderMaxValue - _value) / (this.mSliderMaxValue - this.mSliderMinValue));
                // Ceiling, so only ratio 0 reaches the first entry. Example: with 4 entries, ratio
                // 0.1 gives ceil(3 × 0.1) = 1 and ratio 0.5 gives ceil(1.5) = 2.
                int index = Mathf.CeilToInt((this.m_DisplayValues.Length - 1) * ratio);
                int displayValue = this.m_DisplayValues[index];
                string finalDisplay = Mathf.FloorToInt(displayValue).ToString();
                this.m_Value.text = string.IsNullOrEmpty(this.m_DisplayFormat) ? finalDisplay : string.Format(this.m_DisplayFormat, finalDisplay);
            }

            private void OnValueChanged(float _value)
            {
                this.SetValue(_value);

                if (this.mCallback != null)
                {
                    this.mCallback(_value);
                }
            }
        }
        #endregion

        #region PublicFunction
        #endregion
        #region PrivateFunction
        /// <summary>
        /// Subscribes the panel buttons and initialises every wrapper with its handler. It hides
        /// the customize button until `Show` decides whether it applies.
        /// </summary>
        private void Awake()
        {
            this.m_CustomizeGameUIButton.onClick.AddListener(this.OnClick_CustomizeGameUIButton);
            this.m_ResetButton.onClick.AddListener(this.OnClick_ResetButton);
            this.m_ConfirmButton.onClick.AddListener(this.OnClick_ConfirmButton);

            // Performance
            this.m_Performance.Init(this.OnValueChanged_Performance);
            // No callback: the language choice is read only in `SaveData`.
            this.m_Language.Init();

            this.m_Music.Init(this.OnValueChanged_Music);
            this.m_SFX.Init(this.OnValueChanged_SFX);
            this.m_Voice.Init(this.OnValueChanged_Voice);
            this.m_AimAssist.Init(this.OnValueChanged_AimAssit);
            this.m_Preload.Init(this.OnValueChanged_Preload);
            this.m_Location.Init(this.OnValueChanged_Location);
            this.m_RecordVoice.Init(this.OnValueChanged_RecordVoice);

            // Detail Settings
            this.m_Resolution.Init(this.OnValueChanged_Resolution);
            this.m_FPS.Init(this.OnValueChanged_FPS);
            this.m_TexturesFilter.Init(this.OnValueChanged_TextureFilter);
            this.m_NormalSensitivity.Init(this.OnValueChanged_Sensitivity);
            this.m_SniperSensitivity.Init(this.OnValueChanged_SniperSensitivity);

            // `Show` turns this back on only when the panel is opened in the lobby.
            this.m_CustomizeGameUIButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Fills the static labels from localization keys, once per panel instance.
        /// </summary>
        private void Start()
        {
            this.m_Texts.Performance.text = Localization.Get("介面文字/效能");
            this.m_Texts.Sensitivity.text = Localization.Get("設定/靈敏度");
            this.m_Texts.Sound.text = Localization.Get("設定/聲音");
            this.m_Texts.ETC.text = Localization.Get("設定/其他");
            this.m_Texts.Language.text = Localization.Get("設定/選擇語言");
            this.m_Texts.Music.text = Localization.Get("設定/音樂");
            this.m_Texts.SFX.text = Localization.Get("設定/音效");
            this.m_Texts.Voice.text = Localization.Get("介面文字/語音");
            this.m_Texts.AimAssist.text = Localization.Get("設定/輔助瞄準");
            this.m_Texts.Preload.text = Localization.Get("設定/預載");
            this.m_Texts.High.text = Localization.Get("介面文字/高");
            this.m_Texts.Medium.text = Localization.Get("介面文字/中");
            this.m_Texts.Low.text = Localization.Get("介面文字/省電");
            this.m_Texts.Custom.text = Localization.Get("介面文字/自訂");
            this.m_Texts.CustomizeGameUI.text = Localization.Get("設定/按鈕位置");
            this.m_Texts.Reset.text = Localization.Get("設定/恢復預設值");
            this.m_Texts.Confirm.text = Localization.Get("介面文字/確認");
            this.m_Texts.Resolution.text = Localization.Get("介面文字/解析度");
            this.m_Texts.TexturesFilter.text = Localization.Get("介面文字/材質精細度");
            this.m_Texts.NormalSensitivity.text = Localization.Get("設定/一般靈敏度");
            this.m_Texts.SniperSensitivity.text = Localization.Get("設定/狙擊槍靈敏度");
            this.m_Texts.PermissionLocation.text = Localization.Get("介面文字/定位權限");
            this.m_Texts.PermissionRecordAudio.text = Localization.Get("介面文字/錄音權限");
        }

        /// <summary>
        /// Detaches the panel buttons and releases the wrappers' listeners.
        /// </summary>
        private void OnDestroy()
        {
            this.m_CustomizeGameUIButton.onClick.RemoveListener(this.OnClick_CustomizeGameUIButton);
            this.m_ResetButton.onClick.RemoveListener(this.OnClick_ResetButton);
            this.m_ConfirmButton.onClick.RemoveListener(this.OnClick_ConfirmButton);
            this.m_Performance.Destroy();
            this.m_Music.Destroy();
            this.m_SFX.Destroy();
            this.m_Voice.Destroy();
            this.m_AimAssist.Destroy();
            this.m_Location.Destroy();
            this.m_RecordVoice.Destroy();
        }

        /// <summary>
        /// Called each time the panel opens. It reloads stored values, so unsaved slider and switch
        /// states from a previous opening are overwritten.
        /// </summary>
        public void Show(bool _isLobby)
        {
            this.mIsLobby = _isLobby;
            this.m_CustomizeGameUIButton.gameObject.SetActive(_isLobby);

            this.LoadData();
        }

        /// <summary>
        /// With `_isReset`, writes fixed defaults and recommended performance values and skips the
        /// preset, preload check and language steps. Otherwise it writes what the widgets show.
        /// </summary>
        public void SaveData(bool _isReset = false)
        {
            // Featuer
            PlayerPrefsManager.MusicActivated = _isReset ? true : this.m_Music.IsOn;
            PlayerPrefsManager.SFXActivated = _isReset ? true : this.m_SFX.IsOn;
            PlayerPrefsManager.VoiceChatActivated = _isReset ? true : this.m_Voice.IsOn;
            PlayerPrefsManager.AimAssistActivated = _isReset ? true : this.m_AimAssist.IsOn;
            PlayerPrefsManager.PreloadActivated = _isReset ? false : this.m_Preload.IsOn;
            PlayerPrefsManager.LocationActivated = _isReset ? false : this.m_Location.IsOn;
            PlayerPrefsManager.RecordAudioActivated = _isReset ? false : this.m_RecordVoice.IsOn;

            // Performance
            PlayerPrefsManager.ResolutionScaleRate = _isReset ? SystemSettings.GetRecommandResolutionScaleRate() : this.m_Resolution.Value;
            // Rounded and kept within 30..60; for example 44.6 becomes 45 and 75 becomes 60.
            PlayerPrefsManager.FPS = _isReset ? SystemSettings.GetRecommandFPS() : Mathf.Clamp(Mathf.RoundToInt(this.m_FPS.Value), 30, 60);
            PlayerPrefsManager.TexturesQuality = _isReset ? SystemSettings.GetRecommandTextureQuality() : Mathf.RoundToInt(this.m_TexturesFilter.Value);
            // These defaults (100 and 2) match the ones `LoadData` shows on reset.
            PlayerPrefsManager.NormalSensitivity = _isReset ? 100.0f : this.m_NormalSensitivity.Value;
            PlayerPrefsManager.SniperSensitivity = _isReset ? 2.0f : this.m_SniperSensitivity.Value;

            if (!_isReset)
            {
                // Runs after the fields above, so a non-Custom preset overwrites the resolution,
                // FPS and texture values just written from the sliders.
                this.SavePerformanceSettings();

                if (this.mIsLobby == true)
                {
                    PreloadBundlePanel.Check();
                }

                // The enum name is stored as the language preference. A restart is flagged only
                // when it differs from the language currently in use.
                string languageType = ((LanguageType)this.m_Language.Value).ToString();
                PlayerPrefsManager.Localization.Value = languageType;

                if (Localization.CurrentLanguage != languageType)
                {
                    this.NeedRestart = true;
                }
            }

        }

        /// <summary>
        /// Applies the selected preset: it sets `Application.targetFrameRate` from the preset's FPS
        /// for every type, including Custom. For any type other than Custom it also overwrites
        /// resolution, FPS and texture quality with the preset values. It then records the selected
        /// type.
        /// </summary>
        public void SavePerformanceSettings()
        {
            SystemSettings.PerformanceType finalType = (SystemSettings.PerformanceType)this.m_Performance.Value;
            int fps = SystemSettings.GetFPS(finalType);
            Application.targetFrameRate = fps;

            if (finalType != SystemSettings.PerformanceType.Custom)
            {
                PlayerPrefsManager.ResolutionScaleRate = SystemSettings.GetResolution(finalType);
                PlayerPrefsManager.FPS = fps;
                PlayerPrefsManager.TexturesQuality = SystemSettings.GetTexturesFilter(finalType);
            }

            PlayerPrefsManager.PerformanceOption = finalType;
        }

        /// <summary>
        /// Pushes stored values, or defaults when `_isReset`, into the widgets. On/off `SetValue`
        /// fires no callbacks, but slider `SetValue` may reach the detail handlers.
        /// </summary>
        public void LoadData(bool _isReset = false)
        {
            bool music = true;
            bool sound = true;
            bool chating = true;
            bool aimAssist = true;
            bool preload = false;
            this.m_Music.SetValue(_isReset ? music : PlayerPrefsManager.MusicActivated);
            this.m_SFX.SetValue(_isReset ? sound : PlayerPrefsManager.SFXActivated);
            this.m_Voice.SetValue(_isReset ? chating : PlayerPrefsManager.VoiceChatActivated);
            this.m_AimAssist.SetValue(_isReset ? aimAssist : PlayerPrefsManager.AimAssistActivated);
            this.m_Preload.SetValue(_isReset ? preload : PlayerPrefsManager.PreloadActivated);
            // Always taken from the stored preference, even on reset.
            this.m_Language.SetValue(SystemSettings.GetLanguageByName(PlayerPrefsManager.Localization.Value));

            bool location = _isReset ? false : PlayerPrefsManager.LocationActivated;
            // A stored "on" is shown only while the OS permission is still granted; the stored
            // preference itself is left unchanged here.
            location = location ? PermissionManager.IsPermitted(UserPermission.Location) : location;
            this.m_Location.SetValue(location);

            bool recordAudio = _isReset ? false : PlayerPrefsManager.RecordAudioActivated;
            recordAudio = recordAudio ? PermissionManager.IsPermitted(UserPermission.RecordAudio) : recordAudio;
            this.m_RecordVoice.SetValue(recordAudio);

            this.m_NormalSensitivity.SetValue(_isReset ? 100.0f : PlayerPrefsManager.NormalSensitivity);
            this.m_SniperSensitivity.SetValue(_isReset ? 2.0f : PlayerPrefsManager.SniperSensitivity);
            // Sliders load first, and may move the preset toggle through
            // `CheckPerformanceSettings`. `CheckPerformanceToggles` then sets the stored or
            // recommended type last, so that type is what the toggle ends on.
            this.LoadPerformanceSettings(_isReset);
            this.CheckPerformanceToggles(_isReset);

            // Reset must also apply the defaults, since the on/off `SetValue` calls above did not
            // reach the mixer or game events.
            if (_isReset)
            {
                this.OnValueChanged_Music(music);
                this.OnValueChanged_SFX(sound);
                this.OnValueChanged_Voice(chating);
                this.OnValueChanged_AimAssit(aimAssist);
                this.OnValueChanged_Preload(preload);
                // `SaveData(true)` persists the defaults. `SavePerformanceSettings` then stores
                // the recommended type now on the toggle and, when it is not Custom, that preset's
                // values.
                this.SaveData(true);
                this.SavePerformanceSettings();
            }
        }

        /// <summary>
        /// Moves the three detail sliders to the recommended values on reset, otherwise to the
        /// stored ones.
        /// </summary>
        private void LoadPerformanceSettings(bool _isReset = false)
        {
            if (_isReset)
            {
                this.m_Resolution.SetValue(SystemSettings.GetRecommandResolutionScaleRate());
                this.m_FPS.SetValue(SystemSettings.GetRecommandFPS());
                this.m_TexturesFilter.SetValue(SystemSettings.GetRecommandTextureQuality());
            }
            else
            {
                this.m_Resolution.SetValue(PlayerPrefsManager.ResolutionScaleRate);
                this.m_FPS.SetValue(PlayerPrefsManager.FPS);
                this.m_TexturesFilter.SetValue(PlayerPrefsManager.TexturesQuality);
            }
        }

        /// <summary>
        /// Selects the recommended type on reset, otherwise the stored `PerformanceOption`.
        /// </summary>
        public void CheckPerformanceToggles(bool _isReset = false)
        {
            SystemSettings.PerformanceType finalType = _isReset ? SystemSettings.GetRecommandPerformanceType() : PlayerPrefsManager.PerformanceOption;
            this.m_Performance.SetValue((int)finalType);
        }

        /// <summary>
        /// Sets the preset toggle to the type `SystemSettings.GetPerformanceType` reports. It runs
        /// after each detail slider change so the toggle follows the detail values.
        /// </summary>
        public void CheckPerformanceSettings()
        {
            SystemSettings.PerformanceType type = SystemSettings.GetPerformanceType();
            this.m_Performance.SetValue((int)type);
        }

        /// <summary>
        /// Picking a preset saves its values and frame rate, then reloads the sliders so they show
        /// that preset.
        /// </summary>
        private void OnValueChanged_Performance()
        {
            this.SavePerformanceSettings();
            this.LoadPerformanceSettings();
        }

        private void OnValueChanged_Music(bool _isOn)
        {
            // Takes effect at once through the mixer; the preference is written only by
            // `SaveData`.
            AudioMixerManager.Instance.MusicActive = _isOn;
        }

        private void OnValueChanged_SFX(bool _isOn)
        {
            AudioMixerManager.Instance.SoundActive = _isOn;
        }

        /// <summary>
        /// Unlike music and SFX, this preference is written immediately as well as broadcast.
        /// </summary>
        private void OnValueChanged_Voice(bool _isOn)
        {
            PlayerPrefsManager.VoiceChatActivated = _isOn;
            GameEventDispatcher.OnVoiceChatChange(_isOn);
        }

        private void OnValueChanged_AimAssit(bool _isOn)
        {
            PlayerPrefsManager.AimAssistActivated = _isOn;
            GameEventDispatcher.OnAimAssistChange(_isOn);
        }

        /// <summary>
        /// Turning preload off also interrupts any preload already running.
        /// </summary>
        private void OnValueChanged_Preload(bool _isOn)
        {
            PlayerPrefsManager.PreloadActivated = _isOn;

            if (_isOn == false)
            {
                BundlePreloader.Interrupt();
            }
        }

        /// <summary>
        /// When switching on without OS permission, the switch already shows "on" but the
        /// preference is not written. Confirming the hint starts the permission request, while any
        /// other button turns the switch back off. Switching off, or on with permission, is stored
        /// and broadcast at once.
        /// </summary>
        private void OnValueChanged_Location(bool _isOn)
        {
            if (_isOn && !PermissionManager.IsPermitted(UserPermission.Location))
            {
                Ixvirex.HintPanel.Show(
                    Localization.Get("介面文字/定位權限"), 
                    Localization.Get("系統訊息/定位權限內文"), 
                    Ixvirex.HintPanel.ButtonType.確認_取消, 40);
                
                Ixvirex.HintPanel.Event_OnClosed += (button) =>
                {
                    if (button == Ixvirex.HintPanel.ButtonType.確認)
                    {
                        this.StartCoroutine(this.WaitLocationPermission_co());
                    }
                    else
                    {
                        this.m_Location.SetValue(false);
                    }
                };
            }
            else
            {
                PlayerPrefsManager.LocationActivated = _isOn;
                Ixvirex.Game.GameEventDispatcher.OnLocationChanged(_isOn);
            }
        }

        /// <summary>
        /// Waits for the request to finish, then re-checks the permission. Only a grant is stored
        /// and broadcast; a denial just turns the switch off, and the stored preference keeps its
        /// old value.
        /// </summary>
        private IEnumerator WaitLocationPermission_co()
        {
            yield return this.StartCoroutine(PermissionManager.ReuestPermission_co(UserPermission.Location, this));

            bool isPermitted = PermissionManager.IsPermitted(UserPermission.Location);

            if (isPermitted)
            {
                PlayerPrefsManager.LocationActivated = isPermitted;
                Ixvirex.Game.GameEventDispatcher.OnLocationChanged(isPermitted);
            }
            else
            {
                this.m_Location.SetValue(false);
            }
        }

        /// <summary>
        /// Same flow as `OnValueChanged_Location`, for the microphone permission.
        /// </summary>
        private void OnValueChanged_RecordVoice(bool _isOn)
        {
            if (_isOn && !PermissionManager.IsPermitted(UserPermission.RecordAudio))
            {
                Ixvirex.HintPanel.Show(
                    Localization.Get("介面文字/錄音權限"), 
                    Localization.Get("系統訊息/錄音權限內文"), 
                    Ixvirex.HintPanel.ButtonType.確認_取消, 40);
                    
                Ixvirex.HintPanel.Event_OnClosed += (button) =>
                {
                    if (button == Ixvirex.HintPanel.ButtonType.確認)
                    {
                        this.StartCoroutine(this.WaitRecordAudioPermission_co());
                    }
                    else
                    {
                        this.m_RecordVoice.SetValue(false);
                    }
                };
            }
            else
            {
                PlayerPrefsManager.RecordAudioActivated = _isOn;
                Ixvirex.Game.GameEventDispatcher.OnRecordAudioChanged(_isOn);
            }
        }

        /// <summary>
        /// Same as `WaitLocationPermission_co`, for the record-audio permission.
        /// </summary>
        private IEnumerator WaitRecordAudioPermission_co()
        {
            yield return this.StartCoroutine(PermissionManager.ReuestPermission_co(UserPermission.RecordAudio, this));

            bool isPermitted = PermissionManager.IsPermitted(UserPermission.RecordAudio);

            if (isPermitted)
            {
                PlayerPrefsManager.RecordAudioActivated = isPermitted;
                Ixvirex.Game.GameEventDispatcher.OnRecordAudioChanged(isPermitted);
            }
            else
            {
                this.m_RecordVoice.SetValue(false);
            }
        }

        private void OnValueChanged_Resolution(float _value)
        {
            // Reads the wrapper's `Value`, which `SetValue` has already set to `_value`.
            PlayerPrefsManager.ResolutionScaleRate = this.m_Resolution.Value;
            this.CheckPerformanceSettings();
        }

        private void OnValueChanged_FPS(float _value)
        {
            // Clamped to 30..60 as in `SaveData`, and applied to the running frame rate as well as
            // stored.
            PlayerPrefsManager.FPS = Application.targetFrameRate = Mathf.Clamp(Mathf.RoundToInt(_value), 30, 60);
            this.CheckPerformanceSettings();
        }

        private void OnValueChanged_TextureFilter(float _value)
        {
            // Stored as a rounded integer quality level, for example 1.6 becomes 2.
            PlayerPrefsManager.TexturesQuality = Mathf.RoundToInt(this.m_TexturesFilter.Value);
            this.CheckPerformanceSettings();
        }

        private void OnValueChanged_Sensitivity(float _value)
        {
            PlayerPrefsManager.NormalSensitivity = _value;
            // Only the normal sensitivity also calls `ChangeMouseSensitivity`; the sniper handler
            // below just stores and broadcasts.
            SystemSettings.ChangeMouseSensitivity();
            GameEventDispatcher.OnSensitivityChange();
        }

        private void OnValueChanged_SniperSensitivity(float _value)
        {
            PlayerPrefsManager.SniperSensitivity = _value;
            GameEventDispatcher.OnSensitivityChange();
        }

        private void OnClick_PerformanceButton()
        {
            this.LoadPerformanceSettings();
        }

        private void OnClick_CustomizeGameUIButton()
        {
            Ixvirex.Lobby.Instance.SwitchPage(LobbyPage.CustomizeGameUISettings);        
        }

        private void OnClick_ResetButton()
        {
            // Loads defaults into the widgets and persists them through the reset path of
            // `LoadData`.
            this.LoadData(true);
        }

        private void OnClick_ConfirmButton()
        {
            GlobalBack.OnBack();
        }

        private void Event_CloseAdvancedSettings()
        {
            // Puts the preset toggle back to the stored `PerformanceOption`.
            this.CheckPerformanceToggles();
        }
        #endregion

        #region ProtectedFunction
        #endregion
    }
}
