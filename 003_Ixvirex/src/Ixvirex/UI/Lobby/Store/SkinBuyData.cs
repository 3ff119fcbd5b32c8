/*
 * Plain pair of role and skin identifiers, both kept as strings.
 */
namespace Ixvirex.UI.Lobby.Store
{
    public class SkinBuyData
    {
        public string role;
        public string skin;
    }
}
