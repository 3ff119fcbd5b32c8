/*
 * Wraps a WebView for lobby pages. Show remembers the URL, registers this object as the view's
 * page handler and back-key handler, and loads the page; Hide undoes all of that. The remembered
 * URL lets the app-foreground event call Show again with reload set, which re-shows the view
 * without loading the URL anew.
 */
using UnityEngine;

namespace Ixvirex.UI.Lobby
{
    public class CommonWebViewPage : MonoBehaviour, WebView.IWebViewBackKeyHandler, WebView.IWebViewHandler
    {
        [SerializeField]
        private WebView m_WebView;

        private string mCachedURL = string.Empty;

        void OnDestroy()
        {
            SystemEventDispatcher.Event_AppForeground -= Event_AppForeground;
        }

        public void Clear()
        {
            // Loads empty content into the view, blanking it without hiding it or touching the
            // cached URL.
            m_WebView.LoadContent(string.Empty);
        }

        /// <summary>
        /// 開啟網頁，呼叫 Hide 只是隱藏不是刪除
        /// </summary>
        public void Show(string _url, bool _isReload = false)
        {
            // Removing the handler before adding it keeps exactly one subscription however often
            // Show is called, including the reshow from Event_AppForeground.
            SystemEventDispatcher.Event_AppForeground -= Event_AppForeground;
            SystemEventDispatcher.Event_AppForeground += Event_AppForeground;

            mCachedURL = _url;

            LobbyEventDispatcher.OnWebViewPage(true);

            m_WebView.webviewHandler = this;
            m_WebView.backkeyHandler = this;
            m_WebView.Show();

            if (!_isReload)
            {
                m_WebView.LoadUrl(_url);
            }
        }

        public void Hide()
        {
            SystemEventDispatcher.Event_AppForeground -= Event_AppForeground;
            // An empty cache makes Event_AppForeground do nothing, so a hidden page stays hidden
            // when the app returns to the foreground.
            mCachedURL = string.Empty;

            m_WebView.Hide();

            LobbyEventDispatcher.OnWebViewPage(false);

            m_WebView.webviewHandler = null;
            m_WebView.backkeyHandler = null;
        }

        #region IWebViewHanlder

        /// <summary>
        /// page did start loading.
        /// </summary>
        /// <param name="url">url to load.</param>
        public void onPageStarted(string url)
        {
        }

        /// <summary>
        /// page progress changed.
        /// </summary>
        public void onProgressChanged(int progress)
        {
        }

        /// <summary>
        /// page did finish
        /// </summary>
        public void onPageFinished(string url)
        {
        }

        /// <summary>
        /// handle url loading
        /// </summary>
        public int shouldOverrideUrlLoading(string url)
        {
            // Returns 0 for every URL passed in.
            return 0;
        }

        /// <summary>
        /// JavaScript call
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="data">Data.</param>
        public void onHandleJavaScript(string name, string data)
        {
        }

        #endregion IWebViewHanlder

        /// <summary>
        /// back key pressed
        /// </summary>
        public void onBackKeyPressed()
        {
            GlobalBack.OnBack();
        }

        /// <summary>
        /// 遊戲從背景切到前景
        /// </summary>
        void Event_AppForeground()
        {
            if (string.IsNullOrEmpty(mCachedURL) == false)
            {
                Show(mCachedURL, true);
            }
        }
    }
}
