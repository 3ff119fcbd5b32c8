/*
 * Lets the player move in-game control buttons inside a preview area, and saves their places
 * through CustomizeGameUIModel as fractions of that area's size. Show measures the view area,
 * scales the buttons to match it, places them from saved or default points, and snapshots their
 * anchored positions. Leaving through GlobalBack compares current positions with that snapshot and
 * asks whether to save. Confirming writes every button's relative point and refreshes the
 * snapshot. Reset only moves buttons to their defaults, so it counts as an unsaved change until
 * confirmed.
 */
using Ixvirex.Game;
using Ixvirex.UI.Components;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby.PreferenceMenu
{
	public class CustomizeGameUISettings : PanelEx
	{
		[SerializeField]
		private CanvasGroup m_CanvasGroup;
		[SerializeField]
		private RectTransform m_RootRectTrans;
		[SerializeField]
		private RectTransform m_ViewAreaRectTrans;
		[SerializeField]
		private Button m_ResetButton;
		[SerializeField]
		private Button m_ConfirmButton;
		[SerializeField]
		private RectTransform m_AttackButton;
		[SerializeField]
		private RectTransform m_DodgeButton;
		[SerializeField]
		private RectTransform m_MedKitButton;
		[SerializeField]
		private RectTransform m_ItemPackButton;
		[SerializeField]
		private RectTransform m_VoiceButton;
		[SerializeField]
		private RectTransform m_EmotionButton;
		[SerializeField]
		private RectTransform m_ReloadButton;
		[SerializeField]
		private RectTransform[] m_SkillButtons = new RectTransform[0];
		[SerializeField]
		private Text m_ResetTitle;
		[SerializeField]
		private Text m_ConfirmTitle;
		/// <summary>
		/// Ratio of the view area's size to the root's size, applied as localScale so the buttons
		/// shrink with the preview; for example, a 960-wide area in a 1920-wide root gives an x
		/// scale of 0.5.
		/// </summary>
		private Vector3 mViewAreaScale = Vector3.one;
		private float mHalfOfWidth;
		private float mHalfOfHeight;
		/// <summary>
		/// Anchored positions as last loaded or saved; HasUnsaveChanges compares current positions
		/// against these.
		/// </summary>
		private Dictionary<RectTransform, Vector2> mCachedPositions = new Dictionary<RectTransform, Vector2>();

		protected override void Awake()
		{
			m_ResetButton.onClick.AddListener(OnReset);
			m_ConfirmButton.onClick.AddListener(OnConfirmCheck);
		}

		protected override void OnDestroy()
		{
			m_ResetButton.onClick.RemoveListener(OnReset);
			m_ConfirmButton.onClick.RemoveListener(OnConfirmCheck);
		}

		public override void Show(params object[] args)
		{
			m_Canvas.enabled = true;
			m_CanvasGroup.SetActiveWithAlpha(true);
			// Half sizes must be set before LoadData, because SetPosition subtracts them.
			mHalfOfWidth = m_ViewAreaRectTrans.GetWidth() * 0.5f;
			mHalfOfHeight = m_ViewAreaRectTrans.GetHeight() * 0.5f;
			mViewAreaScale.x = m_ViewAreaRectTrans.GetWidth() / m_RootRectTrans.GetWidth();
			mViewAreaScale.y = m_ViewAreaRectTrans.GetHeight() / m_RootRectTrans.GetHeight();
			m_AttackButton.localScale = mViewAreaScale;
			m_DodgeButton.localScale = mViewAreaScale;
			m_MedKitButton.localScale = mViewAreaScale;
			m_ItemPackButton.localScale = mViewAreaScale;
			m_VoiceButton.localScale = mViewAreaScale;
			for (int i = 0; i < m_SkillButtons.Length; i++)
			{
				m_SkillButtons[i].localScale = mViewAreaScale;
			}
			m_ReloadButton.localScale = mViewAreaScale;
			m_ResetTitle.text = Localization.Get("設定/恢復預設值");
			m_ConfirmTitle.text = Localization.Get("介面文字/確認");
			LoadData();
			// The snapshot is taken after loading, so freshly placed buttons do not count as
			// unsaved changes.
			UpdateCachedPosition();
			GlobalBack.AddListener(OnExit);
		}

		public override void Hide()
		{
			m_Canvas.enabled = false;
			m_CanvasGroup.SetActiveWithAlpha(false);
			GlobalBack.RemoveListener(OnExit);
		}

		/// <summary>
		/// Points come from the model's saved values unless _isDefault asks for the defaults.
		/// m_SkillButtons needs at least three entries here.
		/// </summary>
		private void LoadData(bool _isDefault = false)
		{
			SetPosition(CustomizeGameUIModel.ElementType.AttackButton, m_AttackButton, _isDefault);
			SetPosition(CustomizeGameUIModel.ElementType.DodgeButton, m_DodgeButton, _isDefault);
			SetPosition(CustomizeGameUIModel.ElementType.SkillButton1, m_SkillButtons[0], _isDefault);
			SetPosition(CustomizeGameUIModel.ElementType.SkillButton2, m_SkillButtons[1], _isDefault);
			SetPosition(CustomizeGameUIModel.ElementType.SkillButton3, m_SkillButtons[2], _isDefault);
			SetPosition(CustomizeGameUIModel.ElementType.MedKitButton, m_MedKitButton, _isDefault);
			SetPosition(CustomizeGameUIModel.ElementType.ItemPackButton, m_ItemPackButton, _isDefault);
			SetPosition(CustomizeGameUIModel.ElementType.VoiceButton, m_VoiceButton, _isDefault);
			SetPosition(CustomizeGameUIModel.ElementType.EmotionButton, m_EmotionButton, _isDefault);
		}

		private void UpdateCachedPosition()
		{
			UpdateCachedPosition(m_AttackButton);
			UpdateCachedPosition(m_DodgeButton);
			UpdateCachedPosition(m_MedKitButton);
			UpdateCachedPosition(m_ItemPackButton);
			UpdateCachedPosition(m_VoiceButton);
			UpdateCachedPosition(m_EmotionButton);
			for (int i = 0; i < m_SkillButtons.Length; i++)
			{
				UpdateCachedPosition(m_SkillButtons[i]);
			}
		}

		/// <summary>
		/// Overwrites the element's snapshot if it has one, otherwise adds its first one.
		/// </summary>
		private void UpdateCachedPosition(RectTransform _element)
		{
			Vector2 value = Vector2.zero;
			if (mCachedPositions.TryGetValue(_element, out value))
			{
				mCachedPositions[_element] = _element.anchoredPosition;
			}
			else
			{
				mCachedPositions.Add(_element, _element.anchoredPosition);
			}
		}

		/// <summary>
		/// True as soon as any cached button's anchored position differs from its snapshot.
		/// </summary>
		private bool HasUnsaveChanges()
		{
			foreach (var element in mCachedPositions)
			{
				if (element.Key.anchoredPosition != element.Value) return true;
			}
			return false;
		}

		/// <summary>
		/// Converts a relative point to an anchored position centred on the view area: with a
		/// 1000x500 area, (0.8, 0.2) becomes (800, 100) and then (300, -150).
		/// </summary>
		private void SetPosition(CustomizeGameUIModel.ElementType _type, RectTransform _target, bool _isDefault = false)
		{
			var relativePoint = _isDefault ? CustomizeGameUIModel.GetDefaultRelativePoint(_type) : CustomizeGameUIModel.GetRelativePoint(_type);
			var screenPoint = RelativePointToScreenPoint(relativePoint);
			var offset2 = screenPoint;
			offset2.x -= mHalfOfWidth;
			offset2.y -= mHalfOfHeight;
			_target.anchoredPosition3D = offset2;
		}

		/// <summary>
		/// Inverse of SetPosition, rounded to two decimals: (300, -150) in a 1000x500 area becomes
		/// (800, 100) and then (0.8, 0.2). A fraction of 0.8337 would be stored as 0.83.
		/// </summary>
		private void SavePosition(CustomizeGameUIModel.ElementType _type, RectTransform _target)
		{
			var value = _target.anchoredPosition;
			value.x += mHalfOfWidth;
			value.y += mHalfOfHeight;
			var relativePointX = (float)Math.Round((value.x / m_ViewAreaRectTrans.GetWidth()), 2);
			var relativePointY = (float)Math.Round((value.y / m_ViewAreaRectTrans.GetHeight()), 2);
			Vector2 relativePoint = new Vector2(relativePointX, relativePointY);
			CustomizeGameUIModel.SaveRelativePoint(_type, relativePoint);
		}

		private Vector2 RelativePointToScreenPoint(Vector2 _relativePoint)
		{
			float x = m_ViewAreaRectTrans.GetWidth() * _relativePoint.x;
			float y = m_ViewAreaRectTrans.GetHeight() * _relativePoint.y;
			return new Vector2(x, y);
		}

		/// <summary>
		/// Loads default points without saving them or refreshing the snapshot.
		/// </summary>
		private void OnReset()
		{
			LoadData(true);
		}

		/// <summary>
		/// The confirm button asks first; only the dialog's confirm action runs OnConfirm.
		/// </summary>
		private void OnConfirmCheck()
		{
			var theModal = LobbyModal.Instance.SystemMessageDialog;
			theModal.Event_Confirm = OnConfirm;
			theModal.Event_Cancel = DoNothing;
			theModal.Show(string.Empty, Localization.Get("系統訊息/是否修改"));
		}

		private void OnConfirm()
		{
			var theModal = LobbyModal.Instance.SystemMessageDialog;
			// Clears the shared dialog's callbacks so a later use of the dialog does not call back
			// into this panel.
			theModal.Event_Confirm = null;
			theModal.Event_Cancel = null;
			SavePosition(CustomizeGameUIModel.ElementType.AttackButton, m_AttackButton);
			SavePosition(CustomizeGameUIModel.ElementType.DodgeButton, m_DodgeButton);
			SavePosition(CustomizeGameUIModel.ElementType.SkillButton1, m_SkillButtons[0]);
			SavePosition(CustomizeGameUIModel.ElementType.SkillButton2, m_SkillButtons[1]);
			SavePosition(CustomizeGameUIModel.ElementType.SkillButton3, m_SkillButtons[2]);
			SavePosition(CustomizeGameUIModel.ElementType.MedKitButton, m_MedKitButton);
			SavePosition(CustomizeGameUIModel.ElementType.ItemPackButton, m_ItemPackButton);
			SavePosition(CustomizeGameUIModel.ElementType.VoiceButton, m_VoiceButton);
			SavePosition(CustomizeGameUIModel.ElementType.EmotionButton, m_EmotionButton);
			// Refreshing the snapshot after saving makes HasUnsaveChanges report false for the
			// saved layout.
			UpdateCachedPosition();
			GlobalBack.OnBack();
		}

		/// <summary>
		/// Registered with GlobalBack while the panel is shown. With unsaved changes it offers to
		/// save through OnConfirm; otherwise it hides the panel and steps back.
		/// </summary>
		private void OnExit()
		{
			if (HasUnsaveChanges())
			{
				var theModal = LobbyModal.Instance.SystemMessageDialog;
				theModal.Event_Confirm = OnConfirm;
				theModal.Event_Cancel = DoNothing;
				theModal.Show(string.Empty, Localization.Get("系統訊息/儲存提示"));
			}
			else
			{
				Hide();
				GlobalBack.OnBack();
			}
		}

		private void DoNothing() { }
	}
}
