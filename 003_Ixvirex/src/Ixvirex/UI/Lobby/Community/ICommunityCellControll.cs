/*
 * A controller that is given a CommunityCommonCellView and refreshes that view.
 */
namespace Ixvirex.UI.Lobby.Community
{
	public interface ICommunityCellControll
	{
		void SetView( CommunityCommonCellView view );
		void RefreshCellView();
	}
}
