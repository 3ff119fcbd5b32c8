/*
 * Head icon upload pages: the main page and two upload pages, numbered 0 to 2.
 */
namespace Ixvirex.UI.Lobby.HeadIconUpload {
    public enum Page {
        MainPage = 0,
        UploadPage = 1,
        UploadPage2 = 2,
    }
}
