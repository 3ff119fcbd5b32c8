/*
 * Keeps one scene-wide holder for the lobby's dialogs, panels and modals, so other controllers can
 * reach any of them without their own Inspector links. Every dialog sits in a serialized field
 * filled in the Inspector. A read-only property hands back that same reference, or null if the
 * slot was left empty. Awake stores the component in a static slot and OnDestroy clears it.
 * Instance is therefore only usable between those two callbacks, and code that may run earlier or
 * later should test IsExists first.
 */
using Ixvirex.UI.Lobby;
using Ixvirex.UI.Lobby.Community.Facebook;
using Ixvirex.UI.Lobby.Community.Friends;
using Ixvirex.UI.Lobby.Community.Friends.WeaponMaterial;
using Ixvirex.UI.Lobby.Community.Mail;
using Ixvirex.UI.Lobby.Guild;
using Ixvirex.UI.Lobby.GuidingLight;
using Ixvirex.UI.Lobby.Iap;
using Ixvirex.UI.Lobby.Members;
using Ixvirex.UI.Lobby.Mission;
using Ixvirex.UI.Lobby.PreferenceMenu;
using Ixvirex.UI.Lobby.Store.ItemBox;
using UnityEngine;

namespace Ixvirex
{
    /// <summary>
    /// <para>用來讓其他控制元件取得選單列的參考</para>
    /// <para>由於是控制全域的對話框, 盡量避免直接操作此控制項, 相關功能應由其他Controller去介接以避免耦合.</para>
    /// </summary>
    [AddComponentMenu("GunsRush/UI/Lobby/Lobby Modal")]
    public class LobbyModal : MonoBehaviour
    {
        /// <summary>
        /// 靜態實體
        /// </summary>
        private static LobbyModal SharedInstance = null;

        /// <summary>
        /// 取得靜態實體
        /// </summary>
        public static LobbyModal Instance
        {
            get
            {
                // Returns whatever Awake last stored: null before any LobbyModal has awakened, and
                // null again once OnDestroy has run.
                return SharedInstance;
            }
        }

        /// <summary>
        /// True only between this component's Awake and OnDestroy. Check it before dereferencing
        /// Instance, which is null outside that window.
        /// </summary>
        public static bool IsExists
        {
            get
            {
                // Reads the static slot directly, so it reflects the same object Instance would
                // return at this moment.
                return SharedInstance != null;
            }
        }

        // wait UI
        [SerializeField]
        private LoadingModal m_LoadingModal;
        /// <summary>
        /// Second part of the wait UI, exposed as MatchWaitPanel. Like the loading modal, this
        /// class only holds the reference and never shows or hides it.
        /// </summary>
        [SerializeField]
        private MatchWaitPanel m_WaitPanel;

        /// <summary>
        /// 就訊息框
        /// </summary>
        [SerializeField]
        private SystemMessageDialog m_SystemMessageDialog;

        /// <summary>
        /// 裝備物品訊息窗
        /// </summary>
        [SerializeField]
        private ItemDetailDialog m_ItemDetailDialog;

        /// <summary>
        /// 體力窗
        /// </summary>
        [SerializeField]
        private EnergyDialog m_EnergyDialogPanel;

        /// <summary>
        /// 連線重試
        /// </summary>
        [SerializeField]
        private ConnectionRetry m_ConnectionRetry;

        /// <summary>
        /// Iap檢查
        /// </summary>
        [SerializeField]
        private IapDialog m_IapDialog;

        /// <summary>
        /// GoogleIap檢查
        /// </summary>
        [SerializeField]
        private GoogleIabDialog m_GoogleIabDialog;

        /// <summary>
        /// The fields from here down to the guild modals follow one pattern. Each is linked in the
        /// Inspector, never assigned in code, and read only through its matching property below.
        /// </summary>
        [SerializeField]
        private CommunityDeleteMailAlertModal m_CommunityDeleteMailAlertModal;

        [SerializeField]
        private CommunityFriendAddPanel m_CommunityFriendAddPanel;

        [SerializeField]
        private CommunityFriendDeletePanel m_CommunityFriendDeletePanel;

        [SerializeField]
        private CommunityFriendResponsePanel m_CommunityFriendResponsePanel;

        /// <summary>
        /// 幫助好友
        /// </summary>
        [SerializeField]
        private WeaponMaterialGetSupportModal m_WeaponMaterialGetSupportModal;

        /// <summary>
        /// 請求協助
        /// </summary>
        [SerializeField]
        private WeaponMaterialRequestReward m_WeaponMaterialRequestReward;

        /// <summary>
        /// 好友操作
        /// </summary>
        [SerializeField]
        private FriendOperatorPanel m_FriendOperatorPanel;

