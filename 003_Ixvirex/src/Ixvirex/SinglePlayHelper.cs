/*
 * Prepares a single-player stage from the first request to the scene load. Create shows a loading
 * modal and runs the stage-challenge and energy checks. It then stores the stage data and role and
 * sends team_create. The Socket_TeamCreate handler, attached beforehand by RegisterListener,
 * answers the server's reply once with team_start. ReadyToLoading later builds the player's
 * GameRoleData, sets up bot and monster data from the room's single-play info, fills
 * PreloadBundleList and switches to GameLoading; the tutorial calls follow the same route with
 * fixed ace data. CurrentData, mRoleID and the locked skill list are static state shared by these
 * steps, so mRoleID must be set before ReadyToLoading reads it.
 */
namespace Ixvirex
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Linq;
    using UnityEngine;
    using JsonFx.Json;

    /// <summary>
    /// 單機關卡需求的資訊整理
    /// </summary>
    public class SinglePlayHelper
    {
        /// <summary>
        /// Set by Create only after both pre-checks pass. GetMyRoleData reads it for the HP cap and
        /// the locked skills and uses defaults when it is null. Being static, it keeps the last
        /// stage's data until the next successful Create.
        /// </summary>
        public static Data_Single_Section_2 CurrentData;

        /// <summary>
        /// 預先需要載入的模型清單
        /// </summary>
        public static List<string> PreloadBundleList { get; private set; }

        /// <summary>
        /// Key into ClientData.Instance.Roles. It is written by Create, CreateTutorial and
        /// ReadyToLoadingTutorialStage and read by GetMyRoleData.
        /// </summary>
        private static string mRoleID;

        /// <summary>
        /// Skill groups blocked for the current stage. The list is replaced on every GetMyRoleData
        /// call and queried through IsSkillLocked.
        /// </summary>
        private static List<int> mLockedSkillGroups = new List<int>();

        /// <summary>
        /// If either pre-check fails, the modal is hidden and the coroutine ends before any state
        /// is stored or any request is sent. On success it waits for the team_create reply and then
        /// hides the modal if LobbyModal.Instance still exists.
        /// </summary>
        public static IEnumerator Create(Data_Single_Section_2 _data)
        {
            RegisterListener();

            var waitUnit = default(PreCheck.CheckUnit);

            var msg = Localization.Get("介面文字/事前檢查");
            LobbyModal.Instance.LoadingModal.Show(msg);

            // 進行準備前掛鉤
            {
                waitUnit = PreCheck.StageChallengeCountCheck(_data);
                yield return waitUnit.Wait();

                if (waitUnit.IsOkay == false)
                {
                    // 回傳未通過檢查的訊息
                    LobbyModal.Instance.LoadingModal.Hide();

                    yield break;
                }
            }

            {
                waitUnit = PreCheck.EnergyCheck(_data.消耗能量);
                yield return waitUnit.Wait();

                if (waitUnit.IsOkay == false)
                {
                    // 回傳未通過檢查的訊息
                    LobbyModal.Instance.LoadingModal.Hide();

                    yield break;
                }
            }

            // Stage state is stored only once both checks have passed.
            CurrentData = _data;
            mRoleID = _data.誰的關卡;
            var role = ClientData.Instance.Roles[ mRoleID ];

            var sendCmd = new CTeamCreate();
            // Mode, team count, team size and region are fixed here; only chapter and section vary
            // with the stage data.
            sendCmd.mode = 4;
            {
                sendCmd.weapon  = role.Gun;
                sendCmd.role    = role.Name;
                sendCmd.skin    = role.Skin;
                sendCmd.friend  = string.Empty;
            }
            sendCmd.nteam       = 2;
            sendCmd.team_size   = 4;
            sendCmd.region      = 1;
            sendCmd.chapter     = _data.關卡章;
            sendCmd.section     = _data.關卡節;

            // Slot 0 always carries the "80025" count, even when it is zero. Slot 1 gets the
            // "80027" entry only when at least one is owned and is otherwise left null.
            JfxItem[] items = new JfxItem[2];

            int medPackNum = ClientData.Instance.GetItemCountInBackpack("80025");
            int mineNum = ClientData.Instance.GetItemCountInBackpack("80027");

            items[ 0 ] = new JfxItem() {
                item_id     = "80025",
                item_num    = medPackNum
            };
            if (mineNum > 0)
            {
                items[ 1 ] = new JfxItem() {
                    item_id     = "80027",
                    item_num    = mineNum
                };
            }

            sendCmd.item = items;

            // The wait for the team_create reply is taken before the request is sent. Yielding on
            // it below keeps the loading modal up until the reply arrives.
            var commandWait = ClientData.Instance.WaitCommand("team_create");

            string cmdString = "team_create " + JsonTools.ToJson(sendCmd);
            SocketRequestFactory.Create(SocketReqMode.Important, cmdString).Send();

            yield return commandWait.Wait();

            if(LobbyModal.Instance != null)
                LobbyModal.Instance.LoadingModal.Hide();
        }

        /// <summary>
        /// 建立教學用的房間
        /// </summary>
        public static void CreateTutorial()
        {
            // The tutorial request uses mode 7 and sets only role, gear and region. It has no
            // pre-check, modal or wait, and its reply is handled by Socket_TeamCreate as in
            // Create.
            RegisterListener();

            mRoleID = "ace";
            var role = ClientData.Instance.Roles[ mRoleID ];

            var sendCmd = new CTeamCreate();
            sendCmd.mode = 7;
            {
                sendCmd.weapon  = role.Gun;
                sendCmd.role    = role.Name;
                sendCmd.skin    = role.Skin;
                sendCmd.friend  = string.Empty;
            }
            sendCmd.region      = 1;

            string cmdString = "team_create " + JsonTools.ToJson(sendCmd);
            SocketRequestFactory.Create(SocketReqMode.Important, cmdString).Send();
        }

        public static void ReadyToLoading()
        {
            // Only the local player goes into RoleInfo, at key 1; the AI participants come from
            // InitialAIData below.
            var data = new Dictionary<int, GameRoleData>();

            data.Add(1, GetMyRoleData());
            ClientData.Instance.GameRoom.RoleInfo = data;

            var multiInfo = ClientData.Instance.GameRoom.SinglePlayInfo;

            // Group IDs and limits come from the room's SinglePlayInfo. InitialAIData runs before
            // the scene switch, so PreloadBundleList has already been rebuilt when it happens.
            InitialAIData(multiInfo.隊友群組, multiInfo.隊友限量, multiInfo.產敵群組, multiInfo.產敵限量);
            SceneSwitch.SwitchTo("GameLoading");
        }

        /// <summary>
        /// 進行教學關卡前的資料整理
        /// </summary>
        public static void ReadyToLoadingTutorialStage(string _roleID = "ace")
        {
            // mRoleID is kept for later lookups, while the role data built below is fixed to
            // character row "1" whatever _roleID is.
            mRoleID = _roleID;

            var data = new Dictionary<int, GameRoleData>();

            data.Add(1, GetMyTutorialRoleData());
            ClientData.Instance.GameRoom.RoleInfo = data;

            SceneSwitch.SwitchTo("GameLoading");
        }

        /// <summary>
        /// 單機AI資料初始化
        /// </summary>
        /// <param name="_alliesGroup">隊友隊伍門檻值</param>
        /// <param name="_allies">隊友上限</param>
        /// <param name="_foesGroup">敵人隊伍門檻值</param>
        /// <param name="_foes">敵人上限</param>
        public static void InitialAIData(int _alliesGroup, int _allies, int _foesGroup, int _foes)
        {
            // Recreated on every call, so bundles from an earlier stage are dropped.
            PreloadBundleList = new List<string>();

            // Ally and foe groups are each filtered into characters and monsters. Each of these is
            // then split by 是否必出 into a random pool and a must-show list.
            var tmpAlly = SinglePlayTableTools.CharacterAIGroupFilter(_alliesGroup);

            var allyRandomPool    = tmpAlly.Where(c => c.Value.是否必出 == false).ToDictionary(c => c.Key, c => c.Value).Values.ToList();
            var allyPresentAlways = tmpAlly.Where(c => c.Value.是否必出 == true).ToDictionary(c => c.Key, c => c.Value).Values.ToList();


            var tmpFoe = SinglePlayTableTools.CharacterAIGroupFilter(_foesGroup);

            var foeRandomPool    = tmpFoe.Where(c => c.Value.是否必出 == false).ToDictionary(c => c.Key, c => c.Value).Values.ToList();
            var foePresentAlways = tmpFoe.Where(c => c.Value.是否必出 == true).ToDictionary(c => c.Key, c => c.Value).Values.ToList();

            var tmpAllyMonster = SinglePlayTableTools.MonsterAIGroupFilter(_alliesGroup);

            var allyRandomMonster    = tmpAllyMonster.Where(c => c.Value.是否必出 == false).ToDictionary(c => c.Key, c => c.Value).Values.ToList();
            var allyPresentMonster = tmpAllyMonster.Where(c => c.Value.是否必出 == true).ToDictionary(c => c.Key, c => c.Value).Values.ToList();

            var tmpFoeMonster = SinglePlayTableTools.MonsterAIGroupFilter(_foesGroup);

            var foeRandomMonster     = tmpFoeMonster.Where(c => c.Value.是否必出 == false).ToDictionary(c => c.Key, c => c.Value).Values.ToList();
            var foePresentMonster  = tmpFoeMonster.Where(c => c.Value.是否必出 == true).ToDictionary(c => c.Key, c => c.Value).Values.ToList();

            // 先扣掉必出角色所用的人數, 換句話說, 在人數限制裡, 必出人數要先安插好位置, 剩下的才是隨機產生用
            int alliesMustShow = allyPresentAlways.Count + allyPresentMonster.Count;
            // Slots left after the must-show units go wholly to random characters if any exist.
            // Random monsters get them only when there are no random characters. Example: _allies
            // 4 with one must-show character and one must-show monster gives alliesLeft 2. With
            // random characters that means allies 2 and alliesMon 0; with only random monsters it
            // means allies 0 and alliesMon 2. If must-show units exceed the limit, the negative
            // remainder is passed on unchanged.
            int alliesLeft = _allies - alliesMustShow;
            int allies = allyRandomPool.Count > 0? alliesLeft : 0;
            int alliesMon = allies== 0 && allyRandomMonster.Count > 0? alliesLeft : 0;

            int foesMustShow = foePresentAlways.Count + foePresentMonster.Count;
            int foeLeft = _foes - foesMustShow;
            int foes = foeRandomPool.Count > 0? foeLeft : 0;
            int foesMon = foes == 0 && foeRandomMonster.Count > 0? foeLeft : 0;

            // Both bounds grow with the group's character count: three ally characters give
            // MaxAlly 4, and three foe characters give MaxFoe 8. They are used only as
            // MonsterManager.InitialData arguments.
            int MaxAlly = tmpAlly.Count + 1;
            int MaxFoe = 5 + tmpFoe.Count;

            // 隨機產生bot角色資訊
            BotManager.InitialData(allies, foes, allyPresentAlways, allyRandomPool, foePresentAlways, foeRandomPool);

            // 隨機產生monster角色資訊
            var randomBotData = MonsterManager.InitialData(
                                    alliesMon,
                                    foesMon,
                                    allyPresentMonster,
                                    allyRandomMonster,
                                    foePresentMonster,
                                    foeRandomMonster,
                                    MaxAlly,
                                    MaxFoe);

            // 一次加入此次將要出現的monster進預載清單
            AddMonsterToPreloadList(randomBotData);
        }

        /// <summary>
        /// 一次加入此次將要出現的monster進預載清單
        /// </summary>
        private static void AddMonsterToPreloadList(Dictionary<int, MonsterManager.GameMonsterData> _allDatas)
        {
            foreach (var item in _allDatas)
            {
                // Each bundle path is "monster/" plus ModelName and is added once, even when
                // several monsters share a model.
                var modelPath = string.Format("monster/{0}", item.Value.ModelName);

                if (PreloadBundleList.Contains(modelPath) == false)
                {
                    PreloadBundleList.Add(modelPath);
                }
            }

            // The shared monster weapon bundle is added on every call, even when _allDatas is
            // empty.
            var weaponPath = "monster/monster_weapon";

            if (PreloadBundleList.Contains(weaponPath) == false)
            {
                PreloadBundleList.Add(weaponPath);
            }
        }

        /// <summary>
        /// 檢查技能群組是否被限制無法使用這個技能
        /// </summary>
        public static bool IsSkillLocked(int _skillGroup)
        {
            // GetMyRoleData fills this list. Before its first run this checks the initial empty
            // list; after that, it checks the latest stage's limits.
            return SinglePlayHelper.mLockedSkillGroups.Contains(_skillGroup);
        }

        /// <summary>
        /// 取得角色基本資訊
        /// </summary>
        private static GameRoleData GetMyTutorialRoleData()
        {
            // "1" 對應到 ACE
            Data_Character table = Data.Character["1"];
            
            // Skill IDs come straight from the table in column order, not from the player's skill
            // progress.
            List<string> skillIDs = new List<string>
            {
                table.技能編號1,
                table.技能編號2,
                table.技能編號3
            };

            // Current and maximum HP, SP and GP are the same base table values at level 1. The
            // weapon carries only its item ID, so no extra weapon stats apply.
            var myData = new GameRoleData()
            {
                NickName            = string.Empty,
                Team                = 1,
                Level               = 1,
                RoleList            = new List<string> { "ace" }, // 固定ace
                SkinList            = new List<string> { "001" }, // 固定0號
                HpNowList           = new List<float> { table.HP值 },
                HpMaxList           = new List<float> { table.HP值 },
                SpNowList           = new List<float> { table.SP值 },
                SpMaxList           = new List<float> { table.SP值 },
                GpNowList           = new List<float> { table.GP值 },
                GpMaxList           = new List<float> { table.GP值 },
                BattleSkillList     = new List<List<string>> { skillIDs },
                WeaponList          = new List<WeaponExtra> {
                    // ItemID 可以只塞ID
                    new WeaponExtra()
					{ ItemID = "10006" } 
                }
            };


            return myData;
        }

        /// <summary>
        /// 取得我的角色基本資訊
        /// </summary>
        private static GameRoleData GetMyRoleData()
		{
            // The stage's list is assigned as is, not copied; with no stage data the lock list
            // becomes empty.
            mLockedSkillGroups = SinglePlayHelper.CurrentData != null ? SinglePlayHelper.CurrentData.限制使用技能 : new List<int>();

            var role = ClientData.Instance.Roles[ mRoleID ];

            var currentSkin = GetCurrentSkin(role);

			var chars = Data.Character[ role.Id ];

			// With no stage data the factor is 1, so HP starts full. Example: hpMax 1000 with
			// 限制血量上限 0.5 starts at 500 of 1000.
			var hpLimit         = SinglePlayHelper.CurrentData != null? SinglePlayHelper.CurrentData.限制血量上限 : 1f;
			// 最大HP是取得目前等級的數值
			var hpMax           = Mathf.Round(SinglePlayTableTools.GetFloat(role.Level, chars.角色等級上限, chars.HP值, chars.HP值上限));

			// SP uses the table's base value for both current and maximum and does not scale with
			// level. GP below scales with level like HP but is not rounded.
			var spNow    = chars.SP值;
			// 角色GP也是一樣由等級來做變動
            var gpMax       = SinglePlayTableTools.GetFloat(role.Level, chars.角色等級上限, chars.GP值, chars.GP值上限);

            List<string> skillIDs = GetMySkills(role, chars);
			WeaponItem weapon = null;

			// If the equipped gun is not in the backpack, the cached default weapon for the role's
			// name is used. Otherwise the backpack item is cast to WeaponItem, and its extra stats
			// are copied into WeaponExtra below.
			if (ClientData.Instance.Backpack.ContainsKey(role.Gun) == false)
			{
				weapon = WeaponItem.GetCachedWeaponItem(RoleData.GetRoleDefaultWeaponID(role.Name));
			}
			else
			{
				weapon = ClientData.Instance.Backpack[ role.Gun ] as WeaponItem;
			}
	        var wexData = weapon.Value;

            var myData = new GameRoleData()
            {
                NickName            = ClientData.Instance.UserData.name,
                Team                = 1,
                Level               = role.Level,
                RoleList            = new List<string> { mRoleID },
                SkinList            = new List<string> { currentSkin },
                HpNowList           = new List<float> { hpMax * hpLimit },
                HpMaxList           = new List<float> { hpMax },
                SpNowList           = new List<float> { spNow },
                SpMaxList           = new List<float> { spNow },
                GpNowList           = new List<float> { gpMax },
                GpMaxList           = new List<float> { gpMax },
                BattleSkillList     = new List<List<string>> { skillIDs },
                WeaponList          = new List<WeaponExtra> {
                    new WeaponExtra() {
                        ItemID = weapon.Id,
                        ExDamage = wexData.damage,
                        ExPenetrate = wexData.penetrate,
                        ExCritical = wexData.critical,
                        ExFireRate = wexData.rate,
                        ExClip = wexData.clip,
                        ExReloadSpeed = wexData.reload,
                        ExPreheatTime = wexData.preheat,
                        ExBlastRange = wexData.blast,
                    }
                },
            };
			return myData;
		}

        /// <summary>
        /// 取得實際目前角色裝備的技能
        /// </summary>
        private static List<string> GetMySkills(RoleData _roleData, Data_Character _characterTable)
        {
            // The three fixed slots follow the table's three skill columns; a slot that no owned
            // skill matches stays null.
            var skillIDs = new string[3];

            if (_roleData.Skills.Count > 0)
            {
                // 依照目前角色所有養成度
                foreach (var item in _roleData.Skills)
                {
                    var skillBase = item.Value.skillId;

                    // 技能編號為空就視為無效
                    if (skillBase == string.Empty)
                        continue;

                    // The table Id picks the slot, but the slot stores the owned skillBase. Slot
                    // order therefore follows the table columns whatever order Skills enumerates
                    // in. A skill matching no column is dropped, and a later match for the same
                    // slot overwrites an earlier one.
                    var skillTable = SinglePlayTableTools.GetCharacterSkillTable(skillBase, 0);

                    // 把技能丟到既有的技能槽裡, 保留位置不硬生塞入技能, 避免位置跑掉
                    if (skillTable.Id == _characterTable.技能編號1)
                    {
                        skillIDs[ 0 ] = skillBase;
                    }
                    else if (skillTable.Id == _characterTable.技能編號2)
                    {
                        skillIDs[ 1 ] = skillBase;
                    }
                    else if (skillTable.Id == _characterTable.技能編號3)
                    {
                        skillIDs[ 2 ] = skillBase;
                    }
                }
            }
            else
            {
                // With no skill progress, the table defaults fill all three slots and a warning is
                // logged.
                skillIDs[ 0 ] = _characterTable.技能編號1;
                skillIDs[ 1 ] = _characterTable.技能編號2;
                skillIDs[ 2 ] = _characterTable.技能編號3;
                DebugHelper.LogWarning("沒有玩家技能樹資料,改用預設技能");

            }

            return new List<string>(skillIDs);
        }

        /// <summary>
        /// 取得目前角色範本的穿戴皮膚資料
        /// </summary>
        private static string GetCurrentSkin(RoleData _data)
        {
            // The first skin whose value is 1 is returned. If there is none, an error is logged
            // and an empty string ends up in SkinList.
            Dictionary<string, int> skins = _data.Skins;
            foreach (var item in skins)
            {
                if (item.Value == 1) // 1 為穿戴服裝
                {
                    return item.Key;
                }
            }

            DebugHelper.LogErrorFormat("ERROR: {0}無裝備中的skin", _data.Id);
            return string.Empty;
        }

        private static void RegisterListener()
        {
            // Removing before adding keeps a single subscription however often Create or
            // CreateTutorial runs; removing a handler that isn't attached does nothing.
            ClientData.Instance.Socket_TeamCreate -= Socket_TeamCreate;
            ClientData.Instance.Socket_TeamCreate += Socket_TeamCreate;
        }

        private static void Socket_TeamCreate(STeamCreate _data)
        {
            // The handler detaches itself first, so each registration reacts to only one
            // team_create reply.
            ClientData.Instance.Socket_TeamCreate -= Socket_TeamCreate;

            // Region, mode, team count, team size and team number are copied from the reply into
            // team_start. That request is sent with the Default mode rather than Important.
            CTeamStart Data = new CTeamStart();
            {
                Data.region            = _data.region;
                Data.mode                 = _data.mode;
                Data.nteam                 = _data.nteam;
                Data.team_size         = _data.team_size;
                Data.teamNO         = _data.teamNO;
            }

            string sendCmd = "team_start " + JsonTools.ToJson(Data);
            SocketRequestFactory.Create(SocketReqMode.Default, sendCmd).Send();
        }
    }
}
