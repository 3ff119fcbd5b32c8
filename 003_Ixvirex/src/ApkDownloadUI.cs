/*
 * Shows the app-update window and handles its three choices: open the store page, skip, or
 * download the update package itself. Show decides which buttons appear from VerifyInfo and the
 * install source. A local download runs WaitDownload, which feeds ProgressUI and writes the bytes
 * on a worker thread. It then reveals the setup button, whose OnSetup event hands the saved file
 * to Platform for install. A failed download logs the error and opens FailAlertUI, and closing
 * that brings back the store button; skip is only re-raised as Event_OnSkip.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections;

public class ApkDownloadUI : MonoBehaviour
{
	[SerializeField]
	GameObject m_UpdateInfoWinGo;

	[SerializeField]
	FailAlertUI m_FailAlertUI;
	[SerializeField]
	ProgressUI m_ProgressUI;

	[SerializeField]
	Text m_ContentText;

	[SerializeField]
	Button m_LocalDLBtn;
	[SerializeField]
	Button m_SkipBtn;
	[SerializeField]
	Button m_GoogleBtn;

	// ===================================
	public event Action Event_OnSkip;
	// ===================================

	string mUpgradeFolderPath = string.Empty;
	string mUpgradeApkName = "GunsrushM.apk";
	VersionVerify.VerifyInfo mValidInfo;

	/// <summary>
	/// The folder and name are joined by plain concatenation, so this path points into the
	/// persistent data folder only after CreateUpgradeFile has set mUpgradeFolderPath; before that
	/// it is just the file name.
	/// </summary>
	private string mUpgradeFileFullPath { get { return mUpgradeFolderPath + mUpgradeApkName; } }

	// ===================================
	void Awake()
	{
		// Starts hidden with every button off; Show must be called to fill in and reveal the
		// window.
		this.Hide ();
		this.HideButtons ();
		this.m_LocalDLBtn.onClick.AddListener ( this.OnLocalDL );
		this.m_SkipBtn.onClick.AddListener ( this.OnSkip );
		this.m_GoogleBtn.onClick.AddListener( this.OnGooglePlay );
		this.m_ProgressUI.OnSetup += this.OnSetupHandle;
		this.m_FailAlertUI.Event_OnClose += this.OnTryAgain;
	}

	void OnDestroy()
	{
		this.m_LocalDLBtn.onClick.RemoveListener ( this.OnLocalDL );
		this.m_SkipBtn.onClick.RemoveListener ( this.OnSkip );
		this.m_GoogleBtn.onClick.RemoveListener( this.OnGooglePlay );
		this.m_ProgressUI.OnSetup -= this.OnSetupHandle;
		this.m_FailAlertUI.Event_OnClose -= this.OnTryAgain;
	}

	void OnLocalDL()
	{
		// Both the download and the store link need the info passed to Show; clicks before that
		// are ignored.
		if ( this.mValidInfo == null ) { return; }
		this.HideButtons();
		this.StartCoroutine ( this.WaitDownload() );
	}

	void OnSkip()
	{
		this.HideButtons ();
		if ( this.Event_OnSkip != null ) { this.Event_OnSkip (); }
	}

	void OnGooglePlay()
	{
		if ( this.mValidInfo == null ) { return; }
		Application.OpenURL ( this.mValidInfo.GooglePlayUrl );
	}

	void OnSetupHandle()
	{
		Platform.installAppUpdateFile ( this.mUpgradeFileFullPath );
	}

	void OnTryAgain()
	{
		this.m_GoogleBtn.gameObject.SetActive ( true );
	}

	public void RemoveApk()
	{
		if ( File.Exists ( this.mUpgradeFileFullPath ) ) { File.Delete ( this.mUpgradeFileFullPath ); }
	}

	IEnumerator WaitDownload()
	{
		this.m_ProgressUI.Show ();
		this.m_ProgressUI.ShowLoading ( true );

		var www = new WWW ( this.mValidInfo.ApkUrl );
		// Polls once per frame so the slider follows the request; progress is set before the
		// isDone check so the final value is drawn too.
		while ( true )
		{			
			this.m_ProgressUI.SetProgress ( www.progress );
			if ( www.isDone ) { break; }
			yield return null;
		}
		if ( string.IsNullOrEmpty ( www.error ) )
		{
			this.CreateUpgradeFile ( www.bytes );
		}
		else
		{
			try
			{
				Ixvirex.GoogleAnalyticsHelper.LogEventThread ( "WWW", www == null ? "N/A" : www.url, www == null ? "N/A" : www.error );
			}
			catch {}
			this.ProcesseFail();
		}
		this.m_ProgressUI.ShowLoading ( false );
	}
	
	void ProcesseFail()
	{
		this.m_ProgressUI.Hide();
		this.m_FailAlertUI.Show ( this.mValidInfo.Info );
	}

	void CreateUpgradeFile(byte[] bytes)
	{
		this.mUpgradeFolderPath = Platform.getPersistentDataPath ();
		if (!Directory.Exists ( this.mUpgradeFolderPath ) )
		{
			Directory.CreateDirectory ( this.mUpgradeFolderPath );
		}
		DebugHelper.Log ( "CreateUpgradeFile: " + this.mUpgradeFileFullPath );

		this.WriteToDisk ( bytes, this.mUpgradeFileFullPath );
	}

	void WriteToDisk(byte[] bytes,string path)
	{
		// The file write runs off the main thread, and completion is queued through the dispatcher
		// because the UI button may only be touched from Unity's main thread.
		UnityThreadHelper.CreateThread ( delegate(UnityThreading.ActionThread t){
			IOTools.WriteToDiskByBuffered(bytes, path);
			UnityThreadHelper.Dispatcher.Dispatch(WriteToDiskComplete);
		});
	}

	void WriteToDiskComplete()
	{
		this.m_ProgressUI.SetButtonVisible ( true );
	}

	public void Hide()
	{
		this.m_UpdateInfoWinGo.SetActive ( false );
	}

	public void Show(VersionVerify.VerifyInfo validInfo)
	{
		this.mValidInfo = validInfo;
		this.m_ContentText.text = validInfo.Info;
		var isStoreDL = Platform.isAppDownloadFromStore ();

		this.m_GoogleBtn.gameObject.SetActive ( isStoreDL );
		this.m_LocalDLBtn.gameObject.SetActive ( !isStoreDL );
		// Code 2 is the forced-update result in VersionVerify, so the skip button is withheld
		// there.
		var enableSkip = validInfo.Code != 2;
		this.m_SkipBtn.gameObject.SetActive ( enableSkip );
		
		this.m_UpdateInfoWinGo.SetActive ( true );		
	}

	void HideButtons()
	{
		this.m_LocalDLBtn.gameObject.SetActive ( false );
		this.m_SkipBtn.gameObject.SetActive ( false );
		this.m_GoogleBtn.gameObject.SetActive ( false );		
	}
	
}
