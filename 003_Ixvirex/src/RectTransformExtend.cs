using UnityEngine;

/// <summary>
/// Size, anchor and position helpers on RectTransform. Sizes are the rect's real size, so they
/// work for stretched anchors too; a resize keeps the pivot where it is.
/// </summary>
public static class RectTransformExtend
{
    public static void SetDefaultScale(this RectTransform trans)
    {
        trans.localScale = Vector3.one;
    }

    public static void SetPivotAndAnchors(this RectTransform trans, Vector2 aVec)
    {
        trans.pivot = aVec;
        trans.SetAnchors(aVec);
    }

    public static void SetAnchors(this RectTransform trans, Vector2 aVec)
    {
        trans.anchorMin = aVec;
        trans.anchorMax = aVec;
    }

    public static Vector2 GetSize(this RectTransform trans)
    {
        return trans.rect.size;
    }

    public static float GetWidth(this RectTransform trans)
    {
        return trans.rect.width;
    }

    public static float GetHeight(this RectTransform trans)
    {
        return trans.rect.height;
    }

    public static void SetSize(this RectTransform trans, Vector2 newSize)
    {
        trans.sizeDelta += newSize - trans.rect.size;
    }

    public static void SetWidth(this RectTransform trans, float newWidth)
    {
        trans.SetSize(new Vector2(newWidth, trans.rect.height));
    }

    public static void SetHeight(this RectTransform trans, float newHeight)
    {
        trans.SetSize(new Vector2(trans.rect.width, newHeight));
    }

    /// <summary>
    /// Moves the rect so that its pivot lands on the given local position.
    /// </summary>
    public static void SetPositionOfPivot(this RectTransform trans, Vector2 newPos)
    {
        trans.localPosition = new Vector3(newPos.x, newPos.y, trans.localPosition.z);
    }
}
