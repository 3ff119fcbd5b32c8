/*
 * Exchange modal modes: exchage is 0 and confirm is 1.
 */
namespace Ixvirex.UI.Lobby { 
    public enum ExchangeModalType {
        exchage = 0,
        confirm = 1
    }
}
