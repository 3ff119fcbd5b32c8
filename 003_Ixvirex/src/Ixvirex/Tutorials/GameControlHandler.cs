/*
 * A tutorial control stage that, when enabled, can make the local player turn to face an AI
 * respawn point before movement is handed back. For LimitedAngles, LeftOnly and RightOnly
 * rotation, it freezes movement, sets the camera mode, and waits until the player faces the point;
 * then it frees the camera, or keeps it frozen for ForwardOnly. For Free and Freeze rotation it
 * only sets the camera, and waits for facing only when m_RotateTip is on. While waiting, left and
 * right animator flags hint the turn direction. Both branches end by clearing those flags, setting
 * the joystick tip and applying m_MoveType, all through TutorialEventDispatcher.
 */
using System.Collections;
using UnityEngine;

namespace Ixvirex.Tutorials
{
    public class GameControlHandler : MonoBehaviour
    {
        public enum MoveType
        {
            Free,
            Freeze,
            ForwardOnly,
        }

        public enum RotateType
        {
            Free,
            Freeze,
            LimitedAngles,
            LeftOnly,
            RightOnly,
        }

        const string MOVE_LEFT_BOOL = "MoveLeft";
        const string MOVE_RIGHT_BOOL = "MoveRight";

        [SerializeField]
        Animator m_Animator;
        [SerializeField]
        MoveType m_MoveType;
        [SerializeField]
        RotateType m_RotateType;
        /// <summary>
        /// Read only by AngleDetecting, which runs for the three restricted rotation types or when
        /// m_RotateTip is set.
        /// </summary>
        [Tooltip("只有限制轉動角度才有作用")]
        [SerializeField]
        int m_LookAtRespawnIndex;
        /// <summary>
        /// Measured in degrees. The wait ends once the angle between the player's forward and the
        /// target direction is at or below this value. With the default of 10, an angle of 8 ends
        /// the wait and 12 does not.
        /// </summary>
        [Tooltip("只有限制轉動角度才有作用")]
        [SerializeField]
        float m_StoppedMinAngle = 10f;

        /// <summary>
        /// Decides whether Detecting opens or closes the joystick tip at its end.
        /// </summary>
        [SerializeField]
        bool m_Joystick;
        /// <summary>
        /// Makes AngleDetecting refresh the turn hint every frame. It also makes Free and Freeze
        /// rotation wait for the player to face the target.
        /// </summary>
        [SerializeField]
        bool m_RotateTip;

        JoyStick mJoystick;
        Transform mMainTrans;

        void Awake()
        {
            mJoystick = FindObjectOfType<JoyStick>();
        }

        void OnEnable()
        {
            // The local player's transform is looked up on each enable, and it is the one
            // AngleDetecting measures.
            var info = MonoSingletonBase<CharacterStatus>.Instance.Table[MonoSingletonBase<CharacterStatus>.Instance.MinePlayerID];
            mMainTrans = info.TargetGameObj().transform;

            StartCoroutine(Detecting());
        }

        /// <summary>
        /// Clears the turn hints so they do not stay set if the object goes away in the middle of a
        /// wait.
        /// </summary>
        void OnDisable()
        {
            m_Animator.SetBool(MOVE_LEFT_BOOL, false);
            m_Animator.SetBool(MOVE_RIGHT_BOOL, false);
        }

        IEnumerator Detecting()
        {
            if (m_RotateType == RotateType.LimitedAngles
                || m_RotateType == RotateType.LeftOnly
                || m_RotateType == RotateType.RightOnly)
            {
                // For ForwardOnly, the joystick tip is closed during the facing wait.
                if (m_MoveType == MoveType.ForwardOnly)
                {
                    mJoystick.CloseTip();
                }
                ChangeMoveType(MoveType.Freeze);
                ChangeCameraType(m_RotateType);

                // Movement stays frozen until the player faces the target.
                yield return StartCoroutine(AngleDetecting());

                // ForwardOnly keeps the camera fixed after the wait, and every other move type
                // gets free rotation.
                if (m_MoveType == MoveType.ForwardOnly)
                {
                    ChangeCameraType(RotateType.Freeze);
                }
                else
                {
                    ChangeCameraType(RotateType.Free);
                }
            }
            else
            {
                ChangeCameraType(m_RotateType);
                if (m_RotateTip)
                {
                    yield return StartCoroutine(AngleDetecting());
                }
            }

            // Both branches reach this point, whether or not a wait happened.
            m_Animator.SetBool(MOVE_LEFT_BOOL, false);
            m_Animator.SetBool(MOVE_RIGHT_BOOL, false);
            if (m_Joystick)
            {
                mJoystick.OpenTip();
            }
            else
            {
                mJoystick.CloseTip();
            }
            // Movement is applied last, so the Freeze set above stays in force for the whole wait.
            ChangeMoveType(m_MoveType);
        }

