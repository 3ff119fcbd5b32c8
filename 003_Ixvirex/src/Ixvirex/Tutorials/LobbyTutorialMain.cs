/*
 * Runs the lobby tutorial on a BehaviorDesigner behaviour tree. Awake loads the scenario scripts,
 * localises menu labels, hides limited UI when ReviewFlag is set, seeds tree variables and starts
 * DelayToLaunch. DelayToLaunch waits for an input module, allow-lists every UIBehaviour under
 * Undead and the common roots, then calls Launch to restore the saved checkpoint and enable the
 * tree. The public Step methods record progress: StepBegin saves each step to PlayerPrefs and
 * CheckpointModel, StepEnd and StepFailedEnd set completion variables on the tree, and some final
 * steps leave for the main lobby.
 */
namespace Ixvirex.Tutorials
{
    using UnityEngine;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using BehaviorDesigner.Runtime;

    using Ixvirex.Tutorials.Lobby;
    using Ixvirex.Networking;

    public class LobbyTutorialMain : MonoBehaviour
    {
        #region SubClass
        [Serializable]
        public class Texts
        {
            public Text GameToggle;
            public Text NewsToggle;
            public Text MembersToggle;
            public Text MissionToggle;
            public Text CompanyToggle;
            public Text StoreToggle;
            public Text PurchaseButton;
        }
        #endregion

        #region Constant
        private const string IS_COMPLETED = "IsCompleted";
        private const string IS_FAILED_END = "IsFailedEnd";

        private const string DRAMA_MAIN = "DramaMain";
        private const string IS_RESTORING = "IsRestoring";
        private const string RESTORING_CHECKPOINT = "RestoringCheckpoint";
        private const string SHOW_REGISTER_NAME = "ShowRegisterName";
        private const string FIRST_PVP_WON = "FirstPvPWon";
        #endregion


        #region 序列化欄位
        public static int CurrentWeaponExp;
        /// <summary>
        /// Every UIBehaviour under these roots is allow-listed for input in DelayToLaunch; entries
        /// must not be null.
        /// </summary>
        [SerializeField]
        private GameObject[] m_CommonObjRoots = new GameObject[0];
        /// <summary>
        /// Hidden on every CloseAllStep call.
        /// </summary>
        [SerializeField]
        private GameObject[] m_highlights = new GameObject[0];
        /// <summary>
        /// Hidden by CloseAllStep unless it is told to keep the UI.
        /// </summary>
        [SerializeField]
        private GameObject[] m_UIObjs = new GameObject[0];

        [SerializeField]
        private Lobby.ArrowTip m_ArrowTip;
        [SerializeField]
        private MenuButtonControl[] m_MainMenuButtons = new MenuButtonControl[0];
        [SerializeField]
        private BehaviorTree m_Behavior;
        [SerializeField]
        private Texts m_Texts;
        /// <summary>
        /// Deactivated in Awake when ClientData.ReviewFlag is set; null entries are skipped.
        /// </summary>
        [SerializeField]
        private List<GameObject> m_LimitedUIObjs = new List<GameObject>();
        #endregion

        #region fields
        /// <summary>
        /// Scenario script texts, read 1-based through GetScenarioScript.
        /// </summary>
        private List<string> mScenarioScripts = new List<string>();
        private SocketReconnectHandler mReconnectHandler;
        private string mPrefStepKey;
        private TutorialStep mCurrentStep;

        #endregion

        public TutorialStep CurrentStep { get { return mCurrentStep; } }

