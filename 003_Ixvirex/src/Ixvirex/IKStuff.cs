/*
 * Turns the locally owned character's head toward the camera's lock target and swings its gun
 * toward the camera's aim after animation has posed the skeleton. LateUpdate does nothing until
 * Initialize supplies a NetworkFrame whose IsMine is true, and then calls AdjustHead and AdjustGun
 * in that order. PartIK maps a configured local axis of a bone to a world direction and builds yaw
 * rotations about its up axis. The Invalid extension treats a missing PartIK or bone as unusable,
 * so each adjustment skips itself instead of failing. The smoothed head angle and the gun blend
 * weight persist in fields between frames, so motion eases rather than snapping.
 */
using UnityEngine;

namespace Ixvirex
{
    public class IKStuff : MonoBehaviour
    {
        /// <summary>
        /// Degrees per second for easing the head yaw; at 60 fps one frame moves the angle by at
        /// most about 1.67 degrees.
        /// </summary>
        private const float SMOOTH_SPEED = 100f;
        [SerializeField]
        private PartIK mHead = null;
        [SerializeField]
        private PartIK mNeck = null;
        [SerializeField]
        private PartIK mGun = null;
        /// <summary>
        /// Null until Initialize is called; while null, LateUpdate returns at once.
        /// </summary>
        private NetworkFrame mFrame = null;
        /// <summary>
        /// Head yaw in degrees applied on the last frame, kept so MoveTowardsAngle can ease on from
        /// it.
        /// </summary>
        private float mLastAngle;
        /// <summary>
        /// Gun blend weight in the range 0..1; it grows while firing and drops to 0 on any other
        /// frame.
        /// </summary>
        private float mLastWeight;

        void Start()
        {
        }

        /// <summary>
        /// Runs in LateUpdate so the rotations land on top of the pose the animator produced this
        /// frame.
        /// </summary>
        void LateUpdate()
        {
            if (mFrame == null || !mFrame.IsMine)
            {
                return;
            }

            AdjustHead();
            AdjustGun();
        }

        public void Initialize(NetworkFrame _Frame)
        {
            // Resetting the angle to 0 makes the head ease in from its animated facing.
            mFrame = _Frame;
            mLastAngle = 0.0f;
        }

        private void AdjustHead()
        {
            if (CharacterStatus.Instance.GetRoleController() == null)
            {
                return;
            }

            if (mHead.Invalid() || mNeck.Invalid())
            {
                return;
            }

            if (CameraControlManager.Instance.LockTarget == null)
            {
                // With no lock target the yaw eases back toward 0, which returns the head to its
                // animated facing.
                mLastAngle = Mathf.MoveTowardsAngle(mLastAngle, 0.0f, Time.deltaTime * SMOOTH_SPEED);
            }
            else
            {
                Vector3 target = CameraControlManager.Instance.LockTarget.LockTrans.position;
                Vector3 dir_toTarget = (target - mNeck.Part.position).normalized;
                Vector3 forward_neck = mNeck.Forward;
                // Only x and z are compared, so the height difference to the target is ignored;
                // Vector2.Angle is unsigned (0..180), and the sign is restored below.
                float neckAngle = Vector2.Angle(new Vector2(forward_neck.x, forward_neck.z), new Vector2(dir_toTarget.x, dir_toTarget.z));
                Vector3 forward_head = mHead.Forward;
                // 脖子加上頭
                float headAngle = Vector2.Angle(new Vector2(forward_head.x, forward_head.z), new Vector2(forward_neck.x, forward_neck.z));

                // The sign of the cross product's y gives the side. Example: head forward (1,0,0)
                // and neck forward (0,0,1) give a cross of (0,-1,0), so a headAngle of 90 becomes
                // -90.
                if (Vector3.Cross(forward_head, forward_neck).y < 0.0f)
                {
                    headAngle *= -1;
                }
                if (Vector3.Cross(forward_neck, dir_toTarget).y < 0.0f)
                {
                    neckAngle *= -1;
                }

                // Only the neck-to-target part is limited to ±30 degrees; a target 50 degrees off
                // with the head aligned to the neck gives newAngle 30.
                neckAngle = Mathf.Clamp(neckAngle, -30.0f, 30.0f);

                float newAngle = neckAngle + headAngle;

                // MoveTowardsAngle takes the shorter way across the 360-degree wrap.
                mLastAngle = Mathf.MoveTowardsAngle(mLastAngle, newAngle, Time.deltaTime * SMOOTH_SPEED);
            }

            // The yaw is multiplied onto the current rotation about the axis chosen by the head's
            // UpDir.
            mHead.Part.rotation *= mHead.Yaw(mLastAngle);
        }

