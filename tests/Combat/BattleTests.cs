/*
 * Drives one match's combat code in a room of a given mode. Battle builds the statics each fact
 * relies on: a fresh CharacterStatus with players, a GameLogic with items and diamonds, and item
 * and ballistic rows for a rifle. Weapons come from WeaponExtra through AttackManager, damage
 * flows through GetWeaponDamage or CalculateAllSourceDamage and ClientHitResult into
 * CharacterStatus, buffs apply their command on Begin and undo it on End, and cooldowns advance
 * through PlayerLoopDriver frames. Every class shares the Battle collection, so xUnit never runs
 * two of these facts at once over the same statics.
 */
using System.Collections.Generic;
using Ixvirex;
using Ixvirex.Buff;
using UnityEngine;
using Xunit;

namespace Ixvirex.Tests.Combat
{
    /// <summary>A single-play room with a CharacterStatus holding the players the tests hit.</summary>
    internal static class Battle
    {
        /// <summary>
        /// Points the room at the given mode with Rid 1 and destroys any CharacterStatus left by an
        /// earlier fact, so only one exists at a time.
        /// </summary>
        public static CharacterStatus Status(GameMode _mode = GameMode.Single)
        {
            ClientData.Instance.GameRoom = new RoomData { GameMode = _mode, Rid = 1 };
            var old = Object.FindObjectOfType<CharacterStatus>();
            if (old != null)
                Object.DestroyImmediate(old.gameObject);
            return new GameObject("status").AddComponent<CharacterStatus>();
        }

        public static CharacterStatus.PlayerStatus AddPlayer(CharacterStatus _status, int _rid, float _hp)
        {
            var player = CharacterStatus.CreatePlayerStatus();
            player.PlayerID = _rid;
            player.SetMaxEnergy(CharacterStatus.PlayerStatus.EnergyType.HP, _hp);
            player.SetCurEnergy(CharacterStatus.PlayerStatus.EnergyType.HP, _hp);
            // The player is stored under its rid, replacing any earlier entry with that rid.
            _status.Table[_rid] = player;
            return player;
        }

        /// <summary>The game logic of a match; its quick-respawn offer reads the backpack, diamonds and price.</summary>
        public static GameLogic Logic(int _respawnItems, int _diamonds, int _price)
        {
            // The quick-respawn price is the 總價 of the Pay_Ui row keyed 立即復活; the respawn fact
            // reads its diamond cost from it.
            Data.Pay_Ui["立即復活"] = new Data_Pay_Ui { Id = "立即復活", 總價 = _price };
            var user = new UserDataUnit();
            user.AddDiamond(_diamonds);
            // The private mUserData field is swapped by reflection, so ClientData holds this user
            // and its diamonds.
            typeof(ClientData).GetField("mUserData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(ClientData.Instance, user);
            // The backpack is cleared first, so only the quick-respawn stack added below, if any,
            // counts.
            ClientData.Instance.Backpack.Clear();
            if (_respawnItems > 0)
                ClientData.Instance.Backpack["bp1"] = new NormalItem(new List<object> { 0 }, new Dictionary<string, object> { { "item_id", Game.QuickRespawn.ITEM_ID }, { "item_num", _respawnItems } });
            // Any GameLogic from an earlier fact is destroyed, so the one made here is the only
            // one.
            if (GameLogic.Instance != null)
                Object.DestroyImmediate(GameLogic.Instance.gameObject);
            return new GameObject("logic").AddComponent<GameLogic>();
        }

        public static Data_Item Rifle(string _id)
        {
            // Base stats the weapon facts trace: attack 40, crit 0.1 with a 1.5 multiplier, 射速 500
            // and 裝填速度 2000 in milliseconds, a clip of 30, and a range of 20 with a decay distance
            // of 10.
            var row = new Data_Item
            {
                Id = _id, 物品類型 = "雙槍", 攻擊力 = 40f, 爆擊 = 0.1f, 爆擊傷害倍率 = 1.5f, 射速 = 500f, 裝填速度 = 2000f,
                預熱時間 = 100f, 彈匣容量 = 30, 射程 = 20f, 傷害衰減距離 = 10f, 同時擊發彈數 = 1, 武器操作模組 = (int)WeaponControlType.ButtonFire,
                彈道 = "B1",
            };
            // Ballistic B1 supplies the R3 angles 9, -9, 4 and 1, the R3 threshold of 6 rounds,
            // and a 冷卻時間 of 500 ms.
            Data.Ballistic["B1"] = new Data_Ballistic { Id = "B1", R1需求發數 = 1, R3需求發數 = 6, R3水平最大角 = 9, R3水平最小角 = -9, R3垂直最大角 = 4, R3垂直最小角 = 1, 冷卻時間 = 500 };
            Data.Item[_id] = row;
            return row;
        }
    }

