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

        static void Tap(Component _page, string _button)
        {
            Field<LobbyButton>(_page, _button).Button.onClick.Invoke();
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
