using System.Linq;
using Ixvirex.UI.Lobby.News;
using UnityEngine.UI;
using Xunit;
using static Ixvirex.Tests.Start.StartLobby;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>The news page from the lobby the start opens.</summary>
    public class NewsPageTests
    {
        [Fact]
        public void TheNewsPageShowsTheServersNewsWhoseContentGoesToTheStore()
        {
            // the main menu's news button opens the page; the news (type 1) has its cell, whose content (action 2) opens the store
            InLobby(p => { }, info =>
            {
                Page<MainMenuPanel>().transform.Find("NewsButton").GetComponent<Button>().onClick.Invoke();
                Assert.Equal(LobbyPage.News, Ixvirex.Lobby.Instance.currentPage);
                NewsCell cell = Cell<NewsCell>();
                Assert.Equal("歡迎", Field<Text>(cell, "MainTitle").text);
                object content = Field<System.Array>(cell, "m_Contents").GetValue(0);
                ((Button)content.GetType().GetField("button").GetValue(content)).onClick.Invoke();
                Assert.Equal(LobbyPage.Store, Ixvirex.Lobby.Instance.currentPage);
            });
        }
    }
}
