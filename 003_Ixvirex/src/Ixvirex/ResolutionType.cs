namespace Ixvirex {
    /// <summary>
    /// 解析度類型
    /// </summary>
    public enum ResolutionType
    {
        /// <summary>
        /// Rising order, so values can be compared as ints.
        /// </summary>
        Low,
        Medium,
        High,
    }
}
