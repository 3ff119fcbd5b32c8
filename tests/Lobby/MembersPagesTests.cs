using System;
using Ixvirex.UI.Lobby;
using Ixvirex.UI.Lobby.Members;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>The role pages and the armory's pages, tapped through in the lobby the start opens (issue 20).</summary>
    public class MembersPagesTests
    {
        static T Page<T>() where T : Component { return UnityEngine.Object.FindObjectOfType<T>(); }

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
            T cell = null;
            Frames(() => (cell = Array.Find(UnityEngine.Object.FindObjectsOfType<T>(), c => c.active && _match(c))) != null);
            Field<Button>(cell, "m_Button").onClick.Invoke();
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
            InLobby(p => p["backpack"]["3"] = p["backpack"]["1"].DeepClone(), info =>
            {
                RolePage("m_WeaponUpgradeButton");
                TapCell<MembersWeaponCell>(c => Field<WeaponCellData>(c, "mCellData").backpackID == "3");
                Reply("equip_weapon", () => Tap(Shown<MembersWeaponDetailPanel>("m_WeaponDetail"), "m_EquipButton"));
                Assert.Equal("3", ClientData.Instance.Roles["ace"].Gun);
                Assert.Equal(MemberItemState.Equiped, Shown<MembersWeaponDetailPanel>("m_WeaponDetail").WeaponData.State);
            });
        }

        [Fact]
        public void AnOwnedSkinIsPutOnFromTheSkinPage()
        {
            // the skin page lists the role's skins; the owned one's button puts it on, and the page goes back to the roles
            InLobby(p => p["roles"]["ace"]["skin"]["002"] = 0, info =>
            {
                RolePage("m_SkinChangeButton");
                TapCell<MemberSkinCell>(c => Field<SkinCellData>(c, "mCellData").id == "002");
                Reply("change_skin", () => Tap(Shown<MembersSkinDetailPanel>("m_SkinDetail"), "m_ApplyButton"));
                Assert.Equal("002", ClientData.Instance.Roles["ace"].Skin);
                Assert.Equal(LobbyPage.Members, Current);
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
                Frames(() => Array.Exists(UnityEngine.Object.FindObjectsOfType<MemberCell>(), c => c.active));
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
