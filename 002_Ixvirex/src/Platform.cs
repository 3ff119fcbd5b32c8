/*
 * Provides the game's platform-neutral device API by forwarding almost every call to
 * AndroidFunction. A few members compute their result here instead: the device type, the tablet
 * flag, the string version code, the operating-system name and the current Wi-Fi SSID. The first
 * call into AndroidFunction triggers its one-time static initialization.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Platform
{
	/// <summary>
	/// Appended to the cached device UUID in getUUID; getUUID2 returns its value without it.
	/// </summary>
	private const string ALT_ACCOUNT = "";

	public static string getUUID() {
		return AndroidFunction.getUUID() + ALT_ACCOUNT;
	}

	public static string getUUID2() {
		return AndroidFunction.getUUID2();
	}

	public static string getSerialID() {
		return AndroidFunction.getSerialID();
	}

	public static string getAppVersion() {
		return AndroidFunction.getAppVersion();
	}

	public static string getAppBundleId() {
		return AndroidFunction.getAppBundleId();
	}

	/// <summary>
	/// Derives the label from the screen class at call time, using the same threshold of 7 as
	/// AndroidFunction's cached device type.
	/// </summary>
	public static string getDeviceType()
    {
        return AndroidFunction.getScreenSize() < 7 ? "AndroidPhone" : "AndroidPad";
    }

    public static string getPushNotificationId()
    {
        return AndroidFunction.getGCMRegistrationId();
    }

    public static string getGSNotificationId()
    {
        return AndroidFunction.getGSNotificationId();
    }

    public static void removeGSNotificationId()
    {
        AndroidFunction.removeGSNotificationId();
    }

    public static string getEnc() {
		return AndroidFunction.getEnc();
	}

	public static int getScreenSize()
    {
        return AndroidFunction.getScreenSize();
	}

	/// <summary>
	/// True for screen classes 7 and 10, false for 0.
	/// </summary>
	public static bool getIsTablet()
    {
		return getScreenSize() < 7 ? false : true;
	}

	public static string getSystemLanguage() {
		return AndroidFunction.getSystemLanguage();
	}

	public static string getDeviceDetail() {
		return AndroidFunction.getDeviceDetail();
	}

	public static Dictionary<string, string> getDeviceOperator()
    {
		return AndroidFunction.getDeviceOperator();
	}

	public static long getExternalStorageFreeSpace() {
		return AndroidFunction.getExternalStorageFreeSpace();
	}

	public static string getPersistentDataPath() {
		return AndroidFunction.getPersistentDataPath();
	}

	public static long getAvailableMemorySize() {
		return AndroidFunction.getAvailableMemorySize();
	}

	/// <summary>
	/// The integer version code is returned as its decimal string, for example 42 becomes "42".
	/// </summary>
	public static string getAppVersionCode() {
		return AndroidFunction.getAppVersionCode().ToString();
	}

	public static void setItemAlarm(int time, string account, string id, string message, string title)
    {
        AndroidFunction.setItemAlarm(time, account, id, message, title);
	}

	public static void cancelItemAlarm(string id)
    {
        AndroidFunction.cancelItemAlarm(id);
	}

	public static void setFullScreen(bool enabled) {
		AndroidFunction.setFullScreen(enabled);
	}

	public static int getPaymentBits() {
		return AndroidFunction.getPaymentBits();
	}

	public static bool isAppDownloadFromStore()
	{
		return AndroidFunction.isAppDownloadFromStore();
	}

	public static void installAppUpdateFile(string apk_path)
	{
		AndroidFunction.installAppUpdateFile(apk_path);
	}

	/// <summary>
	/// Returns an empty string unless the Wi-Fi network info reports connected and connection info
	/// is available. Otherwise it returns the SSID exactly as WifiInfo reports it.
	/// </summary>
	public static string GetCurrentSsId()
	{
		string retVal = string.Empty;
		var cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		var obj_activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		var obj_connectivity_service = obj_activity.Call<AndroidJavaObject>("getSystemService", "connectivity");
		var obj_network_info = obj_connectivity_service.Call<AndroidJavaObject>("getNetworkInfo", 1); //TYPE_WIFI  
		if (obj_network_info.Call<bool>("isConnected"))
		{
			AndroidJavaObject obj_wifi = obj_activity.Call<AndroidJavaObject>("getSystemService", "wifi");
			var obj_wifi_info = obj_wifi.Call<AndroidJavaObject>("getConnectionInfo");
			if (obj_wifi_info != null)
			{
				retVal = obj_wifi_info.Call<string>("getSSID");
			}
		}

		return retVal;
	}

	public static string getAndroidID() {
		return AndroidFunction.getAndroidID();
	}

	public static string getAndroidAdId()
	{
		return AndroidFunction.getAdId();
	}

	public static string getOperatingSystem()
	{
		return "Android";
	}

	public static void appExit()
	{
		AndroidFunction.appExit();
	}

	public static bool haveInstalledApp(string bundleOrUrl)
	{
		return AndroidFunction.haveInstalledApp(bundleOrUrl);
	}

	public static void showPhotoPicker(int type) {
		AndroidFunction.showPhotoPicker(type);
	}
}
