/*
 * Scene-level controller for a match, created once by Init_co as a singleton component. Its init
 * coroutine loads the world and instantiates the manager, camera, UI and status prefabs. It then
 * creates and connects the network and hands control to a mode-specific IModeLogic built by
 * LogicFactory, advancing a Step value and raising Event_OnStep after each stage. The mode logic
 * receives SetStep and CurrentStep as delegates, so it drives the later steps. Static helpers
 * answer per-player questions from the current game room.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


namespace Ixvirex
{
	internal partial class GameLogic : MonoBehaviour 
	{
		public static GameLogic Instance = null;
		private IModeLogic mLogic;
		/// <summary>
		/// Steps are ordered by value and SetStep only accepts a higher one; steps after LogicInit
		/// are left to the mode logic to set.
		/// </summary>
		public enum Step{
			None = 0,
			InitGameEnvirnment_Start = 1,
			InitGameEnvirnment_WorldManager = 2,
			InitGameEnvirnment_CreateObjects = 3,
			InitGameEnvirnment_GameNetwork = 4,
			InitGameEnvirnment_LogicInit = 5,
			InitGameEnvirnment_Player_Info = 6,
			GameBegin = 7,
			GameOver = 99
		}
		public event System.Action<GameLogic> Event_OnStep;
		
		#region Public Methods
		public static bool Inited {
			get {
				return Instance != null;
			}
		}
		
		/// <summary>
		/// 初始化場景
		/// </summary>
		/// <returns>The environment co.</returns>
		public static IEnumerator Init_co() {
			// A second call while an instance exists logs and returns without creating anything.
			// AddComponent runs Awake, which registers Instance and creates RespawnHandler before
			// the init coroutine starts.
			if (Inited) {
				LOG.Error("GameLogic already initd!!");
				yield break;
			}

			GameObject logicGo = new GameObject("[game] game logic");
			GameLogic logic = logicGo.AddComponent<GameLogic>();
            yield return logic.StartCoroutine(logic.InitGameEnvirnment_co());
        }
		
		/// <summary>
		/// 判斷指定的effect id是否是自己
		/// 如果在room裡一伺服器，網路有自己的rid，可以直接判斷rid
		/// 單機模式由priority control來分配 effect id
		/// </summary>
		/// <returns><c>true</c>, if maintain was ised, <c>false</c> otherwise.</returns>
		/// <param name="_playerID">Player I.</param>
		public static bool IsMaintainByMine(int _playerID) {
			// Returns false before GameLogic exists; otherwise a player counts as mine only when
			// the id equals the room's own rid.
			if (Instance == null) {
				return false;
			}
			return Instance.IsMaintainByMine_Internal(_playerID);
		}
		
        /// <summary>
        /// 是否是單機模式
        /// </summary>
        /// <value><c>true</c> if this instance is single mode; otherwise, <c>false</c>.</value>
		public static bool IsSingleMode {
			get {
				var room = ClientData.Instance.GameRoom;
				return room.NetworkType == ClientType.SinglePlayer;
			}
		}

		/// <summary>
		/// 判斷指定角色是否是電腦AI模式
		/// </summary>
		/// <returns><c>true</c> if this instance is AI the specified _playerID; otherwise, <c>false</c>.</returns>
		/// <param name="_playerID">玩家編號Rid</param>
		public static bool IsAI(int _playerID) {
            if (IsSingleMode) {
                return BotManager.IsAI(_playerID);
			}
			return false;
		}
        /// <summary>
        /// 判斷是否為怪 與AI不同
        /// </summary>
        /// <param name="_playerID">Player I.</param>
		public static bool IsMonster(int _playerID) {
			// Tutorial asks TutorialAIManager and Single asks MonsterManager; every other mode
			// reports no monsters.
			var roomData = ClientData.Instance.GameRoom;
			if (roomData.GameMode == GameMode.Tutorial) {
				return TutorialAIManager.IsAI(_playerID);
			} else if (roomData.GameMode == GameMode.Single) {
				return MonsterManager.IsMonster(_playerID);
			}

			return false;
		}
        /// <summary>
        /// 判斷是否為主機模式
        /// </summary>
		public static bool CalculateDamage() {
            // Returns true exactly when the room's network type is SinglePlayer.
            if (IsSingleMode)
            {
                return true;
            }
			return false;
		}
		bool IsMaintainByMine_Internal(int _playerID) {
			if (ClientData.Instance.GameRoom.Rid == _playerID) {
				return true;
			}
			return false;
		}
        #endregion Public Methods

        #region private Methods
        /// <summary>
        /// Order matters: each stage's coroutine finishes before its step is set, so a listener
        /// that sees a step can rely on that stage being done. The delegates are wired before the
        /// first SetStep so the mode logic can read steps from the start. Start_co is started but
        /// not awaited, so this coroutine ends while the mode logic keeps running.
        /// </summary>
        public IEnumerator InitGameEnvirnment_co() {
            GameMode currentMode = ClientData.Instance.GameRoom.GameMode;

            mLogic = LogicFactory.CreateByMode(currentMode, transform);
            mLogic.StepSetter = SetStep;
            mLogic.StepGetter = () => CurrentStep;

            SetStep (Step.InitGameEnvirnment_Start);

            yield return StartCoroutine(WorldManager.Init_co());

            SetStep (Step.InitGameEnvirnment_WorldManager);

            yield return StartCoroutine(CreateObjects_co());

            SetStep (Step.InitGameEnvirnment_CreateObjects);

            GameNetwork.Create(gameObject);
            yield return StartCoroutine(GameNetwork.Connect_co());

            SetStep (Step.InitGameEnvirnment_GameNetwork);

            yield return StartCoroutine(mLogic.Init_co());

            SetStep (Step.InitGameEnvirnment_LogicInit);

            StartCoroutine(mLogic.Start_co());
        }

        /// <summary>
        /// Loads and instantiates four prefabs under this object one after another, yielding a
        /// frame between them. It names each one with the [Game] prefix and lifts the camera
        /// manager to height 30.
        /// </summary>
        IEnumerator CreateObjects_co() {
            string prefix = "[Game]";
            yield return null;

            ResourceRequest managersReq = Res.LoadAsyc<GameObject>("Prefabs/Managers");
            yield return managersReq;
            GD_Extension.InstantiateTo(managersReq.asset, gameObject).name = string.Format("{0} Managers", prefix);
            yield return null;

            ResourceRequest cameraReq = Res.LoadAsyc<GameObject>("Prefabs/CameraControlManager");
            yield return cameraReq;
            GameObject cam = GD_Extension.InstantiateTo(cameraReq.asset, gameObject);
            cam.name = string.Format("{0} CameraControlManager", prefix);
            cam.transform.position = new Vector3(0, 30, 0);
            yield return null;

            ResourceRequest uiReq = Res.LoadAsyc<GameObject>("Prefabs/UI");
            yield return uiReq;
            GD_Extension.InstantiateTo(uiReq.asset, gameObject).name = string.Format("{0} UI", prefix);
            yield return null;

            ResourceRequest statusReq = Res.LoadAsyc<GameObject>("Prefabs/Status");
            yield return statusReq;
            GD_Extension.InstantiateTo(statusReq.asset, gameObject).name = string.Format("{0} Status", prefix);
            yield return null;

            LOG.Log("Asset場景讀取完畢");

            // In the editor, each renderer's shader is reset and the skybox shader is looked up
            // again by name. The loop yields after renderers 0, 10, 20 and so on, for example
            // three times for 25 renderers.
            if (Application.isEditor) {
                Renderer[] renderers = FindObjectsOfType<Renderer>();
                int count = 0;
                for (int i = 0; i < renderers.Length; i++) {
                    Tools.ResetShader(renderers[i]);
                    if (count++ % 10 == 0) {
                        yield return null;
                    }
                }
                if (RenderSettings.skybox != null) {
                    RenderSettings.skybox.shader = Shader.Find(RenderSettings.skybox.shader.name);
                }
            }

            AudioMixerManager.Instance.PlayMusic("GameOGG", "music/game_music");
        }
        #endregion private Methods

        #region Cycle
        /// <summary>
        /// The respawn tracker is built here, so its item and diamond snapshot is taken when
        /// GameLogic wakes, before any init stage runs.
        /// </summary>
        void Awake()
        {
            Tools._Static.InitStaticVariable(this, ref Instance);
            RespawnHandler = new Game.QuickRespawn();
        }

        void OnDestroy()
        {
            // Teardown mirrors Awake through the same _Static helper, then calls
            // GameEventDispatcher.RemoveAllListener.
            Tools._Static.DestroyStaticVariable(this, ref Instance);
            Game.GameEventDispatcher.RemoveAllListener();
        }
        #endregion Cycle
        public Ixvirex.Game.QuickRespawn RespawnHandler { 
            get;
            private set;
        }
	}

}
