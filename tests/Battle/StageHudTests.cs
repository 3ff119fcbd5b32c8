using Ixvirex.Game;
using Ixvirex.Tests.Lobby;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Battle
{
    /// <summary>A single-player stage played through the HUD's own controls, laid out as the player saved them.</summary>
    public class StageHudTests
    {
        [Fact]
        public void TheSavedLayoutPlacesTheFireButtonWhichShootsAndTheReloadButtonRefillsTheGun()
        {
            InLobby(p => { }, info =>
            {
                // the player's layout puts the fire button at a quarter of the screen's width, half its height
                CustomizeGameUIModel.SaveRelativePoint(CustomizeGameUIModel.ElementType.AttackButton, new Vector2(0.25f, 0.5f));
                SinglePlayTests.Play(SinglePlayTests.ToChapter());
                CustomButton fire = UIManager.Instance.AttackButton;
                Assert.Equal(new Vector2(1920 * 0.25f - 960, 0), ((RectTransform)fire.transform).anchoredPosition);
                // held down, the fire button shoots; the reload button fills the gun again
                var gun = (Gun_Base)AttackManager.Instance.Weapon;
                int full = gun.RemainBullet;
                var press = new PointerEventData(EventSystem.current);
                ExecuteEvents.Execute(fire.gameObject, press, ExecuteEvents.pointerDownHandler);
                LobbyWorld.RunUntil(() => gun.RemainBullet < full, 5000);
                ExecuteEvents.Execute(fire.gameObject, press, ExecuteEvents.pointerUpHandler);
                UIManager.Instance.ReloadButton.onClick.Invoke();
                Assert.True(gun.IsReloading);
                LobbyWorld.RunUntil(() => !gun.IsReloading, 10000);
                Assert.Equal(full, gun.RemainBullet);
            });
        }

        [Fact]
        public void TheSkillsButtonUsesItsSkill()
        {
            InLobby(p => { }, info =>
            {
                SinglePlayTests.Play(SinglePlayTests.ToChapter());
                // the role's learnt skill (one used on a tap) has its button in the HUD: a tap uses the skill
                var skill = System.Linq.Enumerable.First(MonoSingletonBase<SkillManager>.Instance.SkillUIDict);
                Assert.Equal(SkillData.TriggerType.FixedButton, skill.Key.SData.ActionType);
                Assert.True(skill.Value.gameObject.activeInHierarchy);
                int used = 0;
                System.Action<SkillType> onUse = t => used++;
                SkillManager.Event_MeUseSkill += onUse;
                ExecuteEvents.Execute(skill.Value.UIButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                LobbyWorld.RunUntil(() => used > 0, 5000);
                SkillManager.Event_MeUseSkill -= onUse;
            });
        }
    
        /// <summary>A finger on the screen's left half, pushed up (the HUD's move stick), until the condition holds.</summary>
        internal static void Walk(System.Func<bool> _until)
        {
            try
            {
                foreach (var phase in new[] { TouchPhase.Began, TouchPhase.Moved })
                {
                    Input.Touches = new[] { new Touch { fingerId = 0, phase = phase, position = new Vector2(200, phase == TouchPhase.Began ? 200 : 300) } };
                    PlayerLoopDriver.Frame(Host.FrameTime);
                }
                Input.Touches[0].phase = TouchPhase.Stationary;
                LobbyWorld.RunUntil(_until, 5000);
            }
            finally
            {
                Input.Touches = new Touch[0];
            }
        }

        [Fact]
        public void AFingerOnTheMoveStickWalksTheRoleOverTheGround()
        {
            InLobby(p => { }, info =>
            {
                SinglePlayTests.Play(SinglePlayTests.ToChapter());
                Transform role = CharacterStatus.Instance.GetLocalPlayer().transform;
                Vector3 from = role.position;
                Walk(() => Vector3.Distance(from, role.position) > 1);
                Assert.Equal(from.y, role.position.y, 3);
            });
        }
    }
}
