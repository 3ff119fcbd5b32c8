/*
 * Server-selection screen with test options for the login flow. On start it binds toggles and
 * dropdowns to saved preferences (asset source, log level, preloading, empty-localization keys,
 * language), and gives each server button a handler that carries the button's own name. Picking a
 * server, or being started by an earlier flow step, hides the screen, copies the server and asset
 * source into Param, applies the one-off test switches and starts the next step. Four extra
 * buttons disappear as they are pressed; once all four are gone, a saved flag is set and the
 * camera colour fades to blue.
 */
#define ENABLE_DEBUG_LOG

using UnityEngine;
using UnityEngine.UI;

using Ixvirex.Extensions;
using DG.Tweening;

namespace Ixvirex
{
    public class ServerSelect : MonoBehaviour, ILoginFlow
    {
        /// <summary>
        /// Setter only; StartFlow is called on this value after a server is picked, and nothing
        /// happens when it is null.
        /// </summary>
        public ILoginFlow NextFlow { set { mNextFlow = value; } }
        /// <summary>
        /// The value is accepted and discarded, so this step never reports failure.
        /// </summary>
        public delegateFailure OnFailure { set { } }
        [System.Serializable]
        class ActiveDebugBtns
        {
            public Camera Cam;
            public Button Btn_1;
            public Button Btn_2;
            public Button Btn_3;
            public Button Btn_4;

            public int Count { get; set; }

            public void Init()
            {

                // Each button hides itself on its first press, so it can't be counted again, and
                // Count reaches four only after every button has been hit.
                Btn_1.onClick.AddListener(() =>
                {
                    Count += 1;
                    Btn_1.gameObject.SetActive(false);
                    Check();
                });
                Btn_2.onClick.AddListener(() =>
                {
                    Count += 1;
                    Btn_2.gameObject.SetActive(false);
                    Check();
                });
                Btn_3.onClick.AddListener(() =>
                {
                    Count += 1;
                    Btn_3.gameObject.SetActive(false);
                    Check();
                });
                Btn_4.onClick.AddListener(() =>
                {
                    Count += 1;
                    Btn_4.gameObject.SetActive(false);
                    Check();
                });
            }
            void Check()
            {
                if (Count >= 4)
                {
                    // Stores 1 under "autoActive"; the camera colour tween runs for half a second.
                    PlayerPrefs.SetInt("autoActive", 1);
                    if (Cam)
                    {
                        Cam.DOColor(Color.blue, 0.5f);
                    }
                }
            }
        }
        [System.Serializable]
        class Toggles
        {
            public Toggle DeleteUser;
            public Toggle SkipTutorial;
            public Toggle FullLog;
            public Toggle SkipPreloadingOnStart;
            public Toggle ShowKeyOfEmptyLocalization;
        }

        [System.Serializable]
        class AssetsToggleGroup
        {
            public Toggle Online;
            public Toggle Pre_Client;
            public Toggle Test;
            public Toggle Local;

            /// <summary>
            /// On mobile the local option is hidden, and a saved "local" source is reset to empty
            /// so that no toggle loads as on. Each toggle writes its source name only when switched
            /// on, so switching one off saves nothing.
            /// </summary>
            public void Init()
            {
                if (Application.isMobilePlatform)
                {
                    Local.gameObject.SetActive(false);

                    if (PlayerPrefs.GetString("AssetsSource").Equals("local"))
                    {
                        SetPref(string.Empty);
                    }
                }

                Online.onValueChanged.AddListener((bool b) =>
                {
                    if (b)
                    {
                        SetPref("online");
                    }
                });

                Pre_Client.onValueChanged.AddListener((bool b) =>
                {
                    if (b)
                    {
                        SetPref("pre_client");
                    }
                });

                Test.onValueChanged.AddListener((bool b) =>
                {
                    if (b)
                    {
                        SetPref("test");
                    }
                });

                Local.onValueChanged.AddListener((bool b) =>
                {
                    if (b)
                    {
                        SetPref("local");
                    }
                });
            }

            /// <summary>
            /// Sets all four toggles from the saved string, so an empty or unknown value leaves
            /// every one off. Assigning isOn raises the listeners added in Init, which write the
            /// same value back.
            /// </summary>
            public void LoadPref()
            {
                string val = PlayerPrefs.GetString("AssetsSource");

                Online.isOn = val.Equals("online");
                Pre_Client.isOn = val.Equals("pre_client");
                Test.isOn = val.Equals("test");
                Local.isOn = val.Equals("local");
            }

            void SetPref(string _v)
            {
                PlayerPrefs.SetString("AssetsSource", _v);
            }
        }

        [System.Serializable]
        class Dropdowns
        {
            public Dropdown Account;
            public Dropdown Language;
        }

        [SerializeField]
        private GameObject m_Root;

        [SerializeField]
        private Button[] m_ServerLists;

