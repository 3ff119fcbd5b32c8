/*
 * Download progress panel with a slider, a loading image and a setup button whose press raises
 * OnSetup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[AddComponentMenu ( "Tactics/Apk Verify/ProgressUI" )]
public class ProgressUI : MonoBehaviour
{
	public event UnityAction OnSetup;

	[SerializeField]
	Slider m_ProgressSlider;
	
	[SerializeField]
	Button m_SetupBtn;

	[SerializeField]
	Image m_Loading;

	void Awake()
	{
		// The setup button stays hidden until the owner calls SetButtonVisible(true), which in
		// ApkDownloadUI happens only after the file is written.
		this.SetButtonVisible ( false );
		this.m_SetupBtn.onClick.AddListener ( this.OnSetupHandle );
	}

	void OnDestroy()
	{
		this.m_SetupBtn.onClick.RemoveListener ( this.OnSetupHandle );
		// Clears subscribers so destroyed listeners are no longer held.
		this.OnSetup = null;
	}

	void OnSetupHandle()
	{
		if ( this.OnSetup != null ) { this.OnSetup (); }
	}

	public void Show ()
	{
		this.gameObject.SetActive ( true );
	}

	public void Hide ()
	{
		this.gameObject.SetActive ( false );
	}

	public void SetProgress( float progress )
	{
		this.m_ProgressSlider.value = progress;
	}

	public void SetButtonVisible ( bool visible )
	{
		this.m_SetupBtn.gameObject.SetActive ( visible );
	}

	public void ShowLoading ( bool visible )
	{
		this.m_Loading.gameObject.SetActive ( visible );
	}
}
