using Ixvirex.Game;
using Ixvirex.Tests.Lobby;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests.Battle
{
    /// <summary>The battle buttons' layout that the lobby's layout page saves (tests/Lobby/SettingsPagesTests), read by the battle HUD.</summary>
    public class BattleLayoutTests : System.IDisposable
    {
        public void Dispose()
        {
            SinglePlayTests.Leave();
            CustomizeGameUIModel.SaveRelativePoint(CustomizeGameUIModel.ElementType.SkillButton1, CustomizeGameUIModel.SkillButtonDefault1);
        }

        [Fact]
        public void TheBattleHudPutsTheSkillButtonWhereTheSavedLayoutHasIt()
        {
            SinglePlayTests.Enter(60);
            CustomizeGameUIModel.SaveRelativePoint(CustomizeGameUIModel.ElementType.SkillButton1, new Vector2(0.25f, 0.75f));
            Undead.StartCo(SinglePlayHelper.Create(SinglePlayTests.Stage()));
            LobbyWorld.RunUntil(() => GameLogic.Instance != null && GameLogic.Instance.CurrentStep == GameLogic.Step.GameBegin, 40000);
            var layout = Object.FindObjectOfType<CustomizeGameUI>();
            var skill = ((RectTransform[])typeof(CustomizeGameUI).GetField("m_SkillButtons", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(layout))[0];
            // a quarter in from the left and three quarters up the 1280 x 720 screen, from its centre
            Assert.Equal(new Vector2(-320, 180), skill.anchoredPosition);
            Assert.Same(skill.parent, Object.FindObjectOfType<GameSkillUI>().transform);
        }
    }
}
