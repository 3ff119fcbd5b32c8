using System;
using System.Linq;
using Ixvirex.UI.Lobby.Guild;
using Xunit;

namespace Ixvirex.Tests.Lobby
{
    /// <summary>Guilds through GuildUtility and the stand-in server, with other players online (issue 13).</summary>
    public class GuildTests : IDisposable
    {
        public GuildTests()
        {
            LobbyWorld.Enter();
        }

        public void Dispose()
        {
            LobbyWorld.Leave();
        }

        static ClientData Client { get { return LobbyWorld.Client; } }

        /// <summary>Runs the sending code and frames until the event has passed its value.</summary>
        static T Await<T>(Action<Action<T>> _listen, Action<Action<T>> _unlisten, Action _send) where T : class
        {
            T got = null;
            bool done = false;
            Action<T> on = v => { got = v; done = true; };
            _listen(on);
            try
            {
                _send();
                LobbyWorld.RunUntil(() => done);
            }
            finally
            {
                _unlisten(on);
            }
            return got;
        }

        static string FuidOf(string _name)
        {
            return (string)LobbyWorld.Server.Players.ByName(_name)["user"]["fuid"];
        }

        [Fact]
        public void LeaderTakesOneApplicantRefusesAnotherPromotesAndKicksThenLeaves()
        {
            string name = "Falcons" + Environment.TickCount % 10000;
            SGuildCreate created = Await<SGuildCreate>(h => Client.Socket_GuildCreate += h, h => Client.Socket_GuildCreate -= h,
                () => GuildUtility.GuildCreate(name, new[] { "1", "1", "1", "1", "1", "1" }, "we fly", "hello", 0, 0));
            Assert.True(created.IsSucceed);
            Assert.Equal(name, created.guild.name);
            string id = created.guild.guild_id;

            using (var kite = new Peer("Kite1"))
            using (var crow = new Peer("Crow2"))
            {
                Assert.Contains("\"result\":1", kite.Ask("guild_apply_for {\"guild_id\":\"" + id + "\"}"));
                crow.Ask("guild_apply_for {\"guild_id\":\"" + id + "\"}");
                string kiteFuid = FuidOf("Kite1"), crowFuid = FuidOf("Crow2");

                MemberApply[] applicants = Await<MemberApply[]>(h => Client.Socket_GuildApplyList += h, h => Client.Socket_GuildApplyList -= h,
                    () => GuildUtility.GuildApplyList(id));
                Assert.Equal(new[] { "Kite1", "Crow2" }, applicants.Select(a => a.name));

                applicants = Await<MemberApply[]>(h => Client.Socket_GuildMemberApply += h, h => Client.Socket_GuildMemberApply -= h,
                    () => GuildUtility.GuildMemberApply(kiteFuid));
                Assert.Equal(new[] { "Crow2" }, applicants.Select(a => a.name));
                applicants = Await<MemberApply[]>(h => Client.Socket_GuildMemberRefuse += h, h => Client.Socket_GuildMemberRefuse -= h,
                    () => GuildUtility.GuildMemberRefuse(crowFuid));
                Assert.Empty(applicants);

                // as GuildMemberPanel asks for the list (the client adds to the list it keeps)
                Client.GuildMemberList.Clear();
                var listed = Client.WaitCommand("guild_member_list");
                GuildUtility.GetGuildMemberList(id);
                LobbyWorld.RunUntil(() => listed.IsDone);
                Assert.Equal(1, Client.GuildMemberList.Single(m => m.Fuid == kiteFuid).Job);
                Assert.DoesNotContain(Client.GuildMemberList, m => m.Fuid == crowFuid);

                // as EditGuildJobPanel promotes (the job plus one) and kicks
                SGuildJob job = Await<SGuildJob>(h => Client.Socket_GuildJob += h, h => Client.Socket_GuildJob -= h,
                    () => GuildUtility.GuildJob(kiteFuid, 2));
                Assert.Equal(2, job.members.Single(m => m.fuid == kiteFuid).job);
                SMemberKick kick = Await<SMemberKick>(h => Client.Socket_GuildMemberKick += h, h => Client.Socket_GuildMemberKick -= h,
                    () => GuildUtility.GuildMemberKick(kiteFuid));
                Assert.True(kick.IsSucceed);
                Assert.DoesNotContain(kick.members, m => m.fuid == kiteFuid);
            }

            bool? left = null;
            Action<bool> onLeave = r => left = r;
            Client.Socket_GuildLeave += onLeave;
            GuildUtility.GuildLeave();
            LobbyWorld.RunUntil(() => left != null);
            Client.Socket_GuildLeave -= onLeave;
            Assert.True(left);
            Assert.Null(LobbyWorld.Server.Players.Guilds[id]); // its last member left
        }

        [Fact]
        public void APlayerFindsAnOpenGuildJoinsItReadsItsDetailAndLeaves()
        {
            string name = "Otters" + Environment.TickCount % 10000;
            using (var seal = new Peer("Seal3"))
            {
                seal.Ask("guild_create {\"name\":\"" + name + "\",\"icon\":[\"2\",\"2\",\"2\",\"2\",\"2\",\"2\"],\"introduce\":\"\",\"msg\":\"\",\"apply_for\":1,\"member_invite\":1}");

                Guilds[] all = Await<Guilds[]>(h => Client.Socket_GuildList += h, h => Client.Socket_GuildList -= h, GuildUtility.GuildList);
                Assert.Contains(all, g => g.name == name);
                Guilds found = Await<Guilds[]>(h => Client.Socket_GuildSearch += h, h => Client.Socket_GuildSearch -= h,
                    () => GuildUtility.SearchGuild(name)).Single();
                Assert.Equal("Seal3", found.master);

                bool? joined = null;
                Action<bool> onApply = r => joined = r;
                Client.Socket_GuildApplyFor += onApply;
                GuildUtility.GuildApplyFor(found.guild_id);
                LobbyWorld.RunUntil(() => joined != null);
                Client.Socket_GuildApplyFor -= onApply;
                Assert.True(joined);

                // the guild takes everyone: this player is a member at once
                GuildUnit detail = Await<GuildUnit>(h => Client.Socket_GuildDetail += h, h => Client.Socket_GuildDetail -= h,
                    () => GuildUtility.GuildDetail(found.guild_id));
                Assert.Equal(new[] { 2, 30 }, detail.member);
                Assert.Same(detail, Client.GuildDetail);

                bool? left = null;
                Action<bool> onLeave = r => left = r;
                Client.Socket_GuildLeave += onLeave;
                GuildUtility.GuildLeave();
                LobbyWorld.RunUntil(() => left != null);
                Client.Socket_GuildLeave -= onLeave;
                Assert.True(left);
                Assert.Single(LobbyWorld.Server.Players.Guilds[found.guild_id]["members"].AsObject());
            }
        }
    }
}
