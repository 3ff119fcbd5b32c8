/*
 * Drives one character's animator layers in response to skill, fire and throw requests, and to
 * messages raised when animator states start or end. Each request picks a state name by the
 * current rolePose and plays it through PlayState on a layer; the names used put Primary on 0,
 * UpperBody on 1, LowerBody on 2 and Secondary on 3. GetMsgRegistDict binds the message names that
 * AceAnimatorStateMgr attaches to its states onto handlers here. SetsStateMgr adds that manager to
 * the same GameObject. A shoot tree ending restarts itself while Attacking holds; otherwise it
 * moves to an aim tree, and the aim tree's end returns the layers to idle and default.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixvirex.Role
{
    public class AceAnimatorCtrl : AtkInOutAnimatorCtrl
    {
        /// <summary>
        /// Holds the aim tree last chosen in A_Attack_End; it is reset to empty before each choice,
        /// so a pose outside that switch leaves it empty.
        /// </summary>
        private string mAttackStateUpper;

        private string mAttackStateSecondary;

        //  射擊動作有進出場效果
        protected override void Skill(int[] _obj)
        {
            base.Skill(_obj);

            // _obj[0] picks the skill after base.Skill has run: 1 plays the pose's throw, 2 plays
            // nothing here, and 3 starts Secondary.Skill on layer 3; any other value adds nothing.
            // An empty array throws IndexOutOfRangeException here.
            int skillType = _obj[0];

            switch(skillType)
            {
                case 1:
                    Throw(_obj);
                    break;
                case 2:
                    break;
                case 3:
                    Skill();
                    break;
            }
        }

        /// <summary>
        /// When Secondary.Skill ends, the manager sends A_Secondary_Skill_End, and the handler
        /// registered for it puts layer 3 back on Secondary.Default.
        /// </summary>
        private void Skill()
        {
            PlayState("Secondary.Skill", 3, true, false);
        }

        protected override void Fire(int[] _obj)
        {
            base.Fire(_obj);

            // Every pose plays a shoot tree on layer 1; the four crouch and wall poses also hold
            // layer 0 on that pose's AttackIdle, while Stand leaves layer 0 as it is.
            switch(rolePose)
            {
                case RolePose.Stand:
                    PlayState("UpperBody.Attack.StandShootTree", 1, true, true);
                    break;
                case RolePose.CrouchL:
                    PlayState("UpperBody.Attack.CrouchLShootTree", 1, true, true);
                    PlayState("Primary.CrouchLeft.AttackIdle", 0, true, true);
                    break;
                case RolePose.CrouchR:
                    PlayState("UpperBody.Attack.CrouchLShootTree", 1, true, true);
                    PlayState("Primary.CrouchRight.AttackIdle", 0, true, true);
                    break;                
                case RolePose.AgainstL: 
                    PlayState("UpperBody.Attack.CrouchLShootTree", 1, true, true);
                    PlayState("Primary.WallLeft.AttackIdle", 0, true, true);
                    break;                
                case RolePose.AgainstR:
                    PlayState("UpperBody.Attack.CrouchLShootTree", 1, true, true);
                    PlayState("Primary.WallRight.AttackIdle", 0, true, true);
                    break;
            }
        }

        protected override void Throw(int[] _obj)
        {
            string state = string.Empty;
            
            // This does not call base.Throw. If rolePose is none of the five poses listed, state
            // stays empty and is still passed to PlayState.
            switch (rolePose)
            {
                case RolePose.Stand:
                    state = "UpperBody.Throw.Stand";
                    break;
                case RolePose.CrouchL:
                    state = "UpperBody.Throw.CrouchLeft";
                    break;
                case RolePose.CrouchR:
                    state = "UpperBody.Throw.CrouchRight";
                    break;
                case RolePose.AgainstL:
                    state = "UpperBody.Throw.WallLeft";
                    break;
                case RolePose.AgainstR:
                    state = "UpperBody.Throw.WallRight";
                    break;
            }
            // Throw plays on layer 1, which A_UpperThrowEnd resets when the throw ends.
            PlayState(state, 1, true, false);

        }

        protected override void SetsStateMgr()
        {
            // AddComponent creates a new manager component on each call; its start and end maps
            // produce the message names that GetMsgRegistDict registers below.
            stateMgr = this.gameObject.AddComponent<AceAnimatorStateMgr>();
        }

        //  可以給不同角色特別的事件處理
        protected override Dictionary<string, System.Action<object>> GetMsgRegistDict()
        {
            // Starts from the base dictionary, which already holds the attack-in and attack-out
            // handlers, so Dictionary.Add throws ArgumentException if any name below is already
            // registered there.
            var dict = base.GetMsgRegistDict();

            // All five throw-end messages share one handler, so every pose ends a throw the same
            // way.
            dict.Add("A_Throw_Stand_End", A_UpperThrowEnd);
            dict.Add("A_Throw_CrouchLeft_End", A_UpperThrowEnd);
            dict.Add("A_Throw_CrouchRight_End", A_UpperThrowEnd);
            dict.Add("A_Throw_WallLeft_End", A_UpperThrowEnd);
            dict.Add("A_Throw_WallRight_End", A_UpperThrowEnd);

            dict.Add("A_Attack_Start", A_Attack_Start);
            dict.Add("A_Attack_End", A_Attack_End);
            
            dict.Add("A_Secondary_Skill_End", (_o) => { PlayState("Secondary.Default", 3, true, true); });

            // A reload that finishes its animation calls CompleteReload with a null argument.
            dict.Add("A_Reload_End", (_o) => { CompleteReload(null); });

            dict.Add("A_Aim_End", A_Aim_End);

            dict.Add("A_AttackIn_End", A_AttackIn_End);

            return dict;
        }

        /// <summary>
        /// Runs when any aim tree ends. It puts actionState back to Idle and returns layer 0 to the
        /// idle of the four crouch and wall poses; Stand keeps its layer 0 state. Layers 1 to 3
        /// then go back to their defaults.
        /// </summary>
        private void A_Aim_End(object _o)
        {
            actionState = ActionState.Idle;

            switch (rolePose)
            {
                case RolePose.AgainstL:
                    PlayState("Primary.WallLeft.Idle", 0,true, true);
                    break;
                case RolePose.AgainstR:
                    PlayState("Primary.WallRight.Idle", 0, true, true);
                    break;
                case RolePose.CrouchL:
                    PlayState("Primary.CrouchLeft.Idle", 0, true, true);
                    break;
                case RolePose.CrouchR:
                    PlayState("Primary.CrouchRight.Idle", 0, true, true);
                    break;
            }
            
            PlayState("UpperBody.Default", 1, true, true);
            PlayState("LowerBody.Default", 2, true, true);
            PlayState("Secondary.Default", 3, true, true);
        }

        /// <summary>
        /// Only logs; the Param that the manager sends with the Stand shoot tree's start message is
        /// not read.
        /// </summary>
        private void A_Attack_Start(object _o)
        {
            Debug.Log("A_ATTACK_START");
        }

        /// <summary>
        /// Sent only when a wall AttackIn state ends, so the wall shoot tree starts on layer 1 just
        /// as the lean-out finishes; any other pose plays nothing.
        /// </summary>
        private void A_AttackIn_End(object _o)
        {
            switch (rolePose)
            {
                case RolePose.AgainstL:
                    PlayState("UpperBody.Attack.WallLShootTree", 1, true, false);
                    break;
                case RolePose.AgainstR:
                    PlayState("UpperBody.Attack.WallRShootTree", 1, true, false);
                    break;
            }
        }

        /// <summary>
        /// Sent when any of the five shoot trees ends. For example, in Stand with Attacking still
        /// true, StandShootTree plays again, so firing loops. With Attacking false, StandAimTree
        /// plays instead, and when it ends A_Aim_End resets the layers.
        /// </summary>
        private void A_Attack_End(object _o)
        {
            Debug.LogWarning("A_Attack_End");
            if (Attacking)
            {
                switch (rolePose)
                {
                    case RolePose.Stand:
                        PlayState("UpperBody.Attack.StandShootTree", 1, true, true);
                        break;
                    case RolePose.AgainstL:
                        PlayState("UpperBody.Attack.WallLShootTree", 1, true, true);
                        break;
                    case RolePose.AgainstR:
                        PlayState("UpperBody.Attack.WallRShootTree", 1, true, true);
                        break;
                    case RolePose.CrouchL:
                        PlayState("UpperBody.Attack.CrouchLShootTree", 1, true, true);
                        break;
                    case RolePose.CrouchR:
                        PlayState("UpperBody.Attack.CrouchRShootTree", 1, true, true);
                        break;
                }
            }
            else
            {
                mAttackStateUpper = string.Empty;

                switch (rolePose)
                {
                    case RolePose.Stand:
                        mAttackStateUpper = "UpperBody.Attack.StandAimTree";
                        PlayState(mAttackStateUpper, 1, true, true);
                        break;
                    case RolePose.CrouchL:
                        Debug.LogWarning("A_Attack_End");
                        mAttackStateUpper = "UpperBody.Attack.CrouchLAimTree";
                        PlayState(mAttackStateUpper, 1, true, false);
                        break;
                    case RolePose.CrouchR:

                        Debug.LogWarning("A_Attack_End");
                        mAttackStateUpper = "UpperBody.Attack.CrouchRAimTree";
                        PlayState(mAttackStateUpper, 1, true, false);
                        break;
                    case RolePose.AgainstL:
                        Debug.LogWarning("A_Attack_End");
                        mAttackStateUpper = "UpperBody.Attack.WallLAimTree";
                        PlayState(mAttackStateUpper, 1, true, false);
                        break;
                    case RolePose.AgainstR:
                        Debug.LogWarning("A_Attack_End");
                        mAttackStateUpper = "UpperBody.Attack.WallRAimTree";
                        PlayState(mAttackStateUpper, 1, true, false);
                        break;
                }
            }
        }

        /// <summary>
        /// The one handler for all five throw-end messages: actionState returns to Idle before the
        /// upper body is reset.
        /// </summary>
        private void A_UpperThrowEnd(object _obj)
        {
            actionState = ActionState.Idle;
            // Only layer 1, where Throw plays, is reset here.
            PlayState("UpperBody.Default", 1, true, false);
        }
    }
}
