/*
 * Button whose own Image doubles as a selection marker. ShowSelectImg swaps in a white sprite at
 * Lobby's selected size, and HideSelectImg restores the empty sprite, border color and unselected
 * size.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixvirex;

[RequireComponent(typeof(Image))]
public class StoreItemSelect : Button
{
    private Image mButtonImg;

    protected override void Awake()
    {
        base.Awake();
        mButtonImg = GetComponent<Image>();
    }

    public void ShowSelectImg()
    {
        mButtonImg.sprite = SpriteSheet.GetSprite("pic_white_on");
        mButtonImg.color = Color.white;
        mButtonImg.rectTransform.sizeDelta = Lobby.CELL_SELECTED_SIZE;
    }

    public void HideSelectImg()
    {
        mButtonImg.sprite = SpriteSheet.GetSprite("empty");
        mButtonImg.color = Lobby.BORDER_COLOR;
        mButtonImg.rectTransform.sizeDelta = Lobby.CELL_UNSELECTED_SIZE;
    }
}
