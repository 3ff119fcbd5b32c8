/*
 * Turns each monster's skill table row into an IWeapon, producing a list of weapons per RID. Each
 * list holds one MonsterCommonSkill built from a WeaponData. That WeaponData copies damage,
 * timing, range, buff and effect names from the table and fills the remaining fields with fixed
 * values.
 */
using Ixvirex.AI.Monsters;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Ixvirex.AI.Monsters {

	public class MonsterSkillAdapter {
		public static Dictionary<int, List<IWeapon>> ConvertAllSkills(Dictionary<int, MonsterManager.GameMonsterData> _monsterDatas) {
			Dictionary<int, List<IWeapon>> skillList = new Dictionary<int, List<IWeapon>>();
			foreach(var item in _monsterDatas) {
				int id = item.Key;
				MonsterManager.GameMonsterData temp = item.Value;
				List<IWeapon> tempSkillDatas = new List<IWeapon>();
				//先載入單一技能
				tempSkillDatas.Add(CreateWeapon(temp.SkillTable));
				// Keys mirror the unique keys of _monsterDatas, so Add cannot collide.
				skillList.Add(id, tempSkillDatas);
			}
			return skillList;
		}

		private static IWeapon CreateWeapon(Data_Monster_Skill _table) {
			// Every 攻擊類型 value, 遠程 or not, produces a MonsterCommonSkill.
			switch(_table.攻擊類型) {
				case "遠程":
				default:
					return new MonsterCommonSkill(GetWeaponData(_table));
			}
		}

		/// <summary>
		/// Table times are in milliseconds and are turned into seconds by × 0.001, e.g. 1500 gives
		/// 1.5 s.
		/// </summary>
		private static WeaponData GetWeaponData(Data_Monster_Skill _table) {
			// Damage, CriticalMuti and ItemDamage all take 傷害值上限, and BaseRange and
			// DamageDecreasingRange both take 攻擊距離. Recoil, hold times and trajectory entries are
			// all zero, and BuffTime uses the same millisecond scaling as the timings.
			WeaponData data = new WeaponData {
				ID = _table.Id,
				Level = 1,
				WType = _table.攻擊類型,
				Property = PropertyType.None,
				PropertyDamage = 0f,
				Damage = _table.傷害值上限,
				CriticalRate = 0f,
				CriticalMuti = _table.傷害值上限,
				ItemDamage = _table.傷害值上限,

				FireCD = _table.攻擊頻率時間 * 0.001f,
				PreheatTime = _table.預熱時間 * 0.001f,
				ReloadTime = _table.填彈時間 * 0.001f,
				BulletCount = _table.子彈顆數,
				MoveRatio = 1f,

				HoldTime1 = 0f,
				HoldTime2 = 0f,
				HoldTime3 = 0f,

				BaseRange = _table.攻擊距離,
				DamageDecreasingRange = _table.攻擊距離,
				TrajectoryR1 = new float[4],

				R2Threshold = 0,
				TrajectoryR2 = new float[4],
				
				R3Threshold = 0,
				TrajectoryR3 = new float[4],
				TrajectoryReduceTime = 0f,

				RecoilMax = 0f,
				RecoilSpeed = 0f,
				RecoilKeepTime = 0f,
				RecoilRecoverSpeed = 0f,
				
				Buff = _table.Nbuff編號,
				BuffTime = _table.效果時間 * 0.001f,

				CapRadius = 0f,
				FireMoveSpeed = 3f,
				FireRotSpeedRatio = 1f,
				ShotBullets = 1,
				HitRadius = _table.爆炸範圍,
				IconName = string.Empty,
				Sight = SightType.None,
				FireEffectName = _table.發動特效,
				BulletEffectName = _table.實彈特效,
				HitEffectName = _table.擊中特效,
				ExplosionEffectName = _table.爆炸特效,
				FireSoundName = _table.使用音效,
				LoopSoundName = string.Empty,
				HoldSoundName = string.Empty,
				HoldFireSoundName = string.Empty,
				ReloadSoundName = string.Empty,
			};
			return data;
		}
	}
}
