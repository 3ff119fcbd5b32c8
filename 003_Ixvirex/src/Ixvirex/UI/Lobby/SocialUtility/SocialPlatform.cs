/*
 * A social platform's binding status, plus a platform name paired with a user id.
 */
namespace Ixvirex.UI.Lobby.SocialUtility {
    public enum PlatformStatus
    {
        Unbind,
        Bind
    }
    public struct SocialPlatform
    {
        public string Name;
        public string UserID;
    }
}
