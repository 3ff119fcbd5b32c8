/*
 * Keeps one scene object that survives scene loads and serves as a shared host for coroutines and
 * for string messages sent to its handler methods. Init creates it once, and the static Instance
 * field points at it until OnDestroy clears it, so StartCo and StopCo do nothing before Init or
 * after destruction. Each handler logs its message and forwards it to a static event. The URI is
 * also stored until TakeUri or ClearUri empties it, and completed transactions are cached while
 * nobody listens.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace Ixvirex
{
internal class Undead : MonoBehaviour {
	
	static Undead smInstance;
	
	
	/// <summary>
	/// Returns a non-null message when an instance already exists, and null once a new object with
	/// this component is created; AddComponent runs Awake, which marks the object to outlive scene
	/// loads.
	/// </summary>
	public static string Init()
	{
		if (smInstance)
		{
			return "已存在";
		}
		
		GameObject	loGameObj;
		
		// ルート追加
		loGameObj = new GameObject("__undead(DontDestroyOnLoad)");
		
		// 追加
		smInstance = loGameObj.AddComponent<Undead>();

		return null;
	}
	
	#region コルーチン(生存しているときのみ開始)	
	/// コルーチン開始
	public static Coroutine StartCo(IEnumerator _ienum)
	{
		if(Instance==null) return null;
		
		return Instance.StartCoroutine(_ienum);
	}
	
	/// コルーチン終了
	public static void StopCo(Coroutine _ienum)
	{
		if(Instance==null) return;
		
		Instance.StopCoroutine(_ienum);
	}
	
	// コルーチン終了
	public static void StopCo(IEnumerator _ienum)
	{
		if(Instance==null) return;
		
		Instance.StopCoroutine(_ienum);
	}

	#endregion

	public static GameObject Root
	{
		get{ return Instance.gameObject; }
	}
	
	public static Undead Instance
	{
		get{ return Undead.smInstance; }
	}
	
	public void Awake()
	{
		DontDestroyOnLoad(this);
		
		//自分が作られたタイミングをログに残す
		DebugHelper.Log("Undead Awake");
	}
	
	public void OnDestroy()
	{
		// Clearing the static here makes Instance null, which the coroutine helpers check before
		// use.
		smInstance = null;
		
		DebugHelper.Log("Undead Destroy");
	}
	
	private void Update() {
		if( Input.GetKeyDown( KeyCode.F5) ) {
			LogManager.ToClipboard();		
		}
	}
	
	public static event System.Action<string> Event_OnReceiveURIMessage;
	public static event System.Action<string> Event_OnFailedTransaction;
	public static event System.Action<string> Event_OnUpdateAppleProduct;
	public static List<string> CachedCompleteTransactionList = new List<string>();
	public static event System.Action<string> Event_OnCompleteTransaction;
	public static event System.Action<string> Event_OnReceivePhotoBase64;
	
	void OnPermit() {
		UniAndroidPermission.OnPermit();
	}

	void NotPermit() {
		UniAndroidPermission.NotPermit();
	}
	
	
	private string mURI = string.Empty;
	
	/// <summary>
	/// Reads and then clears, so each received URI is returned once; a second call returns an empty
	/// string.
	/// </summary>
	public static string TakeUri() {
		string uri = Instance.mURI;
		ClearUri();
		return uri;
	}
	
	public static void ClearUri() {
		Instance.mURI = string.Empty;
		
		DebugHelper.Log("清除URI");
	}
	
	public string URI {
		get{
			return mURI;
		}
	}

	[ContextMenu("receive uri test")]
	void ReceiveURIMessage_test() {
		ReceiveURIMessage("http://app.studio.example/gunsrush/?act=1&value=38TT73HV");
	}
	
	
	void ReceiveURIMessage(string msg) {
		
		DebugHelper.LogFormat("ReceiveURIMessage: {0}", msg);

		mURI = msg;
		
		if (Event_OnReceiveURIMessage!=null) {
			Event_OnReceiveURIMessage(msg);
		}
	}

	void FailedTransaction(string _msg) {
		DebugHelper.LogFormat("FailedTransaction: {0}", _msg);
		
		if( Event_OnFailedTransaction!=null )
			Event_OnFailedTransaction(_msg);
	}
	
	void UpdateAppleProduct(string _msg) {
		DebugHelper.LogFormat("UpdateAppleProduct: {0}", _msg);
		
		if( Event_OnUpdateAppleProduct!=null )
			Event_OnUpdateAppleProduct(_msg);
	}
	
	/// Unity側でExecuteTransaction_done用のデリゲート処理をしていない間は、
	/// CachedCompleteTransactionListに蓄積しておいて、そのデリゲート処理が登録され次第吐き出すことで対応するようにした。
	void CompleteTransaction(string _msg) {
		DebugHelper.LogFormat("CompleteTransaction: {0}", _msg);
		
		if( Event_OnCompleteTransaction!=null )
			Event_OnCompleteTransaction(_msg);
		else {
			// Each message goes either to the listeners or into this list, never both.
			CachedCompleteTransactionList.Add(_msg);
		}
	}
	
	void ReceivePhotoBase64(string photoString) {
		DebugHelper.LogFormat("ReceivePhotoBase64");
		
		if (Event_OnReceivePhotoBase64!=null)
		{
			Event_OnReceivePhotoBase64(photoString);
		}
	}
}

}