    [Collection("Battle")]
    public class WeaponDataTests
    {
        [Fact]
        public void AWeaponIsBuiltFromItsItemRowWithTheCopysUpgrades()
        {
            // Upgrades on this copy: 5 more damage, 100 off the fire interval and 2 more rounds.
            var extra = new WeaponExtra { ItemID = "W1", Level = 3, ExDamage = 5f, ExFireRate = 100f, ExClip = 2 };
            Battle.Rifle("W1");
            IWeapon weapon = AttackManager.CreateWeapon(extra);

            Assert.IsType<Gun_Dual>(weapon);
            WeaponData data = weapon.WData;
            // Damage is 40 + 5 = 45. 射速 500 less the extra 100 gives 400 ms, a FireCD of 0.4 s.
            // 裝填速度 2000 ms becomes a 2 s reload, and the clip holds 30 + 2 = 32 rounds.
            Assert.Equal(45f, data.Damage);
            Assert.Equal(0.4f, data.FireCD, 3);
            Assert.Equal(2f, data.ReloadTime, 3);
            Assert.Equal(32, data.BulletCount);
            // The R3 angles come out in the ballistic row's field order 9, -9, 4, 1, and 冷卻時間 500
            // ms becomes the 0.5 s reduce time.
            Assert.Equal(new float[] { 9, -9, 4, 1 }, data.TrajectoryR3);
            Assert.Equal(6, data.R3Threshold);
            Assert.Equal(0.5f, data.TrajectoryReduceTime, 3);
            // A new gun starts with a full magazine of the upgraded 32 rounds.
            Assert.Equal(32, ((IGun)weapon).RemainBullet);
            // An item id that Data.Item lacks gives no weapon.
            Assert.Null(AttackManager.CreateWeapon(new WeaponExtra { ItemID = "none" }));
        }
    }

    [Collection("Battle")]
    public class DamageTests
    {
        [Fact]
        public void AHitTakesTheWeaponDamageLessDefenceAndACriticalMultipliesIt()
        {
            var status = Battle.Status();
            Battle.AddPlayer(status, 1, 100f);
            Battle.AddPlayer(status, 2, 100f);
            Battle.AddPlayer(status, 3, 100f);
            Battle.Rifle("W1");
            var gun = AttackManager.CreateWeapon(new WeaponExtra { ItemID = "W1" });
            // Player 3 gets a defence adjustment of 0.25; player 2 gets none.
            status.AddDefenceAdjusting(3, 0.25f);

            float[] damage = AttackManager.GetWeaponDamage(1, gun, true, 25f);
            Assert.Equal(-20f, damage[0], 3);   // 5 past the range of 20 over a decay of 10 halves it
            // The second entry is the critical value: the halved 20 times the 1.5 critical
            // multiplier is 30.
            Assert.Equal(-30f, damage[1], 3);

            // Hits are listed per player with their hit type; the distance of 0 passed below keeps
            // the full 40 damage.
            var hits = new csHitCollection();
            hits.Players.Add(new csSingleHitResult(2) { DamageType = emHitType.Critical });
            hits.Players.Add(new csSingleHitResult(3) { DamageType = emHitType.Normal });
            var attack = new GameObject("attack").AddComponent<AttackManager>();
            // The computed damages are written back into hits by ref, and ClientHitResult then
            // applies them.
            attack.CalculateAllSourceDamage(1, gun, "W1", DamageSource.Weapon, false, 0f, ref hits);
            attack.ClientHitResult(1, "W1", hits, Vector3.zero, Vector3.forward, Vector3.zero);

            // The critical hit on player 2 takes 40 * 1.5 = 60 off 100, leaving 40; the normal hit
            // on player 3 loses a quarter of 40 to defence, so 30 off leaves 70.
            Assert.Equal(40f, status.Table[2].GetCurEnergy(CharacterStatus.PlayerStatus.EnergyType.HP), 3);
            Assert.Equal(70f, status.Table[3].GetCurEnergy(CharacterStatus.PlayerStatus.EnergyType.HP), 3);
            Object.DestroyImmediate(attack.gameObject);
        }

