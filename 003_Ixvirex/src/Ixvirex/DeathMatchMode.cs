/*
 * Runs a round-based team mode on top of MultiPlay. Awake hooks socket and character-status events
 * and OnDestroy removes the same set. Start_co adds the mode UI after the base startup and holds
 * the stage timer at zero until the server sends a remaining time. During play, base point data
 * loads assets for new points, and role changes refresh the UI. A round change runs one coroutine
 * at a time: it shows a result tip, waits, resets the points, then refocuses the camera and
 * unfreezes the player.
 */
namespace Ixvirex
{
    using Ixvirex.Networking;
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    internal sealed class DeathMatchMode : MultiPlay
    {
        /// <summary>
        /// Resources path of the mode's UI prefab, loaded by LoadModeUI and quoted in its error
        /// log.
        /// </summary>
        private const string OLM_UI_PATH = "Prefabs/UI/Game/GameMode/DeathMatchMode/DeathMatchUI";

        /// <summary>
        /// Default asset name for a base point; a non-empty model in the point's extra data
        /// replaces it.
        /// </summary>
        private const string PointPrefabName = "EF_MineralStove01";        
        public const float TIP_TIME = 3f;
        private const float TABINFO_TIME = 3f;

        /// <summary>
        /// Handle of the running ChangeRoundAction coroutine. While it is non-null, OnChangeRound
        /// ignores further round changes, and the coroutine sets it back to null when it finishes.
        /// </summary>
        private Coroutine mChangeRoundCo;

        public DeathMatchMode()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            // Each subscription here has a matching removal in OnDestroy. The handlers hang on the
            // shared ClientData and static CharacterStatus events, which would otherwise keep
            // calling this destroyed component.
            ClientData.Instance.Socket_BasePoint += new Action<BasePointData>(this.OnUpdatePointData);
            CharacterStatus.Event_RoleRegistered += new Action<int>(this.OnRoleRegisterd);
            CharacterStatus.Event_RoleAliveChanged += new Action<int, CharacterStatus.PlayerStatus.AliveState>(this.OnRoleAliveChanged);
            ClientData.Instance.Socket_ChangeRound += new Action<ChangeRoundData>(this.OnChangeRound);
            ClientData.Instance.Socket_RemainTime += new Action<SRemainingTime>(this.OnRemainTimeUpdate);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removal works with a newly built delegate because delegate equality compares the
            // target and method, not the instance.
            ClientData.Instance.Socket_BasePoint -= new Action<BasePointData>(this.OnUpdatePointData);
            CharacterStatus.Event_RoleRegistered -= new Action<int>(this.OnRoleRegisterd);
            CharacterStatus.Event_RoleAliveChanged -= new Action<int, CharacterStatus.PlayerStatus.AliveState>(this.OnRoleAliveChanged);
            ClientData.Instance.Socket_ChangeRound -= new Action<ChangeRoundData>(this.OnChangeRound);
            ClientData.Instance.Socket_RemainTime -= new Action<SRemainingTime>(this.OnRemainTimeUpdate);
        }

        public override System.Collections.IEnumerator Start_co()
        {
            // The step handler is attached only if GameLogic is already initialised; if it is not,
            // this mode never sees the player-info or GameOver steps. It is attached before the
            // base startup so that steps raised during that startup are caught.
            if (GameLogic.Inited)
            {
                GameLogic.Instance.Event_OnStep += new Action<GameLogic>(this.OnModeStepChange);
            }
            // The base startup copies the room time into the timer first; the reset and pause that
            // follow override that value, and OnRemainTimeUpdate later restarts the timer.
            yield return base.StartCoroutine(base.Start_co());
            StageTimer.TimeModel.Reset(0f);
            StageTimer.TimeModel.Pause();
            this.LoadModeUI();
            // Both team scores start at zero: index 0 and index 1.
            MonoSingletonBase<global::Ixvirex.UIManager>.Instance.ScoreUI.SetScore(0, 0, false);
            MonoSingletonBase<global::Ixvirex.UIManager>.Instance.ScoreUI.SetScore(1, 0, false);
            yield break;
        }

