/*
 * Implements the default touch handling for a role. One gesture stream turns the role
 * horizontally, and another drives movement in the camera's frame. Each Begin, Handle and End
 * handler returns whether it consumed the input. Per-gesture state lives in an AbilityData object
 * reached through protected properties, so TransferData can hand it to another ability. Initial
 * must be called with the role input before the handlers are used. Subclasses override handlers to
 * restrict or disable parts of this behaviour.
 */
using UnityEngine;
using Ixvirex.Role;

namespace Ixvirex
{
    public class BaseAbility
    {
        /// <summary>
        /// Distance from the drag's start point, in touch-position units, that must be reached
        /// before movement begins.
        /// </summary>
        protected const float THRESHOLD_MOVE_DISTANCE = 30f;
        /// <summary>
        /// Minimum flick speed, in touch units per second, that JudgeDodge treats as a dodge.
        /// </summary>
        protected const float THRESHOLD_DODGE_SPEED = 150;

        /// <summary>
        /// Set once a gesture crosses its threshold, and reset by the matching Begin handler. Every
        /// new gesture must therefore cross the threshold again.
        /// </summary>
        protected bool mIsOverMoveThreshold = false;
        protected bool mIsOverRotateThreshold = false;

        protected IRoleInput mRoleInputInterface;
        /// <summary>
        /// Every accessor property below reads and writes this object. Because TransferData
        /// replaces the reference, they always act on the current state object.
        /// </summary>
        protected AbilityData mControlData = new AbilityData();
        protected Vector3 mMovDir = Vector3.zero;

        public virtual AbilityFactory.AbilityType CurrentType
        {
            get
            {
                return AbilityFactory.AbilityType.Base;
            }

        }

        protected Vector2 mStartPos
        {
            get
            {
                return mControlData.StartPos;
            }
            set
            {
                mControlData.StartPos = value;
            }
        }

        protected Vector2 mLastTouchPos
        {
            get
            {
                return mControlData.LastTouchPos;
            }
            set
            {
                mControlData.LastTouchPos = value;
            }
        }

        protected Vector2 mLastHandlePos
        {
            get
            {
                return mControlData.LastHandlePos;
            }
            set
            {
                mControlData.LastHandlePos = value;
            }
        }

        protected float mLastTouchTime
        {
            get
            {
                return mControlData.LastTouchTime;
            }
            set
            {
                mControlData.LastTouchTime = value;
            }
        }

        protected float mDodgeLastTime
        {
            get
            {
                return mControlData.DodgeLastTime;
            }
            set
            {
                mControlData.DodgeLastTime = value;
            }
        }

        public Vector3 MovDir
        {
            get
            {
                return mMovDir;
            }
        }

        /// <summary>
        /// Stores the role input and zeroes the touch state. The writes go into the current
        /// mControlData, so anyone holding that object through GetControlData sees the reset.
        /// </summary>
        public virtual void Initial(Ixvirex.Role.IRoleInput _roleInput)
        {
            mRoleInputInterface = _roleInput;
            mStartPos = Vector2.zero;
            mLastTouchPos = Vector2.zero;
            mLastHandlePos = Vector2.zero;
            mMovDir = Vector3.zero;

            mLastTouchTime = 0f;
            mDodgeLastTime = 0f;
        }

        /// <summary>
        /// Takes the object by reference without copying it, so the giving and receiving abilities
        /// share the same state afterwards.
        /// </summary>
        public virtual void TransferData(AbilityData _data)
        {
            mControlData = _data;
        }

        public virtual AbilityData GetControlData()
        {
            return mControlData;
        }

        #region camera control
        public virtual bool OnCameraControlBegin(Vector2 _pos)
        {
            mLastHandlePos = _pos;

            mIsOverRotateThreshold = false;
            return true;
        }

