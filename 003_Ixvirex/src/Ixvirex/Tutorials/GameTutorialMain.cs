/*
 * Drives the in-game tutorial through a BehaviorDesigner tree. Awake loads the scenario scripts,
 * passes the scene's TinyDrama to the tree, and deactivates every step object. Start waits for the
 * skill UI and then attaches button and skill hints. StepBegin saves the step per account, logs an
 * analytics screen, sets player control and shows the step's banner. StepEnd closes that banner
 * and sets the tree's IsCompleted variable. At the last dialogue it records a checkpoint and
 * leaves the scene for one of two lobbies. Launch and Shutdown enable and disable the tree.
 */
using UnityEngine;
using System.Collections;
using System;
using Ixvirex.Tutorials.Game;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;

namespace Ixvirex.Tutorials
{
    public class GameTutorialMain : MonoBehaviour
    {
        const string IS_COMPLETED = "IsCompleted";
        const string DRAMA_MAIN = "DramaMain";

        [SerializeField]
        BehaviorTree m_Behavior;
        [SerializeField]
        GameMessage m_Message;

        /// <summary>
        /// A per-account PlayerPrefs key that holds the step as its integer enum value.
        /// </summary>
        string mPrefStepKey;
        /// <summary>
        /// Remembered because StepEnd takes no step argument.
        /// </summary>
        TutorialStep mCurrentStep;
        TutorialStageManager mSensorManager;
        [SerializeField]
        GameObject[] m_AllFunctions = new GameObject[0];
        List<string> mScenarioScripts = new List<string>();

        void Awake()
        {
            mPrefStepKey = PrefsKey.GetKeyWithAccount("playerpref_tutorial_step");
            mSensorManager = TutorialStageManager.Instance;

            this.mScenarioScripts = ScenarioLoader.LoadScenarioDatas("Scenarios/GameTutorialScenarios");

            var drama = FindObjectOfType<TinyDrama>();
            // Assumes the tree defines a DramaMain variable.
            SharedVariable variable = m_Behavior.GetVariable(DRAMA_MAIN);
            variable.SetValue(drama);

            CloseAllStep();
        }

        void Start()
        {
            StartCoroutine(WaitToLoadButtonHints());
        }

        void OnDestroy()
        {
            Shutdown();
        }

        public void Launch()
        {
            m_Behavior.EnableBehavior();
        }

        public void Shutdown()
        {
            if (m_Behavior != null)
            {
                m_Behavior.DisableBehavior();
            }
        }

        /// <summary>
        /// Only the nine listed steps log an analytics screen; all others log nothing.
        /// </summary>
        public void StepBegin(TutorialStep _step)
        {
            mCurrentStep = _step;
            PlayerPrefs.SetInt(mPrefStepKey, (int)_step);
            switch (_step)
            {
                case TutorialStep.Game_Move_Tip:
                    GoogleAnalyticsHelper.LogScreen("[新手]移動教學", string.Empty);
                    break;
                case TutorialStep.Game_Crouch_Tip:
                    GoogleAnalyticsHelper.LogScreen("[新手]蹲下教學", string.Empty);
                    break;
                case TutorialStep.Game_Shoot_Tip_1:
                    GoogleAnalyticsHelper.LogScreen("[新手]射擊教學", string.Empty);
                    break;
                case TutorialStep.Game_Cross_Tip:
                    GoogleAnalyticsHelper.LogScreen("[新手]跨過掩體教學", string.Empty);
                    break;
                case TutorialStep.Game_Shoot_Tip_2:
                    GoogleAnalyticsHelper.LogScreen("[新手]自由射擊", string.Empty);
                    break;
                case TutorialStep.Game_AgainstWall_Tip:
                    GoogleAnalyticsHelper.LogScreen("[新手]靠牆教學", string.Empty);
                    break;
                case TutorialStep.Game_Skill_Radar_Tip:
                    GoogleAnalyticsHelper.LogScreen("[新手]偵查之眼", string.Empty);
                    break;
                case TutorialStep.Game_Skill_GroundHit_Tip:
                    GoogleAnalyticsHelper.LogScreen("[新手]打地板", string.Empty);
                    break;
                case TutorialStep.Game_Skill_PoisonGrenade_Tip:
                    GoogleAnalyticsHelper.LogScreen("[新手]劇毒風暴", string.Empty);
                    break;
            }

            // The listed steps force the local player to cease fire and give control.
            // Game_Move_Tip gives control and unlocks all input. Every other step takes control
            // away.
            switch (_step)
            {
                case TutorialStep.Game_Move_Tip:
                    TutorialEventDispatcher.ChangeControl(true);
                    InputManager.UnlockAll();
                    break;
                case TutorialStep.Game_Dialogue_1:
                case TutorialStep.Game_MoveToLocation_1:
                case TutorialStep.Game_Crouch_Tip:
                case TutorialStep.Game_Skill_Radar_Tip:
                case TutorialStep.Game_MoveToLocation_3:
                case TutorialStep.Game_Skill_GroundHit_Tip:
                case TutorialStep.Game_Skill_PoisonGrenade_Tip:
                case TutorialStep.Game_Dialogue_2:
                case TutorialStep.Game_Register_Name:
                case TutorialStep.Game_Dialogue_3:
                case TutorialStep.Game_MoveToLocation_4:
                case TutorialStep.Game_AgainstWall_Tip:
                    var info = MonoSingletonBase<CharacterStatus>.Instance.Table[MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID];
                    info.Frame.RecvActionState(Ixvirex.Role.ActionState.CeaseFire);
                    TutorialEventDispatcher.ChangeControl(true);
                    break;
                default:
                    TutorialEventDispatcher.ChangeControl(false);
                    break;
            }

            // Game_Dialogue_2 shuts the banner down for good, so tips for later steps are no
            // longer shown.
            if (mCurrentStep == TutorialStep.Game_Dialogue_2)
            {
                m_Message.Shutdown();
            }
            else
            {
                m_Message.Open(_step);
            }
            DebugHelper.LogFormat("步驟開始:{0}", mCurrentStep);
        }