        IEnumerator AngleDetecting()
        {
            // The target direction is flattened to the player's height, so only turning about the
            // vertical axis counts. It is computed once, while the player's forward is read again
            // each frame.
            var respawn = TutorialStageManager.Instance.GetAIRespawnPoint(m_LookAtRespawnIndex);
            Vector3 respawnPos = respawn.position;
            respawnPos.y = mMainTrans.position.y;
            Vector3 dir = respawnPos - mMainTrans.position;
            // Unity's axes are left-handed. Forward (0,0,1) crossed with a target on the right,
            // (1,0,0), gives (0,1,0), so a positive y means turn right. A y of zero, with the
            // target straight ahead or behind, counts as left.
            bool isRight = Vector3.Cross(mMainTrans.forward, dir).y > 0;
            m_Animator.SetBool(MOVE_LEFT_BOOL, !isRight);
            m_Animator.SetBool(MOVE_RIGHT_BOOL, isRight);

            while (true)
            {
                // Vector3.Angle is unsigned, from 0 to 180, so overshooting the target on either
                // side still ends the loop once the angle is within the limit.
                float angle = Vector3.Angle(mMainTrans.forward, dir);
                if (angle <= m_StoppedMinAngle)
                {
                    break;
                }
                else
                {
                    yield return null;
                    // Without m_RotateTip, the hint set before the loop stays fixed even if the
                    // player turns past the target.
                    if (m_RotateTip)
                    {
                        isRight = Vector3.Cross(mMainTrans.forward, dir).y > 0;
                        m_Animator.SetBool(MOVE_LEFT_BOOL, !isRight);
                        m_Animator.SetBool(MOVE_RIGHT_BOOL, isRight);
                    }
                }
            }
        }

        /// <summary>
        /// Each move type maps to one ability, and a value outside the three cases changes nothing.
        /// </summary>
        void ChangeMoveType(MoveType _type)
        {
            switch (_type)
            {
                case MoveType.Free:
                    TutorialEventDispatcher.ChangeAbility(AbilityFactory.AbilityType.Base);
                    break;
                case MoveType.Freeze:
                    TutorialEventDispatcher.ChangeAbility(AbilityFactory.AbilityType.FreezeMovement);
                    break;
                case MoveType.ForwardOnly:
                    TutorialEventDispatcher.ChangeAbility(AbilityFactory.AbilityType.ForwardOnly);
                    break;
            }
        }

        /// <summary>
        /// LimitedAngles gets the same free camera as Free; its only difference is the facing wait
        /// in Detecting. LeftOnly and RightOnly also switch to a one-way rotation ability.
        /// </summary>
        void ChangeCameraType(RotateType _type)
        {
            switch (_type)
            {
                case RotateType.Free:
                case RotateType.LimitedAngles:
                    TutorialEventDispatcher.ChangeCamera(CameraType.FreeRotate);
                    break;
                case RotateType.Freeze:
                    TutorialEventDispatcher.ChangeCamera(CameraType.ThirdPersonFreeze);
                    break;
                case RotateType.LeftOnly:
                    TutorialEventDispatcher.ChangeCamera(CameraType.FreeRotate);
                    TutorialEventDispatcher.ChangeAbility(AbilityFactory.AbilityType.RotateLeftOnly);
                    break;
                case RotateType.RightOnly:
                    TutorialEventDispatcher.ChangeCamera(CameraType.FreeRotate);
                    TutorialEventDispatcher.ChangeAbility(AbilityFactory.AbilityType.RotateRightOnly);
                    break;
            }
        }
    }
}
