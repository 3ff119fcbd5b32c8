/*
 * Opens the Android native date picker dialog from Unity and reports the chosen date through a
 * UnityEvent. Show moves to the Android UI thread, where CreateDatePickerDialog builds the dialog
 * with two AndroidJavaProxy listeners. The date-set proxy feeds OnDateSet, which stores the date
 * and raises onDateSet. The dismiss proxy clears the flag that blocks a second dialog. Months are
 * 1-based on the Unity side and converted at both edges of the Java call.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using UnityEngine.Events;

[RequireComponent( typeof( RectTransform ) )]
public class DatePicker : UIBehaviour
{
    protected const string UNITY_PLAYER_CLASS_NAME = "com/unity3d/player/UnityPlayer";
    protected const string UNITY_ACTIVITY_FIELD_NAME = "currentActivity";
    protected const string ANDROID_DATEPICKER_DIALOG_CLASS_NAME = "android/app/DatePickerDialog";
    protected const string ANDROID_DATESET_LISTENER_CLASS_NAME = "android/app/DatePickerDialog$OnDateSetListener";

    [System.NonSerialized]
    protected int mYear;

    [System.NonSerialized]
    protected int mMonth;

    [System.NonSerialized]
    protected int mDay;

    /// <summary>
    /// True from Show until Android reports the dialog dismissed; while it is true, Show does
    /// nothing.
    /// </summary>
    private bool mIsShowing;

    [System.Serializable]
    public class DateSetEvent : UnityEvent<int, int, int> { }

    [UnityEngine.SerializeField]
    protected DateSetEvent m_OnDateSet = new DateSetEvent();

    public int Year { get { return mYear; } }
    public int Month { get { return mMonth; } }
    public int Day { get { return mDay; } }

    public DateSetEvent onDateSet { get { return m_OnDateSet ; }  set { m_OnDateSet = value; } }


    /// <summary>
    /// Seeds today's date so the first dialog opens on it; later dialogs open on the last date
    /// picked.
    /// </summary>
    protected override void Awake()
    {
        DateTime dtNow = DateTime.Now;
        mYear = dtNow.Year;
        mMonth = dtNow.Month;
        mDay = dtNow.Day;
    }

    public void Show()
    {
        if (mIsShowing)
            return;

        mIsShowing = true;

        // The dialog is created inside a Java Runnable passed to runOnUiThread, so Android builds
        // it on its UI thread instead of Unity's.
        currentActivity.Call("runOnUiThread", new UnityEngine.AndroidJavaRunnable(CreateDatePickerDialog)); 
    }

    private static UnityEngine.AndroidJavaObject currentActivity
    {
        get
        { 
            // Looks up the current activity again on every access, through UnityPlayer's static
            // field.
            return new UnityEngine.AndroidJavaClass(UNITY_PLAYER_CLASS_NAME).GetStatic<UnityEngine.AndroidJavaObject>(UNITY_ACTIVITY_FIELD_NAME); 
        }
    }


    private class OnDateSetListener :
    UnityEngine.AndroidJavaProxy
    {
        private UnityEngine.Events.UnityAction<int, int, int> mDateSetListener;

        public OnDateSetListener(UnityEngine.Events.UnityAction<int,int,int> listener)
        : base(ANDROID_DATESET_LISTENER_CLASS_NAME)
        {
            mDateSetListener = listener;
        }

        /// <summary>
        /// AndroidJavaProxy dispatches by method name, so this name and its parameters must match
        /// onDateSet in the Java listener interface.
        /// </summary>
        public void onDateSet(UnityEngine.AndroidJavaObject datepicker, int year, int month, int day)
        {
            mDateSetListener.Invoke(year, month, day);
        }
    }

    private void OnDateSet(int year,int  month, int day)
    {
        mYear = year; 
        // Java months run from 0 to 11, so a March pick arrives as 2 and is stored as 3.
        mMonth = month +1; 
        mDay = day;

        // Runs from the Android callback, so listeners are dispatched to Unity's main thread.
        UnityThreadHelper.Dispatcher.Dispatch(() => m_OnDateSet.Invoke(mYear, mMonth, mDay));
    }


    private class OnDismissListener :
    UnityEngine.AndroidJavaProxy
    {
        private UnityEngine.Events.UnityAction mDismissListener;

        public OnDismissListener(UnityEngine.Events.UnityAction listener)
            : base("android/content/DialogInterface$OnDismissListener")
        {
            mDismissListener = listener;
        }

        public void onDismiss(UnityEngine.AndroidJavaObject dialog)
        {
            mDismissListener.Invoke();
        }
    }

    private void OnDismiss()
    {
        mIsShowing = false;
    }



    private void CreateDatePickerDialog()
    {
        UnityEngine.AndroidJavaObject currentActivity = DatePicker.currentActivity;
        UnityEngine.AndroidJavaProxy dateSetListener = new OnDateSetListener(OnDateSet);

        // Arguments follow the DatePickerDialog constructor order of context, listener, year,
        // month and day. The stored month goes back to 0-based here, so month 3 is passed as 2.
        UnityEngine.AndroidJavaObject dialog = new UnityEngine.AndroidJavaObject(
                                                    ANDROID_DATEPICKER_DIALOG_CLASS_NAME,
                                                    currentActivity,
                                                    dateSetListener,
                                                    mYear,
                                                    mMonth - 1,
                                                    mDay
                                               );

        // Without this listener mIsShowing would stay true, and Show would never open another
        // dialog.
        UnityEngine.AndroidJavaProxy dismissListener = new OnDismissListener(OnDismiss);
        dialog.Call("setOnDismissListener", dismissListener);
        dialog.Call("show");
    }

}
