/*
 * Checks session handling through ClientEngine: signing in by password, by ticket or across
 * several addresses, signing out or aborting, cached metadata, every server user config and the
 * read-only community data. Each test drives the engine's callback methods through Wait.For and
 * Wait.Success and checks the tags with WaitTag. The config test uses two sessions in a row, so
 * values set in the first must come back from the server in the second. The community test depends
 * on the groups, ranks, users and birthdays the server fixture sets up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Weldefen.Coolendar2Api.Client;
using Weldefen.Coolendar2Api.Client.Tags;
using Weldefen.Coolendar2Api.DataContracts;
using Xunit;
using F = Server.Tests.ServerFixture;

namespace Client.Tests
{
    /// <summary>Sign-in and sign-out, metadata, the server user configs and the community through ClientEngine.</summary>
    [Collection("Server")]
    public class SessionTests
    {
        [Fact]
        public void SignIn_ThenSignOut_RaisesTheIdentityEvents()
        {
            using (var client = TestClient.SignedIn("alice"))
            {
                var identity = client.Engine.GetIdentity();
                Assert.Equal(F.Alice, identity.Key);
                Assert.Equal("alice", identity.Id);
                Assert.True(client.Engine.ConnectionInfo.IsConnected);
                // The SignedIn tag must carry the same user key as GetIdentity.
                Assert.Equal(F.Alice, client.WaitTag<SignedInTag>(TagType.SignedIn).Identity.Key);

                // After sign-out the identity is cleared, and a call that needs a session reports
                // NotAuthenticatedException on its result instead of succeeding.
                Wait.Success(Wait.For(cb => client.Engine.SignOutAsync(cb)));
                Assert.Equal(F.Alice, client.WaitTag<SignedOutTag>(TagType.SignedOut).Identity.Key);
                Assert.Null(client.Engine.GetIdentity());
                Assert.IsType<NotAuthenticatedException>(Wait.For<CoreMetadata>(cb => client.Engine.GetMetadataAsync(cb)).Error);
            }
        }

        [Fact]
        public void AbortSession_EndsTheSession_AsASignOut()
        {
            using (var client = TestClient.SignedIn("bob"))
            {
                // AbortSessionAsync takes no callback, so the test waits for the SignedOut tag
                // instead.
                client.Engine.AbortSessionAsync();
                Assert.Equal(F.Bob, client.WaitTag<SignedOutTag>(TagType.SignedOut).Identity.Key);
                Assert.Null(client.Engine.GetIdentity());
                Assert.IsType<NotAuthenticatedException>(Wait.For<CoreMetadata>(cb => client.Engine.GetMetadataAsync(cb)).Error);
            }
        }

        [Fact]
        public void SignIn_WithAWrongPassword_FailsOnTheCallback_AndByTicket_SignsIn()
        {
            using (var client = new TestClient())
            {
                // A wrong password is reported as FailedToAuthenticateException through the
                // callback and leaves no identity set.
                var failed = Wait.For<string>(cb => client.Engine.SignInAsync(F.Address, "alice", "wrong", false, cb));
                Assert.IsType<FailedToAuthenticateException>(failed.Error);
                Assert.Null(client.Engine.GetIdentity());
                // Sign-out must still succeed after the failed sign-in.
                Wait.Success(Wait.For(cb => client.Engine.SignOutAsync(cb)));

                // With true as the fourth argument the callback returns a ticket string. The
                // overload used below then signs in with that ticket instead of an id and a
                // password.
                var ticket = Wait.Success(Wait.For<string>(cb => client.Engine.SignInAsync(F.Address, "bob", "pw", true, cb)));
                Wait.Success(Wait.For(cb => client.Engine.SignOutAsync(cb)));
                // Waits until the identity is really cleared before reusing the ticket, so the
                // later identity check cannot pass on the old session.
                Assert.True(Wait.Until(() => client.Engine.GetIdentity() == null));
                Wait.Success(Wait.For<string>(cb => client.Engine.SignInAsync(F.Address, ticket, false, cb)));
                Assert.Equal(F.Bob, client.Engine.GetIdentity().Key);
            }
        }

        [Fact]
        public void SignIn_WithSeveralAddresses_ConnectsToTheOneThatAnswers()
        {
            using (var client = new TestClient())
            {
                // Nothing is expected to answer on port 1 of the loopback address, so sign-in must
                // move on to the second, the fixture's address.
                var addresses = new[] { "http://127.0.0.1:1/coolendar2", F.Address };
                Wait.Success(Wait.For<string>(cb => client.Engine.SignInAsync(addresses, "alice", "pw", false, cb)));
                Assert.Equal(F.Alice, client.Engine.GetIdentity().Key);
            }
        }

        [Fact]
        public void Metadata_IsTheServers_AndCached()
        {
            using (var client = TestClient.SignedIn("bob"))
            {
                var metadata = Wait.Success(Wait.For<CoreMetadata>(cb => client.Engine.GetMetadataAsync(cb, true)));
                Assert.Equal("Test server", metadata.ServerName);
                // GetCachedMetadata must return what the forced fetch just got.
                Assert.Equal(metadata, client.Engine.GetCachedMetadata());
            }
        }

        [Fact]
        public void EachServerUserConfig_IsSetAndReadBack()
        {
            // Each config is copied from the server's current one, with a single field changed,
            // and then set. The matching changed tag is awaited for each one except the editor
            // config, which is only set.
            using (var client = TestClient.SignedIn("admin"))
            {
                var engine = client.Engine;
                var remind = new RemindConfig(Wait.Success(Wait.For<RemindConfig>(cb => engine.GetRemindConfigAsync(cb)))) { IsTaskIgnored = true };
                Wait.Success(Wait.For(cb => engine.SetRemindConfigAsync(remind, cb)));
                client.WaitTag<RemindConfigChangedTag>(TagType.RemindConfigChanged, p => p.Target.IsTaskIgnored);

                var sync = new SyncConfig(Wait.Success(Wait.For<SyncConfig>(cb => engine.GetSyncConfigAsync(cb)))) { IntervalMilliseconds = 300000 };
                Wait.Success(Wait.For(cb => engine.SetSyncConfigAsync(sync, cb)));
                client.WaitTag<SyncConfigChangedTag>(TagType.SyncConfigChanged, p => p.Target.IntervalMilliseconds == 300000);

                var display = new DataDisplayConfig(Wait.Success(Wait.For<DataDisplayConfig>(cb => engine.GetDataDisplayConfigAsync(cb)))) { DayCountBeforeBaseDate = 3 };
                Wait.Success(Wait.For(cb => engine.SetDataDisplayConfigAsync(display, cb)));
                client.WaitTag<DataDisplayConfigChangedTag>(TagType.DataDisplayConfigChanged, p => p.Target.DayCountBeforeBaseDate == 3);

                var color = new DefaultColorConfig(Wait.Success(Wait.For<DefaultColorConfig>(cb => engine.GetDefaultColorConfigAsync(cb)))) { TaskColor = Color.FromArgb(255, 1, 2, 3) };
                Wait.Success(Wait.For(cb => engine.SetDefaultColorConfigAsync(color, cb)));
                client.WaitTag<DefaultColorConfigChangedTag>(TagType.DefaultColorConfigChanged, p => p.Target.TaskColor == color.TaskColor);

                var publicSchedule = new PublicScheduleConfig(Wait.Success(Wait.For<PublicScheduleConfig>(cb => engine.GetPublicScheduleConfigAsync(cb)))) { IsSearchEnabled = true };
                Wait.Success(Wait.For(cb => engine.SetPublicScheduleConfigAsync(publicSchedule, cb)));
                client.WaitTag<PublicScheduleConfigChangedTag>(TagType.PublicScheduleConfigChanged, p => p.Target.IsSearchEnabled);

                var editor = new ScheduleEditorConfig(Wait.Success(Wait.For<ScheduleEditorConfig>(cb => engine.GetScheduleEditorConfigAsync(cb)))) { LastInsertedCalendarKeys = new[] { 7 } };
                Wait.Success(Wait.For(cb => engine.SetScheduleEditorConfigAsync(editor, cb)));

                // Signing in made the personal calendar and saved that in the initialization config.
                var initialization = Wait.Success(Wait.For<InitializationConfig>(cb => engine.GetInitializationConfigAsync(cb)));
                Assert.True(initialization.IsMyScheduleCalendarInitialized);
                // Writes back an unchanged copy, which only checks that the set call succeeds.
                Wait.Success(Wait.For(cb => engine.SetInitializationConfigAsync(new InitializationConfig(initialization), cb)));
            }

            // Another session reads them from the server.
            using (var client = TestClient.SignedIn("admin"))
            {
                var engine = client.Engine;
                Assert.True(Wait.Success(Wait.For<RemindConfig>(cb => engine.GetRemindConfigAsync(cb))).IsTaskIgnored);
                Assert.Equal(300000, Wait.Success(Wait.For<SyncConfig>(cb => engine.GetSyncConfigAsync(cb))).IntervalMilliseconds);
                Assert.Equal(3, Wait.Success(Wait.For<DataDisplayConfig>(cb => engine.GetDataDisplayConfigAsync(cb))).DayCountBeforeBaseDate);
                Assert.Equal(Color.FromArgb(255, 1, 2, 3), Wait.Success(Wait.For<DefaultColorConfig>(cb => engine.GetDefaultColorConfigAsync(cb))).TaskColor);
                Assert.True(Wait.Success(Wait.For<PublicScheduleConfig>(cb => engine.GetPublicScheduleConfigAsync(cb))).IsSearchEnabled);
                Assert.Equal(new[] { 7 }, Wait.Success(Wait.For<ScheduleEditorConfig>(cb => engine.GetScheduleEditorConfigAsync(cb))).LastInsertedCalendarKeys);
                // The cached remind config already holds the saved flag once the read above has
                // run.
                Assert.True(engine.GetCachedRemindConfig().IsTaskIgnored);
            }
        }

        [Fact]
        public void Groups_Ranks_Users_ExpandedStandings_AndBirthdayTopics()
        {
            using (var client = TestClient.SignedIn("alice"))
            {
                var engine = client.Engine;
                // Two groups are expected under the company group. The names are sorted before the
                // comparison, so the order of the listing does not matter.
                Assert.Equal(2, Wait.Success(Wait.For<int>(cb => engine.GetGroupCountAsync(new GroupFilter { ParentKey = F.Company }, cb))));
                Assert.Equal(new[] { "Dev", "Sales" }, Wait.Success(Wait.For<IList<Group>>(cb => engine.GetGroupAsync(new GroupFilter { ParentKey = F.Company }, null, null, cb))).Select(p => p.Name).OrderBy(p => p));
                Assert.Equal("Sales", Wait.Success(Wait.For<IList<Group>>(cb => engine.GetGroupByKeyAsync(new[] { F.Sales }, cb))).Single().Name);
                // A group path runs from the top group down to the group itself, so the path for
                // Dev gives the company key, then Dev.
                Assert.Equal(new[] { F.Company, F.Dev }, Wait.Success(Wait.For<IList<GroupPath>>(cb => engine.GetGroupPathAsync(new[] { F.Dev }, cb))).Single().Groups.Select(p => p.Key));

                Assert.Equal(2, Wait.Success(Wait.For<int>(cb => engine.GetRankCountAsync(new RankFilter(), cb))));
                Assert.Equal(2, Wait.Success(Wait.For<IList<Rank>>(cb => engine.GetRankAsync(new RankFilter(), null, null, cb))).Count);
                Assert.Equal("Staff", Wait.Success(Wait.For<IList<Rank>>(cb => engine.GetRankByKeyAsync(new[] { F.Staff }, cb))).Single().Name);
                // The manager rank's path holds only the manager rank itself.
                Assert.Equal(F.Manager, Wait.Success(Wait.For<IList<RankPath>>(cb => engine.GetRankPathAsync(new[] { F.Manager }, cb))).Single().Ranks.Single().Key);

                // Searching both id and name for "bob" must match exactly one user.
                var filter = new UserFilter { SearchWords = "bob", SearchTargets = UserSearchTargets.Id | UserSearchTargets.Name };
                Assert.Equal(1, Wait.Success(Wait.For<int>(cb => engine.GetUserCountAsync(filter, cb))));
                Assert.Equal(F.Bob, Wait.Success(Wait.For<IList<User>>(cb => engine.GetUserAsync(filter, null, null, cb))).Single().Key);
                Assert.True(Wait.Success(Wait.For<IList<User>>(cb => engine.GetUserByKeyAsync(new[] { F.Admin }, cb))).Single().IsAdmin);
                Assert.Equal(F.Sales, Wait.Success(Wait.For<IList<UserStanding>>(cb => engine.GetUserStandingAsync(new[] { F.Alice }, cb))).Single().Standings.Single().GroupKey);

                // The birthday window is built in the current year, and a single topic in it must
                // list this user among its keys.
                var year = DateTime.Today.Year;
                var topics = Wait.Success(Wait.For<IList<Topic>>(cb => engine.GetRealTopicAsync(new RealTopicFilter { Types = TopicTypes.Birthday, StartDate = new DateTimeOffset(new DateTime(year, 6, 1)), EndDate = new DateTimeOffset(new DateTime(year, 7, 1)) }, cb)));
                Assert.Contains(F.Alice, topics.Single().UserKeys);

                // The expanded standing turns the user's one standing into full paths: the group
                // path company then Dev, and a one-rank path named Staff.
                var expanded = Wait.Success(Wait.For<IList<UserExpandedStanding>>(cb => engine.GetUserExpandedStandingAsync(new[] { F.Bob }, cb))).Single();
                Assert.Equal(F.Bob, expanded.UserKey);
                var standing = expanded.Standings.Single();
                Assert.Equal(new[] { F.Company, F.Dev }, standing.GroupPath.Select(p => p.Key));
                Assert.Equal("Staff", standing.RankPath.Single().Name);
            }
        }
    }
}