        private void LoadModeUI()
        {
            // The UI is parented to Canvas3 without keeping its world position. Reset anchors with
            // zero offsets stretch it over the whole canvas, and first-sibling order puts it
            // behind the canvas's other children.
            DeathMatchUI component = Res.InstantiateComponent<DeathMatchUI>(OLM_UI_PATH, null);
            if (component != null)
            {
                RectTransform transform = component.GetComponent<RectTransform>();
                transform.SetParent(MonoSingletonBase<global::Ixvirex.UIManager>.Instance.Canvas3.transform, false);
                GD_Extension.ResetAnchorAll(transform);
                transform.offsetMin = Vector2.zero;
                transform.offsetMax = Vector2.zero;
                transform.SetAsFirstSibling();
            }
            else
            {
                // A missing prefab is only logged; the mode keeps running without its UI, and
                // every DeathMatchUI call below is guarded by IsExists.
                DebugHelper.LogErrorFormat("死鬥模式UI讀取失敗: {0}", new object[] { OLM_UI_PATH });
            }
        }

        /// <summary>
        /// Handles each point in the server message. Nothing happens if no BasePointManager exists,
        /// ids with no matching BasePoint are skipped, and points that are already Inited are left
        /// alone, so repeated updates do not reload assets. For example, a point with null extra
        /// data loads PointPrefabName, and one with a non-empty extra.model loads that model.
        /// </summary>
        private void OnUpdatePointData(BasePointData _pointData)
        {
            if (!BasePointManager.IsExists)
            {
                return;
            }
            int team = MonoSingletonBase<CharacterStatus>.Instance.GetMineTeam();
            for (int i = 0; i < _pointData.points.Length; i++)
            {
                int id = _pointData.points[i].id;
                BasePoint point = BasePointManager.Instance.GetPoint(id) as BasePoint;
                if (point == null)
                {
                    continue;
                }
                if (!point.Inited)
                {
                    string assetName = PointPrefabName;
                    BasePointData.ExtraData extra = _pointData.points[i].extra;
                    if ((extra != null) && !string.IsNullOrEmpty(extra.model))
                    {
                        assetName = _pointData.points[i].extra.model;
                    }
                    // The loader gets an object array of point id, asset name and the point entry,
                    // in that order, and runs as a coroutine on this component.
                    base.StartCoroutine(BasePointManager.Instance.LoadPointAsset(new object[] { _pointData.points[i].id, assetName, _pointData.points[i] }));
                    LoggerBase<Willy>.LogFormat("讀取基地點ID: {0}, asset: {1}", new object[] { _pointData.points[i].id, assetName });
                }
            }
        }

        /// <summary>
        /// Counts are refreshed for any player's change. For the local player, DIED shows tip 3 and
        /// switches to the observer UI, and any other state switches back to the all-user UI.
        /// </summary>
        private void OnRoleAliveChanged(int _playerID, CharacterStatus.PlayerStatus.AliveState _state)
        {
            if (MonoSingletonBase<DeathMatchUI>.IsExists)
            {
                MonoSingletonBase<DeathMatchUI>.Instance.RefreshCountStatus();
                if (CharacterStatus.IsMe(_playerID))
                {
                    if (_state == CharacterStatus.PlayerStatus.AliveState.DIED)
                    {
                        MonoSingletonBase<DeathMatchUI>.Instance.PlayTipUI(Localization.Get("死鬥模式/提示3"));
                        MonoSingletonBase<DeathMatchUI>.Instance.ShowObserverUI();
                    }
                    else
                    {
                        MonoSingletonBase<DeathMatchUI>.Instance.ShowAllUserUI();
                    }
                }
            }
        }

        /// <summary>
        /// Each newly registered role id is added to the UI's observe list, but only if the UI
        /// already exists.
        /// </summary>
        private void OnRoleRegisterd(int _rid)
        {
            if (MonoSingletonBase<DeathMatchUI>.IsExists)
            {
                MonoSingletonBase<DeathMatchUI>.Instance.InitObserveList(_rid);
            }
        }

        /// <summary>
        /// A round change that arrives while the previous one is still running is dropped. Only a
        /// newly started change releases fire on the local weapon.
        /// </summary>
        private void OnChangeRound(ChangeRoundData _data)
        {
            if (this.mChangeRoundCo == null)
            {
                this.mChangeRoundCo = base.StartCoroutine(this.ChangeRoundAction(_data.team));
                if (MonoSingletonBase<AttackManager>.IsExists)
                {
                    MonoSingletonBase<global::Ixvirex.AttackManager>.Instance.Weapon.FireReleased();
                }
            }
        }

