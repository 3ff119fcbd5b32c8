/*
 * Debug page that edits the custom battle settings kept in PlayerPrefsManager: an enable toggle,
 * map and region text fields, and team and game-mode dropdowns. Awake loads the stored values into
 * the controls and only then attaches listeners, and each listener writes one value back. The
 * change-map button sends a team_set socket request with the typed map.
 */
using Ixvirex.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Debugger.CustomBattle
{
    internal class CustomBattle : FunctionUIBase
    {
        public override string Title
        {
            get { return "自訂戰鬥"; }
        }

        [SerializeField]
        Toggles m_Toggles;
        [SerializeField]
        Dropdowns m_Dropdowns;
        [SerializeField]
        InputFields m_InputFields;
        [SerializeField]
        Button m_ChangeMapButton;

        DropdownDataEx mTeamDatas;
        DropdownDataEx mModeDatas;

        void Awake()
        {
            if (Application.isEditor && !Application.isPlaying)
                return; //因為update排序問題只能先解決editor的動態產生

            // Initial values are set before any listener is added, so loading them does not write
            // back to the stored settings.
            m_Toggles.Enable.isOn = PlayerPrefsManager.CustomBattleEnable.Value;
            m_InputFields.Map.text = PlayerPrefsManager.CustomBattleMap.Value;
            m_InputFields.Region.text = PlayerPrefsManager.CustomBattleRegion.Value;

            // The team dropdown stores strings as its data: "0" for none, then "1" and "2". The
            // stored team value is passed to Select.
            mTeamDatas = new DropdownDataEx(m_Dropdowns.TeamNO);
            mTeamDatas.Clear();
            mTeamDatas.Add("不指定", "0");
            mTeamDatas.Add("隊伍1", "1");
            mTeamDatas.Add("隊伍2", "2");
            mTeamDatas.Select(PlayerPrefsManager.CustomBattleTeamNO.Value);

            mModeDatas = new DropdownDataEx(m_Dropdowns.GameMode);
            mModeDatas.Clear();
            // One entry per GameMode name, whose data is the numeric value as text; for example, a
            // name with value 3 stores "3", and names sharing a value each get their own entry.
            string[] vNames = System.Enum.GetNames(typeof(GameMode));
            for(int i = 0, iCount = vNames.Length; i<iCount; i++)
            {
                int enumIndex = (int)System.Enum.Parse(typeof(GameMode), vNames[i]);
                mModeDatas.Add(vNames[i], enumIndex.ToString());
            }
            mModeDatas.Select(PlayerPrefsManager.CustomBattleMode.Value);

            m_Toggles.Enable.onValueChanged.AddListener(OnEnable_ToggleValueChanged);
            m_InputFields.Map.onEndEdit.AddListener(OnMap_InputFieldsEndEdit);
            m_InputFields.Region.onEndEdit.AddListener(OnRegion_InputFieldsEndEdit);
            m_Dropdowns.TeamNO.onValueChanged.AddListener(OnTeam_DpValueChanged);
            m_Dropdowns.GameMode.onValueChanged.AddListener(OnMode_DpValueChanged);
            m_ChangeMapButton.onClick.AddListener(OnChangeMap_Click);
        }
        void OnDestroy()
        {
            m_Toggles.Enable.onValueChanged.RemoveListener(OnEnable_ToggleValueChanged);
            m_InputFields.Map.onEndEdit.RemoveListener(OnMap_InputFieldsEndEdit);
            m_InputFields.Region.onEndEdit.RemoveListener(OnRegion_InputFieldsEndEdit);
            m_Dropdowns.TeamNO.onValueChanged.RemoveListener(OnTeam_DpValueChanged);
            // The game-mode dropdown drops every listener, including any added elsewhere, while
            // the other controls remove only their own listener.
            m_Dropdowns.GameMode.onValueChanged.RemoveAllListeners();
            m_ChangeMapButton.onClick.RemoveListener(OnChangeMap_Click);
        }

        /// <summary>
        /// onEndEdit fires once when editing finishes, so the setting is written once per edit
        /// rather than on every keystroke.
        /// </summary>
        void OnMap_InputFieldsEndEdit(string _text)
        {
            PlayerPrefsManager.CustomBattleMap.Value = _text;
        }

        void OnRegion_InputFieldsEndEdit(string _text)
        {
            PlayerPrefsManager.CustomBattleRegion.Value = _text;
        }

        void OnEnable_ToggleValueChanged(bool _enable)
        {
            PlayerPrefsManager.CustomBattleEnable.Value = _enable;
        }

        /// <summary>
        /// Converts the dropdown index back to the data string stored for that option.
        /// </summary>
        void OnTeam_DpValueChanged(int _index)
        {
            PlayerPrefsManager.CustomBattleTeamNO.Value = mTeamDatas.GetData(_index);
        }

        void OnMode_DpValueChanged(int _index)
        {
            PlayerPrefsManager.CustomBattleMode.Value = mModeDatas.GetData(_index);
        }

        void OnChangeMap_Click()
        {
            string map = m_InputFields.Map.text;
            // The text only needs to contain "mp_" somewhere: "mp_2001" sends team_set
            // {"map":"mp_2001"}, while "2001" sends nothing.
            if (map.Contains("mp_") == false)
                return;

            string cmd = string.Format("team_set {{\"map\":\"{0}\"}}", map);
            SocketRequestFactory.Create(SocketReqMode.Background, cmd).SetContent(Localization.Get("系統訊息/處理中")).Send();
        }

        /// <summary>
        /// These serializable groups let the inspector assign the page's controls as nested fields.
        /// </summary>
        [System.Serializable]
        class InputFields
        {
            public InputField Map;
            public InputField Region;
        }

        [System.Serializable]
        class Toggles
        {
            public Toggle Enable;
        }

        [System.Serializable]
        class Dropdowns
        {
            public Dropdown GameMode;
            public Dropdown Map;
            public Dropdown TeamNO;
        }
    }
}
