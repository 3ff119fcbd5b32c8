/*
 * Gathers Android device and app details through Unity's Java bridge and exposes them as static
 * getters, along with a few live system queries and actions. The static constructor runs once, on
 * first use of any member. It reads the package, locale, version, model and screen class, and it
 * loads or creates two persisted device identifiers. Most getters only return those cached fields.
 * The remaining methods each fetch the current activity and call into Java on demand. Alarm and
 * install requests are wrapped in small runnable classes and posted to the UI thread.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

public static class AndroidFunction {
    
	private static readonly string DEVICE_UUID = null;
	private static readonly string DEVICE_UUID2 = null;
	private static readonly string DEVICE_SERIAL_ID;
	private static readonly string APP_PACKAGENAME = null;
	private static readonly string APP_VERSION = null;
	private static readonly string DEVICE_TYPE = null;
	private static readonly string DEVICE_MODEL = null;
	private static readonly string LANGUAGE = null;
	private static readonly string ANDROID_ID;
	private static readonly string AD_ID;
	private static readonly int APP_VERSIONCODE;
	private static readonly int OS_VERSION;
	private static readonly int SCREEN_SIZE;

	/// <summary>
	/// Runs once, before the first access to any member, so every cached field below is filled
	/// here. Only the serial and advertising-ID steps are guarded. An exception in any other step
	/// escapes the type initializer and surfaces as TypeInitializationException on this and every
	/// later access.
	/// </summary>
	static AndroidFunction() {
		AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaClass cls_UUID = new AndroidJavaClass("java/util/UUID");
		AndroidJavaClass cls_Build = new AndroidJavaClass("android/os/Build");
		AndroidJavaClass cls_BuildVersion = new AndroidJavaClass("android/os/Build$VERSION");
		AndroidJavaClass cls_URLEncoder = new AndroidJavaClass("java/net/URLEncoder");
		var cls_ANDROID_ID = new AndroidJavaClass("android/provider/Settings$Secure");
		var cls_AD_ID = new AndroidJavaClass("com/google/android/gms/ads/identifier/AdvertisingIdClient");

		AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject obj_Resources = obj_Activity.Call<AndroidJavaObject>("getResources");
		AndroidJavaObject configuration = obj_Resources.Call<AndroidJavaObject>("getConfiguration");
		AndroidJavaObject obj_PackageManager = obj_Activity.Call<AndroidJavaObject>("getPackageManager");

		APP_PACKAGENAME = obj_Activity.Call<string>("getPackageName");
		// A private preferences file named after the package (mode 0) keeps the generated
		// identifiers, so they stay the same across launches.
		AndroidJavaObject preference = obj_Activity.Call<AndroidJavaObject>("getSharedPreferences", APP_PACKAGENAME, 0);

		ANDROID_ID = cls_ANDROID_ID.CallStatic<string>("getString", 
            obj_Activity.Call<AndroidJavaObject>("getContentResolver"), "android_id");
        LANGUAGE = configuration.Get<AndroidJavaObject>("locale").Call<string>("toString");

		AndroidJavaObject info_package = obj_PackageManager.Call<AndroidJavaObject>("getPackageInfo", APP_PACKAGENAME, 0);
		APP_VERSION = info_package.Get<string>("versionName");
		APP_VERSIONCODE = info_package.Get<int>("versionCode");

		DEVICE_MODEL = cls_URLEncoder.CallStatic<string>("encode", 
            string.Format("{0} {1} {2}", 
                cls_Build.GetStatic<string>("MANUFACTURER"), 
                cls_Build.GetStatic<string>("MODEL"), 
                cls_BuildVersion.GetStatic<string>("RELEASE")));
		
        OS_VERSION = cls_BuildVersion.GetStatic<int>("SDK_INT");
		// Below SDK 13 only the coarse screenLayout bits are available. Otherwise the smallest
		// width in dp picks the class: 599 gives 0, 600 to 799 gives 7, and 800 or more gives 10.
		if (OS_VERSION < 13) { // pre-HC
			SCREEN_SIZE = ((configuration.Get<int>("screenLayout") & 0x0F) == 0x04) ?
			    10 : 0;  // XLARGE or NORMAL/NORMAL
		} else {
			var swdp = configuration.Get<int>("smallestScreenWidthDp");
			if (swdp < 600) {
				SCREEN_SIZE = 0;	
			} else if (swdp < 800) {
				SCREEN_SIZE = 7;
			} else {
				SCREEN_SIZE = 10;
			}
		}
        // Phone versus pad uses the same threshold of 7 that Platform.getDeviceType and
        // getIsTablet apply.
        DEVICE_TYPE = SCREEN_SIZE < 7 ? "AndroidPhone" : "AndroidPad";

		// Empty string is the default, so a missing key reads as empty and triggers regeneration
		// below.
		string uuid = preference.Call<string>("getString", "u", string.Empty);
		string uuid2 = preference.Call<string>("getString", "u2", string.Empty);

        // Identifiers are rebuilt only when either stored value is absent, and then both are
        // overwritten together.
        if (string.IsNullOrEmpty(uuid) || string.IsNullOrEmpty(uuid2))
        {
            bool isWifiMac = false;
            bool found = false;
            var obj_wifi = obj_Activity.Call<AndroidJavaObject>("getSystemService", "wifi");
            AndroidJavaObject obj_tel = null;
            if (obj_wifi != null)
            {
                try
                {
                    // Any exception thrown while reading the MAC, including one from
                    // GetWifiMacAddress, is swallowed and leaves found false, so the code falls
                    // through to the next source.
                    uuid = obj_wifi.Call<AndroidJavaObject>("getConnectionInfo").Call<string>("getMacAddress");
                    // A MAC equal to the all-zero-style 02:00:00:00:00:00 string, compared
                    // case-insensitively, is not accepted as a real address, so the
                    // network-interface lookup is tried next.
                    if (! string.IsNullOrEmpty(uuid) && ! string.Equals(uuid, "02:00:00:00:00:00", StringComparison.OrdinalIgnoreCase))
                    {
                        found = true;
                    }
                    // Need elsewhere way
                    else if (! string.IsNullOrEmpty(uuid = GetWifiMacAddress()))
                    {
                        isWifiMac = true;
                        found = true;
                    }
                }
                catch (Exception) { } // Missing android.permission.ACCESS_WIFI_STATE
            }
            if (!found && obj_tel != null) {
                try {
                    if (! string.IsNullOrEmpty(uuid = obj_tel.Call<string>("getDeviceId"))) {
                        found = true;
                    }
                } catch (Exception) { } // Missing android.permission.READ_PHONE_STATE
            }
            // Unity's own device identifier is the last resort when no hardware address was
            // obtained.
            if (!found)
            {
                Debug.LogError("Using SystemInfo.deviceUniqueIdentifier...");
                uuid = SystemInfo.deviceUniqueIdentifier;
            }
            // GetWifiMacAddress produces lowercase hex, so upper-casing only that source makes
            // uuid2 hash a different input than uuid. For any other source both inputs are
            // identical and the two UUIDs match.
            uuid2 = isWifiMac ? uuid.ToUpper() : uuid;
            // Java's nameUUIDFromBytes turns the raw identifier into a name-based UUID string, so
            // the stored value is a fixed-format hash rather than the raw MAC or identifier.
            uuid = cls_UUID.CallStatic<AndroidJavaObject>("nameUUIDFromBytes", System.Text.Encoding.UTF8.GetBytes(uuid)).Call<string>("toString");
            uuid2 = cls_UUID.CallStatic<AndroidJavaObject>("nameUUIDFromBytes", System.Text.Encoding.UTF8.GetBytes(uuid2)).Call<string>("toString");
            // Each key gets its own edit-and-commit, so the two writes are committed separately.
            preference.Call<AndroidJavaObject>("edit").Call<AndroidJavaObject>("putString", "u", uuid).Call<bool>("commit");
            preference.Call<AndroidJavaObject>("edit").Call<AndroidJavaObject>("putString", "u2", uuid2).Call<bool>("commit");
        }

        DEVICE_UUID = uuid;
        DEVICE_UUID2 = uuid2;

        // The serial is lower-cased before hashing, so serials that differ only by case give the
        // same UUID. Any failure leaves an empty string rather than null.
        try {
            DEVICE_SERIAL_ID = new AndroidJavaClass("android/os/Build").GetStatic<string>("SERIAL");
            DEVICE_SERIAL_ID = DEVICE_SERIAL_ID.ToLower();
            DEVICE_SERIAL_ID = cls_UUID.CallStatic<AndroidJavaObject>("nameUUIDFromBytes", System.Text.Encoding.UTF8.GetBytes(DEVICE_SERIAL_ID)).Call<string>("toString");
        } catch (Exception) {
            DEVICE_SERIAL_ID = string.Empty;
        }

        // Any failure here, for example when the advertising-ID class cannot be called, stores an
        // empty string.
        try {
            AD_ID = cls_AD_ID.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", obj_Activity).Call<string>("getId");
        } catch (Exception) {
            AD_ID = string.Empty;
        }
	}


	public static string getUUID() {
		return DEVICE_UUID;
	}
	
	public static string getUUID2() {
		return DEVICE_UUID2;
	}

	public static string getSerialID() {
		return DEVICE_SERIAL_ID;
	}
	
	public static string getAppVersion() {
		return APP_VERSION;
	}

	public static string getAppBundleId() {
		return APP_PACKAGENAME;
	}

	/// <summary>
	/// Queried on every call rather than cached, so the result reflects the current registration
	/// state.
	/// </summary>
	public static string getGCMRegistrationId()
	{
		AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaClass cls_GCMRegistrar = new AndroidJavaClass("com/google/android/gcm/GCMRegistrar");
		AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

		return cls_GCMRegistrar.CallStatic<string>("getRegistrationId", obj_Activity);
	}

    public static string getGSNotificationId()
    {
        AndroidJavaClass cls_GSGCMHelper = new AndroidJavaClass("com/ixvirex/unity/helpers/GSGCMHelper");
        return cls_GSGCMHelper.CallStatic<string>("getGcmNotifyId");
    }

    /// <summary>
    /// Passes the current activity to the helper's clear call, whereas getGSNotificationId reads
    /// without one.
    /// </summary>
    public static void removeGSNotificationId()
    {
        AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
        AndroidJavaClass cls_GSGCMHelper = new AndroidJavaClass("com/ixvirex/unity/helpers/GSGCMHelper");
        AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        cls_GSGCMHelper.CallStatic("clearGcmNotifyId", obj_Activity);
    }
	
	public static string getEnc() {
		return string.Empty;
	}
	
	public static string getDeviceDetail() {
		return DEVICE_MODEL;
	}
	
	/// <summary>
	/// Reads four operator strings from the telephony service. If any call throws, the dictionary
	/// is cleared, so callers get either all four keys or none.
	/// </summary>
	public static Dictionary<string, string> getDeviceOperator() {
		AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject obj_Tel = obj_Activity.Call<AndroidJavaObject>("getSystemService", "phone");
		Dictionary<string, string> dict = new Dictionary<string, string>();
		try {
			string s = obj_Tel.Call<string>("getNetworkOperator");
            dict.Add("NetworkCode", s);
            s = obj_Tel.Call<string>("getNetworkOperatorName");
			dict.Add("NetworkName", s);
			s = obj_Tel.Call<string>("getSimOperator");
			dict.Add("SimCode", s);
			s = obj_Tel.Call<string>("getSimOperatorName");
			dict.Add("SimName", s);
		} catch(Exception) {
			dict.Clear();
		}
		
		return dict;
	}
	
	public static int getScreenSize() {
		return SCREEN_SIZE;
	}

	public static string getSystemLanguage() {
		return LANGUAGE;
	}
	
	public static void setFullScreen(bool enabled) {
	}
	
	/// <summary>
	/// The block count and block size come back as int and are widened to long before multiplying.
	/// For example, 1,000,000 blocks of 4096 bytes gives 4,096,000,000, which exceeds int range.
	/// </summary>
	public static long getExternalStorageFreeSpace() {
		string stateRoot = new AndroidJavaClass("android/os/Environment").CallStatic<AndroidJavaObject>("getExternalStorageDirectory").Call<string>("getAbsolutePath");
		AndroidJavaObject fsStat = new AndroidJavaObject("android/os/StatFs", stateRoot);		
		fsStat.Call("restat", stateRoot); // Kernel 2.6.32.10 may have a float-point error when calculating finalSize
		long availableBlocks = fsStat.Call<int>("getAvailableBlocks");
		long blockSize = fsStat.Call<int>("getBlockSize");
		long finalSize = availableBlocks * blockSize;
		return finalSize;
	}
	
	/// <summary>
	/// Prefers the app's external files directory and falls back to the internal files directory
	/// when that returns null or throws. The chosen directory is converted to a path in the finally
	/// block.
	/// </summary>
	public static string getPersistentDataPath() {
		// Application.persistentDataPath
		AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject file = null;
		string absolutePath = string.Empty; 
		try {
			file = obj_Activity.Call<AndroidJavaObject>("getExternalFilesDir", string.Empty);
			if (file == null) {
				file = obj_Activity.Call<AndroidJavaObject>("getFilesDir");
			}
		} catch(Exception) { 
			file = obj_Activity.Call<AndroidJavaObject>("getFilesDir");
		} finally {
			absolutePath = file.Call<string>("toString");
		}
		
		return absolutePath;
	}
	
	/// <summary>
	/// getMemoryInfo fills the passed MemoryInfo object in place, and availMem is then read from
	/// that same object.
	/// </summary>
	public static long getAvailableMemorySize() {
		var cls_UnityPlayer = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaObject obj_MemoryInfo = new AndroidJavaObject("android/app/ActivityManager$MemoryInfo");
		AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject obj_Manager = obj_Activity.Call<AndroidJavaObject>("getSystemService", "activity");
		obj_Manager.Call("getMemoryInfo", obj_MemoryInfo);
		return obj_MemoryInfo.Get<long>("availMem");
	}
	
	public static int getAppVersionCode() {
		return APP_VERSIONCODE;
	}

	public static string getAndroidID() {
		return ANDROID_ID;
	}

	public static string getAdId()
	{
		return AD_ID;
	}

	/// <summary>
	/// Holds the alarm arguments as fields so that a parameterless Run can be wrapped in an
	/// AndroidJavaRunnable and executed later on the UI thread.
	/// </summary>
	private class SetupAlarmRunnable
	{
		private int mTime;
		private string mAccount;
		private string mId;
		private string mMessage;
		private string mTitle;

		public SetupAlarmRunnable(int time, string account, string id, string message, string title)
		{
			mTime = time;
			mAccount = account;
			mId = id;
			mMessage = message;
			mTitle = title;
		}

		public void Run()
		{
			var cls_UnityPlayer = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
			var cls_AlarmReceiver = new AndroidJavaClass("com/ixvirex/unity/helpers/AlarmReceiver");
			var obj_activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			// The argument order and the blank and literal values must match the receiver's
			// setupAlarm signature. The same action string is used by cancelAlarm so the two calls
			// refer to the same alarm.
			cls_AlarmReceiver.CallStatic("setupAlarm",
				obj_activity,
				"0",
				mTime,
				mAccount,
				mId,
				mMessage,
				mTitle,
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
				"notification_icon",
				"com.ixvirex.android.gunsrushmobile.EVENT_ALARM_ACTION"
			);
		}
	}

	/// <summary>
	/// Returns right after posting; the alarm is set when the UI thread runs the runnable.
	/// </summary>
	public static void setItemAlarm(int time, string account, string id, string message, string title)
	{
		var cls_UnityPlayer = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		var obj_activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		obj_activity.Call("runOnUiThread", new AndroidJavaRunnable(new SetupAlarmRunnable(time, account, id, message, title).Run));
	}

	/// <summary>
	/// Carries only the alarm id; the action string it passes matches the one used when the alarm
	/// was set.
	/// </summary>
	private class CancelAlarmRunnable
	{
		private string mId;

		public CancelAlarmRunnable(string id)
		{
			mId = id;
		}

		public void Run()
		{
			AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
			AndroidJavaClass cls_AlarmReceiver = new AndroidJavaClass("com/ixvirex/unity/helpers/AlarmReceiver");
			AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			cls_AlarmReceiver.CallStatic("cancelAlarm", obj_Activity, mId, "com.ixvirex.android.gunsrushmobile.EVENT_ALARM_ACTION");
		}
	}

	public static void cancelItemAlarm(string id)
	{
		var cls_UnityPlayer = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		var obj_activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		obj_activity.Call("runOnUiThread", new AndroidJavaRunnable(new CancelAlarmRunnable(id).Run));
	}

	/// <summary>
	/// Returns 13 only when the SIM state is 5 and the SDK level is above 10; any other combination
	/// returns 1.
	/// </summary>
	public static int getPaymentBits() {
		
		var cls_Unity = new AndroidJavaClass ("com/unity3d/player/UnityPlayer");
		AndroidJavaObject obj_activity = cls_Unity.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass cls_android_build = new AndroidJavaClass ("android/os/Build$VERSION");
		var tel = obj_activity.Call<AndroidJavaObject>("getSystemService", "phone");
		
		// SIM State - Ready
		// SDK version - Honeycomb v3.0 API Level 11
		if (tel.Call<int>("getSimState") == 5 && cls_android_build.GetStatic<int>("SDK_INT") > 10) {
			return 13; // PAY_ALL
		} else {
			return 1; // PAY_GOOGLE
		}
	}

	/// <summary>
	/// True only when the installer package name exactly equals com.android.vending. A null or any
	/// other installer gives false.
	/// </summary>
	public static bool isAppDownloadFromStore()
	{
		AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaObject obj_activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

		AndroidJavaObject obj_pm = obj_activity.Call<AndroidJavaObject>("getPackageManager");
		var str_packageName = obj_activity.Call<string>("getPackageName");

		string installer = obj_pm.Call<string>("getInstallerPackageName", str_packageName);
		if (string.Equals("com.android.vending", installer))
			return true;
		return false;
	}

	/// <summary>
	/// Builds a VIEW intent on a file URI with the package-archive MIME type and starts it from the
	/// activity. It runs on the UI thread through installAppUpdateFile.
	/// </summary>
	private class UpdateApkRunnable
	{
		private string mApkPath;

		public UpdateApkRunnable(string apk_path) { mApkPath = apk_path; }

		public void Run()
		{
			AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
			AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

			AndroidJavaObject obj_file = new AndroidJavaObject("java/io/File", mApkPath);
			AndroidJavaClass cls_uri = new AndroidJavaClass("android/net/Uri");
			AndroidJavaObject obj_uri = cls_uri.CallStatic<AndroidJavaObject>("fromFile", obj_file);
            AndroidJavaObject obj_intent = new AndroidJavaObject("android/content/Intent", "android.intent.action.VIEW");

			obj_intent.Call<AndroidJavaObject>("setDataAndType", obj_uri, "application/vnd.android.package-archive");
            obj_intent.Call<AndroidJavaObject>("setFlags", 268435456); //Intent.FLAG_ACTIVITY_NEW_TASK
			obj_Activity.Call("startActivity", obj_intent);
		}
	}

	public static void installAppUpdateFile(string apk_path)
	{
		AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		obj_Activity.Call("runOnUiThread", new AndroidJavaRunnable(new UpdateApkRunnable(apk_path).Run));
	}

	/// <summary>
	/// Kills the current process by its own pid, so no code after this call is expected to run.
	/// </summary>
	public static void appExit()
	{
		AndroidJavaClass cls_OSPrc = new AndroidJavaClass ("android/os/Process");
		int pid = cls_OSPrc.CallStatic<int>("myPid");
		cls_OSPrc.CallStatic("killProcess", pid);
	}

	/// <summary>
	/// A non-null launch intent for the given package counts as installed. A null intent or any
	/// exception gives false.
	/// </summary>
	public static bool haveInstalledApp(string bundleID)
	{
		bool make_sure_installed = false;
		AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaObject currActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject pm = currActivity.Call<AndroidJavaObject>("getPackageManager");

		AndroidJavaObject mPackageInfo = null;
		try {
			mPackageInfo = pm.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID);
			if (mPackageInfo != null) {
				make_sure_installed = true;
			}
		} catch (Exception) {
			make_sure_installed = false;
		}

		return make_sure_installed;
	}

	public static void showPhotoPicker(int type) {
		AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com/unity3d/player/UnityPlayer");
		AndroidJavaObject currActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		// showPhotoPicker is resolved by name on the current activity object at runtime.
		currActivity.Call("showPhotoPicker", type);
	}

	/// <summary>
	/// Scans the network interfaces for one named wlan0, case-insensitively, and formats its
	/// hardware address. It stops early if that interface reports no hardware address.
	/// </summary>
	private static string GetWifiMacAddress () 
	{
		var mac_address = new System.Text.StringBuilder();

		AndroidJavaClass cls_NetworkInterface = new AndroidJavaClass("java/net/NetworkInterface");
		AndroidJavaClass cls_Collections = new AndroidJavaClass("java/util/Collections");
		AndroidJavaObject list_Interface = cls_Collections.CallStatic<AndroidJavaObject>("list", cls_NetworkInterface.CallStatic<AndroidJavaObject>("getNetworkInterfaces"));
		{
			int size = list_Interface.Call<int>("size");

			AndroidJavaObject netIF;
			for (int i = 0; i < size; ++i) {
				netIF = list_Interface.Call<AndroidJavaObject>("get", i);
				if (!string.Equals("wlan0", netIF.Call<string>("getName"), StringComparison.OrdinalIgnoreCase)) {
					continue;
				}

				var macData = netIF.Call<AndroidJavaObject>("getHardwareAddress");
				if (macData == null) {
					break;
				}
				var data = AndroidJNIHelper.ConvertFromJNIArray<byte[]>(macData.GetRawObject());
				for (int s = 0; s < data.Length; ++s) {
					// Each byte is written with a leading colon, for example 0x0A then 0xFF gives
					// ":0a:ff". The return below drops the first character to produce "0a:ff".
					mac_address.AppendFormat(":{0:x2}", data[s]);
				}
			}
		}

		return mac_address.ToString(1, mac_address.Length - 1);
	}
}
