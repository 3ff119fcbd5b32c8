namespace Ixvirex
{
    /// <summary>Money kinds; the numbers are the tables' and the server's money_type ids.</summary>
    public enum Currency
    {
        None = 0,
        Gold = 1,
        Diamond = 2,
        Cash = 3,
        Unknown
    }
}
