/*
 * Runs the in-game HUD as a scene singleton: it holds inspector references to bars, buttons,
 * canvases and buff icon slots, and updates them in response to static gameplay events. Awake sets
 * the instance and subscribes to events from CharacterStatus, AttackManager, BuffManager,
 * RoleController and GameLogic. Start then wires button listeners and creates the modal prefabs
 * under the alert canvas. OnDestroy unsubscribes and strips those listeners. The weapon,
 * fire-button and horror-state handlers share the mIsGunBow and mIsHolding flags to decide what
 * SkillUI.SetSkillHold shows. Child UI components are found lazily and cached, and public methods
 * let other code hide, show, lock or attach hints to buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Ixvirex.UI.Lobby;
using System.Linq;

using Ixvirex.Tutorials.Game;
using Ixvirex.Game;


namespace Ixvirex
{
    #region IxvirexHeader
    #endregion
    /// <summary>
    /// mInstance is assigned by hand in Awake and cleared in OnDestroy, so Instance only refers to
    /// this object while it is alive in the scene.
    /// </summary>
    public sealed class UIManager : MonoSingletonBase<UIManager>
    {
        // 每關卡倒數時間 (s)
        private const float KILL_COUNT_DOWN_TIME = 5f;

        /// <summary>
        /// The pair keeps a 16:9 ratio: 2048 / 1152 ≈ 1.778.
        /// </summary>
        public const float FIXED_WIDTH = 2048f;
        public const float FIXED_HEIGHT = 1152f;
		
		/// <summary>
		/// The empty delegate initialisers let the events be raised with no subscribers.
		/// ReleaseEvent later sets them to null, which is why the On...Button methods still check
		/// for null before invoking.
		/// </summary>
		public static event System.Action Event_ActionButtonDown = delegate {};
        public static event System.Action Event_ActionButtonUp = delegate {};
        public static event System.Action Event_TurnButtonClick = delegate {};

        #region Private Membership
        /// <summary>
        /// Used without a null check by ActiveSEP, ActiveSBP, SetPlayerSEP and SetPlayerSBP, so it
        /// must be assigned in the inspector before any shield value is pushed.
        /// </summary>
        [SerializeField]
        UI_PlayerShield m_PlayerShield;

        /// <summary>
        /// Only the Fill image of each bar is written by this class. BG and Shadow are touched only
        /// through UIEnergy.Active and UIEnergy.Disable.
        /// </summary>
        [SerializeField]
        UIEnergy m_MineHP;
        [SerializeField]
        UIEnergy m_MineSP;

        /// <summary>
        /// Active buff icon names in arrival order. List index i is shown in m_IconBuff slot i by
        /// UpdateBuffIcon, so the earliest buffs get the first slots.
        /// </summary>
        List<BuffData> m_BuffLists = new List<BuffData>();
        #endregion

        #region MonoBehviour Event
        /// <summary>
        /// Subscribing in Awake means events raised before Start are already handled, even though
        /// the buttons and modals are not set up until Start.
        /// </summary>
        void Awake()
        {
            mInstance = this;
            InitialEvent();
        }
        /// <summary>
        /// Deferring this to Start lets Unity run Awake on the scene's other objects first.
        /// InitialUiElement relies on that when it reads AttackManager.Instance and
        /// ItemManager.Instance.
        /// </summary>
        void Start()
        {
            InitialUiElement();
            InitialAlertUIElement();
        }
        /// <summary>
        /// The subscribed events are static and outlive this object. Without unsubscribing here,
        /// they would keep calling handlers on a destroyed UIManager.
        /// </summary>
        void OnDestroy()
        {
            mInstance = null;
            ReleaseEvent();
            RemoveListener();
        }
        #endregion

        #region UI Data
        /// <summary>
        /// 設置數字Data
        /// </summary>
        /// <param name="_number"></param>
        /// <param name="_showSprites"></param>
        /// <param name="_keepZero">是否要讓Sprite數字顯示到該格位數 _number = 90,_showSprites.Count = 5時 -> _keepZero ? sprites[4] == sprites[3] == sprites[2] == NumberSpriteSet[0]：sprites[4] == sprites[3] == sprites[2] == (Image)false </param>
        public void SetSpriteInt(int _number, List<Image> _showSprites, bool _keepZero = true)
        {
            // Counts decimal digits through the string form. For example, 90 gives 2 and 1234
            // gives 4. Slots at or beyond this index are treated as leading positions.
            int str_Count = _number.ToString().ToCharArray().Length;
            // Slot 0 is the ones place, slot 1 the tens, and so on, so the list must be ordered
            // from the rightmost digit leftwards.
            for (int i = 0; i < _showSprites.Count; i++)
            {
                if (_showSprites[i] == null)
                    continue;


                // For 90 with five slots, slots 2 to 4 are leading positions. They show
                // NumberSpriteSet[0] when _keepZero is true, and are hidden otherwise.
                if (i >= str_Count)
                {
                    if (_keepZero)
                        _showSprites[i].sprite = NumberSpriteSet[0];
                    else
                        _showSprites[i].enabled = false;
                }
                else
                {
                    // Isolates digit i by subtracting the lower remainder from the higher one. For
                    // 90 at i = 1: tar = 10, nowTar = 100, 90 % 100 − 90 % 10 = 90, and 90 / 10 =
                    // 9. At i = 0 the result is 0 − 0 = 0.
                    int tar = (int)Mathf.Pow(10, i);
                    int nowTar = (int)Mathf.Pow(10, i + 1);
                    int lastTarNum = _number % nowTar - _number % tar;
                    lastTarNum /= tar;

                    // Re-enabling is needed because a previous call with _keepZero false may have
                    // hidden this slot when the number had fewer digits.
                    _showSprites[i].enabled = true;
                    _showSprites[i].sprite = NumberSpriteSet[lastTarNum];
                }
            }
        }
        /// <summary>
        /// 角色血量顯示
        /// </summary>
        /// <param name="_blood"></param>
        public void SetPlayerHP(float _blood)
        {
            // _blood is used directly as an Image fill amount, so callers pass a 0–1 ratio rather
            // than raw hit points.
            if (m_MineHP != null)
                m_MineHP.Fill.fillAmount = _blood;

			// The warning is on only in the range (0, 0.2]. For example, 0.15 turns it on, while
			// 0.25 and exactly 0 turn it off. This runs even when m_MineHP is not assigned.
			var lowBlood = _blood <= 0.2f && _blood > 0;
            BattleWarningUI.SetLowBlood (lowBlood);
        }
        /// <summary>
        /// 角色魔力顯示
        /// </summary>
        /// <param name="_sp"></param>
        public void SetPlayerSP(float _sp)
        {
            // Same ratio convention as SetPlayerHP, but with no low-value warning.
            if (m_MineSP != null)
                m_MineSP.Fill.fillAmount = _sp;
        }
        /// <summary>
        /// 開啟 護盾上限數值UI
        /// </summary>
        /// <param name="_initPoint"></param>
        public void ActiveSEP(float _initPoint)
        {
            // Forwards to the shield widget, which owns the shield display state. This class keeps
            // no shield values of its own.
            m_PlayerShield.SetShieldPointEnable(_initPoint);
        }
        /// <summary>
        /// 開啟 護身護盾上限數值UI
        /// </summary>
        /// <param name="_initBlock"></param>
        public void ActiveSBP(float _initBlock)
        {
            m_PlayerShield.SetShieldBlockEnable(_initBlock);
        }
        /// <summary>
        /// 護盾數值UI
        /// </summary>
        /// <param name="_sep"></param>
        public void SetPlayerSEP(float _sep)
        {
            m_PlayerShield.SetPlayerSEP(_sep);
        }
        /// <summary>
        /// 護身護盾值UI
        /// </summary>
        /// <param name="_sbp"></param>
        public void SetPlayerSBP(float _sbp)
        {
            m_PlayerShield.SetPlayerSBP(_sbp);
        }

        /// <summary>
        /// 取得技能裡的Icon名稱列
        /// </summary>
        /// <param name="_buffID"></param>
        /// <returns></returns>
        Data_Buff GetBuffData(string _buffID)
        {
            // Returns null when the buff table is not loaded. What a missing _buffID yields
            // depends on the Data.Buff indexer.
            if (Data.Buff == null)
                return null;

            return Data.Buff[_buffID];
        }
        /// <summary>
        /// 設置有效的Icon資料
        /// </summary>
        /// <param name="_iconID"></param>
        /// <param name="_isOpen"></param>
        void SetBuffIcon(string _iconID, int _senderID, bool _isOpen)
        {
            // Blank icon names are skipped, so a buff whose icon columns are partly empty adds
            // only its filled ones.
            if (string.IsNullOrEmpty(_iconID))
                return;


            // Opening always appends, even if the same icon name is already listed. Two opens of
            // one icon therefore need two closes to clear it.
            if (_isOpen)
            {
                BuffData _data = new BuffData();
                _data.IconID = _iconID;
                _data.SenderID = _senderID;
                m_BuffLists.Add(_data);
            }
            else
            {
                // Removes only the first entry whose IconID matches. SenderID is stored but not
                // compared, so which sender's entry goes is decided by list order alone.
                for (int i = 0; i < m_BuffLists.Count; i++)
                {
                    var data = m_BuffLists[i];
                    if (string.Equals(data.IconID, _iconID))
                    {
                        m_BuffLists.RemoveAt(i);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// 替換Icon顯示, 最大個數值為IconBuff
        /// </summary>
        void UpdateBuffIcon()
        {
            // Shows min(slot count, buff count) icons. For example, with 6 slots and 2 buffs,
            // slots 0–1 are filled and 2–5 are cleared. With 8 buffs, the first 6 show and the
            // last 2 appear only after earlier ones are removed.
            int _max = m_IconBuff.Length;

            // 優先替換
            if (m_BuffLists.Count < _max)
                _max = m_BuffLists.Count;

            for (int i = 0; i < _max; i++)
            {
                if (m_IconBuff[i] != null)
                {
                    string _ID = m_BuffLists[i].IconID;
                    m_IconBuff[i].texture = GetBuffIcon(_ID);
                    m_IconBuff[i].enabled = true;
                }
            }

            // Clears every slot past the shown count, so icons left over from a longer list do not
            // linger after buffs end.
            for (int i = _max; i < m_IconBuff.Count(); i++)
            {
                if (m_IconBuff[i] != null)
                {
                    m_IconBuff[i].texture = null;
                    m_IconBuff[i].enabled = false;
                }
            }
        }
        /// <summary>
        /// 取得Buff Icon Texture
        /// </summary>
        /// <param name="_res"></param>
        /// <returns></returns>
        Texture GetBuffIcon(string _res)
        {
            // Loads the texture synchronously from the "bufficon" bundle held by AssetMan on every
            // refresh. It returns null when the bundle is not available or the name is not in it,
            // which leaves that slot enabled with no texture.
            AssetBundle _assetBundle = null;
            if (AssetMan.TryGetAsset("bufficon", out _assetBundle))
                if (_assetBundle != null)
                    return _assetBundle.LoadAsset(_res, typeof(Texture)) as Texture;

            return null;
        }
		
		/// <summary>
		/// Public entry point that relays a press to the static Event_ActionButtonDown, so
		/// subscribers do not need a reference to the button.
		/// </summary>
		public void OnActionButtonDown()
		{
			if(Event_ActionButtonDown != null)
				Event_ActionButtonDown();
		}

        public void OnActionButtonUp()
        {
            if(Event_ActionButtonUp != null)
                Event_ActionButtonUp();
		}

        public void OnTurnButtonClick()
        {
            if (Event_TurnButtonClick != null)
                Event_TurnButtonClick();
        }
        /// <summary>
        /// The settings button only opens InGameSystemSettings. It passes no state from this class.
        /// </summary>
        public void OnSettingsButtonClick()
        {
			InGameSystemSettings.Open();
        }
        #endregion

        #region Event

        /// <summary>
        /// Every subscription added here has a matching removal in ReleaseEvent. Keep the two lists
        /// in step when adding handlers.
        /// </summary>
        void InitialEvent()
        {
            CharacterStatus.Event_RoleRegistered += OnRoleRegister;
            CharacterStatus.Event_RoleAliveChanged += OnRoleAliveChanged;
            AttackManager.Event_WeaponChanged += OnRoleWeaponChanged;
            AttackManager.Event_ScopeOn += OnScopeChange;
            AttackManager.Event_Holding += OnPlayerHolding;
            AttackManager.Event_PressFireButton += OnPlayerPressFireButton;

            BuffManager.Event_MineBuffChanged += OnMineBuffChanged;

            // GameLogic's step event is an instance event, so it needs GameLogic.Instance to exist
            // when this Awake runs.
            GameLogic.Instance.Event_OnStep += Instance_Event_OnStep;

            RoleController.Event_HorrorStateChanged += OnHorrorStateChanged;
        }

        void Instance_Event_OnStep(GameLogic _logic)
        {
            // At GameOver, Canvas_0 to Canvas_2 and the attack, reload and settings buttons are
            // hidden. Canvas_3, Canvas_UI and Canvas_Alert are left as they are, so anything
            // parented there stays visible.
            if (_logic.CurrentStep == GameLogic.Step.GameOver)
            {
                m_Canvas_0.gameObject.SetActive(false);
                m_Canvas_1.gameObject.SetActive(false);
                m_Canvas_2.gameObject.SetActive(false);
                m_AttackButton.gameObject.SetActive(false);
                m_ReloadButton.gameObject.SetActive(false);
				m_SettingsButton.gameObject.SetActive(false);
            }
        }

        void ReleaseEvent()
        {
            CharacterStatus.Event_RoleRegistered -= OnRoleRegister;
            CharacterStatus.Event_RoleAliveChanged -= OnRoleAliveChanged;
            AttackManager.Event_WeaponChanged -= OnRoleWeaponChanged;
            AttackManager.Event_ScopeOn -= OnScopeChange;
            AttackManager.Event_Holding -= OnPlayerHolding;
            AttackManager.Event_PressFireButton -= OnPlayerPressFireButton;

            BuffManager.Event_MineBuffChanged -= OnMineBuffChanged;

            RoleController.Event_HorrorStateChanged -= OnHorrorStateChanged;

			// During teardown GameLogic may already be destroyed, so its instance event is
			// unsubscribed only when it still exists.
			if (GameLogic.Instance != null)
                GameLogic.Instance.Event_OnStep -= Instance_Event_OnStep;
			
            // Nulling the events drops every outside subscriber, not just this object's own. Any
            // listener must subscribe again after a new UIManager loads.
            Event_ActionButtonDown = null;
            Event_ActionButtonUp = null;
            Event_TurnButtonClick = null;
        }

        void OnRoleRegister(int _playerID)
        {
            // Only the local player's registration initialises the HP bar. Other players'
            // registrations are ignored.
            if (_playerID != CharacterStatus.Instance.MinePlayerID)
                return;

            // 初始化血量
            SetPlayerHP(CharacterStatus.Instance.GetPlayerBlood(_playerID));
        }

        /// <summary>
        /// player.HP, alive, 自己記得判斷符合條件的角色執行
        /// </summary>
        /// <param name="_player"></param>
        void OnRoleAliveChanged(int _playerID, CharacterStatus.PlayerStatus.AliveState _alive)
        {
            // 離開角色狀態重置
            SkillUI.SetSkillHold(0);
			
            // The skill-hold display is reset for every player's alive change. Only a death of a
            // role for which GameLogic.IsMaintainByMine returns true clears mIsHolding and counts
            // a death in ClientData.
            if (_alive == CharacterStatus.PlayerStatus.AliveState.DIED)
            {
                if (GameLogic.IsMaintainByMine(_playerID))
                {
                    mIsHolding = false;
                    ClientData.Instance.GameStatus.death_count++;
                }
            }
        }

        void OnMineBuffChanged(string _buffID, int _senderID, bool _IsOpen)
        {
            // Unknown buffs return early without calling UpdateBuffIcon, so the icon slots keep
            // their previous state.
            Data_Buff _buffData = GetBuffData(_buffID);
            if (_buffData == null)
                return;

            // A buff can carry up to four icon names. Each one is added or removed with the same
            // open flag before the slots are redrawn once.
            SetBuffIcon(_buffData.指令1圖名, _senderID, _IsOpen);
            SetBuffIcon(_buffData.指令2圖名, _senderID, _IsOpen);
            SetBuffIcon(_buffData.指令3圖名, _senderID, _IsOpen);
            SetBuffIcon(_buffData.指令4圖名, _senderID, _IsOpen);

            UpdateBuffIcon();
        }

        /// <summary>
        /// 角色武器更換
        /// </summary>
        /// <param name="_weapon"></param>
        void OnRoleWeaponChanged(IWeapon _weapon)
        {
            // Any weapon change clears the hold display first.
            SkillUI.SetSkillHold(0);

			// mIsGunBow is updated only when the new weapon is a gun. Switching to a non-gun
			// weapon keeps the previous value, which OnHorrorStateChanged then reads.
			if (_weapon.WeaponType == WeaponType.Gun)
			{
				var gun = (IGun) _weapon;
				bool use = gun.GunType == GunType.Bow;
				mIsGunBow = use;
			}
        }

        void OnScopeChange(bool _isOn)
        {
            if (CancelScopeButton != null)
            {
                // White is the default tint. Only the DucScope and FoxScope sights take their
                // colours from GameWeaponUI. The sight is read from the current weapon both when
                // the scope opens and when it closes.
                Color c = Color.white;
                switch (AttackManager.Instance.Weapon.WData.Sight)
                {
                    case SightType.DucScope:
                        c = GameWeaponUI.DUC_COLOR;
                        break;
                    case SightType.FoxScope:
                        c = GameWeaponUI.FOX_COLOR;
                        break;
                }

                CancelScopeButton.GetComponent<Image>().color = c;
                // The cancel-scope button and the action button swap visibility. While scoped only
                // the cancel button shows, and leaving the scope shows the action button again.
                CancelScopeButton.gameObject.SetActive(_isOn);
            }

            if (ActionButton != null)
            {
                ActionButton.gameObject.SetActive(!_isOn);
            }
        }

		/// <summary>
		/// Set by OnRoleWeaponChanged and read by OnHorrorStateChanged.
		/// </summary>
		bool mIsGunBow;
		/// <summary>
		/// Tracks whether the fire button is held while a linked attack skill exists. It is also
		/// cleared when a role maintained by this client dies.
		/// </summary>
		bool mIsHolding;

		void OnPlayerPressFireButton (bool _isPress)
		{
			// Without a linked attack skill, fire presses do not touch the hold display or
			// mIsHolding.
			if(SkillManager.Instance.LinkAttackSkill != null)
			{
				if(_isPress)
				{
					// mIsHolding is recorded even when CanHoldSkill is false. This lets
					// OnHorrorStateChanged show state 1 later if holding becomes allowed
					// mid-press.
					mIsHolding = true;
                    
					if(AttackManager.Instance.CanHoldSkill)
						SkillUI.SetSkillHold(1);
				}				
				else
				{
					mIsHolding = false;
                    SkillUI.SetSkillHold(0);
				}
			}
		}

        /// <summary>
        /// Drives the hold display to 2 while AttackManager reports holding and back to 0 when it
        /// stops, independent of the press logic above.
        /// </summary>
        void OnPlayerHolding(bool _isHolding)
		{
			if(_isHolding)
			{
				SkillUI.SetSkillHold(2);
			}
			else
			{
				SkillUI.SetSkillHold(0);
			}
		}

		void OnHorrorStateChanged(bool _canHoldAttack)
		{
			// Only bow-type guns react to horror-state changes.
			if(!mIsGunBow)
				return;
			
			// This writes AttackManager's CanHoldSkill flag, so the UI layer here also gates
			// whether holding is allowed. The display is set to 1 only when holding becomes
			// allowed while the button is already down.
			AttackManager.Instance.CanHoldSkill = _canHoldAttack;
			
			if(_canHoldAttack && mIsHolding)
				SkillUI.SetSkillHold(1);
		}

        #endregion

        #region Public Membership

        #region Common
        /// <summary>
        /// 字體樣式庫
        /// </summary>
        public Sprite[] NumberSpriteSet
        {
            // Indexed by digit value in SetSpriteInt, so it needs entries 0 to 9 in order.
            get { return m_NumberSpriteSet; }
        }
        [SerializeField]
        Sprite[] m_NumberSpriteSet;
        /// <summary>
        /// Scene UI Camera
        /// </summary>
        public Camera UICamera
        {
            get { return m_UICamera; }
        }
        [SerializeField]
        Camera m_UICamera;
        /// <summary>
        /// Canvas_0
        /// </summary>
        public GameObject Canvas0
        {
            get { return m_Canvas_0; }
        }
        [SerializeField]
        GameObject m_Canvas_0;
        /// <summary>
        /// Canvas_1
        /// </summary>
        public GameObject Canvas1
        {
            get { return m_Canvas_1; }
        }
        [SerializeField]
        GameObject m_Canvas_1;
        /// <summary>
        /// Canvas_2
        /// </summary>
        public GameObject Canvas2
        {
            get { return m_Canvas_2; }
        }
        [SerializeField]
        GameObject m_Canvas_2;
        /// <summary>
        /// Canvas_3
        /// </summary>
        public GameObject Canvas3
        {
            get { return m_Canvas_3; }
        }
        [SerializeField]
        GameObject m_Canvas_3;
        /// <summary>
        /// Canvase_UI
        /// </summary>
        public GameObject CanvasUI
        {
            get { return m_Canvase_UI; }
        }
        [SerializeField]
        GameObject m_Canvase_UI;
        /// <summary>
        /// Canvas_Alert
        /// </summary>
        public GameObject CanvasAlert
        {
            get { return m_Canvas_Alert; }
        }
        [SerializeField]
        GameObject m_Canvas_Alert;
        #endregion

        #region StageInfo
        public StageInfoUICoordinator StageInfoUICOORD
        {
            get { return m_StageInfoUICOORD; }
        }
        /// <summary>
        /// Assigned in the inspector and only exposed here.
        /// </summary>
        [SerializeField]
        StageInfoUICoordinator m_StageInfoUICOORD;

        #endregion

        #region StageResult
        public ResultPanel ResultPanel
        {
            get { return m_ResultPanel; }
        }
        [SerializeField]
        ResultPanel m_ResultPanel;
        #endregion

        #region PopupMessage
        /// <summary>
        /// ActionInfo
        /// </summary>
        public GameObject InteractionRoot
        {
            get { return m_InteractionRoot; }
        }
        [SerializeField]
        GameObject m_InteractionRoot;

        /// <summary>
        /// Text and progress image inside InteractionRoot. The root is hidden in InitialUiElement,
        /// and whoever shows it fills these.
        /// </summary>
        public Text ActionInfo
        {
            get { return m_ActionInfo; }
        }
        [SerializeField]
        Text m_ActionInfo;

        public Image ActionProgess
        {
            get { return m_ActionProgess; }
        }
        [SerializeField]
        Image m_ActionProgess;

        #endregion

        #region ActionButton

        [SerializeField]
        CustomButton m_AttackButton;

        /// <summary>
        /// A CustomButton rather than a plain Button, because it provides the pointer-down/up
        /// events, hint and lock calls used below.
        /// </summary>
        public CustomButton AttackButton
        {
            get { return m_AttackButton; }
        }

        /// <summary>
        /// ReloadButton
        /// </summary>
        public Button ReloadButton
        {
            get { return m_ReloadButton; }
        }
        [SerializeField]
        Button m_ReloadButton;

        /// <summary>
        /// Used as the dodge button in ButtonType handling. The hint methods also expect a
        /// CustomButton component on the same object.
        /// </summary>
        public Button ActionButton
        {
            get { return m_ActionButton; }
        }
        [SerializeField]
        Button m_ActionButton;

        public CustomButton CancelScopeButton
        {
            get { return m_CancelScopeButton; }
        }
        [SerializeField]
        CustomButton m_CancelScopeButton;
        /// <summary>
        /// TurnButton
        /// </summary>
        public Button TurnButton
        {
            get { return m_TurnButton; }
        }
        [SerializeField]
        Button m_TurnButton;
		
		/// <summary>
        /// SettingsButton
        /// </summary>
        public Button SettingsButton
        {
            get { return m_SettingsButton; }
        }
        [SerializeField]
        Button m_SettingsButton;
        #endregion

        #region UI介面(Prefab)
        /// <summary>
        /// Await
        /// </summary>
        public LoadingModal LoadingUI { get; private set; }
        /// <summary>
        /// These paths go to Res.InstantiateComponent with CanvasAlert as the parent. LoadingUI and
        /// ConnectionRetryUI are created only in Tutorial and Single modes and stay null otherwise.
        /// </summary>
        private const string LOADING_HINT_PREFAB = "Prefabs/UI/Lobby/Modal/LoadingModal";
        /// <summary>
        /// ConnectionRetry
        /// </summary>
        public ConnectionRetry ConnectionRetryUI { get; private set; }
        private const string CONNECT_RETRY_PREFAB = "Prefabs/UI/Lobby/Modal/ConnectionRetry";
        /// <summary>
        /// OpenPackModal
        /// </summary>
        public ChestAnimModal ChestAnimUI { get; private set; }
        private const string OPEN_CHEST_PREFAB = "Prefabs/UI/Lobby/Store/Modal/ChestAnimModal";
        /// <summary>
        /// RewardItemsUI
        /// </summary>
        public RewardItemsModal RewardItemsUI { get; private set; }
        private const string REWARD_ITEMS_PREFAB = "Prefabs/UI/Lobby/Item/RewardItemsModal";
        #endregion
        #region UI3D
        /// <summary>
        /// UI_3DObjects
        /// </summary>
        public UI3DMovement UI_3DObjects
        {
            get { return m_3DObjects; }
        }
        [SerializeField]
        UI3DMovement m_3DObjects;
        #endregion
        #region UI元件(MonoBehviour)

        GameSkillUI mSkillUI;
        /// <summary>
        /// SkillUI
        /// </summary>
        public GameSkillUI SkillUI
        {
            get {
                // The lookup repeats on every access until a GameSkillUI is found among the
                // children, and is cached afterwards. The same pattern is used by the properties
                // below.
                if (mSkillUI == null)
                    mSkillUI = GetComponentInChildren<GameSkillUI>();
                return mSkillUI;
            }
        }

        GameMarksUI mMarksUI;
        /// <summary>
        /// GameMarksUI
        /// </summary>
        public GameMarksUI MarksUI
        {
            get
            {
                if (mMarksUI == null)
                    mMarksUI = GetComponentInChildren<GameMarksUI>();
                return mMarksUI;
            }
        }

        GameScoreUI mScoreUI;
        /// <summary>
        /// ScoreUI
        /// </summary>
        public GameScoreUI ScoreUI
        {
            get
            {
                if (mScoreUI == null)
                    mScoreUI = GetComponentInChildren<GameScoreUI>();
                return mScoreUI;
            }
        }

        GameItemUI mItemUI;
        /// <summary>
        /// ItemUI
        /// </summary>
        public GameItemUI ItemUI
        {
            get
            {
                if (mItemUI == null)
                    mItemUI = GetComponentInChildren<GameItemUI>();
                return mItemUI;
            }
        }

        GameBattleWarningUI mBattleWarningUI;
        /// <summary>
        /// BattleWarningUI
        /// </summary>
        public GameBattleWarningUI BattleWarningUI
        {
            get
            {
                if (mBattleWarningUI == null)
                    mBattleWarningUI = GetComponentInChildren<GameBattleWarningUI>();
                return mBattleWarningUI;
            }
        }

        GameWeaponUI mWeaponUI;
        /// <summary>
        /// WeaponUI
        /// </summary>
        public GameWeaponUI WeaponUI
        {
            get
            {
                if (mWeaponUI == null)
                    mWeaponUI = GetComponentInChildren<GameWeaponUI>();
                return mWeaponUI;
            }
        }

        GameMessageUI mMessageUI;
        /// <summary>
        /// MessageUI
        /// </summary>
        public GameMessageUI MessageUI
        {
            get
            {
                if (mMessageUI == null)
                    mMessageUI = GetComponentInChildren<GameMessageUI>();
                return mMessageUI;
            }
        }

        GameOptionUI mOptionUI;
        /// <summary>
        /// OptionUI
        /// </summary>
        public GameOptionUI OptionUI
        {
            get
            {
                // Unlike the other properties, this searches only this GameObject, not its
                // children.
                if (mOptionUI == null)
                    mOptionUI = GetComponent<GameOptionUI>();
                return mOptionUI;
            }
        }

        GameChatUI mChatUI;
        /// <summary>
        /// ChatUI
        /// </summary>
        public GameChatUI ChatUI
        {
            get
            {
                if (mChatUI == null)
                    mChatUI = GetComponentInChildren<GameChatUI>();
                return mChatUI;
            }
        }

        GameEmoUI mEmoUI;
        /// <summary>
        /// EmoUI
        /// </summary>
        public GameEmoUI EmoUI
        {
            get
            {
                if (mEmoUI == null)
                    mEmoUI = GetComponentInChildren<GameEmoUI>();
                return mEmoUI;
            }
        }

        SkillHint mSkillHint = null;
        /// <summary>
        /// SkillHintUI
        /// </summary>
        public SkillHint SkillHintUI
        {
            get
            {
                // No lookup here. It stays null until LoadSkillHint stores a SkillHint.
                return mSkillHint;
            }
        }

        BattleMessageManager mBattleMessageMan = null;
        /// <summary>
        /// BattleMessageMan
        /// </summary>
        public BattleMessageManager BattleMessageMan
        {
            get
            {
                if (mBattleMessageMan == null)
                    mBattleMessageMan = GetComponentInChildren<BattleMessageManager>(true);
                return mBattleMessageMan;
            }
        }
        #endregion

        #region Buff
        /// <summary>
        /// ActionBuff Object
        /// </summary>
        [SerializeField]
        RawImage[] m_IconBuff;

        /// <summary>
        /// One entry per icon name in m_BuffLists. SenderID is recorded but only IconID is used
        /// when entries are removed.
        /// </summary>
        public class BuffData
        {
            public BuffData() { }
            public string IconID { get; set; }
            public int SenderID { get; set; }
        }
        #endregion

        #region Debug
        [SerializeField]
        Text m_FPSText;
        public Text FPSText
        {
            get { return m_FPSText; }
        }

        #endregion

        #region InnerClass

        /// <summary>
        /// Serializable so each bar appears in the inspector as a group of three images.
        /// </summary>
        [System.Serializable]
        private class UIEnergy
        {
            // 血明背景圖
            public Image BG;
            // 血陰影背景圖
            public Image Shadow;
            // 血填充比
            public Image Fill;
            public void Active()
            {
                // 啟用過就不再執行
                if (BG.gameObject.activeSelf)
                    return;

                BG.gameObject.SetActive(true);
                Shadow.gameObject.SetActive(true);
                Fill.gameObject.SetActive(true);
            }
            public void Disable()
            {
                // 不啟用過就不再執行
                if (!BG.gameObject.activeSelf)
                    return;

                BG.gameObject.SetActive(false);
                Shadow.gameObject.SetActive(false);
                Fill.gameObject.SetActive(false);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Dodge maps to ActionButton. MedKit and Item are passed on to ItemUI.
        /// </summary>
        public enum ButtonType
        {
            Attack,
            Reload,
            Dodge,
            MedKit,
            Item,
            Settings,
            All
        }

        /// <summary>
        /// All hides attack, dodge, item, medkit and reload, but not settings. HideAllButtons is
        /// the variant that also hides settings.
        /// </summary>
        public void HideButton(ButtonType _type)
        {
            switch (_type)
            {
                case ButtonType.Attack:
                    this.AttackButton.gameObject.SetActive(false);
                    break;
                case ButtonType.Dodge:
                    this.ActionButton.gameObject.SetActive(false);
                    break;
                case ButtonType.MedKit:
                case ButtonType.Item:
                    // The enum value itself is passed so ItemUI can choose between its medkit and
                    // item buttons.
                    this.ItemUI.ShowButton(_type, false);
                    break;
                case ButtonType.Reload:
                    this.ReloadButton.gameObject.SetActive(false);
                    break;
                case ButtonType.Settings:
                    this.SettingsButton.gameObject.SetActive(false);
                    break;
                case ButtonType.All:
                    this.AttackButton.gameObject.SetActive(false);
                    this.ActionButton.gameObject.SetActive(false);
                    this.ItemUI.ShowButton(ButtonType.Item, false);
                    this.ItemUI.ShowButton(ButtonType.MedKit, false);
                    this.ReloadButton.gameObject.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Mirror of HideButton. All likewise leaves the settings button untouched.
        /// </summary>
        public void ShowButton(ButtonType _type)
        {
            switch (_type)
            {
                case ButtonType.Attack:
                    this.AttackButton.gameObject.SetActive(true);
                    break;
                case ButtonType.Dodge:
                    this.ActionButton.gameObject.SetActive(true);
                    break;
                case ButtonType.MedKit:
                case ButtonType.Item:
                    this.ItemUI.ShowButton(_type, true);
                    break;
                case ButtonType.Reload:
                    this.ReloadButton.gameObject.SetActive(true);
                    break;
                case ButtonType.Settings:
                    this.SettingsButton.gameObject.SetActive(true);
                    break;
                case ButtonType.All:
                    this.AttackButton.gameObject.SetActive(true);
                    this.ActionButton.gameObject.SetActive(true);
                    this.ItemUI.ShowButton(ButtonType.Item, true);
                    this.ItemUI.ShowButton(ButtonType.MedKit, true);
                    this.ReloadButton.gameObject.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// Only the Attack and Dodge buttons accept hints.
        /// </summary>
        public void LoadButtonHint(ButtonType _type, RectTransform _hint)
        {
            switch(_type)
            {
                case ButtonType.Attack:
                    this.AttackButton.LoadHint(_hint);
                    break;
                case ButtonType.Dodge:
                    var actionButton = this.ActionButton.GetComponent<CustomButton>();
                    actionButton.LoadHint(_hint);
                    break;
                default:
                    // Unsupported types log an error and destroy the hint, so an unused hint
                    // object is not left in the scene.
                    DebugHelper.LogErrorFormat("不存在的按鈕:{0}", _type);
                    Destroy(_hint.gameObject);
                    break;
            }
        }

        public void LoadSkillHint(RectTransform _hint)
        {
            // Stretches the hint over Canvas0. Anchors from (0,0) to (1,1) with zero offsets make
            // it match the canvas size.
            _hint.SetParent(this.Canvas0.transform);

            _hint.anchorMax = Vector2.one;
            _hint.anchorMin = Vector2.zero;
            _hint.pivot = new Vector2(0.5f, 0.5f);

            _hint.offsetMax = Vector2.zero;
            _hint.offsetMin = Vector2.zero;

            _hint.SetDefaultScale();

            Vector3 p = _hint.localPosition;
            // Zeroing z keeps the hint in the canvas plane after reparenting.
            p.z = 0;
            _hint.localPosition = p;

            // As the first sibling, it is drawn before Canvas0's other children, which places it
            // behind them.
            _hint.transform.SetAsFirstSibling();

            // This is the only place SkillHintUI is set. It is null if the hint has no SkillHint
            // component.
            mSkillHint = _hint.GetComponent<SkillHint>();
        }

        /// <summary>
        /// Types other than Attack and Dodge are ignored without logging, unlike LoadButtonHint.
        /// </summary>
        public void ShowButtonHint(ButtonType _type)
        {
            switch(_type)
            {
                case ButtonType.Attack:
                    this.AttackButton.OpenHint();
                    break;
                case ButtonType.Dodge:
                    var actionButton = this.ActionButton.GetComponent<CustomButton>();
                    actionButton.OpenHint();
                    break;
            }
        }

        /// <summary>
        /// Closes both hint-capable buttons whether or not a hint was loaded or opened.
        /// </summary>
        public void CloseAllButtonHints()
        {
            this.AttackButton.CloseHint();
            var actionButton = this.ActionButton.GetComponent<CustomButton>();
            actionButton.CloseHint();
        }

        /// <summary>
        /// Only Attack and Reload can be locked. Other types do nothing.
        /// </summary>
        public void LockButton(ButtonType _type)
        {
            switch (_type)
            {
                case ButtonType.Attack:
                    // The attack button's position is reset before locking, and its component is
                    // disabled so it stops reacting.
                    this.AttackButton.ResetButtonPosition();
                    this.AttackButton.Lock();
                    this.AttackButton.enabled = false;
                    break;
                case ButtonType.Reload:
                    this.ReloadButton.interactable = false;
                    this.ReloadButton.enabled = false;
                    break;
            }
        }

        /// <summary>
        /// Also re-enables ActionButton, even though LockButton never disables it.
        /// </summary>
        public void UnlockAllButtons()
        {
            this.AttackButton.Unlock();
            this.AttackButton.enabled = true;

            this.ActionButton.interactable = true;
            this.ActionButton.enabled = true;

            this.ReloadButton.interactable = true;
            this.ReloadButton.enabled = true;
        }

        /// <summary>
        /// Same set as HideButton(All) plus the settings button.
        /// </summary>
        public void HideAllButtons()
        {
            this.AttackButton.gameObject.SetActive(false);
            this.ActionButton.gameObject.SetActive(false);
            this.ItemUI.ShowButton(ButtonType.Item, false);
            this.ItemUI.ShowButton(ButtonType.MedKit, false);            
            this.ReloadButton.gameObject.SetActive(false);
            this.SettingsButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Hides only the score display of ScoreUI.
        /// </summary>
        public void HideStageInfo()
        {
            ScoreUI.HideScore();
        }    

        #region Private Methond

        /// <summary>
        /// UI元件初始化
        /// </summary>
        void InitialUiElement()
        {
            ScoreUI.ResetData();
            ItemManager.Instance.InitItemData(false);

            // Fire starts on pointer down and stops on pointer up. No listeners are added when
            // AttackManager is missing at Start.
            if (AttackButton != null && AttackManager.Instance != null)
            {
                AttackButton.onPointerDown.AddListener(AttackManager.Instance.ButtonFire);
                AttackButton.onPointerUp.AddListener(AttackManager.Instance.ButtonStopFire);
            }

            if (ReloadButton != null && AttackManager.Instance != null)
            {
                ReloadButton.onClick.AddListener(AttackManager.Instance.ButtonReload);
            }

            if (CancelScopeButton != null && AttackManager.Instance != null)
            {
                // The cancel-scope button starts hidden until OnScopeChange shows it. Both pointer
                // down and pointer enter cancel the scope, so a touch that slides onto it also
                // triggers it.
                CancelScopeButton.gameObject.SetActive(false);
                CancelScopeButton.onPointerDown.AddListener(AttackManager.Instance.ButtonCancelSniperScope);
                CancelScopeButton.onPointerEnter.AddListener(AttackManager.Instance.ButtonCancelSniperScope);
            }

            if (TurnButton != null)
            {
                TurnButton.onClick.AddListener(OnTurnButtonClick);
            }

            if (InteractionRoot != null)
            {
                InteractionRoot.SetActive(false);
            }
			
            if (SettingsButton != null) {
                SettingsButton.onClick.AddListener(OnSettingsButtonClick);
            }

            // The chest and reward modals are created in every game mode under CanvasAlert, and
            // their RectTransforms are reset after instantiation.
            ChestAnimUI = Res.InstantiateComponent<Ixvirex.UI.Lobby.ChestAnimModal>(OPEN_CHEST_PREFAB, CanvasAlert);
            ChestAnimUI.GetComponent<RectTransform>().ResetRectTransformAll();

            RewardItemsUI = Res.InstantiateComponent<Ixvirex.UI.Lobby.RewardItemsModal>(REWARD_ITEMS_PREFAB, CanvasAlert);
            RewardItemsUI.GetComponent<RectTransform>().ResetRectTransformAll();
        }
        /// <summary>
        /// Alert UI元件初始化
        /// </summary>
        void InitialAlertUIElement()
        {
            // Tutorial and Single both create the loading and connection-retry modals. Any other
            // mode creates neither, so LoadingUI and ConnectionRetryUI remain null.
            switch (ClientData.Instance.GameRoom.GameMode)
            {
                case GameMode.Tutorial:
                    {
                        this.LoadingUI = Res.InstantiateComponent<Ixvirex.UI.Lobby.LoadingModal>(UIManager.LOADING_HINT_PREFAB, this.CanvasAlert);
                        this.LoadingUI.GetComponent<RectTransform>().ResetRectTransformAll();

                        this.ConnectionRetryUI = Res.InstantiateComponent<Ixvirex.UI.Lobby.ConnectionRetry>(UIManager.CONNECT_RETRY_PREFAB, this.CanvasAlert);
                        this.ConnectionRetryUI.GetComponent<RectTransform>().ResetRectTransformAll();
                        break;
                    }
                case GameMode.Single:
                    {
                        this.LoadingUI = Res.InstantiateComponent<Ixvirex.UI.Lobby.LoadingModal>(UIManager.LOADING_HINT_PREFAB, this.CanvasAlert);
                        this.LoadingUI.GetComponent<RectTransform>().ResetRectTransformAll();

                        this.ConnectionRetryUI = Res.InstantiateComponent<Ixvirex.UI.Lobby.ConnectionRetry>(UIManager.CONNECT_RETRY_PREFAB, this.CanvasAlert);
                        this.ConnectionRetryUI.GetComponent<RectTransform>().ResetRectTransformAll();
                        break;
                    }
            }
        }

        /// <summary>
        /// RemoveAllListeners clears the listeners added in code, including any added by other
        /// classes. Listeners set up persistently in the inspector are not removed by it.
        /// </summary>
        void RemoveListener()
        {
            if (AttackButton != null)
            {
                AttackButton.onPointerDown.RemoveAllListeners();
                // onPointerExit is cleared even though InitialUiElement adds nothing to it.
                AttackButton.onPointerExit.RemoveAllListeners();
                AttackButton.onPointerUp.RemoveAllListeners();
            }

            if (ReloadButton != null)
            {
                ReloadButton.onClick.RemoveAllListeners();
            }

            if (CancelScopeButton != null)
            {
                CancelScopeButton.onPointerDown.RemoveAllListeners();
                CancelScopeButton.onPointerEnter.RemoveAllListeners();
            }

            if (TurnButton != null)
            {
                TurnButton.onClick.RemoveAllListeners();
            }

            if(SettingsButton != null)
            {
                SettingsButton.onClick.RemoveAllListeners();
            }
        }
        #endregion
    }
}
