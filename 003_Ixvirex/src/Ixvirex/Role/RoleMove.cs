/*
 * Wraps a role's Rigidbody for velocity-based movement. InitRoleMove must run first, because every
 * other method uses mRigidbody: it finds or adds the Rigidbody, turns gravity on and freezes
 * rotation. FixedUpdateMove sets horizontal velocity each step, AddForce applies impulses, Stop
 * zeroes velocity, and IsGrounded probes just below the collider.
 */
using UnityEngine;

namespace Ixvirex.Role
{
    public class RoleMove
    {
        protected Rigidbody mRigidbody;
        
        protected float mSpeed = 5.0f;

        public RoleMove() { }

        public void InitRoleMove(GameObject _roleGO, bool _kinematicValue)
        {
            mRigidbody = _roleGO.GetComponent<Rigidbody>();
            if (mRigidbody == null)
                mRigidbody = _roleGO.AddComponent<Rigidbody>();

            mRigidbody.useGravity = true;

            SetKinematic(_kinematicValue);

            // Freezing rotation means collisions cannot spin or tip the body; turning is left to
            // whatever sets the transform.
            mRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
        }
        
        public void SetMoveSpeed(float _speed)
        {
            mSpeed = _speed;
        }
        
        /// <summary>
        /// 設定物理啟動與否
        /// </summary>
        public void SetKinematic(bool _value)
        {
            mRigidbody.isKinematic = _value;
        }

        /// <summary>
        /// 給定方向，但是保留現在的y軸
        /// </summary>
        public void FixedUpdateMove(Vector3 _moveDirection, Space _relativeTo = Space.Self)
        {
            Vector3 moveVelocity;

            switch (_relativeTo)
            {
                case Space.Self:
                    // In Self mode the direction is rotated by the current facing, so (0,0,1)
                    // moves forward. Normalizing keeps diagonal input at mSpeed, and a zero vector
                    // stays zero.
                    moveVelocity = (Quaternion.LookRotation(mRigidbody.transform.forward) * _moveDirection).normalized * mSpeed;
                    break;

                case Space.World:
                    moveVelocity = _moveDirection.normalized * mSpeed;
                    break;

                default:
                    moveVelocity = Vector3.zero;
                    break;
            }

            // Keeping the current y velocity lets gravity and impulses from AddForce carry on
            // while the input only steers the horizontal motion.
            moveVelocity.y = mRigidbody.velocity.y;

            if (mRigidbody.velocity != moveVelocity) {
                mRigidbody.velocity = moveVelocity;
            }
        }

        public void AddForce(Vector3 _force)
        {
            mRigidbody.AddForce(_force, ForceMode.Impulse);
        }

        /// <summary>
        /// 停止所有速度
        /// </summary>
        public void Stop()
        {
            mRigidbody.velocity = Vector3.zero;
        }

        /// <summary>
        /// 檢查是否在平面上
        /// </summary>
        public bool IsGrounded(CapsuleCollider _collider)
        {
            Vector3 CapsuleP2 = _collider.bounds.center;

            // The capsule runs from the collider centre to 0.1 below its lowest point. It
            // therefore only finds RoleCanStandLayer colliders that touch or sit just under the
            // feet.
            CapsuleP2.y = _collider.bounds.min.y - 0.1f;

            return Physics.CheckCapsule(_collider.bounds.center, CapsuleP2, _collider.radius, LayerManager.RoleCanStandLayer);
        }
    }
}
