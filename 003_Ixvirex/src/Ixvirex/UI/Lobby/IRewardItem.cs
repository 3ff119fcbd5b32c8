/*
 * Reward item data: a string id, a count, a backpack id and an int type.
 */
namespace Ixvirex.UI.Lobby {
    public interface IRewardItem {
        string Id {get;}
        int Count {get;}
        string BackPackID {get;}
        int Type { get; }
    }
}
