/*
 * A spawned unit that picks a per-frame behavior object by SkillType, initializes it with itself
 * as the host, and forwards each Update to it. Two skill types map to each of the three behaviors.
 */
using UnityEngine;

namespace Ixvirex
{
	/// <summary>
	/// 生成後可自行控制的遊戲物件
	/// Syntax: 
	/// Cat Palace : CrouchWall 
	/// </summary>
    public class SkillExtension : SpawnUnit
    {
        ISkillEx skillex;

		public void InitData(int _user, string _effect, int _wpIndex, string _skillID, SkillType _skillType, int _skItemID)
		{
			switch (_skillType)
			{
                // 貓王陣,逃跑大法
                case SkillType.CrouchWall:
                case SkillType.Haki:
					skillex = new SkillEx_MoveAttack();
					break;

                // 毒霧,空間竊取
                case SkillType.PoisonGrenade:
                case SkillType.BlackHole:
					skillex = new SkillEx_AreaAttack();
					break;

                // 彩虹時刻,瀝血詛咒
                case SkillType.ArrowRain:
                case SkillType.HatredBlood:
					skillex = new SkillEx_RainAttack();
					break;

                // An unmatched type only logs an error. No behavior is created, so on a first call
                // Update then does nothing.
                default:
                    LoggerBase<Norvebex>.ErrorFormat("SkillExtension 找不到可以對應的SkillEx行為 : {0}", _skillType);
                    break;
            }

            if (skillex != null)
            {
                skillex.InitData(this, _user, _effect, _wpIndex, _skillID, _skillType, _skItemID);
            }
		}
 
        protected override void Update()
        {
            if (skillex == null) return;
            skillex.Update();
        }
    }
}
