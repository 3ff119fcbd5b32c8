/*
 * Button pressed by InputManager touch events rather than by EventSystem raycasts. A Begin event
 * within half the button's width of its position arms one raycast-filter test, and the result is
 * kept as mIsInside until the matching End event, while the filter itself always rejects the hit.
 * FixedUpdate turns mIsInside into synthetic pointer down, drag, up and exit calls at the latest
 * Handle position. mLockType picks whether role or camera control events drive the button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Ixvirex;

[RequireComponent(typeof(RectTransform))]
public class BlockRaycastButton : CustomButton, ICanvasRaycastFilter
{
    public enum ButtonState
    {
        Normal,
        Press,
    }

    public enum LockInputType
    {
        None,
        RoleCtrl,
        CameraCtrl,
    }

    /// <summary>
    /// Shared by all instances: raised by the raycast filter while a button with m_IsBlockFire has
    /// its touch inside, and reset by End events.
    /// </summary>
    public static bool TouchRayBlockButton = false;
    /// <summary>
    /// Armed by a Begin event within the radius and spent by a single raycast-filter call.
    /// </summary>
    private bool mIsTouchable = false;
    /// <summary>
    /// Once the filter sets it, it stays until End, so a touch that slides off the button keeps it
    /// pressed; it also gates position updates in the Handle events.
    /// </summary>
    private bool mIsInside = false;
    /// <summary>
    /// Set only by Handle events while inside and never reset, so a down event fired before the
    /// first Handle event uses the previous touch's position, or zero on the first touch.
    /// </summary>
    private Vector2 mScreenPos = Vector2.zero;
    private ButtonState mState = ButtonState.Normal;
    [SerializeField]
    private LockInputType mLockType = LockInputType.None;
    [SerializeField]
    private bool m_IsBlockFire = false;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        InitEvent();
    }

    protected override void OnDestroy() // Button.OnDestroy 有實作...
    {
        ClearEvent();
    }

    private void FixedUpdate()
    {
        // Two-state machine run each physics step. Example: in Normal with mIsInside true it fires
        // OnPointerDown and moves to Press; each later step in Press fires OnDrag; once End clears
        // mIsInside, the next step returns to Normal and fires OnPointerUp then OnPointerExit.
        switch (mState)
        {
            case ButtonState.Normal:
                if (mIsInside)
                {
                    mState = ButtonState.Press;
                    PointerEventData eventData = new PointerEventData(EventSystem.current);
                    eventData.position = mScreenPos;
                    OnPointerDown(eventData);
                }
                break;

            case ButtonState.Press:
                if (mIsInside)
                {
                    PointerEventData eventData = new PointerEventData(EventSystem.current);
                    eventData.position = mScreenPos;
                    OnDrag(eventData);
                }
                else
                {
                    mState = ButtonState.Normal;
                    PointerEventData eventData = new PointerEventData(EventSystem.current);
                    eventData.position = mScreenPos;
                    OnPointerUp(eventData);
                    OnPointerExit(eventData);
                }
                break;
        }
    }

    public void SetDraggable(bool _canDrag)
    {
        isDraggable = _canDrag;
    }

    public void SetBlockFire(bool _isBlockFire)
    {
        m_IsBlockFire = _isBlockFire;
    }

    public void SetLockType(LockInputType _type)
    {
        // Unsubscribes with the old type before switching, so no handler stays on the previous
        // InputManager events.
        ClearEvent();
        mLockType = _type;
        InitEvent();
    }

    public bool IsRaycastLocationValid(Vector2 screenPos, Camera eventCamera)
    {
        // Set before the touchable check; only raised here, the end handlers clear it.
        if (mIsInside && m_IsBlockFire)
            TouchRayBlockButton = true;

        if (!mIsTouchable)
        {
            return false;
        }

        Vector3 localPos = Vector3.zero;
        // The returned bool tells whether the screen ray meets the rectangle's plane; where the
        // touch began was already limited by IsInputPosInRadius.
        mIsInside = RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTrans, screenPos, eventCamera, out localPos);

        // Disarms the filter so later raycasts return early and mIsInside keeps this first result
        // for the rest of the touch.
        mIsTouchable = false;
        // Always false, so the EventSystem never counts this graphic as hit; presses come only
        // from FixedUpdate.
        return false;
    }

    // 各使用多個input指標，防止Image監聽不同手指的操作，讓Button認為這是單指觸控.
    private void InitEvent()
    {
        switch (mLockType)
        {
            case LockInputType.RoleCtrl:
                InputManager.Event_RoleControlBegin += OnRoleControlBegin;
                InputManager.Event_RoleControlHandle += OnRoleControlHandle;
                InputManager.Event_RoleControlEnd += OnRoleControlEnd;
                break;

            case LockInputType.CameraCtrl:
                InputManager.Event_CameraControlBegin += OnCameraControlBegin;
                InputManager.Event_CameraControlHandle += OnCameraControlHandle;
                InputManager.Event_CameraControlEnd += OnCameraControlEnd;
                break;
        }
    }

    private void ClearEvent()
    {
        switch (mLockType)
        {
            case LockInputType.RoleCtrl:
                InputManager.Event_RoleControlBegin -= OnRoleControlBegin;
                InputManager.Event_RoleControlHandle -= OnRoleControlHandle;
                InputManager.Event_RoleControlEnd -= OnRoleControlEnd;
                break;

            case LockInputType.CameraCtrl:
                InputManager.Event_CameraControlBegin -= OnCameraControlBegin;
                InputManager.Event_CameraControlHandle -= OnCameraControlHandle;
                InputManager.Event_CameraControlEnd -= OnCameraControlEnd;
                break;
        }
    }

    private void OnRoleControlBegin(int _fingerID, Vector2 _pos)
    {
        if (mLockType != LockInputType.RoleCtrl)
            return;

        if (!IsInputPosInRadius(_pos)) // 必須先判斷下，不然RayImpact判斷會與InputManager的CameraCtrl的邏輯衝突.
            return;

        mIsTouchable = true; // 告訴外層的 CanvasRenderer 可以判斷
    }

    private void OnRoleControlHandle(int _fingerID, Vector2 _pos)
    {
        if (mLockType != LockInputType.RoleCtrl)
            return;

        if (mIsInside) // 只要有記錄到 OnBegin 就啟動.
        {
            mScreenPos = _pos;
            return;
        }
    }

    private void OnRoleControlEnd(int _fingerID, Vector2 _pos)
    {
        if (mLockType != LockInputType.RoleCtrl)
            return;

        mIsTouchable = false;
        mIsInside = false;
        // mIsInside was cleared just above, so this always sets the shared flag back to false.
        TouchRayBlockButton = mIsInside && m_IsBlockFire;
    }

    private void OnCameraControlBegin(int _fingerID, Vector2 _pos)
    {
        if (mLockType != LockInputType.CameraCtrl)
            return;

        if (!IsInputPosInRadius(_pos))
            return;

        mIsTouchable = true;
    }

    private void OnCameraControlHandle(int _fingerID, Vector2 _pos)
    {
        if (mLockType != LockInputType.CameraCtrl)
            return;

        if (mIsInside)
        {
            mScreenPos = _pos;
            return;
        }
    }

    private void OnCameraControlEnd(int _fingerID, Vector2 _pos)
    {
        if (mLockType != LockInputType.CameraCtrl)
            return;
        mIsTouchable = false;
        mIsInside = false;
        TouchRayBlockButton = mIsInside && m_IsBlockFire;
    }

    /// <summary>
    /// Circle test in canvas space: the distance from the converted touch to
    /// rectTrans.localPosition must be below half the rect width, and height is ignored. Example: a
    /// width of 160 gives a radius of 80, so a touch 90 units away fails; with no BelongCanvas the
    /// test fails too.
    /// </summary>
    private bool IsInputPosInRadius(Vector2 _inputPos)
    {
        if (BelongCanvas == null)
            return false;

        Vector2 pos = Tools.TouchToCanvasPos(BelongCanvas, _inputPos, MonoSingletonBase<UIManager>.Instance.UICamera);
        if (Vector2.Distance(pos, rectTrans.localPosition) < rectTrans.rect.width * 0.5f)
            return true;

        return false;
    }
}
