/// <summary>
/// Sprite names shared by common buttons.
/// </summary>
public class CommonSprite
{
    public const string BTN_BIG_BLACK = "btn_big_black";
    public const string BTN_BIG_YELLOW = "btn_big_yellow";
}
