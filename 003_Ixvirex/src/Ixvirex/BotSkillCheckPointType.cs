namespace Ixvirex
{
    /// <summary>
    /// Which skill check a bot's tree is at. The trees (assets) store it by number through
    /// SharedBotSkillCheckPointType; the code itself only resets it to None.
    /// </summary>
    public enum BotSkillCheckPointType
    {
        None,
    }
}