        [Fact]
        public void EveryShotSpendsARoundAndAnEmptyMagazineReloadsInItsTime()
        {
            var status = Battle.Status();
            Battle.AddPlayer(status, 1, 100f);
            // A two-round clip means the second shot empties the magazine.
            Battle.Rifle("W2").彈匣容量 = 2;
            ClientData.Instance.GameRoom.RoleInfo[1] = new GameRoleData { WeaponList = new List<WeaponExtra> { new WeaponExtra { ItemID = "W2" } } };
            var attack = new GameObject("attack").AddComponent<AttackManager>();
            int shots = 0;
            // The handler adds the shooter's rid, 1, so the total equals the number of shots.
            System.Action<int> onShoot = rid => shots += rid;
            AttackManager.Event_SomebodyShoot += onShoot;

            // The weapon is built from the list in RoleInfo[1].
            var gun = (IGun)attack.GetPlayerWeapon(1);
            attack.PlayerShoot(1, Vector3.zero, Vector3.forward, 0, 0);
            Assert.Equal(1, gun.RemainBullet);
            attack.PlayerShoot(1, Vector3.zero, Vector3.forward, 0, 0);
            Assert.Equal(2, shots);
            // Emptying the clip starts a reload at once, and the gun cannot fire while it runs.
            Assert.True(gun.IsReloading);
            Assert.False(gun.CanFire);

            // Ten frames of 0.3 s make 3 s, past the 2 s reload.
            for (int i = 0; i < 10; i++)
                PlayerLoopDriver.Frame(0.3f);
            Assert.False(gun.IsReloading);
            Assert.Equal(2, gun.RemainBullet);
            AttackManager.Event_SomebodyShoot -= onShoot;
            Object.DestroyImmediate(attack.gameObject);
        }