        [SerializeField]
        private CommunityFBAccountPanel m_CommunityFBAccountPanel;

        [SerializeField]
        private DailyLoginRewardModal m_DailyLoginRewardModal;

        [SerializeField]
        private FrontMissionModal m_FrontMissionModal;

        /// <summary>
        /// Exposed under the property name BirthdayModal rather than a name matching this field.
        /// </summary>
        [SerializeField]
        private BirthdayMissionModal m_BirthMissionModal;

        /// <summary>
        /// 武器升級確認視窗
        /// </summary>
        [SerializeField]
        private MembersSkillUpgradeConfirmDialog m_SkillUpgradeConfirmDialog;

        [SerializeField]
        private MembersWeaponParameterUpgradeConfirmDialog m_ParameterConfirmDialog;

        [SerializeField]
        private MembersWeaponBuyPanel m_MembersWeaponBuyPanel;

        [SerializeField]
        private MembersTeamInvitePanel m_MembersTeamInvitePanel;

        [SerializeField]
        private MembersWaitReadyPanel m_MembersWaitReadyPanel;

        [SerializeField]
        private TeamInvitePanel m_TeamInvitePanel;

        /// <summary>
        /// 開箱動畫與結果模式
        /// </summary>
        [SerializeField]
        private ChestAnimModal m_ChestAnimPanel;

        /// <summary>
        /// 獲得獎勵物品列表
        /// </summary>
        [SerializeField]
        private RewardItemsModal m_RewardItems;

        [SerializeField]
        private PurchaseItemModal m_PurchaseItemModal;

        [SerializeField]
        private VoucherModel m_VoucherModel;

        [SerializeField]
        private DirectPurchaseModal m_DirectPurchaseModal;

        [SerializeField]
        private WarningModal m_WarningPanel;

        [SerializeField]
        private SwitchAccModal m_SwitchAccPanel;

        // 登入時候可以上傳頭貼的modal
        [SerializeField]
        private HeadIconUploadModal m_HeadIconUploader;

        [SerializeField]
        private ExchangeWeaponModal m_ExchangeModal;

        [SerializeField]
        private SellItemModal m_SellItemModal;

        [SerializeField]
        private PlayerOperationModal m_PlayerOperationModal;

        /// <summary>
        /// This slot holds a tweener rather than a dialog, but like the others it is only stored
        /// and exposed.
        /// </summary>
        [SerializeField]
        private GuidingLightTweener m_GuidingLightTween;

        [SerializeField]
        private EditGuildIconPanel m_EditGuildIconPanel;

        [SerializeField]
        private EditGuildJobPanel m_EditGuildJobPanel;

        /// <summary>
        /// 戰盟設定modal
        /// </summary>
        [SerializeField]
        private GuildSettingModal m_GuildSettingModal;

        /// <summary>
        /// 戰盟查看申請modal
        /// </summary>
        [SerializeField]
        private CheckApplyModal m_CheckApplyModal;

        /// <summary>
        /// Each property returns its serialized field unchanged. A slot left empty in the Inspector
        /// therefore shows up as null at the caller rather than as an error here.
        /// </summary>
        public LoadingModal LoadingModal { get { return m_LoadingModal; } }
        public MatchWaitPanel MatchWaitPanel { get { return m_WaitPanel; } }

        public SystemMessageDialog SystemMessageDialog { get { return m_SystemMessageDialog; } }

        public ItemDetailDialog ItemDetailDialog { get { return m_ItemDetailDialog; } }

        public EnergyDialog EnergyDialogPanel { get { return m_EnergyDialogPanel; } }

        public ConnectionRetry ConnectionRetry { get { return m_ConnectionRetry; } }

        public IapDialog IapDialog { get { return m_IapDialog; } }

        public GoogleIabDialog GoogleIabDialog { get { return m_GoogleIabDialog; } }

        public CommunityDeleteMailAlertModal CommunityDeleteMailAlertModal { get { return m_CommunityDeleteMailAlertModal; } }

        /// <summary>
        /// Callers use the name CommunityFriendAddModal, although the backing field and type are
        /// the panel variant.
        /// </summary>
        public CommunityFriendAddPanel CommunityFriendAddModal { get { return m_CommunityFriendAddPanel; } }

        public CommunityFriendDeletePanel CommunityFriendDeletePanel { get { return m_CommunityFriendDeletePanel; } }

        public CommunityFriendResponsePanel CommunityFriendResponsePanel { get { return m_CommunityFriendResponsePanel; } }

        public WeaponMaterialGetSupportModal WeaponMaterialGetSupportModal { get { return m_WeaponMaterialGetSupportModal; } }

        public WeaponMaterialRequestReward WeaponMaterialRequestReward { get { return m_WeaponMaterialRequestReward; } }

