/*
 * Plays a short scripted scene through the scene's TinyDrama when a beginner reward notice is due.
 * Show finds the drama and loads the scenario script list only when they are missing. It then maps
 * the notify type to an index into that list, a tag and optional arguments, makes the canvas
 * visible, and starts one coroutine. That coroutine waits a second, runs the drama to its end,
 * raises Event_Completed and hides the canvas. Calling Show again, or calling Hide, stops any run
 * that is still in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Tutorials.Lobby.BeginnerRewardsNotify
{
    public class ScenarioHandler : MonoBehaviour
    {
        private const string SCENARIOS = "Scenarios/BeginnerRewardScenarios";
        
        /// <summary>
        /// Raised only when the drama runs to its end, before Hide; a run stopped by Hide or by a
        /// new Show never raises it.
        /// </summary>
        public Action Event_Completed;

        [SerializeField]
        private Canvas m_Canvas;
        
        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        /// <summary>
        /// Looked up with FindObjectOfType on the first Show; the lookup is repeated on later calls
        /// only while this is still null.
        /// </summary>
        private TinyDrama mDrama;

        /// <summary>
        /// Filled once from the scenario resource path; while it stays empty, each Show tries the
        /// load again.
        /// </summary>
        private List<string> mScenarioDatas = new List<string>();

        private Coroutine mScenarioHandler;

        public void Show(RewardsNotifyType _type)
        {            
            if (mDrama == null)
            {
                mDrama = LoadDramaMain();
            }
            
            if (mScenarioDatas.Count == 0)
            {
                mScenarioDatas = ScenarioLoader.LoadScenarioDatas(SCENARIOS);
            }

            // A failed load logs a warning and returns before the canvas is touched.
            if (mScenarioDatas.Count == 0)
            {
                DebugHelper.LogWarning("BeginnerRewardsNotify.ScenarioHandler無法載入腳本");
                return;
            }
                    
            // LevelUp maps to index 0, LosingStreak to 1 and CallbackUser to 2; any other type
            // gives -1, which GetScenarioScript rejects, so Show logs and returns.
            int scenarioIndex = GetScenarioIndex(_type);
            string script = GetScenarioScript(scenarioIndex);
            string tag = GetScenarioTag(_type);
            var args = GetScenarioArgs(_type);

            if (string.IsNullOrEmpty(script) || string.IsNullOrEmpty(tag))
            {
                DebugHelper.LogWarningFormat("BeginnerRewardsNotify.ScenarioHandler無法載入script或tag, script:{0}, tag:{1}", script, tag);
                return;
            }
                       
            m_Canvas.enabled = true;
            m_CanvasGroup.SetActiveWithAlpha(true);

            // Stops the earlier run so only one scenario coroutine drives the drama at a time.
            if (mScenarioHandler != null)
            {
                StopCoroutine(mScenarioHandler);
            }
            
            mScenarioHandler = StartCoroutine(WaitForCompleted(script, tag, args));
        }

        public void Hide()
        {
            m_Canvas.enabled = false;
            m_CanvasGroup.SetActiveWithAlpha(false);
            
            if (mScenarioHandler != null)
            {
                StopCoroutine(mScenarioHandler);
            }
        }

        private IEnumerator WaitForCompleted(string _script, string _tag, ArrayList _args)
        {
            // The canvas is already visible during this one-second delay before the drama starts.
            yield return new WaitForSeconds(1);
            yield return StartCoroutine(mDrama.Go_co(_script, _tag, _args));
            
            Event_Completed?.Invoke();
            Hide();
        }
        
        private int GetScenarioIndex(RewardsNotifyType _type)
        {
            switch (_type)
            {
                case RewardsNotifyType.CallbackUser:
                    return 2;
                case RewardsNotifyType.LevelUp:
                    return 0;
                case RewardsNotifyType.LosingStreak:
                    return 1;
            }
            
            return -1;
        }
        
        /// <summary>
        /// Only LevelUp gets arguments: a nested list holding the user level capped at 10, so level
        /// 14 gives [[10]] and level 3 gives [[3]]; every other type gets null.
        /// </summary>
        private ArrayList GetScenarioArgs(RewardsNotifyType _type)
        {
            switch (_type)
            {
                case RewardsNotifyType.LevelUp:
                    return new ArrayList
                    {
                        new ArrayList
                        {
                            Mathf.Min(ClientData.Instance.UserData.level, 10)
                        }
                    };
            }

            return null;
        }
        
        /// <summary>
        /// All three known types share the tag "op"; any other type returns empty, and Show then
        /// logs and stops.
        /// </summary>
        private string GetScenarioTag(RewardsNotifyType _type)
        {
            switch (_type)
            {
                case RewardsNotifyType.LevelUp:
                case RewardsNotifyType.LosingStreak:
                case RewardsNotifyType.CallbackUser:
                    return "op";
            }
            
            return string.Empty;
        }
        
        private string GetScenarioScript(int _index)
        {
            // Guards both ends of the range; with only two scripts loaded, CallbackUser's index 2
            // fails here and yields an empty script.
            if (_index >= mScenarioDatas.Count || _index < 0)
            {
                DebugHelper.LogErrorFormat("BeginnerRewardsNotify.ScenarioHandler劇情index不符: {0}", _index);
                return string.Empty;
            }

            return mScenarioDatas[_index];
        }
        
        private TinyDrama LoadDramaMain()
        {
            var tinyDrama = FindObjectOfType<TinyDrama>();
            return tinyDrama;
        }
    }
}
