/*
 * Connects Unity code to the AppsFlyer Android SDK through JNI wrappers. Events are sent by
 * posting a runnable to the current activity's UI thread. Attribution callbacks come back through
 * a Java proxy. The static constructor registers one shared listener with the SDK, so the first
 * use of any static member, including subscribing to an event, does that registration. Each public
 * event only forwards subscriptions to that listener. The listener turns Java maps into
 * dictionaries and hands them to UnityThreadHelper's dispatcher before raising its own events.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

using UnityThreading;

public static class AppsFlyerHelper
{
	/// <summary>
	/// Add and remove go straight to the shared listener, so a handler added here is raised by the
	/// listener's dispatched task, not by this class.
	/// </summary>
	public static event UnityAction<Dictionary<string, string>> InstallConversionDataLoaded
	{
		add { APPSFLYER_CONVERSION_LISTENER.InstallConversionDataLoaded += value; }
		remove { APPSFLYER_CONVERSION_LISTENER.InstallConversionDataLoaded -= value; }
	}

	public static event UnityAction<string> InstallConversionFailure
	{
		add { APPSFLYER_CONVERSION_LISTENER.InstallConversionFailure += value; }
		remove { APPSFLYER_CONVERSION_LISTENER.InstallConversionFailure -= value; }
	}


	public static event UnityAction<Dictionary<string, string>> AppOpenAttribution
	{
		add { APPSFLYER_CONVERSION_LISTENER.AppOpenAttribution += value; }
		remove { APPSFLYER_CONVERSION_LISTENER.AppOpenAttribution -= value; }
	}

	public static event UnityAction<string> AttributionFailure
	{
		add { APPSFLYER_CONVERSION_LISTENER.AttributionFailure += value; }
		remove { APPSFLYER_CONVERSION_LISTENER.AttributionFailure -= value; }
	}

	/// <summary>
	/// C# runs the field initializer at the bottom of the class before this body, so the listener
	/// already exists when it is passed to registerConversionListener.
	/// </summary>
	static AppsFlyerHelper()
	{
		AndroidJavaClass jclass = new AndroidJavaClass("com.appsflyer.AppsFlyerLib");
		AndroidJavaObject objAF = jclass.CallStatic<AndroidJavaObject>("getInstance");

		AndroidJavaClass jclassUnityPlayer = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaObject activity = jclassUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

		AppsFlyerHelper.AppsFlyerConversionListener listener = AppsFlyerHelper.APPSFLYER_CONVERSION_LISTENER;
		objAF.Call("registerConversionListener", activity, listener);
	}

	public static void Initialize(string key)
	{
	}

	/// <summary>
	/// Returns as soon as the runnable is posted; the SDK call happens later on the Android UI
	/// thread.
	/// </summary>
	public static void LogEvent(string eventName, Dictionary<string, string> eventDict)
	{
		AndroidJavaClass jclass = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaObject activity = jclass.GetStatic<AndroidJavaObject>("currentActivity");

		// The dictionary is stored by reference, so the call sends whatever it holds when the
		// posted Run executes, not when LogEvent was called.
		AppsFlyerLogEvent op = new AppsFlyerLogEvent(eventName, eventDict);
		activity.Call("runOnUiThread", new AndroidJavaRunnable(op.Run));

	}


	class AppsFlyerInitializer
	{
		private string mAppKey;

		public AppsFlyerInitializer(string appkey)
		{
			mAppKey = appkey;
		}

		public void Run()
		{
			Debug.LogFormat("Initializing AppsFlyer...");

			AndroidJavaClass jclass = new AndroidJavaClass("com.appsflyer.AppsFlyerLib");
			AndroidJavaObject objAF = jclass.CallStatic<AndroidJavaObject>("getInstance");

            // Enable AppsFlyer Tracking:
            AndroidJavaClass jclassUnityPlayer = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
			AndroidJavaObject activity = jclassUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

			AndroidJavaObject telephonyManager = activity.Call<AndroidJavaObject>("getSystemService", "phone");

			objAF.Call("setCollectIMEI", true);
			objAF.Call("setCollectAndroidID", true);
			objAF.Call("sendDeepLinkData", activity);
			objAF.Call("setCustomerUserId", Platform.getUUID());

			// Reading the device ID can throw; any exception is caught so startTracking below
			// still runs, and a null or empty ID is never passed to setImeiData.
			try
			{
				string deviceId = telephonyManager.Call<string>("getDeviceId");
				if (!string.IsNullOrEmpty(deviceId))
				{
					objAF.Call("setImeiData", deviceId);
				}
			}
			catch (System.Exception)
			{
            }

			// Tracking starts last, after every setter above has been applied, using the app key
			// given to the constructor.
			objAF.Call("startTracking", activity.Call<AndroidJavaObject>("getApplication"), mAppKey);

        }
	}



	class AppsFlyerLogEvent
	{
		private string mEventName;
		private Dictionary<string, string> mEventDict;

		public AppsFlyerLogEvent(string eventName, Dictionary<string, string> eventDict)
		{
			mEventName = eventName;
			mEventDict = eventDict;
		}

		public void Run()
		{
			AndroidJavaClass jclass = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
			AndroidJavaObject activity = jclass.GetStatic<AndroidJavaObject>("currentActivity");

			// The HashMap wrapper is disposed once trackEvent returns; with a null dictionary an
			// empty map is sent.
			using (AndroidJavaObject eventValue = new AndroidJavaObject("java.util.HashMap"))
			{
				// The Map.put(Object, Object) method ID is looked up once and reused for every
				// entry through raw JNI calls.
				System.IntPtr putMethod = AndroidJNIHelper.GetMethodID(eventValue.GetRawClass(), "put",
					"(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");

				if (mEventDict != null)
				{
					object[] args = new object[2];

					foreach (var item in mEventDict)
					{
						// Disposing k and v after put releases only these C# wrappers; the map has
						// already stored the strings.
						using (AndroidJavaObject k = new AndroidJavaObject("java.lang.String", item.Key))
						{
							using (AndroidJavaObject v = new AndroidJavaObject("java.lang.String", item.Value))
							{
								args[0] = k;
								args[1] = v;
								AndroidJNI.CallObjectMethod(eventValue.GetRawObject(), putMethod, AndroidJNIHelper.CreateJNIArgArray(args));
							}
						}
					}
				}

				AndroidJavaClass jclassAF = new AndroidJavaClass("com.appsflyer.AppsFlyerLib");
				AndroidJavaObject objAF = jclassAF.CallStatic<AndroidJavaObject>("getInstance");
				// For example, a dictionary {level: "3"} sends trackEvent(activity, eventName,
				// {"level"="3"}).
				objAF.Call("trackEvent", activity, mEventName, eventValue);
			}
		}
	}

	/// <summary>
	/// Implements the Java conversion listener interface through AndroidJavaProxy: Java calls the
	/// lower-case methods by name, and the matching capitalized methods raise the C# events.
	/// </summary>
	class AppsFlyerConversionListener : AndroidJavaProxy
	{
		public AppsFlyerConversionListener() : base ("com.appsflyer.AppsFlyerConversionListener")
		{
		}

		public event UnityAction<Dictionary<string, string>> InstallConversionDataLoaded;

		public event UnityAction<string> InstallConversionFailure;

		public event UnityAction<Dictionary<string, string>> AppOpenAttribution;

		public event UnityAction<string> AttributionFailure;

		/// <summary>
		/// Copies every entry of the Java map into a new dictionary, reading key and value as
		/// strings; the dictionary reaches the dispatched task through UserData.
		/// </summary>
		void onInstallConversionDataLoaded(AndroidJavaObject map)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			AndroidJavaObject entrySet = map.Call<AndroidJavaObject>("entrySet");

			AndroidJavaObject[] entries = entrySet.Call<AndroidJavaObject[]>("toArray");
			for (int i = 0; i < entries.Length; ++i)
			{
				string key = entries[i].Call<string>("getKey");
				string val = entries[i].Call<string>("getValue");
				dict[key] = val;
			}

			Task task = Task.Create(OnInstallConversionDataLoaded);
			task.UserData = dict;
			// The event is not raised on the Java callback's thread; the dispatcher runs
			// OnInstallConversionDataLoaded later.
			UnityThreadHelper.Dispatcher.Dispatch(task);
		}

		void onInstallConversionFailure(string param)
		{
			Task task = Task.Create(OnInstallConversionFailure);
			task.UserData = param;
			UnityThreadHelper.Dispatcher.Dispatch(task);
		}

		void onAppOpenAttribution(AndroidJavaObject map)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			AndroidJavaObject entrySet = map.Call<AndroidJavaObject>("entrySet");

			AndroidJavaObject[] entries = entrySet.Call<AndroidJavaObject[]>("toArray");
			for (int i = 0; i < entries.Length; ++i)
			{
				string key = entries[i].Call<string>("getKey");
				string val = entries[i].Call<string>("getValue");
				dict[key] = val;
			}

			Task task = Task.Create(OnAppOpenAttribution);
			task.UserData = dict;
			UnityThreadHelper.Dispatcher.Dispatch(task);
		}

		void onAttributionFailure(string param)
		{
			Task task = Task.Create(OnAttributionFailure);
			task.UserData = param;
			UnityThreadHelper.Dispatcher.Dispatch(task);
		}

		/// <summary>
		/// With no subscribers when the task runs, the data is dropped; UserData of another type
		/// would arrive as null through the as cast.
		/// </summary>
		private void OnInstallConversionDataLoaded(Task task)
		{
			if (null != InstallConversionDataLoaded)
			{
				InstallConversionDataLoaded(task.UserData as Dictionary<string, string>);
			}
		}

		private void OnInstallConversionFailure(Task task)
		{
			if (null != InstallConversionFailure)
			{
				InstallConversionFailure(task.UserData as string);
			}
		}

		private void OnAppOpenAttribution(Task task)
		{
			if (null != AppOpenAttribution)
			{
				AppOpenAttribution(task.UserData as Dictionary<string, string>);
			}
		}

		private void OnAttributionFailure(Task task)
		{
			if (null != AttributionFailure)
			{
				AttributionFailure(task.UserData as string);
			}
		}
	}

	/// <summary>
	/// One listener for the life of the class; the events above subscribe to it and the static
	/// constructor registers it with the SDK.
	/// </summary>
	private static readonly AppsFlyerConversionListener APPSFLYER_CONVERSION_LISTENER = new AppsFlyerConversionListener();
}
