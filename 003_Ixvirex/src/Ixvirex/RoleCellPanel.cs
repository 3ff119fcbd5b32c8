/*
 * Fills one row of the role list in a scrolling view and reports its two buttons back by row
 * index. UpdateCell loads the role's background and name art and shows its weapon and story text.
 * It marks each chapter icon as cleared, current or not yet reached from the role's saved stage
 * progress, and switches the lock panel, buy button and chapter button by ownership. Clicks go out
 * through onBuyButtonClick and onChapterButtonClick carrying the inherited dataIndex, so the owner
 * maps them to its own data list.
 */
using System;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Ixvirex
{
	public class RoleCellPanel : EnhancedScrollerCellView
	{
		[SerializeField]
		private RawImage m_BackgroundImage;

		[SerializeField]
		private Image m_PlayerNameImage;
		
		[SerializeField]
		private Button m_ChooseChapterButton;

		[SerializeField]
		private Button m_BuyButton;

		[SerializeField]
		private GameObject m_LockPanel;

		[SerializeField]
		private Texts m_Texts;

		[SerializeField]
		private Sprite[] m_ChapterStatusSprites;

		[SerializeField]
		private Image[] m_ChapterProgresIcons;

		/// <summary>
		/// Starts as an empty delegate so the click handlers can invoke it with no subscriber
		/// attached.
		/// </summary>
		public event UnityAction<int> onBuyButtonClick = delegate { };
		
		public event UnityAction<int> onChapterButtonClick = delegate { };

		private FastestIconLoader mBackgroundImageLoader;

		private void Awake()
		{
			m_ChooseChapterButton.onClick.AddListener(ChooseChapterButton_OnClick);
			m_BuyButton.onClick.AddListener(BuyButton_OnClick);

			m_Texts.Buy.text = Localization.Get("介面文字/兌換");
			m_Texts.Select.text = Localization.Get("介面文字/選擇章節");
		}

		private void OnDestroy()
		{
			m_ChooseChapterButton.onClick.RemoveListener(ChooseChapterButton_OnClick);
			m_BuyButton.onClick.RemoveListener(BuyButton_OnClick);

			// The button listeners are detached above before the events are cleared, so no later
			// click reaches a null event.
			onBuyButtonClick = null;
			onChapterButtonClick = null;
		}

		/// <summary>
		/// 選擇章節 Button
		/// </summary>
		private void ChooseChapterButton_OnClick()
		{
			onChapterButtonClick(dataIndex);
		}

		/// <summary>
		/// 兌換 Button
		/// </summary>
		private void BuyButton_OnClick()
		{
			onBuyButtonClick(dataIndex);
		}

		public void UpdateCell(RoleSelectData _data)
		{
			string iconKey = string.Format("pic/pve/role/pic_stage_{0}", _data.Name);
			// The background key is built from the role name, so each role needs a matching stage
			// picture.
			// One loader a cell, so a load still pending for the row's previous role is stopped.
			if (mBackgroundImageLoader == null)
			{
				mBackgroundImageLoader = new FastestIconLoader(m_BackgroundImage, Undead.Instance, IconLoadPreAction.Keep);
			}
			mBackgroundImageLoader.Load(iconKey, string.Empty);

			m_PlayerNameImage.sprite = SpriteSheet.GetSprite(string.Format("word_{0}", _data.Name));

			m_Texts.UseWeapon.text = _data.Weapon;
			m_Texts.Story.text = _data.Story;

            // 章節進度
            StageData _sectionProgress = ClientData.Instance.Stages.GetCurrentSection(_data.Name);
			StageDataDictionary.ChapterDict _chapterData = null;
            for (int i = 0; i < m_ChapterProgresIcons.Length; i++)
            {
                Image _chapterIcon = m_ChapterProgresIcons[i];
                int _chapterIndex = i + 1;

                _chapterData = null;
                if (ClientData.Instance.Stages.ContainsKey(_data.Name))
                {
                    _chapterData = ClientData.Instance.Stages[_data.Name];
                }

                // Slots past the role's chapter count, or every slot when the role has no stage
                // entry, are hidden; with 4 chapters and 5 icons, the fifth icon is hidden.
                if (_chapterData == null || i >= _chapterData.Count)
                {
                    _chapterIcon.gameObject.SetActive(false);
                    continue;
                }

                _chapterIcon.gameObject.SetActive(true);
                // Sprite 0 marks chapters before the current one, 1 the current one and 2 the
                // later ones; with current chapter 2, chapters 1, 2, 3 and 4 get sprites 0, 1, 2
                // and 2. m_ChapterStatusSprites therefore needs at least three entries.
                if (_sectionProgress.Chapter > _chapterIndex)
                {
                    _chapterIcon.sprite = m_ChapterStatusSprites[0];
                }
                else if (_sectionProgress.Chapter == _chapterIndex)
                {
                    _chapterIcon.sprite = m_ChapterStatusSprites[1];
                }
                else
                {
                    _chapterIcon.sprite = m_ChapterStatusSprites[2];
                }
            }

			// 顯示上鎖狀態
			if (_data.Owned)
			{
				// Owned roles get the chapter button enabled and lose the lock overlay and buy
				// button; unowned roles show both and block chapter choice.
				m_LockPanel.SetActive(false);
				m_BuyButton.gameObject.SetActive(false);
				m_ChooseChapterButton.interactable = true;
			}
			else 
			{
				m_LockPanel.SetActive(true);
				m_BuyButton.gameObject.SetActive(true);
				m_ChooseChapterButton.interactable = false;
			}
		}

		[Serializable]
		private class Texts
		{
			public Text UseWeapon;

			public Text Story;

			public Text Buy;

			public Text Select;
		}
	}
}
