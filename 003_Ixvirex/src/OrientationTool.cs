/*
 * Turns a device orientation into an index function for a flat pixel array. GetOrientation sorts y
 * and z rotation angles into one of eight OrientationTag values. GetOperation or
 * GetTextureOperation then returns a ConvertOperation that maps a horizontal and vertical index to
 * a flat index for that orientation. GetOperation returns null for TopLeft and for unlisted tags.
 * GetTextureOperation returns a function for every tag and pairs each horizontal tag with its
 * diagonal opposite. IsEqual does the angle matching within a tolerance.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// 工作目的:我認為設備的擺放位置可以分為「預期」與「意外」，針對預期的擺放位置我們希望讓整個專案流程都能優美的串接，而『意外』則還原真實角度(getpixel setpixel都只能被真實角度影響)
/// 產生的結果:不管設備的方向誰在前，程式內的邏輯不會因此改變，但使用GetPixel與SetPixel的方法則會正常反應
/// </summary>
public class OrientationTool
{
    public delegate int ConvertOperation(int _width, int _height, int _hIndex, int _vIndex);

    public static ConvertOperation GetOperation(OrientationTag _tag, OrientationTag _lastTag = OrientationTag.TopLeft)
    {
        switch (_tag)
        {
            // 已知的誤差:在左右來回轉動90度時，要回到原位必須多轉幾次 // 實測若一次性快速轉動90度的情況是正常的，當被拿在手上遲遲沒有歸返的情況下會出現拉力，並為此BUG
            default:
            // Unlisted tags fall through together with TopLeft and also yield null.
            case OrientationTag.TopLeft: return null;
            case OrientationTag.TopRight: return TopRight;
            case OrientationTag.BottomRight: return BottomRight;
            case OrientationTag.BottomLeft: return BottomLeft;
            case OrientationTag.LeftTop: return LeftTop;
            case OrientationTag.RightTop: return RightTop;
            case OrientationTag.RightBottom: return RightBottom;
            case OrientationTag.LeftBottom: return LeftBottom;
        }
    }

    /// <summary>
    /// 為了把取像素的操作轉回真實角度(這個轉換式模擬真實狀態下的紋貼圖目錄結構)
    /// </summary>
    /// <param name="_tag"></param>
    /// <param name="_lastTag"></param>
    /// <returns></returns>
    public static ConvertOperation GetTextureOperation(OrientationTag _tag, OrientationTag _lastTag = OrientationTag.TopLeft)
    {
        switch (_tag)
        {
            // 已知的誤差:在左右來回轉動90度時，要回到原位必須多轉幾次 // 實測若一次性快速轉動90度的情況是正常的，當被拿在手上遲遲沒有歸返的情況下會出現拉力，並為此BUG
            default: // 傳統的P,Q,R,S布局，無論畫面怎麼轉都不影響程式邏輯
            case OrientationTag.TopLeft: return TopLeft;
            case OrientationTag.TopRight: return TopRight;
            case OrientationTag.BottomRight: return BottomRight;
            case OrientationTag.BottomLeft: return BottomLeft;

            // OO存檔資料 4.4預設使用 [90度修正]
            case OrientationTag.LeftTop: return RightBottom;
            case OrientationTag.RightTop: return LeftBottom;
            case OrientationTag.RightBottom: return LeftTop;
            case OrientationTag.LeftBottom: return RightTop;
        }
    }

    #region Verify vertical
    public static int TopLeft(int _width, int _height, int _hIndex, int _vIndex)
    {
        // The row stride is _height, not _width. For width 4, height 3, h 1 and v 2, this gives 1
        // + 3*2 = 7.
        return _hIndex + _height * _vIndex;
    }

    public static int TopRight(int _width, int _height, int _hIndex, int _vIndex)
    {
        // Mirrors the horizontal index. For width 4, height 3, h 1 and v 2, from is 2 and the
        // result is 2 + 3*2 = 8.
        var from = _width - 1 - _hIndex;
        var to = _vIndex;
        return from + _height * to;
    }

    public static int BottomRight(int _width, int _height, int _hIndex, int _vIndex)
    {
        var from = _width - 1 - _hIndex;
        var to = _height - 1 - _vIndex;
        return from + _height * to;
    }

    public static int BottomLeft(int _width, int _height, int _hIndex, int _vIndex)
    {
        var from = _hIndex;
        var to = _height - 1 - _vIndex;
        return from + _height * to;
    }
    #endregion

    #region Verify horizontal
    public static int LeftTop(int _width, int _height, int _hIndex, int _vIndex)
    {
        // Swaps the axes, so the vertical index becomes the offset within a run of _height and the
        // horizontal index picks the run. With height 3, h 1 and v 2, this gives 2 + 3*1 = 5.
        var from = _vIndex;
        var to = _hIndex;
        return from + _height * to;
    }

    public static int RightTop(int _width, int _height, int _hIndex, int _vIndex)
    {
        var from = _vIndex;
        var to = _width - 1 - _hIndex;
        return from + _height * to;
    }

    public static int RightBottom(int _width, int _height, int _hIndex, int _vIndex)
    {
        // Both indices are mirrored after the swap. Width 4, height 3, h 1 and v 2 give from 0, to
        // 2 and result 6.
        var from = _height - 1 - _vIndex;
        var to = _width - 1 - _hIndex;
        return from + _height * to;
    }

    public static int LeftBottom(int _width, int _height, int _hIndex, int _vIndex)
    {
        var from = _height - 1 - _vIndex;
        var to = _hIndex;
        return from + _height * to;
    }
    #endregion

    /// <summary>
    /// Angles match within IsEqual's default tolerance of 10 degrees. A y near 0 selects the upper
    /// group and a y near 180 the lower one; z then picks among 0, 90, 180 and 270.
    /// </summary>
    public static OrientationTag GetOrientation(float _y, float _z)
    {
        // 上半部
        if (IsEqual(_y, 0f))
        {
            if (IsEqual(_z, 0f))
            {
                return OrientationTag.TopLeft;
            }
            if (IsEqual(_z, 180f))
            {
                return OrientationTag.BottomRight;
            }
            if (IsEqual(_z, 90f))
            {
                return OrientationTag.RightTop;
            }
            if (IsEqual(_z, 270f))
            {
                return OrientationTag.LeftBottom;
            }
        }
        // 下半部
        else if (IsEqual(_y, 180f))
        {
            if (IsEqual(_z, 0f))
            {
                return OrientationTag.TopRight;
            }
            if (IsEqual(_z, 180f))
            {
                return OrientationTag.BottomLeft;
            }
            if (IsEqual(_z, 270f))
            {
                return OrientationTag.LeftTop;
            }
            if (IsEqual(_z, 90f))
            {
                return OrientationTag.RightBottom;
            }
        }

        // Any other combination, such as a y of 90, logs an error and falls back to TopLeft.
        Debug.LogErrorFormat("預期外的旋轉位置(不應該發生), y:{0}, z:{1}", _y, _z);
        return OrientationTag.TopLeft;
    }

    public static bool IsEqual(float _currentAngle, float _targetAngle, float _offset = 10f)
    {
        // 處理零界點
        _currentAngle = _currentAngle >= 360f ? _currentAngle - 360f : (_targetAngle == 0f && _currentAngle > 180f ? 360f - _currentAngle : _currentAngle);
        _targetAngle = _targetAngle >= 360f ? _targetAngle - 360f : (_targetAngle == 0f && _targetAngle > 180f ? 360f - _targetAngle : _targetAngle);

        // The window includes both ends, so with offset 10 and target 90, any angle from 80 to 100
        // matches.
        var max = _targetAngle + _offset;
        var min = _targetAngle - _offset;
        return _currentAngle <= max && _currentAngle >= min;
    }
}
