/*
 * Holds string constants naming lobby sprites: three coin pictures, an empty placeholder, a
 * white-on picture, tap on and off states, and banner page on and off indicators.
 */
using Ixvirex;
using Ixvirex.UI;
using Ixvirex.UI.Common.SystemSettings;
using UnityEngine;
using UnityEngine.UI;

#region Sprite

public class LobbySprite
{
    public const string COIN = "pic_coin";
    public const string GS = "pic_coin_GS";
    public const string CASH = "pic_coin_cash";

    public const string EMPTY = "empty";
    public const string PIC_WHITE_ON = "pic_white_on";
    public const string TAP_ON = "tap_on";
    public const string TAP_OFF = "tap_off";
    public const string TAP_OFF_2 = "tap_off_2";
    public const string BANNER_PAGE_ON = "btn_banner_page_on";
    public const string BANNER_PAGE_OFF = "btn_banner_page_off";
}
#endregion
