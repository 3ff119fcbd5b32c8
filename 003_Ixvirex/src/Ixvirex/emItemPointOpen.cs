namespace Ixvirex
{
    /// <summary>SItemPoint.Data.open: whether an item point is open.</summary>
    public enum emItemPointOpen
    {
        Close = 0,
        Open = 1
    }
}