        #region Unity Method
        void Awake()
        {
            // This is the same per-account key TutorialSwitch reads, so the step saved here
            // decides where TutorialSwitch.Launch sends the player.
            mPrefStepKey = PrefsKey.GetKeyWithAccount("playerpref_tutorial_step");
            mScenarioScripts = ScenarioLoader.LoadScenarioDatas("Scenarios/LobbyTutorialScenarios");
            
            m_Texts.GameToggle.text = Localization.GetFormat("標題/開戰");
            m_Texts.MembersToggle.text = Localization.GetFormat("標題/成員");
            m_Texts.MissionToggle.text = Localization.Get("標題/任務");
            m_Texts.CompanyToggle.text = Localization.Get("標題/組織同盟");
            m_Texts.StoreToggle.text = Localization.Get("標題/商店");
            m_Texts.PurchaseButton.text = Localization.Get("標題/儲值");

            if (ClientData.ReviewFlag)
            {
                for (int i = 0; i < m_LimitedUIObjs.Count; i++)
                {
                    GameObject _limitedUI = m_LimitedUIObjs[i];
                    if (_limitedUI != null)
                        _limitedUI.SetActive(false);
                }
            }

            // Each key must exist as a variable on m_Behavior, since SetVariable calls SetValue on
            // the lookup result directly.
            this.SetVariable(DRAMA_MAIN, FindObjectOfType<TinyDrama>());
            this.SetVariable(FIRST_PVP_WON, TutorialData.FirstPvPWon);
            // The tree starts with all step highlights and UI hidden and every main menu button
            // locked.
            CloseAllStep(false);
            mReconnectHandler = new SocketReconnectHandler();

            AudioMixerManager.Instance.PlayMusic("LobbyMusic", "music/lobby_music");
            StartCoroutine(DelayToLaunch());
        }

        IEnumerator DelayToLaunch()
        {
            // The input module may not exist yet in the first frames, so this polls once per
            // frame.
            while (EventSystem.current.currentInputModule == null)
                yield return null;

            // Expects a module implementing ITeachInputModule; with any other module the as-cast
            // gives null.
            var inputModule = EventSystem.current.currentInputModule as ITeachInputModule;
            var allSystemUI = new List<UIBehaviour>();

            // 全域UI資料夾
            allSystemUI.AddRange(Undead.Instance.GetComponentsInChildren<UIBehaviour>(true));

            // 有在 CommonObjRoots 的 Component
            for (int i = 0; i < m_CommonObjRoots.Length; i++)
            {
                allSystemUI.AddRange(m_CommonObjRoots[i].GetComponentsInChildren<UIBehaviour>(true));
            }

            // 將 systemUI 放到 allowList，上層到下層，都要放才行，不給regist會RayImpact會認不到。
            for (int i = 0; i < allSystemUI.Count; i++)
            {
                inputModule.AddAllowList(allSystemUI[i].gameObject);
            }

            Launch();
        }

        void OnDestroy()
        {
            // mReconnectHandler is created in Awake, so it exists here; Shutdown then disables the
            // tree.
            mReconnectHandler.Destroy();
            Shutdown();
        }
        #endregion

        #region Method
        public void Launch()
        {
            RestoreCheckpoint();
            m_Behavior.EnableBehavior();
        }

        public void Shutdown()
        {
            if (m_Behavior != null)
                m_Behavior.DisableBehavior();
        }

        /// <summary>
        /// The step is saved to PlayerPrefs and CheckpointModel as it begins, so a restart resumes
        /// from it through RestoreCheckpoint.
        /// </summary>
        public void StepBegin(TutorialStep _step)
        {
            mCurrentStep = _step;
            m_ArrowTip.Load(_step);
            PlayerPrefs.SetInt(mPrefStepKey, (int)_step);
            CheckpointModel.Record(_step);
        }

        public void StepWait()
        {
            m_ArrowTip.Close();
        }

        public void StepEnd()
        {
            m_ArrowTip.Close();
            this.SetVariable(IS_COMPLETED, true);
            this.SetVariable(IS_FAILED_END, false);
            // The members steps end the tutorial by leaving for the main lobby.
            if (mCurrentStep == TutorialStep.Lobby_MultiPlay_Members || mCurrentStep == TutorialStep.Lobby_MultiPlay_Members_Back)
                TutorialSwitch.ToLobby();
            else if (mCurrentStep == TutorialStep.Lobby_Register_Name)
            {
                // After Register_Name, when ReviewFlag is set or the "tutorial" toggle reports
                // false, a final step is recorded and the player leaves; otherwise the tree
                // continues. TutorialSwitch.CheckLocalRecordData treats both final steps as
                // finished, so the next launch marks the server step completed.
                if (ClientData.ReviewFlag)
                {
                    PlayerPrefs.SetInt(mPrefStepKey, (int)TutorialStep.Review_Final_Step);
                    CheckpointModel.Record(TutorialStep.Review_Final_Step);
                    TutorialSwitch.ToLobby();
                }
                else if (!ClientData.Instance.IsToggle("tutorial", true))
                {
                    PlayerPrefs.SetInt(mPrefStepKey, (int)TutorialStep.Aborted_From_Server_Final_Step);
                    CheckpointModel.Record(TutorialStep.Aborted_From_Server_Final_Step);
                    TutorialSwitch.ToLobby();
                }
            }
        }

