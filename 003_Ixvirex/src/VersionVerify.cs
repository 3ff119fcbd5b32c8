/*
 * Checks the running app version against a server at launch and routes the player by the returned
 * code. RequestValid_co posts the version, language and bundle id, trying the https address first
 * and then the IP address over http if no result was parsed. Any failure becomes a code 0 result.
 * The result is saved on ClientData, and OnVersionVerifyResult then loads the DataUpdate scene,
 * opens the update download window, or fills the info panel and its first button. The confirm
 * button reruns the whole check.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using JsonFx.Json;
using Ixvirex;
using System.Collections.Generic;
using System;

public class VersionVerify : MonoBehaviour
{
	const string VERSION_CHECK_URL = "https://verify.example/gunsrushm/version_verify.php";
	const string VERSION_CHECK_URL_IP = "http://203.0.113.10/gunsrushm/version_verify.php";
	[SerializeField]
	GameObject m_InfoRoot;
	
	[SerializeField]
	Button m_ConfirmBtn;
	
	[SerializeField]
	Texts m_Texts;
	[SerializeField]
	CustomButton[] m_Buttons;
	
	void Start()
	{
		this.RequestValid ();
		this.m_ConfirmBtn.onClick.AddListener ( this.ResendValidCheck );
	}
	
	void OnDestroy()
	{
		this.m_ConfirmBtn.onClick.RemoveListener ( this.ResendValidCheck );
	}
	
	void ResendValidCheck()
	{
		this.m_InfoRoot.SetActive ( false );
		this.RequestValid ();
	}
	
	void RequestValid()
	{
		this.StartCoroutine ( this.RequestValid_co () );
	}
	
	IEnumerator RequestValid_co()
	{
		// Each result adds a listener to button 0, so listeners and titles are cleared first;
		// without this a rerun would stack handlers from earlier checks.
		for ( int i = 0; i < this.m_Buttons.Length; i++ )
		{
			var btn = this.m_Buttons[i];
			btn.Button.onClick.RemoveAllListeners();
			btn.Title.text = string.Empty;
		}

		var isOk = false;
		var validInfo = new VerifyInfo ();

		var req = new UnityHttpRequest ( this, VERSION_CHECK_URL, UnityHttpRequest.emHttpMethod.Post );
		req.SetParam ( "ver", Platform.getAppVersion () );
		req.SetParam ( "lang", Platform.getSystemLanguage () );
		req.SetParam ( "appid", Platform.getAppBundleId () );
		req.AppendRandomStringForRefresh = true;

		req.Submit ( 15f );
		yield return req.Wait ();

		// https
		try
		{
			// Only thrown exceptions are logged; a WWW error or a null parse just leaves isOk
			// false and falls through to the IP attempt.
			if ( req.WWW.error == null )
			{
				var objs = JsonReader.Deserialize<List<object>> ( req.WWW.text );
				if ( objs != null )
				{
					validInfo.FromJson ( objs );
					isOk = true;
				}
			}
		}
		catch ( Exception _e )
		{
			// Builds a diagnostic message from whatever the request holds: its error and text when
			// done, a not-done note otherwise, or a null note when no WWW exists.
			string msg = "VersionVerify_1";

			string url = string.Empty;
			if ( req != null && req.WWW != null )
			{
				url = req.WWW.url;
				if ( req.WWW.isDone )
				{
					msg = string.Format( "{0}, err:{1}, text:{2}", msg, req.WWW.error, req.WWW.text );
				}
				else
				{
					msg = string.Format( "{0}, It isn't done", msg );
				}
			}
			else
			{
				msg = string.Format ( "{0}, null", msg );
			}

			DebugHelper.LogErrorFormat ( "{0}: {1}","https version_verify.php 失敗", string.Format( "{0} {1}", msg, _e ) );
			FabricReport.RecordCustomException ( "version_verify.php 失敗",
			                                    "使用https",
			                                    	string.Empty
			                                    );
			FabricReport.SetKeyValue ( "stackTrace", _e.StackTrace );
			FabricReport.SetKeyValue ( "url", url );
		}

		if ( !isOk )
		{
			// 嘗試使用ip連線
			req.Url = VERSION_CHECK_URL_IP;
			req.Submit ( 15f );
			yield return req.Wait ();
			
			try
			{
				if ( req.WWW.error == null )
				{
					var objs = JsonReader.Deserialize<List<object>> ( req.WWW.text );
					if ( objs != null )
					{
						validInfo.FromJson ( objs );
						isOk = true;
					}
				}
			}
			catch ( Exception _e )
			{
				string msg = "VersionVerify_2";
					
				string url = string.Empty;
				if ( req != null && req.WWW != null )
				{
					url = req.WWW.url;
					if ( req.WWW.isDone )
					{
						msg = string.Format( "{0}, err:{1}, text:{2}", msg, req.WWW.error, req.WWW.text );
					}
					else
					{
						msg = string.Format( "{0}, It isn't done", msg );
					}
				}
				else
				{
					msg = string.Format ( "{0}, null", msg );
				}

				DebugHelper.LogErrorFormat ( "{0}: {1}", "ip(http) version_verify.php 失敗", string.Format( "{0} {1}", msg, _e ) );
				FabricReport.RecordCustomException ( "version_verify.php 失敗",
				                                    "使用ip(http)",
				                                    	string.Empty
				                                    );
				FabricReport.SetKeyValue ( "stackTrace", _e.StackTrace );
				FabricReport.SetKeyValue ( "url", url );
			}
		}
		
		// Reached after both attempts fail; code 0 makes OnVersionVerifyResult show the error
		// panel with a Reload button.
		if( !isOk )
		{
			validInfo.Code = 0;
			validInfo.Title = "Error 0";
			validInfo.Info = "Request failed.\n網路連線或回傳失敗";
		}
		else
		{
			DebugHelper.LogFormat ( "取得驗證成功:{0}", req.WWW.text );
		}
		// Stored before the result is handled, so scenes loaded afterwards can read it; skipped
		// when ClientData has no instance.
		if ( ClientData.Instance != null ) { ClientData.Instance.AppVerifyInfo = validInfo; }
		this.OnVersionVerifyResult ( validInfo );
	}

	void OnVersionVerifyResult( VerifyInfo _info )
	{
		this.m_InfoRoot.SetActive ( false );
		switch ( _info.Code )
		{
		case 0://連線出問題
			this.m_InfoRoot.SetActive ( true );
			this.m_Texts.Title.text = _info.Title;
			this.m_Texts.Content.text = _info.Info;
			
			this.SwitchButton ( 1 );
			var btn0 = this.m_Buttons[0];
			btn0.Button.gameObject.SetActive ( true );
			// Reloads the Launcher scene instead of calling RequestValid again, so the whole
			// launch restarts.
			btn0.Button.onClick.AddListener ( delegate{
				SceneSwitch.SwitchTo ( "Launcher", "OnVersionVerifyResult, case 0" );
			} );
			btn0.Title.text = "Reload";
			break;
		case 1://該版本為可正常遊戲版本
			DebugHelper.Log ( "該版本為可正常遊戲版本 進入DataUpdate" );
			this.GoToDataUpdate();
			break;
		case 2://該版本需強制更新
			// The download window is created without a skip handler; ApkDownloadUI also hides its
			// skip button for code 2.
			var lhum0 = LauncherUIManager.CreateApkDownloadUI ();
			lhum0.ShowApkDownloadUI ( _info );
			break;
		case 3://該版本建議更新
			// A suggested update is offered once per version, because the offered version is saved
			// before the window opens. Example: saved "1.2" and server "1.2" go straight to
			// DataUpdate; server "1.3" saves "1.3" and shows the window, and the next launch with
			// "1.3" skips it.
			var lastNewVer = PlayerPrefs.GetString ( "LAST_NEW_VERSION" );
			if ( !string.IsNullOrEmpty( lastNewVer ) 
			    && lastNewVer.Equals( _info.Version ) )
			{
				DebugHelper.Log ( "跳過版本更新" );
				this.GoToDataUpdate();
			}
			else
			{
				PlayerPrefs.SetString ( "LAST_NEW_VERSION", _info.Version );
				var lhum = LauncherUIManager.CreateApkDownloadUI ();
				lhum.ShowApkDownloadUI ( _info );
				lhum.Event_OnSkip += this.GoToDataUpdate;
			}
			break;
		case 4://公告，連結自行連結其他網頁
			this.m_InfoRoot.SetActive ( true );
			this.m_Texts.Title.text = _info.Title;
			this.m_Texts.Content.text = _info.Info;
			
			this.SwitchButton ( 1 );
			var btn1 = this.m_Buttons[0];
			// Button 0 was made visible by SwitchButton; it opens the link from the server info.
			btn1.Button.onClick.AddListener ( delegate{
				Application.OpenURL ( _info.Url );
			} );
			btn1.Title.text = "More";
			break;
		default:
			this.m_InfoRoot.SetActive ( true );
			this.m_Texts.Title.text = "Error 9";
			// Any code outside 0 to 4, such as 7, shows Error 9 with that number and a Reload
			// button.
			this.m_Texts.Content.text = string.Format ( "Unhandled {0}\n無法處理的錯誤", _info.Code );
			
			this.SwitchButton ( 1 );
			var btn2 = this.m_Buttons[0];
			btn2.Button.onClick.AddListener ( delegate{
				SceneSwitch.SwitchTo ( "Launcher", "OnVersionVerifyResult, case default" );
			} );
			btn2.Title.text = "Reload";
			break;
		}
	}

	void SwitchButton ( int _visibleCount )
	{
		// Shows the first _visibleCount buttons and hides the rest: with three buttons and a count
		// of 1, only index 0 stays visible.
		for ( int i = 0; i < this.m_Buttons.Length; i++ )
		{
			this.m_Buttons[i].Button.gameObject.SetActive ( i < _visibleCount );
		}
	}

	void GoToDataUpdate()
	{
		Application.LoadLevelAsync ( "DataUpdate" );
	}
	
	[Serializable]
	class Texts
	{
		public Text Title;
		public Text Content;
	}
	
	[Serializable]
	class CustomButton
	{
		public Text Title;
		public Button Button;
	}

	public class VerifyInfo
	{
		public int Code { get; set; }
		public string GooglePlayUrl { get; set; }
		public string ApkUrl { get; set; }
		public string Title { get; set; }
		public string Info { get; set; }
		public string Version { get; set; }
		public string Url { get; set; }

		public void FromJson ( List<object> _list )
		{
			// Expects a JSON array whose first element is the code and whose second is an object
			// holding the text and links; when no object comes back from the second element, only
			// Code is set.
			this.Code = _list.GetIntValue ( 0 );
			var dict = _list.GetDictionaryValue<object> ( 1, null );
			if ( dict != null )
			{
				this.GooglePlayUrl = dict.GetStringValue ( "googleplay" );
				this.ApkUrl = dict.GetStringValue ( "apk" );
				this.Title = dict.GetStringValue ( "title" );
				this.Info = dict.GetStringValue ( "message" );
				this.Version = dict.GetString ( "version" );
				this.Url = dict.GetString ( "url" );
			}
		}
	}
}