        /// <summary>
        /// Before the threshold is crossed, steps shorter than
        /// RoleController.THRESHOLD_ROTATE_DISTANCE are ignored. The first step past it counts only
        /// the excess distance: with a threshold of 10, a 25-unit step becomes 15 units in the same
        /// direction. Later steps use the raw delta. Rotation is applied only when the camera
        /// manager's right-screen mode allows role rotation. The amount is delta.x times the role's
        /// sensitivity, used as a yaw angle.
        /// </summary>
        public virtual bool OnCameraControlHandle(Vector2 _pos)
        {
            Vector2 _newDist = Vector2.zero;

            if (!mIsOverRotateThreshold)
            {
                var v = Vector2.Distance(_pos, mLastHandlePos);
                if (v < RoleController.THRESHOLD_ROTATE_DISTANCE)
                {
                    return false;
                }

                _newDist = (_pos - mLastHandlePos).normalized * (v - RoleController.THRESHOLD_ROTATE_DISTANCE);
                mIsOverRotateThreshold = true;
            }
            else
            {
                _newDist = _pos - mLastHandlePos;
            }

            // Updated before the role checks, so steps taken while rotation is blocked are
            // discarded rather than saved up.
            mLastHandlePos = _pos;

            if (mRoleInputInterface == null)
            {
                return false;
            }

            if (!mRoleInputInterface.CanRotate())
            {
                return false;
            }

            if (MonoSingletonBase<CameraControlManager>.Instance.RightControl() == RightScreenControl.RoleControlCam || MonoSingletonBase<CameraControlManager>.Instance.RightControl() == RightScreenControl.RoleRotOnly)
            {
                if (_newDist.x != 0)
                {
                    var _valueH = _newDist.x * mRoleInputInterface.GetRotateSensitivity();
                    mRoleInputInterface.SetRotation(Quaternion.Euler(Vector3.up * _valueH));
                }
            }

            return true;
        }

        public virtual bool OnCameraControlEnd(Vector2 _pos)
        {
            return true;
        }
        #endregion

        #region role
        public virtual bool OnRoleControlBegin(Vector2 _pos)
        {
            mStartPos = _pos;
            mLastTouchPos = _pos;

            mLastTouchTime = Time.time;

            mIsOverMoveThreshold = false;
            return true;
        }

        /// <summary>
        /// Direction is measured from the gesture's start point, not the previous touch, so the
        /// drag acts like a virtual joystick. Distance only matters for the first threshold
        /// crossing. StartRoleMove is called on every accepted step.
        /// </summary>
        public virtual bool OnRoleControlHandle(Vector2 _pos)
        {
            mLastTouchPos = _pos;
            mLastTouchTime = Time.time;

            if (mRoleInputInterface == null)
            {
                return false;
            }

            if (!mRoleInputInterface.CanControl())
            {
                return false;
            }

            var _magnitude = Vector2.Distance(_pos, mStartPos);
            var _delta = (_pos - mStartPos).normalized;

            if (!mIsOverMoveThreshold)
            {
                if (_magnitude < THRESHOLD_MOVE_DISTANCE)
                {
                    return false;
                }

                mIsOverMoveThreshold = true;
                mRoleInputInterface.StartRoleMove();
            }
            else
            {
                mRoleInputInterface.StartRoleMove();
            }

            // With no main camera, mMovDir keeps its previous value.
            if (Camera.main)
            {
                // Maps the drag's x and y onto the camera's x and z axes, so dragging up moves
                // along the camera's forward direction. Any vertical component from a tilted
                // camera is kept.
                mMovDir = Camera.main.transform.TransformDirection(new Vector3(_delta.x, 0, _delta.y));
            }

            return true;
        }

        /// <summary>
        /// Stops movement only when the role can currently be controlled. It returns true even when
        /// nothing was stopped.
        /// </summary>
        public virtual bool OnRoleControlEnd(Vector2 _pos)
        {
            if (mRoleInputInterface == null)
            {
                return false;
            }

            if (mRoleInputInterface.CanControl())
            {
                mRoleInputInterface.StopRoleMove();
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Speed in touch units per second between the last recorded touch and _pos. For example,
        /// 60 units in 0.2 s gives 300. Returns 0 when no time has passed, so there is no division
        /// by zero.
        /// </summary>
        protected float CalcFlipSpeed(Vector2 _pos)
        {
            float _delta_time = Time.time - mLastTouchTime;
            if (_delta_time <= 0)
            {
                return 0f;
            }

            return Vector2.Distance(mLastTouchPos, _pos) / _delta_time;
        }

        /// <summary>
        /// Reads mLastTouchPos and mLastTouchTime, so it must run before a handler overwrites them
        /// with the current touch. For example, 60 units in 0.5 s gives 120, which is below 150 and
        /// so not a dodge.
        /// </summary>
        protected bool JudgeDodge(Vector2 _pos)
        {
            float _delta_time = Time.time - mLastTouchTime;
            if (_delta_time <= 0)
            {
                return false;
            }

            return THRESHOLD_DODGE_SPEED <= CalcFlipSpeed(_pos);
        }
    }
}
