namespace Ixvirex
{
    /// <summary>
    /// Socket請求模式
    /// </summary>
    public enum SocketReqMode
    {
        /// <summary>
        /// 預設, 會顯示Loading畫面
        /// </summary>
        Default,
        /// <summary>
        /// 背景執行, 不顯示Loading畫面
        /// </summary>
        Background,
        /// <summary>
        /// 重要, Timeout時會執行Retry
        /// </summary>
        Important,
        /// <summary>
        /// 一次性, Timeout時不會執行Retry
        /// </summary>
        OneShot,
    }
}
