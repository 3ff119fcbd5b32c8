/*
 * Draws an on-screen joystick driven by InputManager's role-control events: a press places both
 * base and knob at the press point, drags move the knob within a fixed radius, and release hides
 * them. Screen pixels are mapped into a 1920x1080 reference space whose origin is the screen
 * centre. A tutorial tip tints the icons, shows stretched copies of them and runs an Animator; it
 * hides while the stick is held and returns on release.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
	public class JoyStick : MonoBehaviour
	{
		/// <summary>
		/// joystick 使用到的常數
		/// </summary>
		private const float JOYSTICK_TOUCH_AREA_DISTANCE = 60f;	//搖桿可以拖動到最大位置
		/// <summary>
		/// Reference resolution used to turn screen pixels into centre-origin positions.
		/// </summary>
		private const int GAME_SCREEN_WIDTH = 1920;
		private const int GAME_SCREEN_HEIGHT = 1080;


		#region 編輯器上的參數
		[SerializeField]
		private RectTransform mArea = null;
		[SerializeField]
		private RectTransform mTouch = null;
		[SerializeField]
		private Image mAreaIcon = null;
		[SerializeField]
		private Image mTouchIcon = null;
		#endregion

		//------------------ Tip變數

		[SerializeField]
		private GameObject m_AnimatorRoot = null;

		[TooltipAttribute("教學專用提示")]
		[SerializeField]
		private RuntimeAnimatorController m_TipController = null;

		private Animator mTipAnimator = null;

        /// <summary>
        /// mIsTipInit ensures the copies and Animator are created once; mIsTipAvailable marks that
        /// the tip should show whenever the stick is idle.
        /// </summary>
        private bool mIsTipInit = false;

		private bool mIsTipAvailable = false;

		private const string TIP_ANIMATOR_BOOL = "Show";


		private Vector2 mStartTouchPos = Vector2.zero;  //開始操作時的點選位置

		private System.Collections.Generic.List<GameObject> mTips = new System.Collections.Generic.List<GameObject>();

		void Awake()
		{
			// These events are static, so the handlers must be removed in OnDestroy or they would
			// keep running on a destroyed component.
			InputManager.Event_RoleControlBegin += OnRoleControlBegin;
			InputManager.Event_RoleControlHandle += OnRoleControlHandle;
			InputManager.Event_RoleControlEnd += OnRoleControlEnd;
			DisplayJoyStick(false);
		}

		void OnDestroy()
		{
			InputManager.Event_RoleControlBegin -= OnRoleControlBegin;
			InputManager.Event_RoleControlHandle -= OnRoleControlHandle;
			InputManager.Event_RoleControlEnd -= OnRoleControlEnd;
		}

		#region 教學Tip處理
		/// <summary>
		/// 遊戲教學用提示開啟
		/// </summary>
		public void OpenTip()
		{
			// Expects mArea, mTouch and m_AnimatorRoot to be assigned.
			if (!mIsTipInit)
			{
					mTips.Add(DuplicateIcon(mArea));
					mTips.Add(DuplicateIcon(mTouch));

					if (mTipAnimator == null)
					{
						mTipAnimator = m_AnimatorRoot.AddComponent<Animator>();
					}

					mTipAnimator.runtimeAnimatorController = m_TipController;
					mTipAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
					mIsTipInit = true;
			}

			if (!mIsTipAvailable)
			{
				ShowTip();
				mIsTipAvailable = true;
			}
		}

		/// <summary>
		/// 關閉遊戲教學提示
		/// </summary>
		public void CloseTip()
		{
			// Expects OpenTip to have run, since HideTip uses mTipAnimator.
			HideTip();
			mIsTipAvailable = false;
		}

		private void ShowTip()
		{
			mAreaIcon.color = Color.cyan;
			mTouchIcon.color = Color.cyan;

			for (int i = 0; i < mTips.Count; i++)
				mTips[i].SetActive(true);

			mTipAnimator.enabled = true;
			mTipAnimator.SetBool(TIP_ANIMATOR_BOOL, true);
		}

		private void HideTip()
		{
			mAreaIcon.color = Color.white;
			mTouchIcon.color = Color.white;

			for (int i = 0; i < mTips.Count; i++)
				mTips[i].SetActive(false);

			mTipAnimator.SetBool(TIP_ANIMATOR_BOOL, false);
			mTipAnimator.enabled = false;
		}

		/// <summary>
		/// 因為Joystick使用的原圖會與箭頭圖相黏，所以需要新增一個Instance出來
		/// </summary>
		private GameObject DuplicateIcon(RectTransform _target)
		{
			GameObject mOutTarget = GameObject.Instantiate(_target.gameObject);
			RectTransform mOut = mOutTarget.GetComponent<RectTransform>();
			// Parented under the original with full anchors and zero offsets, the copy covers the
			// same rectangle and is hidden along with it by DisplayJoyStick.
			mOut.SetParent(_target, false);
			mOut.anchorMax = Vector2.one;
			mOut.anchorMin = Vector2.zero;
			mOut.pivot = new Vector2(0.5f, 0.5f);
			mOut.offsetMax = Vector2.zero;
			mOut.offsetMin = Vector2.zero;
			mOut.SetDefaultScale();
			mOutTarget.SetActive(true);
			return mOutTarget;
		}
		#endregion


		#region Joystick運作
		private void OnRoleControlBegin(int _fingerID, Vector2 _pos)
		{
			// The raw screen position is kept so OnRoleControlHandle can clamp drags against it.
			mStartTouchPos = _pos;
            _pos.x *= (float)GAME_SCREEN_WIDTH / Screen.width;
			_pos.y *= (float)GAME_SCREEN_HEIGHT / Screen.height;
			// On a 1280x720 screen a press at (320,180) scales by 1.5 to (480,270), then becomes
			// (-480,-270) relative to the centre.
			Vector2 mVec = new Vector2(_pos.x - (GAME_SCREEN_WIDTH / 2), _pos.y - (GAME_SCREEN_HEIGHT / 2));

			if (mArea != null)
			{
				mArea.SetPositionOfPivot(mVec);
			}

			if (mTouch != null)
			{
				mTouch.SetPositionOfPivot(mVec);
			}

			if (mIsTipAvailable && mTipAnimator != null && mTipAnimator.enabled)
			{
				HideTip();
			}
			DisplayJoyStick(true);
		}

		private void OnRoleControlHandle(int _fingerID, Vector2 _pos)
		{
			float mDistance = Vector2.Distance(mStartTouchPos, _pos);
			// The 60 radius is measured in raw screen pixels before scaling: from a start at
			// (100,100), a drag to (200,100) is 100 away and is pulled back to (160,100).
			if (JOYSTICK_TOUCH_AREA_DISTANCE < mDistance)
			{
				Vector2 mDir = _pos - mStartTouchPos;
				_pos = mStartTouchPos + mDir.normalized * JOYSTICK_TOUCH_AREA_DISTANCE;
			}

			_pos.x *= (float)GAME_SCREEN_WIDTH / Screen.width;
			_pos.y *= (float)GAME_SCREEN_HEIGHT / Screen.height;
			Vector2 mVec = new Vector2(_pos.x - (GAME_SCREEN_WIDTH / 2), _pos.y - (GAME_SCREEN_HEIGHT / 2));
			if (mTouch != null)
			{
				mTouch.SetPositionOfPivot(mVec);
			}
		}

		private void OnRoleControlEnd(int _fingerID, Vector2 _pos)
		{
			// Shows the tip again after release if it is still available.
			if (mIsTipAvailable && mTipAnimator != null)
			{
				ShowTip();
			}
			DisplayJoyStick(false);
		}

		private void DisplayJoyStick(bool _isDisplay)
		{
			if (mArea != null)
			{
				mArea.gameObject.SetActive(_isDisplay);
			}

			if (mTouch != null)
			{
				mTouch.gameObject.SetActive(_isDisplay);
			}
		}
		#endregion
	}
}
