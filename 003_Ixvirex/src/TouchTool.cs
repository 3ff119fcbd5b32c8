using UnityEngine;

/// <summary>
/// Reads single-pointer input. On devices without touch it falls back to the left mouse button.
/// </summary>
public class TouchTool
{
    /// <summary>
    /// 最新手指觸控的fingersID與目前手指數量做比較(fingerId表示手指觸控的id，照raycast的檢查方向編排，最後一組id會等於目前手指數量-1;)
    /// </summary>
    public static bool IsMultiTouch()
    {
        Touch[] fingers = Input.touches;
        // True when the newest touch has a fingerId above 0, meaning an earlier finger is still
        // down.
        if (fingers.Length > 0 && fingers[fingers.Length - 1].fingerId > 0)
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
            // With the mouse, a press is only reported when _isBegan is false, so the caller's
            // flag suppresses repeated begins.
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
            // Only counts a drag while the button is held, excluding the frames where it was
            // pressed or released.
            if (!Input.GetMouseButtonDown(0) && !Input.GetMouseButtonUp(0) && Input.GetMouseButton(0))
            {
                Vector2 mousePos = Input.mousePosition;
                // Squared lengths avoid a square root. With a threshold of 5, the squared distance
                // must reach 25.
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
