namespace Common
{
    /// <summary>
    /// Whether the server says an item point on the map is open (its item can be picked up).
    /// </summary>
    public enum emItemPointOpen
    {
        Close = 0,
        Open = 1,
    }
}
