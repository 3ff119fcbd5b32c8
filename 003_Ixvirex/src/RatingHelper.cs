/*
 * Shows a native Android rating dialog and reports the pressed button to Unity code. ShowDialog
 * moves to the Android UI thread, where Show builds the dialog once and then reuses it. Clicks
 * land in RatingDialogListener.onClick, which opens the store page for the positive button and
 * dispatches the button id through UnityThreadHelper to DialogButtonClicked subscribers.
 */
using System;
using Ixvirex;
using UnityEngine;
using UnityThreading;

public static class RatingHelper
{
	private class RatingDialogListener : AndroidJavaProxy
	{
		public event UnityEngine.Events.UnityAction<int> ButtonClicked;

		public RatingDialogListener() : base("android/content/DialogInterface$OnClickListener")
		{
		}

		void onClick(AndroidJavaObject dialog, int button)
		{
			if (button == -1)
			{
				AndroidJavaObject activity = new AndroidJavaClass("com/unity3d/player/UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
				AndroidJavaObject uri = new AndroidJavaClass("android/net/Uri").CallStatic<AndroidJavaObject>("parse", string.Format("market://details?id={0}", activity.Call<string>("getPackageName")));
				AndroidJavaObject intent = new AndroidJavaObject("android/content/Intent", "android.intent.action.VIEW", uri);
				activity.Call("startActivity", intent);
			}

			// Every button, the positive one included, is forwarded. The id travels in UserData,
			// and OnClick casts it back to int when the dispatcher runs the task.
			Task task = Task.Create(new Action<Task>(OnClick));
			task.UserData = button;
			UnityThreadHelper.Dispatcher.Dispatch(task);
		}

		void OnClick(Task task)
		{
			if (ButtonClicked != null)
			{
				ButtonClicked((int)task.UserData);
			}
		}
	}

	private class RatingDialogOnShowListener : AndroidJavaProxy
	{
		public RatingDialogOnShowListener() : base("android/content/DialogInterface$OnShowListener")
		{
		}

		void onShow(AndroidJavaObject dialog)
		{
			// Once the dialog is shown, the negative (-2) and neutral (-3) slots take the positive
			// button's height.
			AndroidJavaObject positiveButton = dialog.Call<AndroidJavaObject>("getButton", -1);
			int height = positiveButton.Call<int>("getHeight");
			dialog.Call<AndroidJavaObject>("getButton", -2).Call("setHeight", height);
			dialog.Call<AndroidJavaObject>("getButton", -3).Call("setHeight", height);
		}
	}

	/// <summary>
	/// One listener serves the single dialog, so handlers added through DialogButtonClicked stay
	/// attached across every showing.
	/// </summary>
	private static RatingDialogListener Listener = new RatingDialogListener();
	private static AndroidJavaObject RatingDialog;
	private static bool Inited = false;

	public static event UnityEngine.Events.UnityAction<int> DialogButtonClicked
	{
		add { Listener.ButtonClicked += value; }
		remove { Listener.ButtonClicked -= value; }
	}

	public static void ShowDialog()
	{
		// Android dialogs must be created and shown on the UI thread, so Show is posted there
		// instead of running on Unity's thread.
		new AndroidJavaClass("com/unity3d/player/UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity").Call(
			"runOnUiThread", new AndroidJavaRunnable(Show));
	}

	private static void InitializeDialog()
	{
		// The dialog is built only once, so the message and labels are read from Localization only
		// on the first show.
		if (Inited)
		{
			return;
		}

		AndroidJavaObject activity = new AndroidJavaClass("com/unity3d/player/UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject alertDialogBuilder = new AndroidJavaObject("android/app/AlertDialog$Builder", activity);

		RatingDialog = alertDialogBuilder.Call<AndroidJavaObject>("create");
		RatingDialog.Call("setOnShowListener", new RatingDialogOnShowListener());
		RatingDialog.Call("setMessage", Localization.Get("評價/內文"));
		RatingDialog.Call("setButton", -1, Localization.Get("評價/按鈕1"), Listener);
		RatingDialog.Call("setButton", -3, Localization.Get("評價/按鈕3"), Listener);
		// With cancel and outside-touch both disabled, the dialog can close only through its
		// buttons.
		RatingDialog.Call("setCancelable", false);
		RatingDialog.Call("setCanceledOnTouchOutside", false);
		Inited = true;
	}

	private static void Show()
	{
		InitializeDialog();
		RatingDialog.Call("show");
	}
}