        [SerializeField]
        private Dropdowns m_Dropdowns;

        [SerializeField]
        private Text m_VersionInfo;

        [SerializeField]
        private ActiveDebugBtns m_ActiveBtns;

        [SerializeField]
        private Toggles m_Toggles;

        [SerializeField]
        private AssetsToggleGroup m_AssetGroup;

        private ILoginFlow mNextFlow;
        private DropdownDataEx mLanguageDatas;


        void Start()
        {
            m_ActiveBtns.Init();
            m_AssetGroup.Init();
            m_AssetGroup.LoadPref();

            // The toggle shows as on only when the saved level is 3, matching what
            // OnFullLogValueChanged sets.
            m_Toggles.FullLog.isOn = PlayerPrefs.GetInt("LOG_LEVEL") == 3;
            m_Toggles.FullLog.onValueChanged.AddListener(OnFullLogValueChanged);

            m_Toggles.SkipPreloadingOnStart.isOn = PlayerPrefsManager.SkipPreloadingOnStart.Value;
            m_Toggles.SkipPreloadingOnStart.onValueChanged.AddListener(OnSkipPreloadingOnStartValueChanged);

            m_Toggles.ShowKeyOfEmptyLocalization.isOn = PlayerPrefsManager.ShowKeyOnEmptyLocalization.Value;
            m_Toggles.ShowKeyOfEmptyLocalization.onValueChanged.AddListener(OnShowKeyOnEmptyLocalizationValueChanged);

            for (int i = 0; i < m_ServerLists.Length; i++)
            {
                // Copied into a local on each pass so that each lambda captures its own button
                // name rather than the shared loop index.
                string tempServer = m_ServerLists[i].name;
                m_ServerLists[i].onClick.AddListener(() =>
                    {
                        OnSelectServer(tempServer);
                    });
            }

            // Needs at least five server buttons; the Select on the first button at the end of
            // Start replaces this selection.
            m_ServerLists[4].Select();

            m_Dropdowns.Account.onValueChanged.AddListener((int i) =>
                {
                });

            m_Dropdowns.Account.value = 0;

            // The language list is rebuilt with two entries whose data values are locale codes;
            // the stored locale picks the starting entry, and each change stores the chosen
            // entry's code.
            mLanguageDatas = new DropdownDataEx(m_Dropdowns.Language);
            mLanguageDatas.Clear();

            mLanguageDatas.Add("正體中文", "zh_tw");
            mLanguageDatas.Add("English", "en_us");

            mLanguageDatas.Select(PlayerPrefsManager.Localization.Value);

            m_Dropdowns.Language.onValueChanged.AddListener((int i) =>
                {
                    PlayerPrefsManager.Localization.Value = mLanguageDatas.GetData(i);
                });
            
            m_VersionInfo.text = Platform.getAppVersion();
            m_ServerLists[0].Select();
        }

        void OnDestroy()
        {
            for (int i = 0; i < m_ServerLists.Length; i++)
            {
                m_ServerLists[i].onClick.RemoveAllListeners();
            }
        }

        /// <summary>
        /// Maps on to level 3 and off to 0.
        /// </summary>
        void OnFullLogValueChanged(bool _v)
        {
            int lv = _v ? 3 : 0;
            DebugHelper.SetLevel(lv);
        }

        void OnSkipPreloadingOnStartValueChanged(bool _v)
        {
            PlayerPrefsManager.SkipPreloadingOnStart.Value = _v;
        }

        void OnShowKeyOnEmptyLocalizationValueChanged(bool _v)
        {
            PlayerPrefsManager.ShowKeyOnEmptyLocalization.Value = _v;
        }

        /// <summary>
        /// The asset source is read from preferences at this point, so it reflects the toggles even
        /// when StartFlow bypasses the UI. Skip-tutorial and delete-user only switch things on; an
        /// unchecked box clears nothing that was set before.
        /// </summary>
        void OnSelectServer(string _server)
        {
            m_Root.SetActive(false);

            Param.Server = _server;
            Param.AssetsSource = PlayerPrefs.GetString("AssetsSource");

            if (m_Toggles.SkipTutorial.isOn)
            {
                TutorialSwitch.TestSkipOnce = true;
            }

            if (m_Toggles.DeleteUser.isOn)
            {
                PlayerPrefs.SetInt("DELETE_USER", 1);
            }

            Localization.ShowKeyOnContentIsEmpty = PlayerPrefsManager.ShowKeyOnEmptyLocalization.Value;
            Fred.TestFormat("language is {0}", PlayerPrefsManager.Localization.Value);

            if (mNextFlow != null)
            {
                mNextFlow.StartFlow();
            }
        }

        #region ILoginFlow

        /// <summary>
        /// Non-interactive entry that picks the server named "online" with the options currently
        /// set.
        /// </summary>
        public void StartFlow()
        {
            OnSelectServer("online");
        }

        #endregion
    }
}