        public void StepFailedEnd()
        {
            m_ArrowTip.Close();
            this.SetVariable(IS_COMPLETED, true);
            this.SetVariable(IS_FAILED_END, true);
        }

        /// <summary>
        /// With _isKeepingUI true, only the highlights and the arrow tip close; UI objects and menu
        /// button locks are left as they are.
        /// </summary>
        public void CloseAllStep(bool _isKeepingUI = false)
        {
            for (int i = 0; i < m_highlights.Length; i++)
                m_highlights[i].SetActive(false);

            if (!_isKeepingUI)
            {
                for (int i = 0; i < m_UIObjs.Length; i++)
                    m_UIObjs[i].SetActive(false);

                for (int i = 0; i < m_MainMenuButtons.Length; i++)
                    m_MainMenuButtons[i].Lock();
            }

            m_ArrowTip.Close();
        }

        private void RestoreCheckpoint()
        {
            // A missing key reads 0. CheckpointModel maps the saved step to the step to restart
            // at, and the tree gets it through RESTORING_CHECKPOINT with IS_RESTORING set.
            TutorialStep step = (TutorialStep)PlayerPrefs.GetInt(mPrefStepKey, 0);
            TutorialStep restorePoint = CheckpointModel.GetRestoredStep(step);
            this.SetVariable(IS_RESTORING, true);
            this.SetVariable(RESTORING_CHECKPOINT, restorePoint);

            // SHOW_REGISTER_NAME is only set for the Register_Name checkpoint; other checkpoints
            // leave it as the tree had it.
            if (restorePoint == TutorialStep.Lobby_Register_Name)
                this.SetVariable(SHOW_REGISTER_NAME, true);
        }

        public string GetScenarioScript(int _index)
        {
            // Indices are 1-based: 1 returns the first script and Count the last, while anything
            // above Count logs an error and returns an empty string.
            if (_index > mScenarioScripts.Count)
            {
                DebugHelper.LogErrorFormat("劇情index不符: {0}", _index);
                return string.Empty;
            }

            return mScenarioScripts[_index - 1];
        }

        /// <summary>
        /// Builds nested argument lists holding the user name. Index 1 gives three lists with the
        /// name in the first and third, 4 gives it in the second and third, and 5 and 6 give a
        /// single list; any other index returns null.
        /// </summary>
        public ArrayList GetScenarioArgs(int _index)
        {
            string playerName;

            switch (_index)
            {
                default:
                    return null;

                case 1:
                    playerName = ClientData.Instance.UserName;
                    ArrayList argsIndex1 = new ArrayList() {
                                new ArrayList() { playerName },
                                new ArrayList() { },
                                new ArrayList() { playerName }
                            };
                    return argsIndex1;

                case 4:
                    playerName = ClientData.Instance.UserName;
                    ArrayList argsIndex4 = new ArrayList() {
                                new ArrayList() { },
                                new ArrayList() { playerName },
                                new ArrayList() { playerName }
                            };
                    return argsIndex4;

                case 5:
                case 6:
                    playerName = ClientData.Instance.UserName;
                    ArrayList argsIndex56 = new ArrayList() {
                                new ArrayList() { playerName }
                            };
                    return argsIndex56;
            }
        }
        #endregion


        #region 共用方法
        /// <summary>
        /// Looks the variable up by name on the behaviour tree and sets its value; this is how the
        /// component passes state to the tree.
        /// </summary>
        private void SetVariable<T>(string _key, T _value)
        {
            var variable = m_Behavior.GetVariable(_key);
            variable.SetValue(_value);
        }
        #endregion

    }
}
