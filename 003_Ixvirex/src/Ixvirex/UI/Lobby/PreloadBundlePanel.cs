/*
 * Shows a lobby banner while asset bundles are preloaded in the background. Show waits three
 * seconds in a coroutine, then starts BundlePreloader and slides the banner in. After that,
 * BundlePreloader's events drive the panel. A check that finds zero bundles hides it, progress
 * events update the text, and reaching the total shows the completed text before the banner slides
 * back out. When that slide-out tween ends, Hide runs. Hide, the close button and OnDestroy all
 * interrupt loading.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using Localization = Ixvirex.Localization;


namespace Ixvirex.UI.Lobby
{
	/// <summary>
	///     預先下載 Bundle 面板。
	///     功能：進入大廳 3 秒後自動確認並開始下載。
	/// </summary>
	public class PreloadBundlePanel : MonoBehaviour
	{
		[SerializeField]
		private Canvas				m_Canvas;			// 覆蓋在大廳上層的 Canvas
		[SerializeField]
		private CanvasGroup			m_CanvasGroup;		// 用來遮擋點擊。
		[SerializeField]
		private RectTransform		m_TweenTargetRectTrans;		// 吉祥物 RawImage 的 Rect
		[SerializeField]
		private Button				m_CloseButton;		// 關閉按鈕
		[SerializeField]
		private Text				m_Progressing;		// 進度：0/0
		[SerializeField]
		private Text				m_Completed;		// 下載完成

		private Tweener				mTween;				// 下載完成後用來淡出淡入稍作等待的顯示時間
		private bool				mIsShow;			// 面板是否為開啟狀態
		private Coroutine			mCoroutine;			// 面板延遲開啟的 Coroutine


		// ---


		public static void Check()
		{
			if (!PlayerPrefsManager.PreloadSettingFirstActivation && PlayerPrefsManager.PreloadActivated)
			{
				PlayerPrefsManager.PreloadSettingFirstActivation = true;

				// Doubled braces become literal braces in string.Format, which keeps the JSON
				// object intact.
				string json = string.Format("user_setting {{\"preload\":\"1\"}}");
				SocketRequestFactory.Create(SocketReqMode.Background, json).Send();
			}
		}

		private void Awake()
		{
			// 註冊事件
			BundlePreloader.Event_CheckCompleted	+= Event_CheckCompleted;
			BundlePreloader.Event_LoadingProgress	+= Event_LoadingProgress;
			BundlePreloader.Event_Interrupt			+= Event_Interrupt;
			m_CloseButton.onClick.AddListener(OnCloseButton_Click);

			m_Completed.text	= Localization.Get("介面文字/下載完成");
			m_Progressing.text	= string.Empty;
		}

		private void OnDestroy()
		{
			// 解除事件
			BundlePreloader.Event_CheckCompleted	-= Event_CheckCompleted;
			BundlePreloader.Event_LoadingProgress	-= Event_LoadingProgress;
			BundlePreloader.Event_Interrupt			-= Event_Interrupt;
			m_CloseButton.onClick.RemoveListener(OnCloseButton_Click);

			BundlePreloader.Interrupt();
		}


		/// <summary>
		///   開啟面板
		/// </summary>
		public void Show()
		{
			mIsShow = true;

			// With preload off or already completed there is nothing to show, and Hide also stops
			// any pending delayed check.
			if (!PlayerPrefsManager.PreloadActivated || BundlePreloader.IsCompleted)
			{
				Hide();
				return;
			}

			// 顯示查詢畫面後若使用者關閉則可以中斷重來讓面板延遲後再開啟
			if (null != mCoroutine)
			{
				// Only one delayed check runs at a time, and a second Show starts the three-second
				// wait over.
				StopCoroutine(mCoroutine);
			}
			mCoroutine = StartCoroutine(DelayToCheck());
		}

		/// <summary>
		///   關閉面板
		/// </summary>
		public void Hide()
		{
			// mIsShow is cleared first, so if the interrupt event comes back, Event_Interrupt does
			// not call Hide again.
			mIsShow = false;
			m_Canvas.enabled = false;
			m_CanvasGroup.SetActiveWithAlpha(false);

			if (null != mCoroutine)
			{
				StopCoroutine(mCoroutine);
			}

			if (BundlePreloader.IsLoading)
			{
				BundlePreloader.Interrupt();
			}
		}


		/// <summary>
		///   過幾秒後面板，開始自動檢查是否需要自動下載或繼續下載
		/// </summary>
		private System.Collections.IEnumerator DelayToCheck()
		{
			yield return new WaitForSeconds(3F);

			BundlePreloader.CheckAndLoad();

			// 初始化畫面
			Vector2 currentPos	= m_TweenTargetRectTrans.anchoredPosition;
			currentPos.y		= 100F;
			m_TweenTargetRectTrans.anchoredPosition = currentPos;
			mTween = m_TweenTargetRectTrans.DOAnchorPosY(0F, 1F);
			mTween.SetDelay(0F);
			mTween.SetAutoKill(false);
			mTween.OnComplete(OnTweenComplete);
			mTween.isBackwards = true;
			mTween.Goto(0F);

			// 顯示開啟
			mTween.PlayForward();
			Check();
		}


		/// <summary>
		///   更新進度文字：進度：%d1/%d2
		/// </summary>
		private void RefreshProgressing(int _current, int _total)
		{
			// Only the current count is wrapped in green rich text. For 3 of 10, {0} gets the
			// colored 3 and {1} gets 10.
			string t0 = string.Format("<color=#00ff00>{0}</color>", _current);
			m_Progressing.text = string.Format(Localization.Get("介面文字/下載進度"), t0, _total);
		}

		/// <summary>
		///   下載完成設置狀態
		/// </summary>
		private void DownloadCompleted()
		{
			m_Progressing.text = string.Empty;
			m_Progressing.gameObject.SetActive(false);
			m_CloseButton.gameObject.SetActive(false);
			m_Completed.gameObject.SetActive(true);

			// 延遲自動關閉顯示
			mTween.SetDelay(3F);
			mTween.Restart(true);
			mTween.Goto(1F, false);
			mTween.PlayBackwards();
		}


		private void OnTweenComplete()
		{
			// The forward slide-in also fires OnComplete, so only a backward completion hides the
			// panel.
			if (mTween.isBackwards)
			{
				Hide();
			}
		}

		private void OnCloseButton_Click()
		{
			// The panel does not hide here. It hides when BundlePreloader raises its interrupt
			// event.
			BundlePreloader.Interrupt();
		}


		// ---


		private void Event_CheckCompleted(int _total)
		{
			// A total of zero means nothing needs downloading, so the banner is never shown.
			if (0 == _total)
			{
				Hide();
				return;
			}

			// 顯示開啟
			m_Canvas.enabled = true;
			m_CanvasGroup.SetActiveWithAlpha(true);
			m_Completed.gameObject.SetActive(false);
			m_Progressing.gameObject.SetActive(true);
			m_CloseButton.gameObject.SetActive(true);
		}

		private void Event_LoadingProgress(int _current, int _total)
		{
			// A current count equal to or above the total, such as 10 of 10, counts as completed.
			if (_current < _total)
			{
				RefreshProgressing(_current, _total);
			}
			else
			{
				DownloadCompleted();
			}
		}
		
		private void Event_Interrupt()
		{
			if (mIsShow)
			{
				Hide();
			}
		}
	}
}
