using System;

#if UNITY_EDITOR || UNITY_WIN || UNITY_STANDALONE

using UnityEngine.EventSystems;
#else
using UnityEngine.EventSystems;
#endif
using UnityEngine;

public partial class InputManager : MonoBehaviour
{
    private static bool mIsLock = false;
    /// <summary>
    /// 實例
    /// </summary>
    private static InputManager mInstance = null;
    public static InputManager Instance
    {
        get { return mInstance; }
    }
    /// <summary>
    /// 事件狀態
    /// </summary>
    private enum InputState
    {
        Begin,  //Touch執行Down｜Mouse執行滑鼠鍵按下
        Handle, //Touch執行有碰觸螢幕｜Mouse執行滑鼠鍵長按
        End,    //Touch執行Up或Cancel｜Mouse執行滑鼠鍵放開
    }






    public static void LockAll()
    {
        mIsLock = true;
    }
    public static void UnlockAll()
    {
        mIsLock = false;
    }
    #region 事件部分
    /// <summary>
    /// 事件委派
    /// </summary>
    /// <param name="_fingerID">手指ID紀錄</param>
    /// <param name="_mousePt">控制項目的座標位置{ 暫時使用位置,蘇可能会更改 }</param>
    /// 
    public static event System.Action<int, Vector2> Event_RoleControlBegin = delegate { };
    public static event System.Action<int, Vector2> Event_RoleControlHandle = delegate { };
    public static event System.Action<int, Vector2> Event_RoleControlEnd = delegate { };



    public static event System.Action<int, Vector2> Event_CameraControlBegin = delegate { };
    public static event System.Action<int, Vector2> Event_CameraControlHandle = delegate { };
    public static event System.Action<int, Vector2> Event_CameraControlEnd = delegate { };

    #endregion
    #region 實作部分
    void Start()
    {
        if (mInstance == null)
        {
            mInstance = this;
            SetTouchLogic(TouchLogicType.Standard);
        }
    }
    void OnDestroy()
    {
        if (mInstance == this)
        {
            SetTouchLogic(TouchLogicType.None);
            mInstance = null;
        }
    }
    void Update()
    {
        if (mIsLock == false)
        {
            GetTouchPoint();
        }
    }
    void GetTouchPoint()
    {
        if (mTouchLogic == null)
        {
            return;
        }
        if (Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.OSXEditor)
        {
            //滑鼠和鍵盤的更新
            GetTouchPoint_mouse_editor();
            GetTouchPoint_key_editor();
        }
        else
        {
            //一般的更新
            GetTouchPoint_normal();
        }

    }

    /// <summary>
    /// 選擇到底該觸發哪個指令
    /// </summary>
    /// <param name="_mousePt"></param>
    /// <param name="_state"></param>
    void AssignCommand(int _fingerID, Vector2 _mousePt, InputState _state, int _usage)
    {
        switch (_usage)
        {
            case TouchUsageFlag.ROLE_CTRL: AssignCommand_RoleControl(_fingerID, _mousePt, _state); break;
            case TouchUsageFlag.CAMERA_CTRL: AssignCommand_CameraControl(_fingerID, _mousePt, _state); break;
        }


    }
    /// <summary>
    /// 依操作狀態來執行角色操控
    /// </summary>
    /// <param name="_mousePt"></param>
    /// <param name="_state"></param>
    void AssignCommand_RoleControl(int _fingerID, Vector2 _mousePt, InputState _state)
    {

        switch (_state)
        {
            case InputState.Begin: BroadcastPointerEvent(Event_RoleControlBegin, _fingerID, _mousePt); break;
            case InputState.Handle: BroadcastPointerEvent(Event_RoleControlHandle, _fingerID, _mousePt); break;
            case InputState.End: BroadcastPointerEvent(Event_RoleControlEnd, _fingerID, _mousePt); break;
        }
    }
    /// <summary>
    /// 依操作狀態來執行視角控制
    /// </summary>
    /// <param name="_mousePt"></param>
    /// <param name="_state"></param>
    void AssignCommand_CameraControl(int _fingerID, Vector2 _mousePt, InputState _state)
    {

        switch (_state)
        {
            case InputState.Begin: BroadcastPointerEvent(Event_CameraControlBegin, _fingerID, _mousePt); break;
            case InputState.Handle: BroadcastPointerEvent(Event_CameraControlHandle, _fingerID, _mousePt); break;
            case InputState.End: BroadcastPointerEvent(Event_CameraControlEnd, _fingerID, _mousePt); break;
        }
    }
    void BroadcastPointerEvent(System.Action<int, Vector2> _eventDelegate, int _fingerID, Vector2 _mousePt)
    {
        if (_eventDelegate != null)
        {
            _eventDelegate(_fingerID, _mousePt);
        }
    }


