/*
 * Tracks a single touch ID so that other fingers can be ignored; -1 means no ID is recorded.
 */
using UnityEngine;

public class SingleTouch
{
    private int mCurrentTouchID = -1;
    
    public SingleTouch()
    {
    }
    
    public void Record(int _touchID)
    {
        mCurrentTouchID = _touchID;
    }
    
    /// <summary>
    /// Example: after Record(2), IsTouched(2) is true and IsTouched(5) is false; after Reset, any
    /// ID passes.
    /// </summary>
    public bool IsTouched(int _touchID)
    {
        if(mCurrentTouchID == -1 || mCurrentTouchID == _touchID)
        {
            return true;
        }
        
        return false;
    }
    
    public void Reset()
    {
        mCurrentTouchID = -1;
    }
}
