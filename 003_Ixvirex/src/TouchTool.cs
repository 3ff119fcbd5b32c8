/*
 * Reads the current frame's pointer state. The begin, move and end checks use the first touch on
 * devices that support touch, and the left mouse button otherwise. A multi-touch test looks at how
 * many touches are active.
 */
using UnityEngine;

public class TouchTool
{
    /// <summary>
    /// 以目前手指數量判斷是否為多指觸控(手指數量大於1即為多指觸控)
    /// </summary>
    public static bool IsMultiTouch()
    {
        Touch[] fingers = Input.touches;
        // True when more than one finger is currently down.
        if (fingers.Length > 1)
        {
            return true;
        }

        return false;
    }

    public static bool IsBegan(bool _isBegan)
    {
        if (Input.touchSupported)
        {
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    return true;
                }
            }
        }
        else
        {
            // On mouse input, a true _isBegan always yields false; the touch path ignores this
            // flag.
            if (!_isBegan && Input.GetMouseButtonDown(0))
            {
                return true;
            }
        }

        return false;
    }

    public static bool IsMoved(Vector2 _lastMousePosition, float _dragThreshold)
    {
        if (Input.touchSupported)
        {
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    return true;
                }
            }
        }
        else
        {
            // Counts only frames where the button is held, not the frames it goes down or up. The
            // pointer must also be at least _dragThreshold away from _lastMousePosition. Squared
            // lengths avoid a square root, so a threshold of 5 is compared against 25.
            if (!Input.GetMouseButtonDown(0) && !Input.GetMouseButtonUp(0) && Input.GetMouseButton(0))
            {
                Vector2 mousePos = Input.mousePosition;
                if ((mousePos - _lastMousePosition).sqrMagnitude >= (_dragThreshold * _dragThreshold))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static bool IsEnded()
    {
        if (Input.touchSupported)
        {
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    return true;
                }
            }
        }
        else
        {
            if (Input.GetMouseButtonUp(0))
            {
                return true;
            }
        }

        return false;
    }
}
