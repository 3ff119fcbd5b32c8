using System;

namespace Ixvirex
{
    /// <summary>
    /// 指綠指令
    /// </summary>
    public interface ISocketRequest
    {
        /// <summary>
        /// 發送
        /// </summary>
        void Send();
        /// <summary>
        /// 設定Timeout時間
        /// </summary>
        /// <param name="_timeout"></param>
        ISocketRequest SetTimeout(float _timeout);
        /// <summary>
        /// 設定要送出的伺服端訊息
        /// </summary>
        /// <param name="_msg"></param>
        ISocketRequest SetContent(string _msg);
        /// <summary>
        /// 設定在response成功時所需要作的事情
        /// </summary>
        /// <param name="_callBack"></param>
        ISocketRequest SetCallBack(Action _callBack);
    }
}
