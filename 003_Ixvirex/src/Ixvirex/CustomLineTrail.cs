/*
 * Draws a two-point LineRenderer trail whose far end follows how far this object has moved since
 * it was enabled, then pulls back once the object stops. Awake fixes point 0 and works out the
 * direction and maximum length. OnEnable records the origin and schedules UpdatePosition through
 * Invoke with no delay, and Update then recomputes point 1 every frame. With efficiencySavings on,
 * closeAtFrame counts Update frames down and switches the renderer off at zero. OnDisable restores
 * that count from Awake and collapses point 1.
 */
using UnityEngine;

namespace Ixvirex
{
    public class CustomLineTrail : MonoBehaviour
    {
        [Header("Position請複製一份在這")]
        public Vector3 startPosition;
        public Vector3 endPosition;

        private Vector3 originPosition;

        private LineRenderer lineRenderer;
        private float maxLength = 0f;
        /// <summary>
        /// Length used while pulling back; zero means not yet seeded, and OnEnable resets it so
        /// each activation seeds it again.
        /// </summary>
        private float newLength = 0f;

        [Range(1, 10)]
        public int closeAtFrame = 1;

        [Header("節省DrawCall")]
        public bool efficiencySavings = false;

        private int defFrameCnt;

        void OnEnable()
        {
            newLength = 0;
            lineRenderer.enabled = true;
            originPosition = lastPosition = this.transform.position;
            Invoke("UpdatePosition", 0);
        }

        void OnDisable()
        {
            lineRenderer.SetPosition(1, Vector3.zero);
            closeAtFrame = defFrameCnt;
        }

    	// Use this for initialization
        void Awake()
        {
            lineRenderer = transform.GetComponent<LineRenderer>();
            defFrameCnt = closeAtFrame;

            lineRenderer.SetVertexCount(2);
            lineRenderer.SetPosition(0, startPosition);
            
            maxLength = Vector3.Distance(startPosition, endPosition);

            direction = (endPosition - startPosition).normalized;
        }

        private Vector3 lastPosition = Vector3.zero, newPosition = Vector3.zero, direction = Vector3.zero;

    	// Update is called once per frame
        void Update()
        {
            UpdatePosition();
            CloseEffect();
        }

        void UpdatePosition()
        {
            newPosition = this.transform.position;

            float currentLength = Vector3.Distance(originPosition, newPosition);

            // The object did not move this frame, so the trail pulls back. newLength is seeded
            // from the current distance, capped at maxLength, and then drops by 100 units per
            // second (2 units per frame at 50 fps). Once it falls under 0.05, point 1 snaps to
            // zero.
            if (lastPosition == newPosition)
            {
                if (newLength == 0)
                {
                    newLength = currentLength < maxLength ? currentLength : maxLength;
                    
                }

                newLength -= 100 * Time.deltaTime;
                
                if(newLength > 0.05f)
                {
                    lineRenderer.SetPosition(1, direction * newLength);
                }
                else
                {
                    lineRenderer.SetPosition(1, Vector3.zero);
                }
            }
            else if (currentLength < maxLength)
            {
                // Still moving inside the range: with start (0,0,0), end (0,0,10) and 4 units
                // travelled, point 1 becomes (0,0,4).
                lineRenderer.SetPosition(1, direction * currentLength);
            }
            else
            {
                lineRenderer.SetPosition(1, endPosition);
            }

            lastPosition = newPosition;
        }
        
        void CloseEffect()
        {
            if(!efficiencySavings)
                return;

            if (closeAtFrame > 0)
            {
                closeAtFrame--;

                if (closeAtFrame == 0)
                    lineRenderer.enabled = false;
            }
        }
    }
}
