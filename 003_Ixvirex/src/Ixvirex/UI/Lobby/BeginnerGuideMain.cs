/*
 * Plays the lobby's one-time tutorial scenes. Static Show and Hide locate the scene instance, and
 * Show first asks BeginnerGuideModel whether the page qualifies. ShowGuide loads a TinyDrama
 * player and the scenario list once, picks the scenario entry and tag for the page, and runs it in
 * a coroutine over an enabled canvas. While the guide is up, GlobalBack listeners are saved, and
 * HideGuide restores them. Store pages chain into a step-by-step store tutorial after the scene
 * and are not reported as completed here.
 */
using Ixvirex;
using Ixvirex.Tutorials.Lobby.BeginnerGuide;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.UI.Lobby {

    /// <summary>
    /// 大廳新手教學腳本接口
    /// </summary>
    public class BeginnerGuideMain : MonoBehaviour
    {
        private const string SCENARIOS = "Scenarios/LobbyBeginnerGuideScenarios";


        /// <summary>
        /// Set in Awake. Show and Hide fall back to FindObjectOfType while it is still null.
        /// </summary>
        private static BeginnerGuideMain mInstance;
        [SerializeField]
        private Canvas                                          m_Canvas;
        [SerializeField]
        private CanvasGroup                                     m_CanvasGroup;
        [SerializeField]
        private Ixvirex.Tutorials.Lobby.BeginnerGuide.BeginnerGuide_Store_StepByStep         m_StoreStepByStep;
        [SerializeField]
        private Ixvirex.Tutorials.Lobby.BeginnerGuide.BeginnerGuide_Mission_StepByStep       m_MissionStepByStep;

        private TinyDrama                                       mDrama;
        private Coroutine                                       mScenarioHandler;

        /// <summary>
        /// Scenario texts loaded once from SCENARIOS; GetScenarioIndex selects an entry by
        /// position.
        /// </summary>
        private List<string>                                    mScenarioDatas = new List<string>();



        /// <summary>
        /// 直接呼叫帶入頁面種類
        /// </summary>
        /// <param name="_page"></param>
        public static void Show(LobbyPage _page)
        {
            //檢查頁面是否為合法
            if (!IsAvailable(_page)) return;
            if (mInstance == null)
                mInstance = GameObject.FindObjectOfType<BeginnerGuideMain>();
            if (mInstance == null) { DebugHelper.LogWarning("BeginnerGuide實體不存在,無法顯示"); return; }
            mInstance.ShowGuide(_page);
        }

        public static void Hide()
        {
            if (mInstance == null)
                mInstance = GameObject.FindObjectOfType<BeginnerGuideMain>();
            if (mInstance == null) { DebugHelper.LogWarning("BeginnerGuide實體不存在,無法關閉"); return; }
            mInstance.HideGuide();
        }

        // 頁面條件判斷, 只允許寫死的3個
        private static bool IsAvailable(LobbyPage _page)
        {
            switch (_page)
            {
                case LobbyPage.Members:
                case LobbyPage.CommunityMain:
                    // This check is not read-only: IsBeginnerGuideTrigger may report the page as
                    // completed to the server and return false.
                    return BeginnerGuideModel.IsBeginnerGuideTrigger(_page);
                case LobbyPage.Mission:
                    return BeginnerGuideModel.IsBeginnerGuideTrigger(LobbyPage.Mission);
                default:
                    return false;
            }
        }

        private void Awake()
        {
            mInstance = this;
        }

        private void ShowGuide(LobbyPage _page)
        {
            //讀取tinyDrama
            if (mDrama == null)
                mDrama = LoadDramaMain();
            // The drama player and scenario list are cached after the first successful load. A
            // failure logs a warning and returns before any UI changes.
            if (mDrama == null) { DebugHelper.LogWarning("BeginnerGuide無法載入TinyDrama"); return; }

            //讀取脚本.txt
            if (mScenarioDatas.Count == 0)
                mScenarioDatas = ScenarioLoader.LoadScenarioDatas(SCENARIOS);
            if (mScenarioDatas.Count == 0) { DebugHelper.LogWarning("BeginnerGuide無法載入腳本"); return; }

            //選取適合的script . tag
            int index = GetScenarioIndex(_page);
            string script = GetScenarioScript(index);
            string tag = GetScenarioTag(_page);
            // Returns here when the page has no index or tag, for example a page outside the five
            // mapped ones.
            if (string.IsNullOrEmpty(script) || string.IsNullOrEmpty(tag)) { DebugHelper.LogWarningFormat("BeginnerGuide無法載入script或tag, script:{0}, tag:{1}", script, tag); return; }

            //開啟
            if (mScenarioHandler != null)
                StopCoroutine(mScenarioHandler);

            // Paired with RestoreAllListeners in HideGuide.
            GlobalBack.SaveAllListeners();

            m_Canvas.enabled = true;
            m_CanvasGroup.SetActiveWithAlpha(true);

            bool _IsStorePage = (_page == LobbyPage.Store || _page == LobbyPage.StoreMallItem);
            // StoreMallItem reached from Store shows the canvas but starts no scene, so the canvas
            // stays up until Hide is called.
            bool isStoreMallItemFromStoreItem = _page == LobbyPage.StoreMallItem && Ixvirex.Lobby.Instance.previousPage == LobbyPage.Store;
            if(!isStoreMallItemFromStoreItem)
                mScenarioHandler = StartCoroutine(WaitForCompleted(_page, script, tag));

            // Non-store pages are marked completed as soon as the scene starts, not when it ends.
            if(!_IsStorePage)
            BeginnerGuideModel.BeginnerGuideCompleted(_page);
        }

        private void HideGuide()
        {
            GlobalBack.RestoreAllListeners();

            m_Canvas.enabled = false;
            m_CanvasGroup.SetActiveWithAlpha(false);

            if (mScenarioHandler != null)
                StopCoroutine(mScenarioHandler);


        }

        private IEnumerator WaitForCompleted(LobbyPage _page, string _script, string _tag)
        {
            yield return new WaitForSeconds(1f);        //延遲1秒後執行
            // Nested coroutine: control returns here only after the drama finishes this script
            // from the given tag.
            yield return StartCoroutine(mDrama.Go_co(_script, _tag, null));
            HideGuide();

            //呼叫StepBtStep教學
            if (_page == LobbyPage.Store || _page == LobbyPage.StoreMallItem)
            {
                // Runs only after the scene completes, so an earlier HideGuide, which stops this
                // coroutine, skips it.
                m_StoreStepByStep.Show();
            }
        }

        /*劇情腳本/Localization/Scenarios/Lobby.txt*/
        private int GetScenarioIndex(LobbyPage _page)
        {
            // Positions follow the order of entries from ScenarioLoader. For example, Mission maps
            // to 1, the second entry.
            switch (_page)
            {
                case LobbyPage.Members:
                    return 0;
                case LobbyPage.Mission:
                    return 1;
                case LobbyPage.CommunityMain:
                    return 2;
                case LobbyPage.Store:
                case LobbyPage.StoreMallItem:
                    return 3;
                default:
                    return -1;
            }
        }

        //tag要與 Localization/Scenarios/Lobby.txt 內容相同
        private string GetScenarioTag(LobbyPage _page)
        {
            switch (_page)
            {
                case LobbyPage.Mission:
                case LobbyPage.Members:
                case LobbyPage.Store:
                case LobbyPage.StoreMallItem:
                case LobbyPage.CommunityMain:
                    return "op";
                default:
                    return string.Empty;
            }
        }

        private string GetScenarioScript(int _index)
        {
            // Catches both -1 from unmapped pages and a list shorter than expected. The empty
            // string it returns makes ShowGuide stop.
            if (_index >= mScenarioDatas.Count || _index < 0)
            {
                DebugHelper.LogErrorFormat("BeginnerGuide劇情index不符: {0}", _index);
                return string.Empty;
            }

            return mScenarioDatas[_index];
        }

        private TinyDrama LoadDramaMain()
        {
            // Uses the first TinyDrama found, or null when none exists.
            TinyDrama drama = GameObject.FindObjectOfType<TinyDrama>();

            return drama;
        }
    }
}
