/*
 * Split-line cell that adds nothing to CellView; its look comes from the prefab.
 */
namespace Ixvirex.UI.Lobby.PreferenceMenu.PlayerInfo
{
    class CellView_SplitLine : CellView
    {
    }
}
