/*
 * Averages the frame rate over each updateInterval and shows it with the network ping in
 * UIManager's FPSText, colored by speed. After 60 s, it logs one FPS and ping sample to
 * GoogleAnalyticsHelper. A server toggle, on by default, also starts one-off ping measurements
 * that log the fourth-fastest of five pings. While ClientData.PeriodPing is set, every 3 s it
 * pings three hosts and writes each result to the server socket.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Ixvirex;
using Ixvirex.Networking;
public class fpscounter : MonoBehaviour
{
	float accum = 0;            //store the fps periodically
	int frames = 0;             //number of frames since accum was reset out of time
	float timeleft;             //time left before accum resets
	float lastTimePing;
	public float updateInterval = 0.5f;  //accum is reset every 0.5 sec
	void Awake()
	{

	}

	void Start()
	{
		timeleft = updateInterval;
		StartCoroutine(SendDataToGA());
		bool _on = ClientData.Instance.IsToggle(ServerToggleType.additionalPing.ToString(), true);
		if(_on) {
			StartCoroutine(SendHinetPing());
			StartCoroutine(SendProxyPing());
		}
	}

	void Update()
	{
		timeleft -= Time.deltaTime;
		// Adding the per-frame rate, scaled by timeScale, makes accum / frames the mean of those
		// rates. Example: frames at 60, 30 and 60 average 50.
		accum += (Time.timeScale) / Time.deltaTime;
		frames++;

		if(timeleft <= 0.0) {
			string _info = string.Empty;
			float _fps = 0f;
			long _ping = 0;
			if(NetworkManager.Instance != null) {
				_ping = NetworkManager.Instance.PingTime;
			}
			if(MonoSingletonBase<UIManager>.IsExists && MonoSingletonBase<UIManager>.Instance.FPSText != null) {
				if(ClientData.Instance.IsShowFpsPing) {
					_fps = accum / frames;
					_info = string.Format("{0:F2} FPS  Ping {1}", _fps, _ping);
					MonoSingletonBase<UIManager>.Instance.FPSText.text = _info;
					// Under 10 FPS shows red, under 30 shows yellow, and anything higher shows
					// green.
					if(_fps < 10) {
						MonoSingletonBase<UIManager>.Instance.FPSText.color = Color.red;
					}
					else if(_fps < 30) {
						MonoSingletonBase<UIManager>.Instance.FPSText.color = Color.yellow;
					}
					else {
						MonoSingletonBase<UIManager>.Instance.FPSText.color = Color.green;
					}
				}
				else {
					MonoSingletonBase<UIManager>.Instance.FPSText.text = string.Empty;
				}
			}

			// The window restarts whether or not the text was shown.
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}

		if(ClientData.PeriodPing) {
			// lastTimePing starts at 0, so the first round goes out once Time.time passes 3 s.
			if(Time.time - lastTimePing > 3f) {
				lastTimePing = Time.time;
				StartCoroutine(SendHinetPingToServer());
				StartCoroutine(SendProxyPingToServer());
				StartCoroutine(SendTaiGoodPingToServer());
			}
		}

	}

	IEnumerator SendDataToGA()
	{
		yield return new WaitForSeconds(60);
		// This reads the partly filled current window, because accum and frames are reset every
		// updateInterval.
		long fps = (long)(accum / frames);
		long ping = NetworkManager.Instance.PingTime;
		string roleCount = string.Format("人數: {0}", ClientData.Instance.GameRoom.RoleInfo.Count);
		string map = string.Format("地圖: {0}", ClientData.Instance.GameRoom.Map);
		// Negative values are not logged.
		if(ping >= 0) {
			GoogleAnalyticsHelper.LogEvent("使用者資料變動", "遊戲內Ping", ping);

		}
		if(fps >= 0) {
			GoogleAnalyticsHelper.LogEvent("使用者資料變動", "遊戲內FPS", fps);
		}
	}

	IEnumerator SendHinetPing()
	{
		yield return new WaitForSeconds(60);
		List<int> hinetPingList = new List<int>(5);
		// The five pings run one after another, each waited on a frame at a time.
		for(int i = 0; i < 5; i++) {
			Ping hinetPing = new Ping("168.95.1.1");
			while(!hinetPing.isDone) {
				yield return null;
			}
			hinetPingList.Add(hinetPing.time);
		}
		// 由小排到大
		hinetPingList.Sort();
		// After sorting, index 3 gives the fourth-smallest of the five times. Negative results are
		// not logged.
		int pingMed = hinetPingList[3];
		if(pingMed >= 0) {
			GoogleAnalyticsHelper.LogEvent("使用者資料變動", "中華ping", pingMed);

		}
	}

	IEnumerator SendProxyPing()
	{
		yield return new WaitForSeconds(60);
		List<int> proxyPingList = new List<int>(5);
		for(int i = 0; i < 5; i++) {
			Ping proxyPing = new Ping(NetworkManager.Instance.ProxyHost);
			while(!proxyPing.isDone) {
				yield return null;
			}
			proxyPingList.Add(proxyPing.time);
		}

		// 由小排到大
		proxyPingList.Sort();
		// As with the other host, this takes the fourth-smallest time and skips negative results.
		int pingMed = proxyPingList[3];
		if(pingMed >= 0) {
			GoogleAnalyticsHelper.LogEvent("使用者資料變動", "ProxyPing", pingMed);

		}
	}

	IEnumerator SendHinetPingToServer()
	{
		Ping hinetPing = new Ping("168.95.1.1");
		while(!hinetPing.isDone) {
			yield return null;
		}

		// The server message is the label, a space and the ping time.
		NetworkManager.Instance.WriteSocket("hinetPing " + hinetPing.time);
	}

	IEnumerator SendProxyPingToServer()
	{
		Ping proxyPing = new Ping(NetworkManager.Instance.ProxyHost);
		while(!proxyPing.isDone) {
			yield return null;
		}

		NetworkManager.Instance.WriteSocket("proxyPing " + proxyPing.time);
	}


	IEnumerator SendTaiGoodPingToServer()
	{
		Ping taiGoodPing = new Ping("203.0.113.1");
		while(!taiGoodPing.isDone) {
			yield return null;
		}

		NetworkManager.Instance.WriteSocket("taiGoodPing " + taiGoodPing.time);
	}

}
