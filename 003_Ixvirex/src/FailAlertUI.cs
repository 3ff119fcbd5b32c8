/*
 * A popup that shows a message and, when its close button is pressed, hides itself and raises
 * Event_OnClose; OnDestroy drops all subscribers.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FailAlertUI : MonoBehaviour
{
	[SerializeField]
	Button m_CloseBtn;
	[SerializeField]
	Text m_Info;

	// ===================================
	public event Action Event_OnClose;
	// ===================================

	void Awake()
	{
		this.m_CloseBtn.onClick.AddListener ( this.OnClose );
	}

	void OnDestroy()
	{
		this.m_CloseBtn.onClick.RemoveListener ( this.OnClose );
		this.Event_OnClose = null;
	}
	
	void OnClose()
	{
		// Hides before raising the event, so a handler may show it again with a new message.
		this.Hide ();
		if ( this.Event_OnClose != null ) { this.Event_OnClose (); }
	}
	
	public void Show ( string _msg )
	{
		this.m_Info.text = _msg;
		this.gameObject.SetActive ( true );
	}

	void Hide ()
	{
		this.gameObject.SetActive ( false );
	}
}