        [Fact]
        public void TheFireButtonTakesThePoseThenShootsUntilReleased()
        {
            var status = Battle.Status();
            // Player 0 gets a RoleController as its Frame.
            var me = Battle.AddPlayer(status, 0, 100f);
            me.Frame = new GameObject("me").AddComponent<RoleController>();
            Battle.Rifle("W3");
            ClientData.Instance.GameRoom.RoleInfo[0] = new GameRoleData { WeaponList = new List<WeaponExtra> { new WeaponExtra { ItemID = "W3" } } };
            var attack = new GameObject("attack").AddComponent<AttackManager>();
            int poses = 0, stops = 0, shots = 0;
            System.Action onPose = () => poses++, onStop = () => stops++;
            System.Action<int> onShoot = rid => shots++;
            AttackManager.Event_PlayerReadyAttackPose += onPose;
            AttackManager.Event_PlayerStopAttackPose += onStop;
            AttackManager.Event_SomebodyShoot += onShoot;

            // After one frame, AttackManager holds the weapon listed for player 0 in RoleInfo.
            PlayerLoopDriver.Frame(0.1f);
            Assert.IsType<Gun_Dual>(attack.Weapon);
            // ButtonFire asks for the pose, and the ready event is counted after the next frame.
            attack.ButtonFire();
            PlayerLoopDriver.Frame(0.1f);
            Assert.Equal(1, poses);
            attack.FirePoseReady(true);
            Assert.Equal(1, shots);
            // The shot spends one of the 30 rounds.
            Assert.Equal(29, ((IGun)attack.Weapon).RemainBullet);
            attack.ButtonStopFire();
            PlayerLoopDriver.Frame(0.1f);
            Assert.Equal(0, stops);     // the pose holds until the gun could fire again (0.5 s)
            // Five more frames make 0.6 s since the shot, past the rifle's 0.5 s between shots, so
            // the pose ends once and the manager returns to Idle.
            for (int i = 0; i < 5; i++)
                PlayerLoopDriver.Frame(0.1f);
            Assert.Equal(1, stops);
            Assert.Equal(AttackManager.AttackStatus.Idle, attack.AttackState);

            // Static events outlive the fact, so every handler is removed before the objects are
            // destroyed.
            AttackManager.Event_PlayerReadyAttackPose -= onPose;
            AttackManager.Event_PlayerStopAttackPose -= onStop;
            AttackManager.Event_SomebodyShoot -= onShoot;
            Object.DestroyImmediate(attack.gameObject);
            Object.DestroyImmediate(me.Frame.gameObject);
        }

        [Fact]
        public void TheServersHitResultSetsWhatIsLeftAndIsOfferedOnlyToItsOwnKindOfTarget()
        {
            // Occupy mode, with only player 2 in the table.
            var status = Battle.Status(GameMode.Occupy);
            Battle.AddPlayer(status, 2, 100f);
            var attack = new GameObject("attack").AddComponent<AttackManager>();
            var hits = new List<int>();
            System.Action<int, int, string, emHitType> onHit = (shooter, victim, id, type) => hits.Add(victim);
            AttackManager.Event_SomebodyHit += onHit;
            Transform trans = null;

            // The server's result carries both the change of -35 and the 65 that is left; starting
            // from 100 either gives 65, so this checks only the outcome.
            Assert.True(attack.DealWithPlayerHit(1, 2, "W1", -35f, 65f, Vector3.zero, Vector3.forward, Vector3.zero, emHitType.HeadShot, ref trans, false));
            Assert.Equal(65f, status.Table[2].GetCurEnergy(CharacterStatus.PlayerStatus.EnergyType.HP), 3);
            // Victim 9 has no entry, and the call returns false.
            Assert.False(attack.DealWithPlayerHit(1, 9, "W1", -35f, 65f, Vector3.zero, Vector3.forward, Vector3.zero, emHitType.Normal, ref trans, false));
            // A player id passed to DealWithSkillItemHit returns false, because that method
            // handles a different kind of target.
            Assert.False(attack.DealWithSkillItemHit(1, 2, "W1", -35f, 65f, Vector3.zero, Vector3.forward, Vector3.zero, emHitType.Normal, ref trans, false));
            // Event_SomebodyHit fired only for the accepted hit.
            Assert.Equal(new[] { 2 }, hits);

            AttackManager.Event_SomebodyHit -= onHit;
            Object.DestroyImmediate(attack.gameObject);
        }
    }

    [Collection("Battle")]
    public class BuffCommandTests
    {
        private static BuffEffectUnit Unit(string _buffID, BuffCommandFactory.BuffCmd _cmd, int _p1, int _p2 = 0)
        {
            // Only command 1 is set, so each fact exercises exactly one command; commands 2 to 4
            // hold int.MinValue.
            Data.Buff[_buffID] = new Data_Buff { Id = _buffID, 指令1編號 = (int)_cmd, 指令1變數1 = _p1, 指令1變數2 = _p2, 指令2編號 = int.MinValue, 指令3編號 = int.MinValue, 指令4編號 = int.MinValue };
            var unit = new GameObject(_buffID).AddComponent<BuffEffectUnit>();
            // Player 2 owns the buff and player 1 sent it, both set before Initial reads the row.
            unit.Owner = 2;
            unit.Sender = 1;
            unit.Initial(_buffID);
            return unit;
        }

