using System;
using Ixvirex.UI.Lobby;
using Ixvirex.UI.Lobby.Members;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>The role pages and the armory's pages, tapped through in the lobby the start opens.</summary>
    public class MembersPagesTests
    {
        static LobbyPage Current { get { return Ixvirex.Lobby.Instance.currentPage; } }

        /// <summary>The page shown, or a part of it.</summary>
        static T Shown<T>(string _part = null)
        {
            object page = Field<PanelEx[]>(Ixvirex.Lobby.Instance, "m_Pages")[(int)Current];
            return (T)(_part == null ? page : page.GetType().GetField(_part, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(page));
        }

        static void Tap(Component _page, string _button)
        {
            Field<LobbyButton>(_page, _button).Button.onClick.Invoke();
        }

        /// <summary>Taps the shown cell of the list that matches.</summary>
        static void TapCell<T>(Func<T, bool> _match) where T : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
        {
            T cell = Cell(_match);
            var own = typeof(T).GetField("m_Button", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            (own != null ? (Button)own.GetValue(cell) : View<Button>(cell, "button")).onClick.Invoke();
        }

        /// <summary>A part of a cell's view (the cells of the armory's lists keep theirs in m_CellView).</summary>
        static T View<T>(Component _cell, string _part)
        {
            object view = Field<object>(_cell, "m_CellView");
            return (T)view.GetType().GetField(_part).GetValue(view);
        }

        /// <summary>From the main menu's armory toggle to the armory's page behind its button.</summary>
        static void ArmoryPage(string _button, LobbyPage _page)
        {
            Field<ToggleEx>(Page<MainMenuPanel>(), "m_ArmoryToggle").isOn = true;
            Assert.Equal(LobbyPage.Warehouse, Current);
            Field<Button>(Shown<PanelEx>(), _button).onClick.Invoke();
            Assert.Equal(_page, Current);
        }

        /// <summary>From the main menu to the first role's page behind the members page's button.</summary>
        static void RolePage(string _button)
        {
            Field<ToggleEx>(Page<MainMenuPanel>(), "m_MembersToggle").isOn = true;
            Tap(Page<MembersPanel>(), _button);
        }

        /// <summary>Runs frames until the command's reply is handled.</summary>
        static void Reply(string _command, Action _send)
        {
            var wait = ClientData.Instance.WaitCommand(_command);
            _send();
            Frames(() => wait.IsDone);
        }

        [Fact]
        public void ASecondGunIsEquippedFromTheWeaponPage()
        {
            // the weapon page lists the role's guns, the equipped one first; the other one's equip button equips it
            InLobby(p => { p["backpack"]["4"] = p["backpack"]["1"].DeepClone(); p["backpack"]["4"]["equiped"] = ""; }, info =>
            {
                RolePage("m_WeaponUpgradeButton");
                TapCell<MembersWeaponCell>(c => Field<WeaponCellData>(c, "mCellData").backpackID == "4");
                Reply("equip_weapon", () => Tap(Shown<MembersWeaponDetailPanel>("m_WeaponDetail"), "m_EquipButton"));
                Assert.Equal("4", ClientData.Instance.Roles["ace"].Gun);
                Assert.Equal(MemberItemState.Equiped, Shown<MembersWeaponDetailPanel>("m_WeaponDetail").WeaponData.State);
            });
        }

        /// <summary>The weapon page's cell of the weapon the role may get (not owned), selected.</summary>
        static MembersWeaponDetailPanel WeaponToGet()
        {
            RolePage("m_WeaponUpgradeButton");
            TapCell<MembersWeaponCell>(c => Field<WeaponCellData>(c, "mCellData").Detail.Id == "10006");
            return Shown<MembersWeaponDetailPanel>("m_WeaponDetail");
        }

        [Fact]
        public void PiecesAreExchangedForAWeaponOnTheWeaponPage()
        {
            // with the pieces it takes, the weapon's exchange button opens the exchange dialog, whose confirm gets it
            InLobby(p => p["backpack"]["2"]["item_num"] = 10, info =>
            {
                Tap(WeaponToGet(), "m_ExchangeButton");
                Reply("weapon_exchange", () => Field<Button>(LobbyModal.Instance.ExchangeWeaponModal, "m_ConfirmButton").onClick.Invoke());
                Assert.Contains(ClientData.Instance.Backpack.Values, i => i.Id == "10006");
                Assert.Equal(0, ClientData.Instance.GetItemCountInBackpack("70001"));
                Assert.Equal(MemberItemState.Owned, Shown<MembersWeaponDetailPanel>("m_WeaponDetail").WeaponData.State);
            });
        }

        [Fact]
        public void AVoucherGetsTheWeaponOnTheWeaponPage()
        {
            // the weapon's voucher button opens the voucher dialog with the voucher chosen; its confirm uses it for the weapon
            InLobby(p => p["backpack"]["4"] = ItemTests.Entry(14, "", "60001", 1), info =>
            {
                Tap(WeaponToGet(), "m_VoucherButton");
                Reply("use_item", () => Field<Button>(LobbyModal.Instance.VoucherModel, "m_ConfirmButton").onClick.Invoke());
                Assert.Contains(ClientData.Instance.Backpack.Values, i => i.Id == "10006");
                Assert.Null(ClientData.Instance.GetAllVouchersInBackpack(1));
            });
        }

        [Fact]
        public void BoughtPiecesGetTheWeaponOnTheWeaponPage()
        {
            // the weapon's buy button offers the seven pieces still missing; once bought, the page exchanges them for it
            InLobby(p => { }, info =>
            {
                Tap(WeaponToGet(), "m_DirectBuyButton");
                var exchange = ClientData.Instance.WaitCommand("weapon_exchange");
                Reply("buy_grocery", () => Field<Button>(LobbyModal.Instance.PurchaseItemModal, "m_ConfirmButton").onClick.Invoke());
                Frames(() => exchange.IsDone);
                Assert.Contains(ClientData.Instance.Backpack.Values, i => i.Id == "10006");
                Assert.Equal(0, ClientData.Instance.GetItemCountInBackpack("70001"));
                Assert.Equal(300, ClientData.Instance.UserData.Gold);
            });
        }

        [Fact]
        public void PiecesDearerThanTheGoldShowTheShortfallDialog()
        {
            // with 500 gold the seven pieces (700) are not asked for: the error dialog says the gold is short
            InLobby(p => p["user"]["money"][1] = 500, info =>
            {
                Tap(WeaponToGet(), "m_DirectBuyButton");
                Field<Button>(LobbyModal.Instance.PurchaseItemModal, "m_ConfirmButton").onClick.Invoke();
                Assert.Equal("金幣不足。", LobbyWorld.HintText());
                Assert.Equal(3, ClientData.Instance.GetItemCountInBackpack("70001"));
            });
        }

        /// <summary>From the equipped gun's upgrade button to the parameter page's upgrade-all and its confirm dialog.</summary>
        static void UpgradeParameter()
        {
            RolePage("m_WeaponUpgradeButton");
            Tap(Shown<MembersWeaponDetailPanel>("m_WeaponDetail"), "m_UpgradeButton");
            Assert.Equal(LobbyPage.MembersWeaponParameterUpgrade, Current);
            Tap(Shown<PanelEx>(), "m_UpgradeMaxButton");
            Reply("upgrade", () => Field<Button>(LobbyModal.Instance.ParameterConfirmDialog, "m_ConfirmButton").onClick.Invoke());
        }

        [Fact]
        public void AParameterIsUpgradedOnTheParameterPage()
        {
            // upgrading all the pieces allow: level 1 to 2 for 200 gold and 2 pieces (the next takes 3, one is left)
            InLobby(p => p["backpack"]["1"]["item_extra"]["level"] = 5, info =>
            {
                UpgradeParameter();
                Assert.Equal(2, ((WeaponItem)ClientData.Instance.Backpack["1"]).GetParameterLevel("傷害力"));
                Assert.Equal(800, ClientData.Instance.UserData.Gold);
                Assert.Equal(1, ClientData.Instance.GetItemCountInBackpack("70001"));
            });
        }

        [Fact]
        public void AParameterUpgradeTheServerFindsTooDearShowsItsDialog()
        {
            // the gold was spent elsewhere: the page still shows 1000, the server has 100 and refuses
            InLobby(p => p["backpack"]["1"]["item_extra"]["level"] = 5, info =>
            {
                Server.Players.Change(Me, p => p["user"]["money"][1] = 100);
                UpgradeParameter();
                Assert.Equal("金幣不足。", LobbyWorld.HintText());
                Assert.Equal(1, ((WeaponItem)ClientData.Instance.Backpack["1"]).GetParameterLevel("傷害力"));
            });
        }

        [Fact]
        public void WithPiecesShortTheParameterPagesChestButtonOpensTheStoresChests()
        {
            // one piece where the next level takes two: the page offers the chests, whose button opens the store's chest list
            InLobby(p => p["backpack"]["2"]["item_num"] = 1, info =>
            {
                RolePage("m_WeaponUpgradeButton");
                Tap(Shown<MembersWeaponDetailPanel>("m_WeaponDetail"), "m_UpgradeButton");
                Assert.True(Field<LobbyButton>(Shown<PanelEx>(), "m_ChestBuyButton").ButtonRoot.activeSelf);
                Tap(Shown<PanelEx>(), "m_ChestBuyButton");
                Assert.Equal(LobbyPage.StoreMallItem, Current);
                Assert.Equal(new[] { StoreCategory.Chests }, Ixvirex.UI.Lobby.Store.StoreItemListPanel.CategoryList);
            });
        }

        [Fact]
        public void ASkillIsUpgradedWithDiamondsOnTheSkillPage()
        {
            // the skill page's diamond button opens the confirm dialog; once the level-up plays, the page says so
            InLobby(p => { }, info =>
            {
                RolePage("m_SkillUpgradeButton");
                Field<Button>(Shown<PanelEx>(), "m_UpgradeDiamondButton").onClick.Invoke();
                Reply("upgrade_skill", () => Field<Button>(LobbyModal.Instance.SkillUpgradeConfirmDialog, "m_ConfirmButton").onClick.Invoke());
                Frames(() => Field<Text>(LobbyModal.Instance.SystemMessageDialog, "m_ContentText").text == Localization.Get("系統訊息/升級成功"));
                Assert.Equal(95, ClientData.Instance.UserData.Diamond);
                Assert.Equal(1000, ClientData.Instance.UserData.Gold);
                Assert.Null(ClientData.Instance.Roles["ace"].NextSkill);
            });
        }

        [Fact]
        public void ASkillUpgradeTheServerFindsTooDearShowsItsDialog()
        {
            // the diamonds were spent elsewhere: the server refuses, the page's message dialog shows its error
            InLobby(p => { }, info =>
            {
                Server.Players.Change(Me, p => p["user"]["money"][0] = 0);
                RolePage("m_SkillUpgradeButton");
                Field<Button>(Shown<PanelEx>(), "m_UpgradeDiamondButton").onClick.Invoke();
                Reply("upgrade_skill", () => Field<Button>(LobbyModal.Instance.SkillUpgradeConfirmDialog, "m_ConfirmButton").onClick.Invoke());
                Assert.Equal(Localization.Get("錯誤代碼/E0014"), Field<Text>(LobbyModal.Instance.SystemMessageDialog, "m_ContentText").text);
                Assert.NotNull(ClientData.Instance.Roles["ace"].NextSkill);
            });
        }

        [Fact]
        public void AnOwnedSkinIsPutOnFromTheSkinPage()
        {
            // the skin page lists the role's skins; an owned one's button puts it on, and the page goes back to the roles
            InLobby(p => p["roles"]["ace"]["skin"]["002"] = 0, info =>
            {
                RolePage("m_SkinChangeButton");
                TapCell<MemberSkinCell>(c => Field<SkinCellData>(c, "mCellData").id == "002");
                Reply("change_skin", () => Tap(Shown<MembersSkinDetailPanel>("m_SkinDetail"), "m_ApplyButton"));
                Assert.Equal("002", ClientData.Instance.Roles["ace"].Skin);
                Assert.Equal(LobbyPage.Members, Current);
                // the default skin is listed too, and put back on the same way
                Tap(Page<MembersPanel>(), "m_SkinChangeButton");
                TapCell<MemberSkinCell>(c => Field<SkinCellData>(c, "mCellData").id == "001");
                Reply("change_skin", () => Tap(Shown<MembersSkinDetailPanel>("m_SkinDetail"), "m_ApplyButton"));
                Assert.Equal("001", ClientData.Instance.Roles["ace"].Skin);
            });
        }

        [Fact]
        public void PiecesAreExchangedForAWeaponInTheArmory()
        {
            // the armory's weapon exchange lists the weapons pieces get; the detail's exchange button opens the exchange dialog
            InLobby(p => p["backpack"]["2"]["item_num"] = 10, info =>
            {
                ArmoryPage("m_WeaponExchangeButton", LobbyPage.WarehouseExchangeWeapon);
                TapCell<Ixvirex.UI.Lobby.Warehouse.Exchange.ExchangeWeaponCell>(c => View<Ixvirex.UI.Lobby.Warehouse.Exchange.WeaponCellData>(c, "data").data.Id == "10006");
                Field<Button>(Shown<Component>("m_WeaponDetailPanel"), "m_ExchangeButton").onClick.Invoke();
                Reply("weapon_exchange", () => Field<Button>(LobbyModal.Instance.ExchangeWeaponModal, "m_ConfirmButton").onClick.Invoke());
                Assert.Contains(ClientData.Instance.Backpack.Values, i => i.Id == "10006");
                Assert.Equal(0, ClientData.Instance.GetItemCountInBackpack("70001"));
            });
        }

        [Fact]
        public void SkinPiecesAreExchangedForTheSkinInTheArmory()
        {
            // the armory's skin exchange shows the skin the pieces get; its exchange button gets it, and the page then says owned
            InLobby(p => p["backpack"]["4"] = ItemTests.Entry(6, "002", "60002", 5), info =>
            {
                ArmoryPage("m_SkinExchangeButton", LobbyPage.WarehouseExchangeSkin);
                Reply("skin_exchange", () => Field<Button>(Shown<PanelEx>(), "m_BuyButton").onClick.Invoke());
                Assert.True(ClientData.Instance.Roles["ace"].HasSkin("002"));
                Assert.Equal(0, ClientData.Instance.GetItemCountInBackpack("60002"));
                Assert.False(Field<Button>(Shown<PanelEx>(), "m_BuyButton").interactable);
            });
        }

        [Fact]
        public void AnOwnedSkinsDetailInTheArmoryShowsItsExchangeButton()
        {
            // the armory's skin exchange lists a skin the role owns: its detail offers the exchange of its pieces
            InLobby(p => p["roles"]["ace"]["skin"]["002"] = 0, info =>
            {
                ArmoryPage("m_SkinExchangeButton", LobbyPage.WarehouseExchangeSkin);
                object exchange = Field<object>(Shown<Component>("m_SkinDetailPanel"), "m_ExchangeBtn");
                Assert.True(Field<GameObject>(exchange, "ButtonRoot").activeSelf);
            });
        }

        [Fact]
        public void ItemsAreSoldInTheArmory()
        {
            // the armory's item list: the pieces' sell button opens the sell dialog (all of them), its confirm sells them
            InLobby(p => { }, info =>
            {
                ArmoryPage("m_ItemSellButton", LobbyPage.StoreItemSell);
                TapCell<Ixvirex.UI.Lobby.Store.ItemBox.ItemList.ItemCellView>(c => View<Ixvirex.UI.Lobby.Store.ItemBox.ItemCellData>(c, "data").BackpackId == "2");
                Field<Button>(Shown<Component>("m_NormalPanel"), "m_SellButton").onClick.Invoke();
                Reply("sell_item", () => Field<Button>(LobbyModal.Instance.SellItemModal, "m_ConfirmButton").onClick.Invoke());
                Assert.Equal(0, ClientData.Instance.GetItemCountInBackpack("70001"));
                Assert.Equal(1015, ClientData.Instance.UserData.Gold);
            });
        }

        [Fact]
        public void SellingTheEquippedGunIsRefusedWithItsDialog()
        {
            // the item list holds the gun too; the server refuses to sell the one a role holds, and the error dialog says so
            InLobby(p => { }, info =>
            {
                ArmoryPage("m_ItemSellButton", LobbyPage.StoreItemSell);
                TapCell<Ixvirex.UI.Lobby.Store.ItemBox.ItemList.ItemCellView>(c => View<Ixvirex.UI.Lobby.Store.ItemBox.ItemCellData>(c, "data").BackpackId == "1");
                Field<Button>(Shown<Component>("m_NormalPanel"), "m_SellButton").onClick.Invoke();
                Reply("sell_item", () => Field<Button>(LobbyModal.Instance.SellItemModal, "m_ConfirmButton").onClick.Invoke());
                Assert.True(Field<CanvasGroup>(HintPanel.Instance, "m_CanvasGroup").interactable);
                Assert.Equal(Localization.Get("錯誤代碼/E0002"), LobbyWorld.HintText());
                Assert.True(ClientData.Instance.Backpack.ContainsKey("1"));
            });
        }

        [Fact]
        public void ALuckyBagIsOpenedInTheArmory()
        {
            // the lucky bag's open button uses it; the chest animation plays, then the reward dialog shows what was in it
            InLobby(p => p["backpack"]["4"] = ItemTests.Entry(5, "90001", "90001", 1), info =>
            {
                ArmoryPage("m_ItemSellButton", LobbyPage.StoreItemSell);
                TapCell<Ixvirex.UI.Lobby.Store.ItemBox.ItemList.ItemCellView>(c => View<Ixvirex.UI.Lobby.Store.ItemBox.ItemCellData>(c, "data").BackpackId == "4");
                Reply("use_item", () => Field<Button>(Shown<Component>("m_LuckyBagPanel"), "m_OpenBagButton").onClick.Invoke());
                Assert.NotNull(LobbyModal.Instance.ChestAnimModal.m_ChestStudio);
                Cell<RewardItemCell>(c => c.CellDataList[0].Id == "80005");
                Assert.Equal(0, ClientData.Instance.GetItemCountInBackpack("90001"));
                Assert.Equal(1, ClientData.Instance.GetItemCountInBackpack("80005"));
            });
        }

        [Fact]
        public void TheRolesPageGoesOnToTheRolesSkinWeaponAndSkillPages()
        {
            // the main menu's members toggle lists the roles, the first selected; its buttons open that role's pages, back returns
            InLobby(p => { }, info =>
            {
                Field<ToggleEx>(Page<MainMenuPanel>(), "m_MembersToggle").isOn = true;
                Assert.Equal(LobbyPage.Members, Current);
                Cell<MemberCell>();
                foreach (var (button, page) in new[] { ("m_WeaponUpgradeButton", LobbyPage.MembersWeaponSelect), ("m_SkinChangeButton", LobbyPage.MembersSkinSelect), ("m_SkillUpgradeButton", LobbyPage.MembersSkillUpgrade) })
                {
                    Tap(Page<MembersPanel>(), button);
                    Assert.Equal(page, Current);
                    GlobalBack.OnBack();
                    Assert.Equal(LobbyPage.Members, Current);
                }
            });
        }
    }
}