        /// <summary>
        /// Sequence for one round change: trim the timer, show the result tip, wait 3 s, show the
        /// result popup and reset points, wait 3 s, hide the popup, restore the camera and unfreeze
        /// the player, then clear the handle. If UIManager is missing, the handle is cleared at
        /// once so later changes are not blocked.
        /// </summary>
        private IEnumerator ChangeRoundAction(int _winTeam)
        {
            if (!MonoSingletonBase<UIManager>.IsExists)
            {
                this.mChangeRoundCo = null;
            }
            else
            {
                // Only a timer above 1 second is zeroed. For example, 45 becomes 0, while 0.5 is
                // left as it is.
                if (StageTimer.TimeModel.Time > 1f)
                {
                    StageTimer.TimeModel.Time = 0f;
                }
                UIManager gameUI = MonoSingletonBase<UIManager>.Instance;
                // The room is captured before the waits; its Rid is used after them for the camera
                // and the unfreeze.
                RoomData gameRoom = ClientData.Instance.GameRoom;
                gameUI.WeaponUI.RefreshBulletInfo();
                if (MonoSingletonBase<DeathMatchUI>.IsExists)
                {
                    MonoSingletonBase<DeathMatchUI>.Instance.HideObserverUI();
                    // A winning team of 0 gets tip 5 for everyone. Any other value shows tip 1 if
                    // it equals the local team and tip 2 if not.
                    if (_winTeam == 0)
                    {
                        MonoSingletonBase<DeathMatchUI>.Instance.PlayTipUI(Localization.Get("死鬥模式/提示5"));
                    }
                    else
                    {
                        bool isWinTeam = MonoSingletonBase<CharacterStatus>.Instance.GetMineTeam() == _winTeam;
                        string tipText = isWinTeam ?
                            Localization.Get("死鬥模式/提示1") :
                            Localization.Get("死鬥模式/提示2");
                        MonoSingletonBase<DeathMatchUI>.Instance.PlayTipUI(tipText);
                    }
                }
                yield return new WaitForSeconds(3f);
                gameUI.ResultPanel.ShowPopupInfo();
                if (BasePointManager.IsExists)
                {
                    BasePointManager.Instance.ResetPoint();
                }
                yield return new WaitForSeconds(3f);
                gameUI.ResultPanel.HidePopupInfo();
                if (MonoSingletonBase<CameraControlManager>.IsExists)
                {
                    MonoSingletonBase<CameraControlManager>.Instance.SetFollowPlayer(gameRoom.Rid);
                    MonoSingletonBase<CameraControlManager>.Instance.SwitchAliveCamera();
                }
                if (MonoSingletonBase<global::Ixvirex.CharacterStatus>.IsExists)
                {
                    MonoSingletonBase<global::Ixvirex.CharacterStatus>.Instance.SetPlayerFreeze(gameRoom.Rid, false);
                }
                // Clearing the handle lets the next OnChangeRound start a new sequence.
                this.mChangeRoundCo = null;
            }
        }

        /// <summary>
        /// Only two steps are handled and all others are ignored. At GameOver the handler removes
        /// itself, so no further steps reach this mode.
        /// </summary>
        private void OnModeStepChange(GameLogic _gameLogic)
        {
            switch (_gameLogic.CurrentStep)
            {
                case GameLogic.Step.InitGameEnvirnment_Player_Info:
                    if (MonoSingletonBase<DeathMatchUI>.IsExists)
                    {
                        MonoSingletonBase<DeathMatchUI>.Instance.UpdateAllUI();
                        MonoSingletonBase<DeathMatchUI>.Instance.RefreshCountStatus();
                    }
                    break;

                case GameLogic.Step.GameOver:
                    if (GameLogic.Inited)
                    {
                        GameLogic.Instance.Event_OnStep -= new Action<GameLogic>(this.OnModeStepChange);
                    }
                    // The timer is written only while it is positive, so a timer already at zero
                    // or below is left unchanged.
                    if (StageTimer.TimeModel.Time > 0f)
                    {
                        StageTimer.TimeModel.Time = 0f;
                    }
                    break;
            }
        }

        /// <summary>
        /// The server's remaining time replaces the timer value and resumes it. This is what starts
        /// the timer that Start_co paused.
        /// </summary>
        private void OnRemainTimeUpdate(SRemainingTime _data)
        {
            StageTimer.TimeModel.Reset(_data.remainingTime);
            StageTimer.TimeModel.Resume();
        }
    }
}
