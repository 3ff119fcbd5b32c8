/*
 * A mission cell's display data: its MissionState, name and tip text.
 */
namespace Ixvirex.UI.Lobby.Mission
{
	public struct FrontCellData
	{
		public MissionState State;
		public string Name;
		public string Tip;
	}
}
