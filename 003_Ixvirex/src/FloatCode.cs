/*
 * Holds a float as a double sum with a random key that is redrawn on every write, and reads it
 * back by subtracting that key. NaN and infinities bypass the key and are returned exactly as
 * stored.
 */
using UnityEngine;
public class FloatCode
{
    float mKey;
    double mValue;
    float mExceptionValue;

    public FloatCode(float _value = 0)
    {
        Do(_value);
    }

    public float Value
    {
        get{
            // Zero serves as the "no special value" marker, which works because NaN and infinities
            // are never equal to zero.
            if(mExceptionValue != 0)
            {
                return mExceptionValue;
            }
            return (float)(mValue - mKey);
        }

        set
        {
            Do(value);
        }
    }

    void Do(float _value)
    {
        if (float.IsNaN(_value) || float.IsInfinity(_value))
        {
            mExceptionValue = _value;
            return;
        }

        mExceptionValue = 0;

        mKey = GetNewKey();
        mValue = (double)_value + mKey;
    }

    /// <summary>
    /// 亂數(99~999)
    /// </summary>
    /// <returns></returns>
    float GetNewKey()
    {
        float key = UnityEngine.Random.Range(99f, 999f);
        key = (UnityEngine.Random.value <= 0.5f) ? key : -key;
        return key;
    }
}