        [Fact]
        public void DefenceRaisesTheOwnersDefenceUntilTheBuffEnds()
        {
            var status = Battle.Status();
            Battle.AddPlayer(status, 2, 100f);
            var unit = Unit("DEF", BuffCommandFactory.BuffCmd.Defence, 25);
            unit.Begin();
            // The 25 is taken as a percent on top of a base of 1, giving 1.25, and End(null)
            // brings it back to 1.
            Assert.Equal(1.25f, status.GetDefenceAdjusting(2), 3);
            unit.End(null);
            Assert.Equal(1f, status.GetDefenceAdjusting(2), 3);
        }

        [Fact]
        public void NerfBlindsAndConfusesTheOwner()
        {
            var status = Battle.Status();
            Battle.AddPlayer(status, 2, 100f);
            var unit = Unit("NRF", BuffCommandFactory.BuffCmd.Nerf, 1, 1);
            unit.Begin();
            Assert.True(status.HasBuff(2, BuffStatus.Blind) && status.HasBuff(2, BuffStatus.Confuse));
            unit.End(null);
            Assert.False(status.HasBuff(2, BuffStatus.Blind) || status.HasBuff(2, BuffStatus.Confuse));
        }

        [Fact]
        public void RegenerationHealsAndDamageOverTimeHurtsEachTick()
        {
            var status = Battle.Status();
            // A GameLogic with no items, no diamonds and a price of 10 exists for this fact and is
            // destroyed at its end.
            Battle.Logic(0, 0, 10);
            var owner = Battle.AddPlayer(status, 2, 100f);
            Battle.AddPlayer(status, 1, 100f);
            owner.SetCurEnergy(CharacterStatus.PlayerStatus.EnergyType.HP, 50f);
            // The room's own rid is set to the owner, 2.
            ClientData.Instance.GameRoom.Rid = 2;

            var regen = Unit("REG", BuffCommandFactory.BuffCmd.RegenerateHP, 10, 10);
            regen.Begin();
            // Begin applies the first heal at once: 50 + 10 = 60.
            Assert.Equal(60f, owner.GetCurEnergy(CharacterStatus.PlayerStatus.EnergyType.HP), 3);

            Battle.Rifle("W1");
            // Player 1, the sender, gets rifle W1 through RoleInfo, and an AttackManager exists,
            // because the damage buff is measured from the sender's weapon.
            ClientData.Instance.GameRoom.RoleInfo[1] = new GameRoleData { WeaponList = new List<WeaponExtra> { new WeaponExtra { ItemID = "W1" } } };
            var attack = new GameObject("attack").AddComponent<AttackManager>();
            var dot = Unit("DOT", BuffCommandFactory.BuffCmd.Damage, 50, 0);   // half the sender's weapon damage of 40
            dot.Begin();
            // 50% of 40 is 20, taken off 60 at Begin, leaving 40.
            Assert.Equal(40f, owner.GetCurEnergy(CharacterStatus.PlayerStatus.EnergyType.HP), 3);
            Object.DestroyImmediate(attack.gameObject);
            Object.DestroyImmediate(GameLogic.Instance.gameObject);
        }

        [Fact]
        public void ProhibitForbidsShootingWhileItLasts()
        {
            var status = Battle.Status();
            Battle.AddPlayer(status, 2, 100f);
            var unit = Unit("PRO", BuffCommandFactory.BuffCmd.Prohibit, 1);
            unit.Begin();
            Assert.True(status.HasBuff(2, BuffStatus.ProhibitShoot));
            unit.End(null);
            Assert.False(status.HasBuff(2, BuffStatus.ProhibitShoot));
        }
    }

