/*
 * Mode logic for the single-player tutorial stage. Init_co hooks the login connect callback, and
 * Start_co builds the stage in order: lock input, pause the stage timer, hide stage info, create
 * the player role, start A* and the tutorial AI manager, create the GameTutorial UI, launch it and
 * report GameBegin through StepSetter. The tutorial's completed event moves the stage to GameOver.
 */
namespace Ixvirex
{
    using UnityEngine;
    using System;
    using System.Collections;

    using Ixvirex.Tutorials;
    using UnityEngine.Events;

    internal class TutorialStageMain : MonoBehaviour, IModeLogic
    {
        #region 常數
        public static readonly string[] PreloadBundleList = new string[]
        {
            // monster_002
            "monster/monster_002_01", // 投石車
            // monster_weapon
            "monster/monster_weapon"
        };
        #endregion

        /// <summary>
        /// Set by CreateGameTutorial, so it is null until Start_co reaches that step.
        /// </summary>
        private GameTutorialMain mMain;

        private void CreateGameTutorial()
        {
            UIManager _uiMgr = FindObjectOfType<UIManager>();
            GameObject _obj = Res.InstantiatePrefab("Prefabs/Tutorials/GameTutorial", _uiMgr.Canvas3);
            RectTransform _rt = _obj.GetComponent<RectTransform>();
            // Anchors at 0 and 1 with zero offsets stretch the object over its parent;
            // SetAsFirstSibling makes it draw beneath the parent's other children.
            _rt.anchorMax = Vector2.one;
            _rt.anchorMin = Vector2.zero;
            _rt.pivot = new Vector2(0.5f, 0.5f);
            _rt.offsetMax = Vector2.zero;
            _rt.offsetMin = Vector2.zero;
            _rt.SetDefaultScale();
            _rt.SetAsFirstSibling();

            // Clears the local depth so the UI lies in its parent's plane.
            Vector3 _pos = _rt.localPosition;
            _pos.z = 0;
            _rt.localPosition = _pos;

            Canvas _canvas = _obj.GetComponent<Canvas>();
            _canvas.worldCamera = _uiMgr.UICamera;

            mMain = _obj.GetComponent<GameTutorialMain>();
        }

        private void Awake()
        {
            TutorialEventDispatcher.Event_GameTutorialCompleted += GameTutorialCompleted;
        }

        private void OnDestroy()
        {
            // Removes the handler added in Init_co; removing a handler that was never added does
            // nothing.
            ClientData.Instance.Socket_ConnectInfo -= GameLogin_ConnectInfo;
            TutorialEventDispatcher.Event_GameTutorialCompleted -= GameTutorialCompleted;
        }

        private void GameLogin_ConnectInfo(int _result, string _msg)
        {
            if (ClientData.Instance.GameRoom.NetworkType != ClientType.SinglePlayer)
            {
                DebugHelper.LogErrorFormat("TutorialStageMain.GameLogin_ConnectInfo 不該是這狀態... {0}", ClientData.Instance.GameRoom.NetworkType);
                return;
            }

            // Login is only sent while the room is a single-player one; any other state is
            // logged and ignored.
            string[] _args = new string[] { };
            ClientData.Instance.StartLogin(2, _args);
        }

        private void GameTutorialCompleted()
        {
            StepSetter(GameLogic.Step.GameOver);
        }

        public Action<GameLogic.Step> StepSetter { get; set; }

        public Func<GameLogic.Step> StepGetter { get; set; }

        public IEnumerator Init_co()
        {
            ClientData.Instance.Socket_ConnectInfo += GameLogin_ConnectInfo;
            yield break;
        }

        public Action OnStepChangedHandler { get; set; }

        public IEnumerator Start_co()
        {
            InputManager.LockAll();
            // Each yield return null waits one frame between setup steps.
            yield return null;

            StageTimer.TimeModel.Pause();

            // 關閉資訊顯示介面(倒數秒數,血條,...)
            MonoSingletonBase<UIManager>.Instance.HideStageInfo();
            yield return null;

            // 建立玩家
            yield return StartCoroutine(GameLogic.CreateMineRole_co(true));
            yield return null;

            // A* 單例建立
            StartCoroutine(AStarPathFindingMain.Create(ClientData.Instance.GameRoom.Map));
            yield return null;

            // The A* creation above is started but not awaited; only this AI manager coroutine is
            // awaited, after one extra frame.
            Coroutine tempAIMgr = StartCoroutine(TutorialAIManager.Create_Co());
            yield return null;
            // Waits until TutorialAIManager.Create_Co has finished before the tutorial UI is
            // created.
            yield return tempAIMgr;

            CreateGameTutorial();
            yield return null;

            // 開始
            mMain.Launch();
            if (StepSetter != null)
                StepSetter(GameLogic.Step.GameBegin);

        }
    } // TutorialStageMain class
} // namespace Ixvirex