    #endregion
    #region CheckTouchUI
    bool CheckTouchUI(int _fingerID)
    {
        if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject(_fingerID))
        {
            return true;
        }
        return false;
    }
    #endregion

    #region 操控管理
    /// <summary>
    /// 取得現在登錄的操控類型
    /// </summary>
    /// <returns></returns>
    public TouchLogicType GetCurTouchLogicType()
    {
        return mTouchLogicType;
    }
    /// <summary>
    /// 設定多點觸控的選擇方式
    /// </summary>
    public void SetTouchLogic(TouchLogicType _type)
    {
        //選擇一樣,就不用改變
        if (mTouchLogicType == _type)
        {
            return;
        }

        //因為要繼承,所以需要先記錄一下當初的狀態
        TouchUsageData[] aUsageList = null;
        if (mTouchLogic != null)
        {
            aUsageList = mTouchLogic.GetUsageList();
        }

        //實例化新的操作邏輯物件
        switch (_type)
        {
            case TouchLogicType.Standard: mTouchLogic = new TouchLogic_Standard(); break;
            case TouchLogicType.Sniper: mTouchLogic = new TouchLogic_Sniper(); break;
            case TouchLogicType.MovePath: mTouchLogic = new TouchLogic_MovePath(); break;
            default: mTouchLogic = null; break;
        }
        if (mTouchLogic != null)
        {
            mTouchLogic.CheckUiTouchFunc = CheckTouchUI;
            mTouchLogic.ReleaseFingerFunc = ReleaseTouch;
            mTouchLogic.Initial(aUsageList);
        }
        else
        {
            if (aUsageList != null)
            {
                for (int i = 0; i < aUsageList.Length; i++)
                {
                    ReleaseTouch(aUsageList[i].Usage, aUsageList[i].FingerID);
                }
            }
        }

        //修改記錄內容
        mTouchLogicType = _type;

    }
    /// <summary>
    /// 釋策Touch,需要通知Command
    /// </summary>
    /// <param name="_usage"></param>
    /// <param name="_fingerID"></param>
    void ReleaseTouch(int _usage, int _fingerID)
    {
        if (_fingerID != TouchFingerData.UNUSED && _usage != TouchUsageFlag.NONE)
        {
            AssignCommand(_fingerID, Vector2.zero, InputState.End, _usage);
        }
    }
    #region 觸控判斷部分
    private TouchLogicType mTouchLogicType = TouchLogicType.None;
    private TouchLogic mTouchLogic = null;

    public TouchLogicType TouchType { get { return mTouchLogicType; } }
    #endregion
    #endregion

    #region 實作部分 AND 無效輸入的修正

    #region 輸入來源:Touch
    void GetTouchPoint_normal()
    {
        Touch[] aTouches = Input.touches;
        foreach (Touch aTouchData in aTouches)
        {
            //每一次必須要更新的內容
            int aUsage = 0;
            InputState aState = InputState.Begin;
            switch (aTouchData.phase)
            {
                case TouchPhase.Began:
                    aState = InputState.Begin;
                    aUsage = mTouchLogic.SetTouchFingerID(mTouchLogic.JudgeUsage(aTouchData.position), aTouchData.fingerId);
                    break;
                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    aState = InputState.Handle;
                    aUsage = mTouchLogic.GetTouchUsage(aTouchData.fingerId);
                    break;
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    aState = InputState.End;
                    aUsage = mTouchLogic.GetTouchUsage(aTouchData.fingerId);
                    mTouchLogic.ReleaseTouchUsage(aTouchData.fingerId);
                    break;
            }
            //如果該觸控點無效,就不做事件登錄;只有真的發生觸控事件才觸發
            if (aUsage == TouchUsageFlag.NONE)
            {
                continue;
            }

            //觸發事件
            AssignCommand(aTouchData.fingerId, aTouchData.position, aState, aUsage);
        }
    }
    #endregion
    #region 輸入來源:Mouse
    void GetTouchPoint_mouse_editor()
    {
        //目前是否已經登錄Mouse這個觸控點
        int aUsage = mTouchLogic.GetTouchUsage(TouchFingerData.MOUSE);

        //滑鼠用
        Vector2 aMousePt = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        if (aUsage == TouchUsageFlag.NONE)
        {   //還沒有登錄過的話
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {   //檢查觸及的點是否為建議

                if (!CheckTouchUI(TouchFingerData.MOUSE))
                {   //並非UI,就嘗試登錄
                    aUsage = mTouchLogic.SetTouchFingerID(mTouchLogic.JudgeUsage(aMousePt), TouchFingerData.MOUSE);
                    if (aUsage != TouchUsageFlag.NONE)
                    {
                        AssignCommand(TouchFingerData.MOUSE, aMousePt, InputState.Begin, aUsage);
                    }
                }
            }
        }
        else
        {   //已經登錄過Mouse了,所以只需要更新狀態
            if (Input.GetMouseButton(0) || Input.GetMouseButton(1))
            {   //指令為繼續傳送
                AssignCommand(TouchFingerData.MOUSE, aMousePt, InputState.Handle, aUsage);
            }
            else
            {   //發送結束後,釋策Mouse
                AssignCommand(TouchFingerData.MOUSE, aMousePt, InputState.End, aUsage);
                mTouchLogic.ReleaseTouchUsage(TouchFingerData.MOUSE);
            }
        }
    }
    #endregion
    #region 輸入來源:Key：about move
    /*
     * 移動的判定為WASD,需要虛擬出滑鼠的位置
     */
    void GetTouchPoint_key_editor()
    {
        //目前是否已經登錄Key這個觸控點
        int aUsage = mTouchLogic.GetTouchUsage(TouchFingerData.KEY);
        //按下的時候
        if (aUsage == TouchUsageFlag.NONE)
        {
            if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.D))
            {   //嘗試登錄
                aUsage = mTouchLogic.SetTouchFingerID(1, TouchFingerData.KEY);//鍵盤只能操控移動,所以直接指定
                if (aUsage != TouchUsageFlag.NONE)
                {
                    AssignCommand(TouchFingerData.KEY, new Vector2(Screen.width >> 2, Screen.height >> 2), InputState.Begin, aUsage);
                }
            }
        }
        else
        {
            if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.D))
            {   //已經登錄Key了,所以只需要更新狀態
                int aX = (Screen.width >> 2)
                    + (Input.GetKey(KeyCode.A) ? -60 : 0)
                    + (Input.GetKey(KeyCode.D) ? +60 : 0);
                int aY = (Screen.height >> 2)
                    + (Input.GetKey(KeyCode.W) ? +60 : 0)
                    + (Input.GetKey(KeyCode.S) ? -60 : 0);
                //指令為繼續傳送
                AssignCommand(TouchFingerData.KEY, new Vector2(aX, aY), InputState.Handle, aUsage);
            }
            else
            {   //發送結束後,釋策Key
                AssignCommand(TouchFingerData.KEY, new Vector2(Screen.width >> 2, Screen.height >> 2), InputState.End, aUsage);
                mTouchLogic.ReleaseTouchUsage(TouchFingerData.KEY);
            }
        }
    }
    #endregion

    #endregion
}
