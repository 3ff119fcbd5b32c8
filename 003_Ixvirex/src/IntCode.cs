/*
 * Holds an int as its sum with a random key that is redrawn on each write, and reads it back by
 * subtracting the same key. In the default unchecked context, any wrap in the sum is undone by the
 * subtraction.
 */
using UnityEngine;

public class IntCode
{
    int mKey;
    int mValue;

    public IntCode(int _value = 0)
    {
        mKey = GetNewKey();
        mValue = _value + mKey;
    }

    public int Value
    {
        get{
            return mValue - mKey;
        }

        set
        {
            // log: 會導致傷害分享失常，導致玩家打死怪技術都沒判定唯一射擊
            if (value == int.MaxValue || value == int.MinValue)
            {
                // Only the setter turns int.MaxValue or int.MinValue into 0; the constructor
                // stores them unchanged.
                value = 0;
            }

            mKey = GetNewKey();
            mValue = value + mKey;
        }
    }

    /// <summary>
    /// 亂數
    /// </summary>
    /// <returns></returns>
    int GetNewKey()
    {
        int key = UnityEngine.Random.Range(int.Parse("FDEB", System.Globalization.NumberStyles.HexNumber), int.Parse("ECBFAF", System.Globalization.NumberStyles.HexNumber));
        key = (UnityEngine.Random.value <= 0.5f) ? key : -key;
        return key;
    }
}