        private void AdjustGun()
        {
            // Any frame that is not Fire resets the weight, so the next shot blends in again from
            // zero.
            if (mGun.Invalid() || mFrame.CurrentActionState != Role.ActionState.Fire)
            {
                mLastWeight = 0.0f;
                return;
            }

            // The aim point is fixed at 10 units in front of the main camera; it is not a raycast
            // hit.
            Vector3 target = Camera.main.transform.position + Camera.main.transform.forward * 10.0f;
            Vector3 dir_toTarget = (target - mGun.Part.position).normalized;

            // The weight rises by 2 per second, so it reaches full aim after 0.5 s of firing.
            mLastWeight = Mathf.Clamp(mLastWeight + Time.deltaTime * 2.0f, 0.0f, 1.0f);
            // At weight 0 the animated rotation is kept, and at 1 the gun looks fully along the
            // aim direction, with the part's configured up axis as the up hint.
            mGun.Part.rotation = Quaternion.Slerp(mGun.Part.rotation, Quaternion.LookRotation(dir_toTarget, mGun.Up), mLastWeight);
        }
    }

    /// <summary>
    /// Serialized bone reference plus the choice of which local axis counts as forward and which as
    /// up.
    /// </summary>
    [System.Serializable]
    public class PartIK
    {
        public Transform Part;
        public PartDirection ForwardDir;
        public PartDirection UpDir;

        /// <summary>
        /// World direction of the axis selected by ForwardDir; it is zero when there is no bone or
        /// the enum value matches no case.
        /// </summary>
        public Vector3 Forward
        {
            get
            {
                if (Part == null)
                {
                    return Vector3.zero;
                }

                switch (ForwardDir)
                {
                    case PartDirection.AxisX:
                        return Part.right;
                    case PartDirection.AxisY:
                        return Part.up;
                    case PartDirection.AxisZ:
                        return Part.forward;
                    case PartDirection.AxisInvX:
                        return Part.right * -1.0f;
                    case PartDirection.AxisInvY:
                        return Part.up * -1.0f;
                    case PartDirection.AxisInvZ:
                        return Part.forward * -1.0f;
                }

                return Vector3.zero;
            }
        }

        public Vector3 Up
        {
            get
            {
                if (Part == null)
                {
                    return Vector3.zero;
                }

                switch (UpDir)
                {
                    case PartDirection.AxisX:
                        return Part.right;
                    case PartDirection.AxisY:
                        return Part.up;
                    case PartDirection.AxisZ:
                        return Part.forward;
                    case PartDirection.AxisInvX:
                        return Part.right * -1.0f;
                    case PartDirection.AxisInvY:
                        return Part.up * -1.0f;
                    case PartDirection.AxisInvZ:
                        return Part.forward * -1.0f;
                }

                return Vector3.zero;
            }
        }

        /// <summary>
        /// Rotation of _yaw degrees about the local axis named by UpDir, negated for the Inv
        /// values; UpDir AxisInvZ with 20 gives Euler(0,0,-20). It is identity when Part is null.
        /// </summary>
        public Quaternion Yaw(float _yaw)
        {
            if (Part == null)
            {
                return Quaternion.identity;
            }

            switch (UpDir)
            {
                case PartDirection.AxisX:
                    return Quaternion.Euler(new Vector3(_yaw, 0, 0));
                case PartDirection.AxisY:
                    return Quaternion.Euler(new Vector3(0, _yaw, 0));
                case PartDirection.AxisZ:
                    return Quaternion.Euler(new Vector3(0, 0, _yaw));
                case PartDirection.AxisInvX:
                    return Quaternion.Euler(new Vector3(-_yaw, 0, 0));
                case PartDirection.AxisInvY:
                    return Quaternion.Euler(new Vector3(0, -_yaw, 0));
                case PartDirection.AxisInvZ:
                    return Quaternion.Euler(new Vector3(0, 0, -_yaw));
            }

            return Quaternion.identity;
        }
    }

    public static class IKStuffExtend
    {
        /// <summary>
        /// Being an extension method, it can be called on a null PartIK and returns true for it.
        /// </summary>
        public static bool Invalid(this PartIK _partIK)
        {
            if (_partIK == null || _partIK.Part == null)
            {
                return true;
            }

            return false;
        }
    }
}
