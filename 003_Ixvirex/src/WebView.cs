/*
 * Shows and drives one native Android web view dialog placed over a UI rectangle. The dialog is
 * created once at startup and kept in a static field, so every WebView component shares it. Most
 * operations wrap their arguments in a small runnable class and post it to the activity's UI
 * thread, where the call on the dialog runs. Page events and back-key presses return through Java
 * interface proxies. These handle alert and confirm URLs themselves and forward everything else to
 * optional C# handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

[RequireComponent(typeof(RectTransform))]

public class WebView : UIBehaviour {
	// NativeWebView Implementation
	protected const string UNITY_PLAYER_CLASS_NAME = "com/unity3d/player/UnityPlayer";
	protected const string UNITY_ACTIVITY_FIELD_NAME = "currentActivity";
	protected const string WEBVIEW_DIALOG_CLASS_NAME = "com/ixvirex/unity3d/widget/WebViewDialog";
	protected const string WEBVIEW_CLIENT_INTERFACE_NAME = WEBVIEW_DIALOG_CLASS_NAME + "$WebViewClientListener";
	protected const string WEBVIEW_BACKKEY_INTERFACE_NAME = WEBVIEW_DIALOG_CLASS_NAME + "$OnBackKeyPressListener";
	/// <summary>
	/// Shared by all instances. It is set on the UI thread by CreateWebViewDialog, and every
	/// runnable below calls into it.
	/// </summary>
	protected static AndroidJavaObject NativeWebView;
	
	/// <summary>
	/// Looked up again on every access from UnityPlayer's static field.
	/// </summary>
	private static AndroidJavaObject currentActivity {
		get {
			AndroidJavaClass unityPlayer = new AndroidJavaClass(UNITY_PLAYER_CLASS_NAME);
			return unityPlayer.GetStatic<AndroidJavaObject>(UNITY_ACTIVITY_FIELD_NAME);
		}
	}

	private static void DismissWebViewDialog() {
		NativeWebView.Call("dismiss");
	}

	private static void CreateWebViewDialog() {
		NativeWebView = new AndroidJavaObject(WEBVIEW_DIALOG_CLASS_NAME, currentActivity);
	}

	private static void EnsureInstance() {
		// The dialog is constructed on the UI thread by posting CreateWebViewDialog, not on the
		// calling thread.
		currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(CreateWebViewDialog));
	}

	/// <summary>
	/// Captures the rectangle so that Run, on the UI thread, sets the layout before showing.
	/// </summary>
	private class ShowRunnable {
		private int mX;
		private int mY;
		private int mWidth;
		private int mHeight;

		private AndroidJavaRunnable mRunnable;

		public ShowRunnable(int x, int y, int width, int height) {
			mX = x;
			mY = y;
			mWidth = width;
			mHeight = height;

			mRunnable = new AndroidJavaRunnable(Run);
		}

		public AndroidJavaRunnable runnable { get { return mRunnable; } }

		private void Run() {
			NativeWebView.Call("setLayoutRect", mX, mY, mWidth, mHeight);
			NativeWebView.Call("show");
		}
	}

	private class LoadUrlRunnable {
		private string mUrl;

		private AndroidJavaRunnable mRunnable;

		public LoadUrlRunnable(string url) {
			// A null URL is sent as an empty string.
			mUrl = url ?? string.Empty;

			mRunnable = new AndroidJavaRunnable(Run);
		}

		public AndroidJavaRunnable runnable { get { return mRunnable; } }

		private void Run() {
			NativeWebView.Call("loadUrl", mUrl);
		}
	}

	private class LoadContentRunnable {
		private string mContent;

		private AndroidJavaRunnable mRunnable;

		public LoadContentRunnable(string content) {
			mContent = content ?? string.Empty;

			mRunnable = new AndroidJavaRunnable(Run);
		}

		public AndroidJavaRunnable runnable { get { return mRunnable; } }

		public void Run() {
			NativeWebView.Call("loadContent", mContent);
		}
	}

	private class PauseResumeRunnable {
		private bool mPaused;

		private AndroidJavaRunnable mRunnable;

		public PauseResumeRunnable(bool paused) {
			mPaused = paused;

			mRunnable = new AndroidJavaRunnable(Run);
		}

		public AndroidJavaRunnable runnable { get { return mRunnable; } }

		private void Run() {
			NativeWebView.Call("onApplicationPause", mPaused);
		}
	}

	private class SetBackKeyListenerRunnable {
		private IWebViewBackKeyHandler mHandler;

		private AndroidJavaRunnable mRunnable;

		public SetBackKeyListenerRunnable(IWebViewBackKeyHandler handler) {
			mHandler = handler;

			mRunnable = new AndroidJavaRunnable(Run);
		}

		public AndroidJavaRunnable runnable { get { return mRunnable; } }
		
		private void Run() {
			// A new proxy is installed on each call. With a null handler, the proxy ignores key
			// presses.
			NativeWebView.Call("setBackKeyListener", new WebViewDialogBackKeyProxy(mHandler));
		}
	}

	private class SetWebViewCallbackListener {
		private IWebViewHandler mHandler;

		private AndroidJavaRunnable mRunnable;

		public SetWebViewCallbackListener(IWebViewHandler handler) {
			mHandler = handler;

			mRunnable = new AndroidJavaRunnable(Run);
		}

		public AndroidJavaRunnable runnable { get { return mRunnable; } }

		private void Run() {
			NativeWebView.Call("setWebViewClientListener", new WebViewClientProxy(mHandler));
		}
	}

	private class AddJavaScriptInterfaceRunnable {
		private string mName;

		private AndroidJavaRunnable mRunnable;

		public AddJavaScriptInterfaceRunnable(string name) {
			mName = name;

			mRunnable = new AndroidJavaRunnable(Run);
		}

		public AndroidJavaRunnable runnable { get { return mRunnable; } }

		private void Run() {
			NativeWebView.Call("addJavaScriptInterface", mName);
		}
	}

	private class RemoveJavaScriptInterfaceRunnable {
		private string mName;

		private AndroidJavaRunnable mRunnable;

		public RemoveJavaScriptInterfaceRunnable(string name) {
			mName = name;

			mRunnable = new AndroidJavaRunnable(Run);
		}

		public AndroidJavaRunnable runnable { get { return mRunnable; } }

		private void Run() {
			NativeWebView.Call("removeJavaScriptInterface", mName);
		}
	}

	/// <summary>
	/// Implements the Java listener interface by matching method names. Each callback forwards to
	/// the handler only when one is set.
	/// </summary>
	private class WebViewClientProxy : AndroidJavaProxy {
		private IWebViewHandler mHandler;

		public WebViewClientProxy(IWebViewHandler handler) : base(WEBVIEW_CLIENT_INTERFACE_NAME) {
			mHandler = handler;
		}

		public void onPageStarted(string url) {
			if (mHandler != null) {
				mHandler.onPageStarted(url);
			}
		}

		public void onProgressChanged(int progress) {
			if (mHandler != null) {
				mHandler.onProgressChanged(progress);
			}
		}

		public void onPageFinished(string url) {
			if (mHandler != null) {
				mHandler.onPageFinished(url);
			}
		}

		public int shouldOverrideUrlLoading(string url) {
			if (url.StartsWith("alert://,")) {
				var splits = url.Split(',');
				var message = string.Empty;

				switch(splits.Length) {
					case 2 : {
						message = splits[1];
					} break;
					case 3 : {
						message = splits[2];
					} break;
				}

				if (!string.IsNullOrEmpty(message)) {
					NativeWebView.Call("createAlertDialog", WWW.UnEscapeURL(message, System.Text.Encoding.UTF8));
				}

				return 1;
			}
			else if (url.StartsWith("confirm://,")) {
				var splits = url.Split(',');
				if (splits.Length > 2) {
					var message = WWW.UnEscapeURL(splits[1], System.Text.Encoding.UTF8);
					var redirect = string.Format("javascript:{0}", splits[2]);

					NativeWebView.Call("createRedirectDialog", message, redirect);
				}

				return 1;
			}

			// For all other URLs, the handler's answer is returned, or 0 when no handler is set.
			if (mHandler != null) {
				return mHandler.shouldOverrideUrlLoading(url);
			}

			return 0;
		}

		public void onHandleJavaScript(string name, string data) {
			if (mHandler != null) {
				mHandler.onHandleJavaScript(name, data);
			}
		}
	}

	private class WebViewDialogBackKeyProxy : AndroidJavaProxy {
		private IWebViewBackKeyHandler mHandler;

		public WebViewDialogBackKeyProxy(IWebViewBackKeyHandler handler) : base(WEBVIEW_BACKKEY_INTERFACE_NAME) {
			mHandler = handler;
		}

		public void onBackKeyPressed() {
			if (mHandler != null) {
				mHandler.onBackKeyPressed();
			}
		}
	}

	public interface IWebViewHandler {
		void onPageStarted(string url);
		void onProgressChanged(int progress);
		void onPageFinished(string url);
		int shouldOverrideUrlLoading(string url);
		void onHandleJavaScript(string name, string data);
	}

	public interface IWebViewBackKeyHandler {
		void onBackKeyPressed();
	}

	/// <summary>
	/// Setter only. Each assignment posts the installation of a new proxy wrapping the value.
	/// </summary>
	public IWebViewHandler webviewHandler { set { currentActivity.Call("runOnUiThread", new SetWebViewCallbackListener(value).runnable); } }
	public IWebViewBackKeyHandler backkeyHandler { set { currentActivity.Call("runOnUiThread", new SetBackKeyListenerRunnable(value).runnable); } }

	/// <summary>
	/// Called directly on the calling thread, not posted to the UI thread.
	/// </summary>
	public bool isShowing { get{ return NativeWebView.Call<bool>("isShowing"); } }

	protected virtual void OnApplicationPause(bool paused) {
		currentActivity.Call("runOnUiThread", new PauseResumeRunnable(paused).runnable);
	}

	/// <summary>
	/// Dismisses the shared dialog, so destroying any instance hides it for all of them.
	/// </summary>
	protected override void OnDestroy() {
		Hide();
	}

	/// <summary>
	/// Example: with a native view of 1080x1920 and Screen at 540x960, the scale is 2, so a rect of
	/// (10,20,100,50) is shown at (20,40,200,100).
	/// </summary>
	public void Show() {
		var mUnityPlayer = currentActivity.Get<AndroidJavaObject>("mUnityPlayer");

		float widthScreen = mUnityPlayer.Call<int>("getWidth");
		float heightScreen = mUnityPlayer.Call<int>("getHeight");

		float widthRoot = Screen.width;
		float heightRoot = Screen.height;

		mScaleFactor = new Vector2(widthScreen / widthRoot, heightScreen / heightRoot);
		var rc = contentRect;
		rc.x *= mScaleFactor.x;
		rc.y *= mScaleFactor.y;
		rc.width *= mScaleFactor.x;
		rc.height *= mScaleFactor.y;
		currentActivity.Call("runOnUiThread", new ShowRunnable((int)rc.x, (int)rc.y, (int)rc.width, (int)rc.height).runnable);
	}

	public void Hide() {
		currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(DismissWebViewDialog));
	}

	public void LoadUrl(string url) {
		currentActivity.Call("runOnUiThread", new LoadUrlRunnable(url).runnable);
	}

	public void LoadContent(string content) {
		currentActivity.Call("runOnUiThread", new LoadContentRunnable(content).runnable);
	}

	public void AddJavaScriptInterface(string name) {
		currentActivity.Call("runOnUiThread", new AddJavaScriptInterfaceRunnable(name).runnable);
	}

	public void RemoveJavaScriptInterface(string name) {
		currentActivity.Call("runOnUiThread", new RemoveJavaScriptInterfaceRunnable(name).runnable);
	}

	// Native View AutoLayout Implementation
	[RuntimeInitializeOnLoadMethod]
	private static void Load() {
		EnsureInstance();
	}

	protected RectTransform mCachedRectTransform;

	protected RectTransform rectTransform {
		get {
			return mCachedRectTransform ?? (mCachedRectTransform = GetComponent<RectTransform>());
		}
	}

	[SerializeField] protected Canvas m_RootCanvas;

	protected Canvas rootCanvas {
		get {
			if (m_RootCanvas == null) {
				// Searched only while the field is unset. It takes the first Canvas found under
				// the root transform.
				m_RootCanvas = rectTransform.root.GetComponentInChildren<Canvas>();
			}
			return m_RootCanvas;
		}
	}

	protected Vector2 mScaleFactor = Vector2.one;

	/// <summary>
	/// GetWorldCorners fills corners in the order bottom-left, top-left, top-right, bottom-right,
	/// so [1] and [3] span the rect. The y values are flipped to a top-left origin: with
	/// Screen.height 960, y 900 becomes 60.
	/// </summary>
	protected Rect contentRect {
		get {
			var rect = new Vector3[4];

			var camera = rootCanvas.worldCamera;
			rectTransform.GetWorldCorners(rect);

			var topLeft = RectTransformUtility.WorldToScreenPoint(camera, rect[1]);
			var bottomRight = RectTransformUtility.WorldToScreenPoint(camera, rect[3]);

			topLeft.y = Screen.height - topLeft.y;
			bottomRight.y = Screen.height - bottomRight.y;

			return new Rect(topLeft.x, topLeft.y, bottomRight.x - topLeft.x, bottomRight.y - topLeft.y);
		}
	}
}