    [Collection("Battle")]
    public class QuickRespawnTests
    {
        [Fact]
        public void QuickRespawnSpendsTheItemsFirstThenDiamonds()
        {
            Battle.Status();
            var respawn = Battle.Logic(1, 25, 10).RespawnHandler;
            // The type is 0 while a respawn item is in the backpack.
            Assert.Equal(0, respawn.GetUsedType());
            // The first use takes the one item; after it the type is 1, diamonds, and 25 covers
            // the price of 10.
            respawn.Use();
            Assert.Equal(1, respawn.UsedItemCount);
            Assert.Equal(1, respawn.GetUsedType());
            Assert.True(respawn.HasEnoughDiamonds);
            // Two diamond uses cost 2 * 10 = 20, leaving 25 - 20 = 5, which is short of another
            // 10.
            respawn.Use();
            respawn.Use();
            Assert.Equal(5, respawn.RemainDiamond);
            Assert.Equal(20, respawn.DiamondCost);
            Assert.False(respawn.HasEnoughDiamonds);
            // One item use and two diamond uses make 3 in all.
            Assert.Equal(3, respawn.TotalUsedCount);
            Object.DestroyImmediate(GameLogic.Instance.gameObject);
        }
    }

    [Collection("Battle")]
    public class LogicFactoryTests
    {
        [Theory]
        [InlineData(GameMode.Assault, typeof(MultiPlay))]
        [InlineData(GameMode.DoA, typeof(MultiPlay))]
        [InlineData(GameMode.Occupy, typeof(OccupyMode))]
        [InlineData(GameMode.Escort, typeof(EscortMode))]
        [InlineData(GameMode.DeathMatch, typeof(DeathMatchMode))]
        [InlineData(GameMode.Alliance, typeof(MockModeLogic))]
        public void EachModeGetsItsOwnLogic(GameMode _mode, System.Type _logic)
        {
            // Battle.Status sets the room to the mode before the factory runs.
            Battle.Status(_mode);
            var parent = new GameObject("modes").transform;
            // Alliance maps to MockModeLogic; every logic is a component placed under parent.
            IModeLogic logic = LogicFactory.CreateByMode(_mode, parent);
            Assert.IsType(_logic, logic);
            Assert.Same(parent, ((Component)logic).transform.parent);
            Object.DestroyImmediate(parent.gameObject);
        }
    }

    [Collection("Battle")]
    public class SkillTests
    {
        [Fact]
        public void ASkillIsUsedOnceThenWaitsOutItsCooldown()
        {
            var status = Battle.Status();
            var me = Battle.AddPlayer(status, 0, 100f);
            me.Frame = new GameObject("me").AddComponent<RoleController>();
            // BuffManager shares the SkillManager's object.
            var skills = new GameObject("skills").AddComponent<SkillManager>();
            skills.gameObject.AddComponent<BuffManager>();
            var used = new List<SkillType>();
            System.Action<SkillType> onUse = t => used.Add(t);
            SkillManager.Event_MeUseSkill += onUse;

            // The cooldown is CDTime, 2 s.
            var skill = new Skill_FastShootBuff(new SkillData { SType = SkillType.FastShootBuff, CDTime = 2f });
            Assert.True(skill.CanUseSkill());
            // The first trigger raises Event_MeUseSkill and starts the cooldown, so the second
            // trigger is ignored.
            skill.TriggerSkill();
            Assert.Equal(new[] { SkillType.FastShootBuff }, used);
            Assert.False(skill.CanUseSkill());
            skill.TriggerSkill();
            Assert.Single(used);

            // 21 frames of 0.1 s make 2.1 s, just past the 2 s cooldown; UpdateSkill is called
            // after each frame to advance it.
            for (int i = 0; i < 21; i++)
            {
                PlayerLoopDriver.Frame(0.1f);
                skill.UpdateSkill();
            }
            Assert.True(skill.CanUseSkill());
            SkillManager.Event_MeUseSkill -= onUse;
            // ReleaseSkill runs before the manager objects are destroyed.
            skill.ReleaseSkill();
            Object.DestroyImmediate(skills.gameObject);
            Object.DestroyImmediate(me.Frame.gameObject);
        }
    }
}
