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
                Fire(() => gun.RemainBullet < full);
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
    
        /// <summary>The HUD's fire button held down until the condition holds.</summary>
        internal static void Fire(System.Func<bool> _until, int _ms = 5000)
        {
            var press = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(UIManager.Instance.AttackButton.gameObject, press, ExecuteEvents.pointerDownHandler);
            try { LobbyWorld.RunUntil(_until, _ms); }
            finally { ExecuteEvents.Execute(UIManager.Instance.AttackButton.gameObject, press, ExecuteEvents.pointerUpHandler); }
        }

        /// <summary>A finger put on the screen and moved by the offset (on the left half the HUD's move stick, on the right
        /// the camera's drag), then held until the condition holds.</summary>
        internal static void Finger(Vector2 _at, Vector2 _move, System.Func<bool> _until)
        {
            try
            {
                for (int i = 0; i <= 4; i++)
                {
                    Input.Touches = new[] { new Touch { fingerId = 0, phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved, position = _at + _move * (i / 4f) } };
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

        /// <summary>A finger held on the screen's right half and dragged a little each frame towards that player's body (the camera's
        /// drag), until the aim is on a foe or the condition holds.</summary>
        internal static void Aim(int _rid, System.Func<bool> _or, int _ms = 10000)
        {
            var until = System.DateTime.UtcNow.AddMilliseconds(_ms);
            Vector2 at = new Vector2(1500, 500);
            Input.Touches = new[] { new Touch { fingerId = 0, phase = TouchPhase.Began, position = at } };
            try
            {
                while (!AttackManager.Instance.IsAimEnemy && !_or())
                {
                    if (System.DateTime.UtcNow > until) throw new System.TimeoutException();
                    PlayerLoopDriver.Frame(Host.FrameTime);
                    Vector3 to = CameraControlManager.Instance.MainCamTrans.InverseTransformPoint(CharacterStatus.Instance.Table[_rid].CharacterOper.RoleBodyPt.position);
                    Vector2 turn = new Vector2(Mathf.Atan2(to.x, to.z), Mathf.Atan2(to.y, new Vector2(to.x, to.z).magnitude)) * Mathf.Rad2Deg;
                    at += Vector2.ClampMagnitude(turn, 10);
                    Input.Touches = new[] { new Touch { fingerId = 0, phase = TouchPhase.Moved, position = at } };
                }
            }
            finally
            {
                Input.Touches = new Touch[0];
            }
        }

        [Fact]
        public void AFingerOnTheMoveStickWalksTheRoleOverTheGroundAndTheCameraFollowsAndTurnsWithADrag()
        {
            InLobby(p => { }, info =>
            {
                SinglePlayTests.Play(SinglePlayTests.ToChapter());
                Transform role = CharacterStatus.Instance.GetLocalPlayer().transform, view = CameraControlManager.Instance.MainCamTrans;
                Vector3 from = role.position;
                Finger(new Vector2(200, 200), Vector2.up * 100, () => Vector3.Distance(from, role.position) > 1);
                Assert.Equal(from.y, role.position.y, 3);
                // the camera stands behind the role as it goes, and a finger dragged across the screen's right half turns it
                LobbyWorld.RunUntil(() => Vector3.Distance(view.position, role.position) < 5);
                Vector3 facing = view.forward;
                Finger(new Vector2(1500, 500), Vector2.right * 160, () => Vector3.Angle(facing, view.forward) > 30);
            });
        }
    }
}
