/*
 * Rotates RotateTrans around world Y while the first touch moves. A touch counts only if its
 * screen position, cast from WeaponCam, hits any collider within 100 units. WeaponStudio assigns
 * both WeaponCam and RotateTrans after adding this component.
 */
using DG.Tweening;
using UnityEngine;

public class WeaponSpin : MonoBehaviour
{
    public Vector3 mMouseOffset;
    /// <summary>
    /// Degrees of rotation per pixel of horizontal drag.
    /// </summary>
    float mSensitivity = 1.5f;
    Vector3 mMouseReference = Vector3.zero;
    public Vector3 mRotation = Vector3.zero;
    bool mIsRotating;
    Touch mNowTouch;

    public Camera WeaponCam;
    public Transform RotateTrans;    

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        CheckTouchToRotate();
    }

    void CheckTouchOnEditor()
    {
        if (Input.GetMouseButton(0) == true)
        {
            if (IsTouched(Input.mousePosition))
            {
                mIsRotating = true;
            }
            else
            {
                mIsRotating = false;
            }
            // A zero reference marks the start of a drag, so the first frame only records the
            // mouse position.
            if (mMouseReference == Vector3.zero)
            {
                mMouseReference = Input.mousePosition;
            }
            else
            {
                if (mIsRotating)
                {
                    mMouseOffset = (Input.mousePosition - mMouseReference);
                    // Dragging right by 10 pixels gives -15° around Y.
                    mRotation.y = -(mMouseOffset.x) * mSensitivity;
                    RotateTrans.Rotate(mRotation);
                    mMouseReference = Input.mousePosition;
                }
            }
        }
        else
        {
            mMouseReference = Vector3.zero;
        }
    }

    void CheckTouchToRotate()
    {
        if (Input.touchCount > 0)
        {
            mNowTouch = Input.GetTouch(0);
            if (IsTouched(mNowTouch.position))
            {
                if (mNowTouch.phase == TouchPhase.Began)
                {
                    // A new touch clears mIsRotating, and it is set again once the touch moves.
                    mIsRotating = false;
                }
                if (mNowTouch.phase == TouchPhase.Moved)
                {
                    // A delta of 20 pixels turns RotateTrans by -30° around world Y.
                    RotateTrans.Rotate(0, -mNowTouch.deltaPosition.x * mSensitivity, 0, Space.World);
                    mIsRotating = true;
                }
            }
        }
    }

    bool IsTouched(Vector3 _screenPos)
    {
        if (WeaponCam == null)
        {
            // Without a camera, no touch counts and nothing rotates.
            return false;
        }

        Ray ray = WeaponCam.ScreenPointToRay(_screenPos);
        Debug.DrawRay(ray.origin, ray.direction * 100.0f, Color.yellow);

        RaycastHit hit;

        // Any collider within 100 units qualifies, not only the weapon's own.
        if (Physics.Raycast(ray, out hit, 100.0f) && (hit.collider != null))
        {
            return true;
        }

        return false;
    }
}
