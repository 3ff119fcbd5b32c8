/*
 * Extension method that gets a Currency value's sprite name from Lobby.
 */
namespace Ixvirex
{
    public static class CurrencyExtension
    {
        public static string GetCurrencySpriteName(this Currency _type)
        {
            return Lobby.GetCurrencySpriteName(_type);
        }
    }
}
