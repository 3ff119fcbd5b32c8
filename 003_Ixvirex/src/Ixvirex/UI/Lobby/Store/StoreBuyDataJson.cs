/*
 * Serializable purchase record: money type and price as integers, item id, count and lifetime as
 * strings.
 */
namespace Ixvirex.UI.Lobby.Store
{
    [System.Serializable]
    public class StoreBuyDataJson
    {
        public string idx;
        public int money_type;
        public int price;
        public string item_id;
        public string item_num;
        public string item_livetime;
    }
}