        /// <summary>
        /// Only Game_Dialogue_3 ends the tutorial scene. Every other step just closes its banner
        /// and marks the step completed.
        /// </summary>
        public void StepEnd()
        {
            m_Message.Close(mCurrentStep);
            SharedVariable variable = m_Behavior.GetVariable(IS_COMPLETED);
            variable.SetValue(true);
            DebugHelper.LogFormat("步驟結束:{0}", mCurrentStep);

            if (mCurrentStep == TutorialStep.Game_Dialogue_3)
            {
                TutorialEventDispatcher.ChangeControl(false);
                TutorialEventDispatcher.GameTutorialCompleted();
                // In review mode, or when the "tutorial" toggle check returns false, a terminal
                // step is saved and recorded and the player goes to the lobby. Otherwise
                // Game_Dialogue_3 itself is recorded and the player goes to the tutorial lobby.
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
                else
                {
                    CheckpointModel.Record(TutorialStep.Game_Dialogue_3);
                    TutorialSwitch.ToTutorialLobbyAfterTraining();
                }
            }
        }

        /// <summary>
        /// Closes every sensor, if the stage manager exists, and deactivates each step object.
        /// </summary>
        public void CloseAllStep()
        {
            if (mSensorManager != null)
            {
                mSensorManager.CloseAllSensors();
            }
            for (int i = 0; i < m_AllFunctions.Length; i++)
            {
                m_AllFunctions[i].SetActive(false);
            }
        }

        /// <summary>
        /// Unlike the normal end, this writes no PlayerPrefs step and records no checkpoint.
        /// </summary>
        public void SkipTutorial()
        {
            TutorialEventDispatcher.ChangeControl(false);
            TutorialSwitch.ToTutorialLobbyAfterTraining();
        }

        /// <summary>
        /// The index is 1-based. Index 1 returns the first script, and an index past Count, such as
        /// Count + 1, logs an error and returns an empty string.
        /// </summary>
        public string GetScenarioScript(int _index)
        {
            if (_index > mScenarioScripts.Count)
            {
                DebugHelper.LogErrorFormat("劇情index不符:{0}", _index);
                return string.Empty;
            }
            return mScenarioScripts[_index - 1];
        }

        /// <summary>
        /// Only scenario 3 takes arguments: three lists, where the first two hold the user name and
        /// the third is empty. Any other index gets null.
        /// </summary>
        public System.Collections.ArrayList GetScenarioArgs(int _index)
        {
            switch (_index)
            {
                case 3:
                    string name = ClientData.Instance.UserName;
                    System.Collections.ArrayList argGame = new System.Collections.ArrayList
                    {
                        new System.Collections.ArrayList {name},
                        new System.Collections.ArrayList {name},
                        new System.Collections.ArrayList {},
                    };
                    return argGame;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Polls every frame because LoadButtonHints uses SkillUI and SkillHintUI, which must be
        /// initialised first.
        /// </summary>
        IEnumerator WaitToLoadButtonHints()
        {
            var manager = UIManager.Instance;
            while (!manager.SkillUI.IsUIInitialed)
            {
                yield return null;
            }

            LoadButtonHints();
        }

        /// <summary>
        /// Creates five button hints from one prefab, for Attack, Dodge and skill slots 1 to 3,
        /// plus one skill hint. It then fills the skill hint with TutorialData.SkillList.
        /// </summary>
        private void LoadButtonHints()
        {
            var manager = UIManager.Instance;
            var prefab = Res.Load<GameObject>("Prefabs/Tutorials/TutorialButtonHint");
            manager.LoadButtonHint(UIManager.ButtonType.Attack, CreateButtonHint(prefab));
            manager.LoadButtonHint(UIManager.ButtonType.Dodge, CreateButtonHint(prefab));
            manager.SkillUI.LoadButtonHint(1, CreateButtonHint(prefab));
            manager.SkillUI.LoadButtonHint(2, CreateButtonHint(prefab));
            manager.SkillUI.LoadButtonHint(3, CreateButtonHint(prefab));

            var prefab_ = Res.Load<GameObject>("Prefabs/Tutorials/TutorialSkillHint");
            manager.LoadSkillHint(CreateButtonHint(prefab_));
            manager.SkillHintUI.Initial(TutorialData.SkillList);
        }

        /// <summary>
        /// Each call makes a new instance and hands its RectTransform to the UIManager.
        /// </summary>
        RectTransform CreateButtonHint(GameObject _prefab)
        {
            var hint = Instantiate(_prefab);
            return hint.GetComponent<RectTransform>();
        }
    }
}