        /// <summary>
        /// Backed by m_FriendOperatorPanel; the property drops the Panel suffix.
        /// </summary>
        public FriendOperatorPanel FriendOperator { get { return m_FriendOperatorPanel; } }

        public CommunityFBAccountPanel CommunityFBAccountModal { get { return m_CommunityFBAccountPanel; } }

        public DailyLoginRewardModal DailyLoginRewardModal { get { return m_DailyLoginRewardModal; } }

        public FrontMissionModal FrontMissionModal { get { return m_FrontMissionModal; } }

        /// <summary>
        /// Backed by m_BirthMissionModal.
        /// </summary>
        public BirthdayMissionModal BirthdayModal { get { return m_BirthMissionModal; } }

        public MembersSkillUpgradeConfirmDialog SkillUpgradeConfirmDialog { get { return m_SkillUpgradeConfirmDialog; } }

        public MembersWeaponParameterUpgradeConfirmDialog ParameterConfirmDialog { get { return m_ParameterConfirmDialog; } }

        public MembersWeaponBuyPanel MembersWeaponBuyPanel { get { return m_MembersWeaponBuyPanel; } }

        public MembersTeamInvitePanel MembersTeamInvitePanel { get { return m_MembersTeamInvitePanel; } }

        public MembersWaitReadyPanel MembersWaitReadyPanel { get { return m_MembersWaitReadyPanel; } }

        public TeamInvitePanel TeamInvitePanel { get { return m_TeamInvitePanel; } }

        /// <summary>
        /// 開箱序列
        /// </summary>
        public ChestAnimModal ChestAnimModal { get { return m_ChestAnimPanel; } }

        /// <summary>
        /// 獲得獎勵物品訊息窗
        /// </summary>
        public RewardItemsModal RewardItemsDialog { get { return m_RewardItems; } }

        public PurchaseItemModal PurchaseItemModal { get { return m_PurchaseItemModal; } }

        public VoucherModel VoucherModel { get { return m_VoucherModel; } }

        public DirectPurchaseModal DirectPurchaseModal { get { return m_DirectPurchaseModal; } }

        public WarningModal WarningPanel { get { return m_WarningPanel; } }

        public SwitchAccModal SwitchAccPanel { get { return m_SwitchAccPanel; } }

        public HeadIconUploadModal HeadIconUploader { get { return m_HeadIconUploader; } }

        public ExchangeWeaponModal ExchangeWeaponModal { get { return m_ExchangeModal; } }

        public SellItemModal SellItemModal { get { return m_SellItemModal; } }

        public PlayerOperationModal PlayerOperationModal { get { return m_PlayerOperationModal; } }

        public GuidingLightTweener GuidingLightTween { get { return m_GuidingLightTween; } }

        public EditGuildIconPanel EditGuildIconPanel { get { return m_EditGuildIconPanel; } }

        public EditGuildJobPanel EditGuildJobPanel { get { return m_EditGuildJobPanel; } }

        public GuildSettingModal GuildSettingModal { get { return m_GuildSettingModal; } }

        public CheckApplyModal CheckApplyModal { get { return m_CheckApplyModal; } }

        /// <summary>
        /// Both draw result fields share the GatchaResultPanel type. Which panel a caller gets
        /// depends only on the property it reads, GashaOneDrawModal or GashaTenDrawModal.
        /// </summary>
        [SerializeField] private Ixvirex.UI.Lobby.Store.Gatcha.GatchaResultPanel m_GashaOneDrawModal;
        [SerializeField] private Ixvirex.UI.Lobby.Store.Gatcha.GatchaResultPanel m_GashaTenDrawModal;
        [SerializeField] private GachaAnimModal m_GachaAnimModal;
        public Ixvirex.UI.Lobby.Store.Gatcha.GatchaResultPanel GashaOneDrawModal { get { return m_GashaOneDrawModal; } }
        public Ixvirex.UI.Lobby.Store.Gatcha.GatchaResultPanel GashaTenDrawModal { get { return m_GashaTenDrawModal; } }
        public GachaAnimModal GachaAnimModal { get { return m_GachaAnimModal; } }

        /// <summary>
        /// Unity calls Awake once when the object loads, so the static slot is filled before Start
        /// runs on objects loaded with it. Another component's Awake may still see null, because
        /// Awake order between objects is not fixed.
        /// </summary>
        private void Awake()
        {
            // Assigned without checking for an existing instance. If two LobbyModal objects exist,
            // Instance refers to whichever awoke last.
            SharedInstance = this;
        }

        private void OnDestroy()
        {
            // Clears the slot so IsExists turns false and Instance stops handing out this
            // destroyed component.
            SharedInstance = null;
        }
    }
}
