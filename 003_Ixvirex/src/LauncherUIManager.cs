/*
 * Wraps the update window prefab. A static factory instantiates it and returns its manager,
 * ShowApkDownloadUI forwards the verify info, and the download window's skip is re-raised as this
 * object's Event_OnSkip for callers such as VersionVerify.
 */
using UnityEngine;
using System;
using Ixvirex;

[AddComponentMenu ( "Apk Verify/LauncherUIManager" )]
public class LauncherUIManager : MonoBehaviour
{
	// ===================================
	const string LAUNCHER_PREFAB_PATH = "LauncherUIManager";
	// ===================================

	public event Action Event_OnSkip;

	[SerializeField]
	ApkDownloadUI m_ApkDownloadUI;

	// ===================================
	public static LauncherUIManager CreateApkDownloadUI ()
	{
		var go = Res.InstantiatePrefab ( LAUNCHER_PREFAB_PATH );
		// Searches the instantiated prefab's children, so the manager need not sit on the root
		// object.
		return go.GetComponentInChildren<LauncherUIManager>();
	}
	// ===================================
	public void Awake()
	{
		this.m_ApkDownloadUI.Event_OnSkip += m_ApkDownloadUI_Event_OnSkip;
	}

	public void OnDestroy()
	{
		this.m_ApkDownloadUI.Event_OnSkip -= m_ApkDownloadUI_Event_OnSkip;
	}

	void m_ApkDownloadUI_Event_OnSkip ()
	{
		if ( this.Event_OnSkip != null ) { this.Event_OnSkip (); }
	}

	public void ShowApkDownloadUI ( VersionVerify.VerifyInfo validInfo )
	{
		this.m_ApkDownloadUI.Show ( validInfo );
	}
}
