/*
 * Sets up a store item's corner tag from the item's Tag string. SetupTagInfo first resets the
 * root, image, light and text to their default state and positions. It then picks a sprite, and
 * for some tags a text and other offsets. Finally it sizes the image to the sprite, or hides the
 * whole tag when no sprite is set. HideTagInfo deactivates the root, turns off both images and
 * clears the text.
 */
using UnityEngine;
using UnityEngine.UI;
using Localization = Ixvirex.Localization;

namespace Ixvirex.UI.Lobby.Store
{
	[System.Serializable]
	public class TagInfo
	{
		public RectTransform	TagRoot;
		public Image			TagLightImgae;
		public Image			TagImage;
		public Text				TagText;
	}

	public class StoreDetailTagSetter
	{
		private Vector2	mTagRootPos		= new Vector2(-1220F, 530F);
		private Vector2 mTagImagePos	= new Vector2(1050F, -720F);

		public void SetupTagInfo(TagInfo _tagInfo, StoreItemCellViewData _data)
		{
			// Every part is reset first, so nothing from an earlier call carries over to this
			// item.
			_tagInfo.TagRoot.gameObject.SetActive(true);
			_tagInfo.TagImage.enabled = true;
			_tagInfo.TagLightImgae.enabled = true;
			_tagInfo.TagText.text = string.Empty;
			_tagInfo.TagRoot.anchoredPosition = mTagRootPos;
			_tagInfo.TagImage.rectTransform.anchoredPosition = mTagImagePos;

			switch(_data.Tag)
			{
			case "off":
				_tagInfo.TagImage.sprite =  SpriteSheet.GetSprite("pic_sale_1");
				break;
			case "topone":
				_tagInfo.TagImage.sprite =  SpriteSheet.GetSprite("pic_1st_1");
				break;
			case "toptwo":
				_tagInfo.TagImage.sprite =  SpriteSheet.GetSprite("pic_2nd_1");
				break;
			case "topthree":
				_tagInfo.TagImage.sprite =  SpriteSheet.GetSprite("pic_3rd_1");
				break;
			// Both limit tags share one sprite and show the localized expiry text with UntilDate,
			// using shifted root and text positions.
			case "limit":
			case "limitoff":
				_tagInfo.TagImage.sprite = SpriteSheet.GetSprite("pic_limit_1");
				string expireFormat = Localization.Get("商店/折扣日期", "{0}截止");
				_tagInfo.TagText.text = string.Format(expireFormat,_data.UntilDate);
				_tagInfo.TagRoot.anchoredPosition = new Vector2(-1280F, 530F);
				_tagInfo.TagText.rectTransform.anchoredPosition = new Vector2(870F, -828F);
                break;
			case "onlyone":
                // With LimitedNum of zero or less, the sprite is cleared so the check below hides
                // the tag.
                if(_data.LimitedNum > 0)
                {
                    _tagInfo.TagLightImgae.enabled = false;
                    _tagInfo.TagImage.sprite = SpriteSheet.GetSprite("pic_limit_3");
                    string limitFormat = Localization.Get("商店/限量", "限量{0}組");
                    _tagInfo.TagText.text = string.Format(limitFormat, _data.LimitedNum);
                    _tagInfo.TagRoot.anchoredPosition = new Vector2(-1280F, 530F);
                    _tagInfo.TagImage.rectTransform.anchoredPosition = new Vector2(1050F, -660F);
                    _tagInfo.TagText.rectTransform.anchoredPosition = new Vector2(870F, -678F);
                }
                else
                {
					_tagInfo.TagImage.sprite =  null;
                }
				break;
			default:
				HideTagInfo(_tagInfo);
				break;
			}

			// The image takes the sprite's rect size. For example, a 120 by 60 rect gives a 120 by
			// 60 image.
			if(_tagInfo.TagImage.sprite != null)
			{
				_tagInfo.TagImage.rectTransform.SetWidth(_tagInfo.TagImage.sprite.rect.width);
				_tagInfo.TagImage.rectTransform.SetHeight(_tagInfo.TagImage.sprite.rect.height);
			}
			else
			{
				// Any case that ends without a sprite hides the whole tag.
				HideTagInfo(_tagInfo);
			}
		}

		public void HideTagInfo(TagInfo _tagInfo)
		{
			_tagInfo.TagRoot.gameObject.SetActive(false);
			_tagInfo.TagImage.enabled = false;
			_tagInfo.TagLightImgae.enabled = false;
			_tagInfo.TagText.text = string.Empty;
		}
	}
}
