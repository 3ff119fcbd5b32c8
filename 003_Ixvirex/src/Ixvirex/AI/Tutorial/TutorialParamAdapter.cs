/*
 * Writes values into named shared variables of one behavior tree, which the tree reads to decide
 * how the monster acts. Init sets the id, team 2, helper references, and 300 for both maximum and
 * current HP. ChangeBehavior sets the offensive flag and the move target for a group, and SetHP
 * keeps the current HP in step.
 */
using Ixvirex.AI.Bots;
using UnityEngine;
using BehaviorDesigner.Runtime;

namespace Ixvirex.AI.Tutorial
{

	/// <summary>
	/// 天書之森-訓練 仿殭屍 分屍AI
	/// </summary>
	public class TutorialParamAdapter : MonoBehaviour {

		const string RID = "RID";
		const string MY_TEAM = "MyTeam";
		const string PATH_FINDING = "PathFinding";
		const string ANIMATOR = "Animator";
		const string CURRENT_HP = "CurrentHP";
		const string 最大HP值 = "最大HP值";
		const string MY_MAIN_TRANS = "MyMainTrans";
		const string MY_LOOK_POINT = "MyLookPoint";
		const string IS_OFFENSIVE = "IsOffensive";
		const string TARGET_POSITION = "TargetPosition";
		const string IS_MOVE_TO_LOCATION = "IsMoveToLocation";


		[SerializeField]
		BehaviorTree m_Target;


		public BehaviorTree BehaviorSource { get { return m_Target; } }


		int mRID;
		public void Init(int _RID,TutorialMonsterCore _data, BotPathFinding _path, MonsterAnimator _animator)
		{
			mRID = _RID;

			SetValue(RID, _RID);
			SetValue(PATH_FINDING, _path);
			SetValue(ANIMATOR, _animator);
			SetValue(MY_TEAM, 2);
			SetValue(最大HP值, 300f);
			SetValue(CURRENT_HP, 300f);
			SetValue(MY_MAIN_TRANS, _data.MainTransform);
			SetValue(MY_LOOK_POINT, _data.LookPoint);
		}

		public void ChangeBehavior(int _groupIndex)
		{
			bool isOffensive = IsOffensive(_groupIndex);
			SetValue(IS_OFFENSIVE, isOffensive);

			// When this id respawns and moves for the group, the stage's moved target point is
			// sent. Otherwise only the move flag is cleared, and any earlier target stays in the
			// variable.
			if( TutorialData.IsRespawnAndMoveToLocation(_groupIndex, mRID) == true)
			{
				Vector3 targetPos = TutorialStageManager.Instance.GetMovedTargetPoint();

				SetValue(TARGET_POSITION, targetPos);
				SetValue(IS_MOVE_TO_LOCATION, true);
			}
			else
			{
				SetValue(IS_MOVE_TO_LOCATION, false);
			}
		}


		public void SetHP(float _hp)
		{
			SetValue(CURRENT_HP, _hp);
		}

		void SetValue<T>(string _name, T _value)
		{
			// The name must match a variable defined on the target tree.
			SharedVariable shared = m_Target.GetVariable(_name);

			shared.SetValue(_value);
		}

		bool IsOffensive(int _groupIndex)
		{
			// A group counts as offensive if it appears anywhere in
			// TutorialData.OffensiveAIGroups.
			for (int i = 0; i < TutorialData.OffensiveAIGroups.Length; i++)
			{
				if( TutorialData.OffensiveAIGroups[i] == _groupIndex)
				{
					return true;
				}
			}

			return false;
		}
	}
}
