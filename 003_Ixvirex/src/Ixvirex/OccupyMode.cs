/*
 * Game-mode component for occupy play. Awake subscribes handlers to ClientData socket events and
 * OnDestroy removes the same handlers, so the two lists must stay in step. After the base start
 * coroutine finishes, it loads the mode UI under the third canvas. Each handler then forwards
 * server data to the OccupyModeUI singleton, including point setup, point state, game begin,
 * messages, and freeze start and end. Every handler checks that the singleton exists first, so
 * events that arrive while it is absent are dropped. Point assets load through OccupyPointManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex
{
    internal sealed class OccupyMode : MultiPlay
    {
        
        const string OCCUPY_UI_PATH = "Prefabs/UI/Game/GameMode/OccupyMode/OccupyModeUI";
        /// <summary>
        /// Default prefab name for point assets. A server-supplied model replaces it and stays in
        /// place for later points.
        /// </summary>
        string mPointPrefab = "EF_BlueMineral01";

        public enum PointState
        {
            None,
            Occupying,
            Fighting,
            Lost,
            Complete,
        }

        public enum ScoreFreezeState
        {
            None,
            OneThird,
            TwoThirds,
            Full,
            Reset,
        }

        public OccupyMode()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            ClientData.Instance.Socket_CapturePoint += InitPoint;
            ClientData.Instance.Socket_CapturePointState += UpdateOccupyState;
            ClientData.Instance.Socket_GameBegin += OnGameBegin;
            ClientData.Instance.Socket_Message += OnBattleMessage;
            ClientData.Instance.Socket_CaptureFreezeStart += OnFreezeStart;
            ClientData.Instance.Socket_CaptureFreezeEnd += OnFreezeEnd;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ClientData.Instance.Socket_CapturePoint -= InitPoint;
            ClientData.Instance.Socket_CapturePointState -= UpdateOccupyState;
            ClientData.Instance.Socket_GameBegin -= OnGameBegin;
            ClientData.Instance.Socket_Message -= OnBattleMessage;
            ClientData.Instance.Socket_CaptureFreezeStart -= OnFreezeStart;
            ClientData.Instance.Socket_CaptureFreezeEnd -= OnFreezeEnd;
        }

        public override IEnumerator Start_co()
        {
            // The UI loads only after the base coroutine has run to completion.
            yield return StartCoroutine(base.Start_co());
            LoadModeUI();
        }

        void LoadModeUI()
        {
            var modeUI = Res.InstantiateComponent<OccupyModeUI>(OCCUPY_UI_PATH, null);
            if (modeUI != null)
            {
                var rt = modeUI.GetComponent<RectTransform>();
                rt.SetParent(UIManager.Instance.Canvas3.transform, false);
                rt.ResetAnchorAll();
                // The zero offsets make the panel's edges match the anchors set by ResetAnchorAll.
                rt.offsetMin = Vector2.zero;
                rt.offsetMax = Vector2.zero;
                // A higher sibling index under the same parent draws later, so this UI renders
                // over the stage info UI.
                rt.SetSiblingIndex(UIManager.Instance.StageInfoUICOORD.transform.GetSiblingIndex() + 1); //後於 Rule/Info UI
            }
            else
            {
                DebugHelper.LogErrorFormat("佔領模式UI讀取失敗: {0}", OCCUPY_UI_PATH);
            }
        }

        /// <summary>
        /// Only the Init and Start states load the point and configure the UI, and all other states
        /// are ignored. Start also shows a prompt, which Init does not.
        /// </summary>
        void InitPoint(OccupyPointData _pointData)
        {
            switch (_pointData.State)
            {
            case OccupyPointData.PointState.Init:
            case OccupyPointData.PointState.Start:
                if (OccupyPointManager.IsExists)
                {
                    // A model name in extra overrides the prefab. Because the field keeps it,
                    // later points without a model reuse the last override instead of the default.
                    if (_pointData.extra != null && !String.IsNullOrEmpty(_pointData.extra.model))
                        mPointPrefab = _pointData.extra.model;
                    //Load points
                    StartCoroutine(OccupyPointManager.Instance.LoadPointAsset(_pointData.id, mPointPrefab));
                    LoggerBase<Willy>.LogFormat("讀取佔領點ID: {0}, asset: {1}", _pointData.id, mPointPrefab);
                }
                if (MonoSingletonBase<OccupyModeUI>.IsExists)
                {
                    if (_pointData.State == OccupyPointData.PointState.Start)
                        MonoSingletonBase<OccupyModeUI>.Instance.ShowMessage(Localization.Get("佔領模式/提示2"));

                    // extra is passed on even when it is null.
                    MonoSingletonBase<OccupyModeUI>.Instance.SetOccupySetting(_pointData.extra);
                }
                break;
            default:
                break;
            }
        }

        void UpdateOccupyState(OccupyStateData _state)
        {
            // A state that fails IsValid is logged with its player count, which is 0 when players
            // is null, and is not forwarded.
            if (!_state.IsValid())
            {
                var playerCount = _state.players == null ? 0 : _state.players.Length;
                DebugHelper.LogErrorFormat("Server cmd: capturePointState給的players數量不正確, 數量為 {0}", playerCount);
                return;
            }
            if (MonoSingletonBase<OccupyModeUI>.IsExists)
            {
                MonoSingletonBase<OccupyModeUI>.Instance.UpdateOccupyState(_state);
            }
        }

        void OnGameBegin(SGameBegin _data)
        {
            if (MonoSingletonBase<OccupyModeUI>.IsExists)
            {
                // The opening prompt is skipped when reconnected is nonzero. The target score is
                // set in both cases.
                if (_data.reconnected == 0)
                    MonoSingletonBase<OccupyModeUI>.Instance.ShowMessage(Localization.Get("佔領模式/提示1", "雙方開始準備佔領!"));

                MonoSingletonBase<OccupyModeUI>.Instance.SetOccupyTargetScore(_data.winningScore);
            }
        }

        void OnBattleMessage(string _msg)
        {
            if (MonoSingletonBase<OccupyModeUI>.IsExists)
                MonoSingletonBase<OccupyModeUI>.Instance.ShowMessage(_msg);
        }

        void OnFreezeStart(OccupyFreezeStart _data)
        {
            if (MonoSingletonBase<OccupyModeUI>.IsExists)
                MonoSingletonBase<OccupyModeUI>.Instance.StartOccupyFreezeUI(_data.team);
        }

        void OnFreezeEnd(OccupyFreezeEnd _data)
        {
            // The end of a freeze also passes the sec value along with the team.
            if (MonoSingletonBase<OccupyModeUI>.IsExists)
                MonoSingletonBase<OccupyModeUI>.Instance.EndOccupyFreezeUI(_data.team, _data.sec);
        }
    }
}
