namespace Ixvirex
{
    /// <summary>
    /// The emote a player shows in battle; sent over the wire as its number, which is also the
    /// index of the emote's sprite in GameEmoUI (None is no emote).
    /// </summary>
    public enum EmotionType
    {
        None = -1,
    }
}
