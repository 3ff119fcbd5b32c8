/*
 * Declares one method that performs a skill effect from a UseSkillData.
 */
namespace Ixvirex{
	public interface ISkillEffect{
		void PerformSkillEffect( UseSkillData _data  );
	}
}
