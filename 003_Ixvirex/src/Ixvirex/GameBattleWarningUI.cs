/*
 * Drives the in-battle warning HUD: enemy-fire arrows on the left and right, a hit-direction
 * flash, a low-health overlay with a looping heartbeat, and the map intro followed by the "battle
 * start" banner. Awake subscribes to shot and game-begin events, and OnDestroy removes them.
 * StartCountdownToGameBegin builds one load bar per other player still loading, and FixedUpdate
 * then polls their progress until every one reaches 1. OnGameBegin hides those bars and starts
 * BattleStart_co, which waits for MapInfo.Shown so the banner always follows the map intro.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
	public class GameBattleWarningUI : MonoBehaviour
	{
		/// <summary>
		/// One rotatable indicator plus the flash shown on it; SetHitHint drives both.
		/// </summary>
		[System.Serializable]
		public sealed class HitHint
		{
			public RectTransform RotTrans;
			public UIFlash HitFlash;
		}

		[SerializeField]
		private UIFlash			m_EnemyLeft;

		[SerializeField]
		private UIFlash			m_EnemyRight;

		[SerializeField]
		private HitHint			m_HitDir;

		[SerializeField]
		private Image			m_BattleStartBG;

		[SerializeField]
		private Image			m_BattleStart;

		[SerializeField]
		private MapInfo			m_MapInfo;

		[SerializeField]
		private ImageEx[]	m_LowHealthWarning;

        [SerializeField]
        private GameObject      m_PlayerLoadStatusRoot;

        [SerializeField]
        private GameObject      m_PlayerProcessBarPrefab;

        /// <summary>
        /// Heartbeat loop kept while health is low; null means no sound is playing.
        /// </summary>
        private SpawnUnit       mHeartBeatSound;

		private string			mCountDown = string.Empty;

		private void Awake()
		{
			AttackManager.Event_SomebodyShoot += OnSomebodyShoot;
			ClientData.Instance.Socket_GameBegin += OnGameBegin;
			mCountDown = Localization.Get("開戰文字/讀取倒數", "等待其它玩家加入中\n<size=120><color=yellow>{0}</color></size>");
			// Hides the low-health overlays so the HUD starts without the warning.
			LowHpWarning(false);
		}

		private IEnumerator Start()
		{
			// The map intro starts one second after the component starts.
			yield return new WaitForSeconds(1f);
			StartCoroutine(m_MapInfo.Play_co());
		}

		private void OnDestroy()
		{
			// Unsubscribes the same handlers Awake added, so the events hold no reference to a
			// destroyed HUD.
			AttackManager.Event_SomebodyShoot -= OnSomebodyShoot;
			ClientData.Instance.Socket_GameBegin -= OnGameBegin;
		}

        #region PlayerLoadStatus

        /// <summary>
        /// True only while at least one other player is below full progress; it gates the
        /// per-physics-step polling.
        /// </summary>
        private bool                    checkLoadStatus;
        private List<LoadingRoleData>   playerLoadDataList;
        private List<GamePlayerLoadStatus> LoadStatusList;
        /// <summary>
        /// Active bar count at the last restack; a change triggers a new vertical layout.
        /// </summary>
        private int     stillLoadCount;

        private void FixedUpdate()
        {
            CheckPlayersLoadStatus();
        }

        private void CheckPlayersLoadStatus()
        {
            // The local player's entry is looked up by room Rid and skipped in both loops, so only
            // other players' bars are updated.
            if (!checkLoadStatus) return;

            var room = ClientData.Instance.GameRoom;
            LoadingRoleData mine = null;
            if (!room.LoadingRoleTable.TryGetValue(room.Rid, out mine)) return;

            if (null == playerLoadDataList || null == LoadStatusList) return;

            int idx = 1;
            foreach (var data in playerLoadDataList)
            {
                if (data == mine) continue;

                // Bars are matched to loading data by displayed name, not by index, because hidden
                // bars keep their list slots.
                if (data.Progress <= 1f && LoadStatusList.Count > 0)
                {
                    for (int j = 0; j < LoadStatusList.Count; ++j)
                    {
                        if (data.Name == LoadStatusList[j].PlayerName)
                        {
                            LoadStatusList[j].SetLoadProcess(data.Progress);
                            break;
                        }
                    }
                }

                idx++;
            }

            // 沒讀過的要往上排
            checkLoadStatus = false;
            foreach (var data in playerLoadDataList)
            {
                if (data == mine) continue;

                if (data.Progress < 1f)
                {
                    checkLoadStatus = true;
                    break;
                }
            }

            // Bars deactivate themselves one second after reaching 1, so the active count falls
            // later than the progress does. The remaining rows are then packed at 60-unit steps:
            // with three bars and the middle one hidden, the others move to y = 0 and -60.
            if (checkLoadStatus &&  LoadStatusList.Count > 0)
            {
                int leftLoad = 0;
                for (int i = 0; i < LoadStatusList.Count; ++i)
                {
                    if (LoadStatusList[i].gameObject.activeSelf) leftLoad++;
                }
                if (leftLoad != stillLoadCount)
                {
                    stillLoadCount = leftLoad;
                    int idxObj = -1;
                    for (int i = 0; i < LoadStatusList.Count; ++i)
                    {
                        if (LoadStatusList[i].gameObject.activeSelf)
                        {
                            idxObj++;
                            LoadStatusList[i].SetPositionLocalY(-60f * idxObj);
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Turns the world hit point into a screen-space rotation. The height difference is
        /// dropped, and the rotation from the hit direction to the body's forward gives a yaw. For
        /// a hit from the right, the direction is (1,0,0) and forward is (0,0,1), so the yaw is
        /// 270. Used as a UI z rotation, a graphic drawn pointing up then points right.
        /// </summary>
        public void SetHitHint(Vector3 _hitPoint)
		{
			if ((null != this.m_HitDir) && (CharacterStatus.Instance != null))
			{
				Transform tm = CharacterStatus.Instance.Table[CharacterStatus.Instance.MinePlayerID].CharacterOper.RoleBodyPt;
				Vector3 direction = _hitPoint - tm.position;
				direction.y = 0;
				direction = direction.normalized;
				Quaternion rotation = Quaternion.FromToRotation(direction, tm.forward);
				float z = rotation.eulerAngles.y;
				m_HitDir.RotTrans.rotation = Quaternion.Euler(new Vector3(0, 0, z));
				m_HitDir.HitFlash.Show(0.25f, true);
			}
		}

		/// <summary>
		/// Repeated true calls start the heartbeat only once, because the stored handle is checked
		/// first. False despawns the heartbeat and clears the handle so a later true can start it
		/// again.
		/// </summary>
		public void SetLowBlood(bool _isLowHP)
		{
			LowHpWarning(_isLowHP);
			if (_isLowHP)
			{
				if (mHeartBeatSound == null) mHeartBeatSound = AudioMixerManager.Instance.PlaySound(Vector3.zero, null, "heartbeat", "sound/game_sound", "sound", false, true);
			}
			else
			{
				if (mHeartBeatSound != null)
				{
					mHeartBeatSound.Despawn();
					mHeartBeatSound = null;
				}
			}
		}

		/// <summary>
		/// With no countdown left, neither the waiting message nor the load bars are shown.
		/// </summary>
		public void StartCountdownToGameBegin()
		{
			float countdown = ClientData.Instance.Countdown;
			if (countdown > 0)
			{
				MonoSingletonBase<UIManager>.Instance.MessageUI.SmallHintMsg(mCountDown, countdown);

                // 讀取畫面進度表
                InitPlayerLoadStatus();
            }
		}

        // 顯示讀取進度
        private void InitPlayerLoadStatus()
        {
            if (null == m_PlayerLoadStatusRoot || null == m_PlayerProcessBarPrefab) return;

            foreach (var data in ClientData.Instance.GameRoom.LoadingRoleTable.Values)
            {
                // 自己的
                if (data.Rid == ClientData.Instance.GameRoom.Rid) continue;

                // Players already at full progress get no bar.
                if (data.Progress >= 1f) continue;

                if (data.Progress < 1f)
                {
                    if (null == playerLoadDataList) playerLoadDataList = new List<LoadingRoleData>();
                    playerLoadDataList.Add(data);
                }
            }

            if (null == playerLoadDataList)
            {
                checkLoadStatus = false;
                return;
            }

            // Sorted by descending progress, so the closest-to-done player is on the top row at y
            // = 0, the next at -60, and so on.
            playerLoadDataList.Sort((a, b) => {
                return b.Progress.CompareTo(a.Progress);
            });

            for (int i = 0; i < playerLoadDataList.Count; ++i)
            {
                var obj = Instantiate(m_PlayerProcessBarPrefab).GetComponent<GamePlayerLoadStatus>();
                if (null != obj)
                {
                    obj.Initiate(m_PlayerLoadStatusRoot.transform, i * -60);
                    obj.SetName(playerLoadDataList[i].Name);
                    obj.SetLoadProcess(playerLoadDataList[i].Progress);

                    if (null == LoadStatusList) LoadStatusList = new List<GamePlayerLoadStatus>();
                    LoadStatusList.Add(obj);
                }
            }
            checkLoadStatus = true;
            // The restack check starts from the number of bars created, so no layout change
            // happens until one hides.
            stillLoadCount = LoadStatusList.Count;
        }

		private void LowHpWarning(bool _isOn)
		{ 
			for (int i = 0; i < m_LowHealthWarning.Length; ++i)
			{
				m_LowHealthWarning[i].gameObject.SetActive(_isOn);
			}
		}

		private void OnGameBegin(SGameBegin _beginData)
		{
			// Clears the countdown, closes the waiting hint and hides any remaining load bars
			// before the banner plays.
			ClientData.Instance.Countdown = 0;
			MonoSingletonBase<UIManager>.Instance.MessageUI.ForceCloseHintMsg();
            if (null != LoadStatusList && LoadStatusList.Count > 0)
            {
                foreach (var load in LoadStatusList)
                {
                    load.Hide();
                }
            }
            StartCoroutine(BattleStart_co());
		}

		/// <summary>
		/// Shows a side arrow for an enemy shooting within 25 units, using the yaw from the local
		/// player's facing to the shooter. An enemy directly to the right gives a yaw of 90, which
		/// falls in 75–180, so the right arrow shows. A yaw of 180–285 shows the left arrow.
		/// Shooters ahead, with a yaw below 75 or above 285, show nothing.
		/// </summary>
		private void OnSomebodyShoot(int _shooter)
		{
			if (CharacterStatus.Instance == null || CharacterStatus.Instance.Table == null) return;
			CharacterStatus.PlayerStatus sp = null;
			if (!CharacterStatus.Instance.Table.ContainsKey(_shooter)) return;
			sp = CharacterStatus.Instance.Table[_shooter];
			CharacterStatus.PlayerStatus mp = CharacterStatus.Instance.Table[CharacterStatus.Instance.MinePlayerID];
			if(sp == null || mp == null || sp.Team == mp.Team) return;
			if (Vector3.Distance(mp.TargetGameObj().transform.position, sp.TargetGameObj().transform.position) > 25) return;
			Vector3 forward = mp.TargetGameObj().transform.forward;
			forward.y = 0;
			Vector3 dis = sp.TargetGameObj().transform.position - mp.TargetGameObj().transform.position;
			dis.y = 0;
			Vector3 inverse = Quaternion.FromToRotation(forward.normalized, dis.normalized).eulerAngles;
			//没考虑射击角度，比起射击方向，只取了角色朝向。
			if (75f <= inverse.y && inverse.y <= 180f)
				m_EnemyRight.Show(2f, false);
			else if (180f < inverse.y && inverse.y <= 285)
				m_EnemyLeft.Show(2f, false);
		}

		private IEnumerator BattleStart_co()
		{
			while (!m_MapInfo.Shown) yield return null;
			// The background alpha is reset so its first fade always starts from transparent.
			var col = m_BattleStartBG.color;
			col.a = 0;
			m_BattleStartBG.color = col;
			// Timeline: the background fades to 0.5 in 0.2 s. The text then slides from x -300 to
			// 0 while fading in over 0.25 s, and holds for 1.5 s. It slides to +300 and fades out
			// while the background fades over 2 s, then 0.5 s passes, about 4.45 s in total. The
			// background is active only from start to completion.
			Sequence seq = DOTween.Sequence();
			seq.Append(m_BattleStartBG.DOFade(0.5f,0.2f))
				.Append(DOTween.To(BattleStartMove_TweenExecute, -300f, 0f, 0.25f))
				.Join(DOTween.To(BattleStartFade_TweenExecute, 0f, 1f, 0.25f))
				.AppendInterval(1.5f)
				.Append(DOTween.To(BattleStartMove_TweenExecute, 0f, 300f, 0.25f))
				.Join(DOTween.To(BattleStartFade_TweenExecute, 1f, 0f, 0.25f))
				.Join(m_BattleStartBG.DOFade(0f, 2f))
				.AppendInterval(0.5f)
				.OnStart(()=>{m_BattleStartBG.gameObject.SetActive(true);})
				.OnComplete(()=> {m_BattleStartBG.gameObject.SetActive(false);})
				.PlayForward();

			yield break;
		}

		/// <summary>
		/// Tween callback that moves the banner text along x and leaves y and z as they are.
		/// </summary>
		private void BattleStartMove_TweenExecute(float _value)
		{
			if (m_BattleStart == null) return;
			Vector3 pos = m_BattleStart.rectTransform.anchoredPosition;
			m_BattleStart.rectTransform.anchoredPosition = new Vector3(_value, pos.y, pos.z);
		}

		/// <summary>
		/// Tween callback that sets only the banner text's alpha.
		/// </summary>
		private void BattleStartFade_TweenExecute(float _value)
		{
			if (m_BattleStart == null) return;
			var col = m_BattleStart.color;
			m_BattleStart.color = new Color(col.r, col.g, col.b, _value);
		}

		/// <summary>
		/// Map intro panel showing the mode, map name and map icon; Shown tells BattleStart_co when
		/// the banner may play.
		/// </summary>
		[System.Serializable]
		private class MapInfo
		{
			[SerializeField]
			private CanvasGroup		m_CanvasGroup;

			[SerializeField]
			private RectTransform	m_MovingAniRoot;

			[SerializeField]
			private Text			m_Mode;

			[SerializeField]
			private Text			m_MapName;

			[SerializeField]
			private RawImage		m_MapIcon;

			[SerializeField]
			private float			m_Duration = 0.5f;

			private bool			mMapInfoShown;

			public bool Shown { get { return mMapInfoShown; } }

			public IEnumerator Play_co()
			{
				switch (ClientData.Instance.GameRoom.GameMode)
				{
				case GameMode.Assault:
				case GameMode.DoA:
				case GameMode.Occupy:
				case GameMode.DeathMatch:
					break;
				// Modes outside these four skip the intro and count as shown at once, so the
				// battle banner is not held back.
				default:
					mMapInfoShown = true;
					yield break;
				}

				int region = ClientData.Instance.GameRoom.Region;
				{
					// Region 0 selects the practice-mode label table; any other region selects the
					// battle-mode table. The mode's integer value is the key.
					string key = string.Format(region == 0 ? "練習模式/{0}" : "戰鬥模式/{0}", (int)ClientData.Instance.GameRoom.GameMode);
					m_Mode.text = Localization.Get(key, string.Empty);
				}
				{
					string path = string.Format("pic/pve/pic_stage_sence_{0}", ClientData.Instance.GameRoom.Map);
					SetIconFromBoundleUnit load = AssetManUtility.SetIconFromBundle(m_MapIcon, path);
					yield return load.Wait();
					// The icon stays hidden when the bundle load produced no texture.
					m_MapIcon.enabled = m_MapIcon.texture != null;
				}
				{
					string key = string.Format("地圖名稱/{0}", ClientData.Instance.GameRoom.Map);
					m_MapName.text = Localization.Get(key, string.Empty);
				}

				var seq = DOTween.Sequence();
				m_CanvasGroup.alpha = 0;
				var initPos = m_MovingAniRoot.anchoredPosition;
				initPos.x = m_MovingAniRoot.GetWidth() * -0.5f;
				m_MovingAniRoot.anchoredPosition = initPos;
				// The panel fades in over m_Duration after a 2 s delay while sliding from -width/2
				// to 0 in half that time. It holds 2 s, then fades out while sliding to +width/2,
				// and only then sets Shown. With the default 0.5 this takes about 5 s.
				seq.AppendInterval(2f).Append(m_CanvasGroup.DOFade(1, m_Duration))
					.Join(m_MovingAniRoot.DOAnchorPosX(0f, m_Duration * 0.5f, false))
					.AppendInterval(2f)
					.Append(m_CanvasGroup.DOFade(0, m_Duration))
					.Join(m_MovingAniRoot.DOAnchorPosX(m_MovingAniRoot.GetWidth() * 0.5f, m_Duration * 0.5f, false))
					.OnComplete(()=> { mMapInfoShown = true; })
					.Pause();
				// Goto with andPlay true plays the paused sequence from its start.
				seq.Goto(0f, true); // force initiate for this sequence
			}
		}

		/// <summary>
		/// Editor context-menu entry that replays the map intro on demand.
		/// </summary>
		[ContextMenu("test play")]
		private void Test()
		{
			StartCoroutine(m_MapInfo.Play_co());
		}
	}
}
