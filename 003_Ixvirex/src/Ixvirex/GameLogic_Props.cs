namespace Ixvirex
{
    #region Data
    internal partial class GameLogic
    {
    }
    #endregion Data

}
