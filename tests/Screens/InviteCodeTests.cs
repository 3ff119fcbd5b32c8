using Ixvirex.UI.Lobby.PreferenceMenu.InviteCode;
using Xunit;

namespace Ixvirex.Tests.Screens
{
    [Collection("NetworkManager")]
    public class InviteCodeTests
    {
        [Fact]
        public void TheInviteDownloadReplyFillsTheModelAndMarksReachedMilestones()
        {
            using (var server = new LobbyServer())
            {
                InviteCodeModel.DestroyInstance();
                var model = InviteCodeModel.Instance;
                bool? got = null;
                model.Event_GetInviteCodeInfo += ok => got = ok;
                server.Send("invite_download {\"result\":1,\"invite_code\":\"AB12\",\"html\":\"help\",\"str\":\"join me\",\"used_times\":3,\"max_times\":10," +
                            "\"reward\":[{\"item_id\":\"i1\",\"num\":2,\"times\":3},{\"item_id\":\"i2\",\"num\":1,\"times\":5}]}");
                LobbyServer.Frames(() => got.HasValue);

                Assert.True(got.Value);
                Assert.Equal("AB12", model.InviteCode);
                Assert.Equal(3, model.CurrentProgress);
                Assert.Equal(10, model.TotalProgress);
                Assert.Equal(2, model.Rewards.Count);
                Assert.True(model.Rewards[0].IsCompleted);
                Assert.False(model.Rewards[1].IsCompleted);
                InviteCodeModel.DestroyInstance();
            }
        }

        [Fact]
        public void AFailedReplyKeepsTheLastCodeAndTellsListenersItFailed()
        {
            using (var server = new LobbyServer())
            {
                InviteCodeModel.DestroyInstance();
                var model = InviteCodeModel.Instance;
                bool? got = null;
                model.Event_GetInviteCodeInfo += ok => got = ok;
                server.Send("invite_download {\"result\":1,\"invite_code\":\"AB12\",\"used_times\":1,\"max_times\":4}");
                LobbyServer.Frames(() => got.HasValue);
                got = null;
                server.Send("invite_download {\"result\":0,\"err\":\"E1\",\"invite_code\":\"ZZ\",\"used_times\":9}");
                LobbyServer.Frames(() => got.HasValue);

                Assert.False(got.Value);
                Assert.Equal("AB12", model.InviteCode);
                Assert.Equal(1, model.CurrentProgress);
                Assert.Empty(model.Rewards);
                InviteCodeModel.DestroyInstance();
            }
        }
    }
}
