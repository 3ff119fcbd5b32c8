/*
 * Plays a chest-opening animation for a gacha result, then runs the caller's callback and hides.
 * The chest sprite is chosen by name. A single reward is preloaded and revealed between the "play"
 * and "replay" sections, while any other result plays "play" once. Hide only turns off the canvas
 * and raycast blocking.
 */
using Ixvirex.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.UI.Lobby
{
	public class GachaAnimModal : PanelEx
	{
		[SerializeField]
		private Image m_Background;

		[SerializeField]
		private CanvasGroup m_CanvasGroup;

		[SerializeField]
		private Image m_GachaOneItemBorder;

		[SerializeField]
		private RawImage m_GachaOneItem;

		[SerializeField]
		private UltraAnim m_GachaAnim;

		[SerializeField]
		private Sprite[] m_ChestSprites;

		private IconLoader mItemIconLoader;

		protected override void Awake()
		{
			base.Awake();
			mItemIconLoader = new IconLoader(m_GachaOneItem, this, IconLoadPreAction.Default);
			// Keeps the icon hidden once it has loaded; PlayOneAnim reveals it only after the
			// first section ends.
			mItemIconLoader.Event_Loaded += delegate
			{
				m_GachaOneItem.enabled = false;
			};
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public override void Show(params object[] args)
		{
			m_Canvas.enabled = true;
			m_CanvasGroup.blocksRaycasts = true;
			// The args are [0] the reward item IDs, [1] the callback to run when the animation
			// finishes and [2] the chest sprite name.
			List<string> reward_item_list = (List<string>)args[0];
			Action ActionDone = (Action)args[1];
			string text = (string)args[2];
			m_GachaAnim.SetAnimSprite(0, GetChestSprite(text));
			m_Background.enabled = true;
			m_GachaOneItemBorder.enabled = false;
			m_GachaOneItem.enabled = false;
			m_GachaOneItem.color = Ixvirex.Lobby.INVISIBLE_COLOR;
			try
			{
				// Only exactly one reward gets the reveal; null, empty or longer lists take the
				// plain path. If starting either path throws, the callback still runs and the
				// panel hides, so the caller is not left waiting.
				if (reward_item_list != null && reward_item_list.Count == 1)
				{
					PreLoadIcon(reward_item_list[0]);
					PlayOneAnim(ActionDone);
				}
				else
				{
					PlayTenAnim(ActionDone);
				}
			}
			catch
			{
				ActionDone();
				Hide();
			}
		}

		private Sprite GetChestSprite(string _chestName)
		{
			switch (_chestName)
			{
			case "pic_box_silver":
				return m_ChestSprites[0];
			case "pic_box_gold":
				return m_ChestSprites[1];
			case "pic_box_red":
				return m_ChestSprites[2];
			// An unknown chest name falls back to the first sprite.
			default:
				return m_ChestSprites[0];
			}
		}

		private void PlayOneAnim(Action _callBack)
		{
			m_GachaAnim.PlaySection("play");
			// Listeners are cleared before new ones are added, so handlers from an earlier run do
			// not fire again.
			m_GachaAnim.OnEnd.RemoveAllListeners();
			m_GachaAnim.OnEnd.AddListener(delegate
			{
				m_GachaOneItemBorder.enabled = true;
				m_GachaOneItem.enabled = true;
				m_GachaOneItem.color = Color.white;
				m_GachaAnim.PlaySection("replay");
				m_GachaAnim.OnEnd.RemoveAllListeners();
				m_GachaAnim.OnEnd.AddListener(delegate
				{
					m_GachaOneItem.enabled = false;
					_callBack();
					Hide();
				});
			});
		}

		private void PlayTenAnim(Action _callBack)
		{
			m_GachaAnim.PlaySection("play");
			m_GachaAnim.OnEnd.RemoveAllListeners();
			m_GachaAnim.OnEnd.AddListener(delegate
			{
				_callBack();
				Hide();
			});
		}

		public override void Hide()
		{
			m_Canvas.enabled = false;
			m_CanvasGroup.blocksRaycasts = false;
		}

		private void PreLoadIcon(string _itemID)
		{
			if (Data.Item.TryGet(_itemID, out var _data))
			{
				mItemIconLoader.Load($"pic/item/{_data.ICON圖號}");
			}
		}
	}
}
