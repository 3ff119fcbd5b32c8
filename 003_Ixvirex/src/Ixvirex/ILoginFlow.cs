namespace Ixvirex
{
    /// <summary>
    /// One link in a chained login sequence; each step hands control to NextFlow or reports through
    /// OnFailure.
    /// </summary>
    public interface ILoginFlow
    {
        /// <summary>
        /// 開始之後的事情
        /// </summary>
        void StartFlow();
        /// <summary>
        /// 設定下一站
        /// </summary>
        ILoginFlow NextFlow { set; }
        /// <summary>
        /// 設定失敗時的處理
        /// </summary>
        delegateFailure OnFailure { set; }
    }
}
