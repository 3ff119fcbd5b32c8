/*
 * Moves a projectile along a ballistic path by integrating its own velocity each frame and writing
 * transform.position. Awake turns off gravity on the Rigidbody and makes the sphere collider a
 * trigger. Callers set launch parameters with one SetParam overload, optionally call
 * SetSphereRadius, and then call Play. Update advances the position, linecasts along the step
 * against mDetectLayer, and reports any hit through ColliderEnterCallback. Recycle stops movement
 * and clears the callback so the object can be reused.
 */
using System;
using UnityEngine;

namespace Ixvirex.Physical
{
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(SphereCollider))]
    public class EntityMoveBehaviour : MonoBehaviour
    {
        /// <summary>
        /// The landing point at launch height, set only by the distance overload of SetParam. The
        /// velocity overload leaves it unchanged.
        /// </summary>
        public Vector3 FinalDestination { get; private set; }
        public Action<Collider> ColliderEnterCallback;

        private float mVerticalVelocity;
        private float mHorizontalSpeed;
        private float mGravity;
        private float mRadius;
        private Vector3 mHorizontalVector;
        private bool mIsPlaying;
        /// <summary>
        /// Default mask, replaced by SetParam only when the object is on one of the two bullet
        /// layers.
        /// </summary>
        private LayerMask mDetectLayer = LayerManager.ObstacleLayer;

        // getter caches
        private Rigidbody tempRigidbody;
        private SphereCollider tempCollider;

        private void Awake()
        {
            if (tempRigidbody == null)
            {
                tempRigidbody = GetComponent<Rigidbody>();
            }

            tempRigidbody.isKinematic = false;
            tempRigidbody.useGravity = false;
            tempRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
            tempRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;

            if (tempCollider == null)
            {
                tempCollider = GetComponent<SphereCollider>();
            }

            tempCollider.isTrigger = true;
        }

        private void Update()
        {
            if (!mIsPlaying)
            {
                return;
            }

            // Euler step: horizontal motion is constant. Height uses this frame's vertical
            // velocity, and gravity is subtracted afterwards.
            Vector3 newPos = transform.position + mHorizontalVector * (mHorizontalSpeed * Time.deltaTime);
            float newHeight = transform.position.y + mVerticalVelocity * Time.deltaTime;
            mVerticalVelocity = mVerticalVelocity - mGravity * Time.deltaTime;

            Vector3 nextFramePos = new Vector3(newPos.x, newHeight, newPos.z);

            RaycastHit _hit;
            if (Physics.Linecast(transform.position, nextFramePos, out _hit, mDetectLayer))
            {
                // On a hit, moves the position back from the contact point by mRadius, toward
                // where the object came from. With radius 0.2, it ends 0.2 units short of the hit.
                nextFramePos = _hit.point + (transform.position - nextFramePos).normalized * mRadius;

                transform.position = nextFramePos;
                // Calling OnTriggerEnter directly sends linecast hits and real trigger contacts to
                // the same callback. Movement continues afterwards unless the callback calls Stop.
                OnTriggerEnter(_hit.collider);
            }

            transform.position = nextFramePos;
        }

        void OnTriggerEnter(Collider _col)
        {
            if (ColliderEnterCallback != null)
            {
                ColliderEnterCallback(_col);
            }
        }

        /// <summary>
        /// Only the player-bullet and enemy-bullet layers change the mask. Each gets camera
        /// obstacles plus the opposing side's layer.
        /// </summary>
        void SetDetectLayer()
        {
            if (gameObject.layer == LayerManager.PlayerBulletLayerValue)
            {
                mDetectLayer = LayerManager.CameraObstacleLayer | LayerManager.EnemyLayer;
            }
            else if (gameObject.layer == LayerManager.EnemyBulletLayerValue)
            {
                mDetectLayer = LayerManager.CameraObstacleLayer | LayerManager.PlayerLayer;
            }
        }

        /// <summary>
        /// Sets the vertical launch speed so the arc returns to its starting height after
        /// _distance. Flight time is t = distance / speed, and the vertical speed is v = g·t/2. For
        /// example, distance 20, speed 10 and g 9.8 give t = 2 s and v = 9.8. A zero _velocity
        /// makes v infinite, or NaN if _distance is also zero.
        /// </summary>
        public void SetParam(float _distance, float _velocity, float _gravity = 9.8f)
        {
            mHorizontalSpeed = _velocity;
            mGravity = _gravity;

            // Only the yaw of transform.forward is used; pitch is removed before normalising.
            var _forward = transform.forward;
            mHorizontalVector = new Vector3(_forward.x, 0, _forward.z).normalized;
            FinalDestination = transform.position + mHorizontalVector * _distance;

            mVerticalVelocity = (0.5f * mGravity) * (_distance / mHorizontalSpeed);

            SetDetectLayer();
        }

        /// <summary>
        /// Splits a world velocity into vertical speed, horizontal speed and a unit horizontal
        /// direction. A purely vertical velocity gives zero horizontal speed. FinalDestination is
        /// not updated.
        /// </summary>
        public void SetParam(Vector3 _initSpeed, float _gravity = 9.8f)
        {
            mGravity = _gravity;
            mVerticalVelocity = _initSpeed.y;

            var _velocityTemp = _initSpeed;
            mHorizontalVector = new Vector3(_velocityTemp.x, 0, _velocityTemp.z);
            mHorizontalSpeed = mHorizontalVector.magnitude;
            mHorizontalVector = mHorizontalVector.normalized;

            SetDetectLayer();
        }

        /// <summary>
        /// Fetches the collider itself so this works even if Awake has not run yet. mRadius is also
        /// the back-off distance Update uses after a hit.
        /// </summary>
        public void SetSphereRadius(float _radius)
        {
            if (tempCollider == null)
            {
                tempCollider = GetComponent<SphereCollider>();
            }

            tempCollider.radius = _radius;
            mRadius = _radius;
        }

        /// <summary>
        /// Clears the callback so a reused object does not report hits to its previous owner.
        /// </summary>
        public void Recycle()
        {
            Stop();
            ColliderEnterCallback = null;
        }

        public void Play()
        {
            mIsPlaying = true;
        }

        public void Stop()
        {
            mIsPlaying = false;
        }
    }
}
