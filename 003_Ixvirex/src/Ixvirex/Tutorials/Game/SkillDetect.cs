/*
 * Ends the tutorial step the first time the local player uses a skill of m_SkillType after enable,
 * listening to the skill event only while enabled.
 */
using UnityEngine;

namespace Ixvirex.Tutorials.Game
{
	public class SkillDetect : MonoBehaviour
	{
		[SerializeField]
		GameTutorialMain m_Main;
		[SerializeField]
		SkillType m_SkillType;

		bool mIsCompleted;


		void OnEnable()
		{
			mIsCompleted = false;
			SkillManager.Event_MeUseSkill += Event_PlayerUsedSkill;
		}

		void OnDisable()
		{
			SkillManager.Event_MeUseSkill -= Event_PlayerUsedSkill;
		}

		void Event_PlayerUsedSkill(SkillType _skillType)
		{
			if(m_SkillType == _skillType && !mIsCompleted)
			{
				mIsCompleted = true;
				m_Main.StepEnd();
			}
		}
	}
}
