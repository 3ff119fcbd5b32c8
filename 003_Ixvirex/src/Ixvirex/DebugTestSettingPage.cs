/*
 * Builds a page of debug toggles in Awake by cloning a template toggle once per setting. Each
 * toggle writes its bool straight into a flag on ClientData, Localization or a scene camera, or
 * into the log level. Every toggle starts off except the log toggle, which is synced from the
 * stored LOG_LEVEL.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Ixvirex
{
    internal class DebugTestSettingPage : FunctionUIBase
    {
        public override string Title
        {
            get { return "功能測試"; }
        }

        [SerializeField] Toggle m_ToggleSample;

        void Awake()
        {
            AddToggle("多國語言\n覆蓋檢測" , LanguageCoverageCheck);
            AddToggle("Camera\n場景"    ,開關場景Cam);
            AddToggle("Camera\nUI"    ,開關UICam);
            AddToggle("射擊結果線"    ,開關射擊結果線);
            AddToggle("顯示\nFPS PING",顯示FPS與PING);
            Toggle tLog = AddToggle("開關LOG\n需重開", 開關LOG);
            // The listener is already attached, so when the stored level is 3 this turns the
            // toggle on and calls 開關LOG(true) during Awake.
            tLog.isOn = PlayerPrefs.GetInt("LOG_LEVEL") == 3 ? true : false;
            AddToggle("顯示大廳\n詳細資訊", ShowLobbyDetail);
            AddToggle("開關PING", TogglePeriodPing);
        }

        /// <summary>
        /// isOn is set to false before the listener is added, so this reset never invokes the
        /// callback. The toggle is returned so that callers can set its initial state.
        /// </summary>
        Toggle AddToggle(string _toggleTitle, UnityEngine.Events.UnityAction<bool> _callback)
        {
			Toggle tObj = Instantiate(m_ToggleSample);
            tObj.transform.SetParent(m_ToggleSample.transform.parent);
            tObj.transform.localScale = Vector3.one;
            tObj.gameObject.SetActive(true);
            tObj.isOn = false;
            tObj.onValueChanged.AddListener(_callback);

			var tTexts = tObj.GetComponentsInChildren<Text>(true);
            var tTitle = tTexts[0];
            tTitle.text = _toggleTitle;

            return tObj;
        }

        void LanguageCoverageCheck(bool _value)
        {
            Localization.CoverageCheckMode = _value;
        }
        
        void 開關場景Cam(bool _value)
        {
            // GameObject.Find matches the exact name and only finds active objects. Because only
            // the Camera component is disabled, the object stays findable when the toggle is
            // switched back on; a missing object or camera is ignored.
            var tMainCam = GameObject.Find("Main Camera");
            if(tMainCam)
            {
                var tCam = tMainCam.GetComponent<Camera>();
                if(tCam)
                {
                    tCam.enabled = _value;
                }
            }
        }
        
        void 開關UICam(bool _value)
        {
            var tUICam = GameObject.Find("UI Camera");
            if(tUICam)
            {
                var tCam = tUICam.GetComponent<Camera>();
                if(tCam)
                {
                    
                    tCam.enabled = _value;
                }
            }
        }
        void 開關射擊結果線(bool _value)
        {
            if(ClientData.Instance != null)
            {
                ClientData.Instance.IsDrawShootingLIne = _value;
            }
        }
        void 顯示FPS與PING(bool _value)
        {
            if(ClientData.Instance != null)
            {
                ClientData.Instance.IsShowFpsPing = _value;
            }
        }
        void 開關LOG(bool _value)
        {
            // On maps to level 3 and off maps to level 0; the same 3 is the value that Awake
            // compares against when it restores the toggle.
            int tLvl = _value ? 3 : 0;
            DebugHelper.SetLevel(tLvl);
        }

        void ShowLobbyDetail(bool _value)
        {
            ClientData.ShowLobbyDetail = _value;
        }

        void TogglePeriodPing(bool _value)
        {
            ClientData.PeriodPing = _value;
        }

        void ShowDebugDraw(bool _value)
        {
        }
    }
}
