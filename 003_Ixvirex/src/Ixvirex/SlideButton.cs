/*
 * Runs a button whose icon slides out by a set offset while the pointer hovers over it or presses
 * it, and slides back on exit or release. Awake wires the pointer events of the CustomButton on
 * the same object to MoveIn and PointDown. Each of these runs the matching optional callback and
 * sets the icon's destination through MoveIcon. Update then eases the icon halfway toward that
 * destination every frame. Callers supply the sprite, the slide offset and the callbacks through
 * the setters.
 */
namespace Ixvirex
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class SlideButton : MonoBehaviour
    {
        [SerializeField]   private Image IconImage;
        /// <summary>
        /// Must be assigned, because Show and Update use it without a null check.
        /// </summary>
        [SerializeField]   private RectTransform IconRect;
        private UnityAction MoveInCallBack;
        private UnityAction MoveOutCallBack;
        private UnityAction PointDownCallBack;
        private UnityAction PointUpCallBack;
        private Vector3 mIconPopUpOffset = Vector3.zero;
        private Vector3 mIconMoveDestination = Vector3.zero;
        private CustomButton mButton;
        private RectTransform mRectTrans;
        /// <summary>
        /// Shared by hover and press, so whichever pointer event came last decides whether the icon
        /// is out.
        /// </summary>
        private bool IsSelect;

        /// <summary>
        /// Resizes the image to the sprite's native size. The offset is stored even when no image
        /// is assigned, and it only takes effect the next time the icon pops up.
        /// </summary>
        public void SetImage(Sprite _image, Vector3 _popUpDir)
        {
            if (IconImage != null)
            {
                IconImage.sprite = _image;
                IconImage.SetNativeSize();
            }

            mIconPopUpOffset = _popUpDir;
        }

        /// <summary>
        /// mRectTrans is only set in Awake, so calls made before Awake are silently ignored.
        /// </summary>
        public void SetRectPosition(Vector3 _pos)
        {
            if (mRectTrans != null)
            {
                mRectTrans.anchoredPosition = _pos;
            }
        }

        public void SetMoveInCallBack(UnityAction _action)
        {
            MoveInCallBack = _action;
        }

        public void SetMoveOutCallBack(UnityAction _action)
        {
            MoveOutCallBack = _action;
        }

        public void SetPointDownCallBack(UnityAction _action)
        {
            PointDownCallBack = _action;
        }

        public void SetPointUpCallBack(UnityAction _action)
        {
            PointUpCallBack = _action;
        }

        public void Show()
        {
            gameObject.SetActive(true);
            // Snaps the icon home and resets its destination, so it doesn't slide in from a stale
            // popped-out position.
            IconRect.anchoredPosition = Vector3.zero;
            MoveIcon(false);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void Awake()
        {
            mRectTrans = GetComponent<RectTransform>();
            mButton = GetComponent<CustomButton>();
            mButton.onPointerEnter.AddListener(() => MoveIn(true));
            mButton.onPointerExit.AddListener(() => MoveIn(false));
            mButton.onPointerDown.AddListener(() => PointDown(true));
            mButton.onPointerUp.AddListener(() => PointDown(false));
            IsSelect = false;
        }

        private void Update()
        {
            // Halving the gap each frame: with an offset of (0, 40) the icon goes 20, 30, 35, 37.5
            // and so on.
            IconRect.anchoredPosition = Vector3.Lerp(IconRect.anchoredPosition, mIconMoveDestination, 0.5f);
        }

        private void OnDestroy()
        {
            // RemoveAllListeners also drops any listeners other code added to these events.
            mButton.onPointerEnter.RemoveAllListeners();
            mButton.onPointerExit.RemoveAllListeners();
            mButton.onPointerDown.RemoveAllListeners();
            mButton.onPointerUp.RemoveAllListeners();
        }

        private void MoveIn(bool _isSelect)
        {
            IsSelect = _isSelect;
            if (IsSelect)
            {
                if (MoveInCallBack != null)
                {
                    MoveInCallBack();
                }
            }
            else
            {
                if (MoveOutCallBack != null)
                {
                    MoveOutCallBack();
                }
            }

            MoveIcon(IsSelect);
        }

        /// <summary>
        /// Releasing runs PointUpCallBack and retracts the icon even if the pointer is still over
        /// the button.
        /// </summary>
        private void PointDown(bool _isDown)
        {
            IsSelect = _isDown;
            if (IsSelect)
            {
                if (PointDownCallBack != null)
                {
                    PointDownCallBack();
                }
            }
            else
            {
                if (PointUpCallBack != null)
                {
                    PointUpCallBack();
                }
            }

            MoveIcon(IsSelect);
        }

        private void MoveIcon(bool _isPopUp)
        {
            if (_isPopUp)
            {
                mIconMoveDestination = Vector3.zero + mIconPopUpOffset;
            }
            else
            {
                mIconMoveDestination = Vector3.zero;
            }
        }
    }
}
