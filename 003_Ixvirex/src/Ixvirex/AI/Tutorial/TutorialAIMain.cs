/*
 * Drives one tutorial AI object. Init wires its data, behavior tree parameters, pathfinding and
 * animator, then hides the object. Launch respawns the data, activates the object and enables the
 * tree; Shutdown disables the tree and hides the object. The HP, respawn and death events are
 * static and shared by all monsters, so each handler first compares the event's id with its own
 * and ignores the others. A death clears that id's buffs and shuts the AI down, and OnDestroy
 * unsubscribes and destroys the data.
 */
using BehaviorDesigner.Runtime;
using Ixvirex.AI.Bots;
using UnityEngine;

namespace Ixvirex.AI.Tutorial
{
    public class TutorialAIMain : MonoBehaviour {



        [SerializeField]
        MonsterAnimator m_Animator;

        [SerializeField]
        BotPathFinding m_Path;




        TutorialMonsterCore mData;

        BehaviorTree mTree;

        TutorialParamAdapter mParams;
        public MonsterAnimator Animator{ get { return m_Animator; } }
        private void Awake()
        {
            // This runs on every Awake and turns off collisions between the enemy and block-body
            // layers globally, not only for this object.
            Physics.IgnoreLayerCollision(LayerManager.EnemyLayerValue, LayerManager.BlockBodyLayerValue);
        }



        private void OnDestroy()
        {
            TutorialMonsterCore.Event_ChangeHP -= Event_HPChanged;
            TutorialMonsterCore.Event_Respawn -= Event_Respawn;
            TutorialMonsterCore.Event_Death -= Event_Death;

            // This assumes Init has run, since mData is only assigned there.
            mData.Destroy();
        }


        public void Init(TutorialMonsterCore _data,BehaviorTree _tree, TutorialParamAdapter _params)
        {

            TutorialMonsterCore.Event_ChangeHP += Event_HPChanged;
            TutorialMonsterCore.Event_Respawn += Event_Respawn;
            TutorialMonsterCore.Event_Death += Event_Death;

            mData = _data;
            mTree = _tree;
            mParams = _params;

            mParams.Init(_data.Rid, _data, m_Path, Animator);

            m_Path.Init(_data.Rid);
            m_Animator.SetAnimator(_data.Animator);

            gameObject.SetActive(false);
        }


        public void SetLocation(Vector3 _pos, Quaternion _rot)
        {
            // The same position is passed as both respawn arguments, together with the rotation as
            // Euler angles.
            mData.SetRespawnPosition(_pos, _pos, _rot.eulerAngles);

            transform.position = _pos;
            transform.rotation = _rot;
        }


        public void ChangeBehavior(int _groupIndex)
        {
            mParams.ChangeBehavior( _groupIndex);
        }

        public void Launch()
        {
            mData.Respawn();
            gameObject.SetActive(true);
            mTree.EnableBehavior();
        }

        public void Shutdown()
        {
            mTree.DisableBehavior();
            gameObject.SetActive(false);
        }


        void Event_HPChanged(int _rid,float _damage, float _currentHP)
        {
            // Every monster receives every HP change, so this id check keeps one AI from copying
            // another's HP.
            if( mData.Rid != _rid)
            {
                return;
            }

            mParams.SetHP(_currentHP);
        }


        void Event_Respawn(int _rid)
        {
            if (mData.Rid != _rid)
            {
                return;
            }

            mParams.SetHP(mData.CurrentHP);
        }

        void Event_Death(int _rid)
        {
            if (mData.Rid != _rid)
            {
                return;
            }

            BuffManager.Instance.ClearPlayerAllBuff(_rid);

            Shutdown();
        }

    }
}
