/*
 * Checks what the client engine does on its own: raising reminders, bringing in other sessions'
 * changes through sync calls, and recovering a lost connection. Each test signs in through
 * TestClient and drives ClientEngine's callback methods through Wait.For and Wait.Success. It then
 * waits with WaitTag for the tag the engine raises. The class joins the "Server" collection, so it
 * shares one server with the other test classes and must leave that server open for them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldefen.Coolendar2Api.Client;
using Weldefen.Coolendar2Api.Client.Tags;
using Weldefen.Coolendar2Api.DataContracts;
using Xunit;
using F = Server.Tests.ServerFixture;

namespace Client.Tests
{
    /// <summary>What the engine does by itself: reminders, sync and connection recovery.</summary>
    [Collection("Server")]
    public class BackgroundTests
    {
        /// <summary>
        /// Kept only so the recovery test can close and reopen the server's hosts.
        /// </summary>
        private readonly F server;

        public BackgroundTests(F server)
        {
            this.server = server;
        }

        [Fact]
        public void Reminder_IsRaised_ForAnImportantScheduleStartingWithinItsTiming()
        {
            // Declared outside both using blocks because the schedule is created in one session
            // and looked for in the next.
            int key;
            using (var client = TestClient.SignedIn("bob"))
            {
                var engine = client.Engine;
                var calendarKey = DataTests.AddCalendar(engine, F.Bob, "Reminded");
                var start = DateTime.Now.AddMinutes(20);
                // AddScheduleAsync returns one key per schedule passed in, so Single fails the
                // test unless exactly one key came back.
                key = Wait.Success(Wait.For<IList<int>>(cb => engine.AddScheduleAsync(new[] { new Schedule(true) { OwnerKey = F.Bob, Name = "Soon", StartDate = new DateTimeOffset(start), EndDate = new DateTimeOffset(start.AddHours(1)), CalendarKeys = new[] { calendarKey } } }, cb))).Single();
                // Marking the schedule important is what the later IsImportant assertion reads
                // back. Disposing this client afterwards means only the second session's reminder
                // can satisfy the wait.
                Wait.Success(Wait.For(cb => engine.SetScheduleUserSettingAsync(new[] { new ScheduleUserSetting { ScheduleKey = key, IsImportant = true } }, cb)));
            }

            // A new session's first remind pass finds it: 20 minutes to go is within the 30-minute timing.
            using (var client = TestClient.SignedIn("bob"))
            {
                // A reminding tag may carry several schedules, so the predicate waits for one
                // holding this key and then picks that entry out of it.
                var reminded = client.WaitTag<RemindingTag>(TagType.Reminding, p => p.Schedules.Any(s => s.Schedule.Key == key)).Schedules.Single(s => s.Schedule.Key == key);
                Assert.Equal(30, reminded.RemindTiming.Time);
                Assert.True(reminded.ScheduleUserSetting.IsImportant);
            }
        }

        [Fact]
        public void Sync_NoticesACalendarAddedAndDeletedByAnotherSession()
        {
            using (var client = TestClient.SignedIn("alice"))
            using (var other = TestClient.SignedIn("alice"))
            {
                // This first sync runs before the other session adds anything, so the added
                // calendar can only reach this client through a later sync.
                Wait.Success(Wait.For<IList<Calendar>>(cb => client.Engine.GetSyncCalendarAsync(cb, true)));
                var key = DataTests.AddCalendar(other.Engine, F.Alice, "Added elsewhere");

                Assert.Contains(key, Wait.Success(Wait.For<IList<Calendar>>(cb => client.Engine.GetSyncCalendarAsync(cb, true))).Select(p => p.Key));
                // IsSync is true here, while the same tag is false in DataTests when the session
                // adds the calendar itself.
                Assert.True(client.WaitTag<CalendarAddedTag>(TagType.CalendarAdded, p => p.Target.Key == key).IsSync);

                Wait.Success(Wait.For<int>(cb => other.Engine.DeleteCalendarAsync(new[] { key }, cb)));
                Wait.Success(Wait.For<IList<Calendar>>(cb => client.Engine.GetSyncCalendarAsync(cb, true)));
                Assert.True(client.WaitTag<CalendarDeletedTag>(TagType.CalendarDeleted, p => p.Key == key).IsSync);
                // Only the success of the file link sync is checked.
                Wait.Success(Wait.For<IList<FileLink>>(cb => client.Engine.GetSyncFileLinkAsync(cb, true)));
            }
        }

        [Fact]
        public void Connection_IsRecovered_AfterTheServersHostIsClosedAndReopened()
        {
            using (var client = TestClient.SignedIn("bob"))
            {
                var engine = client.Engine;
                // Counts the recovery-ended tags already seen, so the later wait needs a new one
                // and not one left from before the hosts were closed.
                var ended = client.Tags<ConnectionRecoveryEndedTag>(TagType.ConnectionRecoveryEnded).Count;
                server.CloseHosts();
                try
                {
                    // With the hosts closed, a forced metadata call must fail, the engine must
                    // report that it is disconnected, and a recovering tag must follow.
                    Assert.False(Wait.For<CoreMetadata>(cb => engine.GetMetadataAsync(cb, true)).IsSuccess);
                    Assert.False(engine.ConnectionInfo.IsConnected);
                    client.WaitTag<ConnectionRecoveringTag>(TagType.ConnectionRecovering);
                }
                finally
                {
                    // Reopened in finally so the shared server comes back even when an assertion
                    // above fails.
                    server.OpenHosts();
                }

                Assert.True(Wait.Until(() => client.Tags<ConnectionRecoveryEndedTag>(TagType.ConnectionRecoveryEnded).Count > ended), "The connection was not recovered.");
                Assert.True(engine.ConnectionInfo.IsConnected);
                // After recovery the same session answers a forced call and keeps its identity,
                // with no new sign-in made by the test.
                Assert.Equal("Test server", Wait.Success(Wait.For<CoreMetadata>(cb => engine.GetMetadataAsync(cb, true))).ServerName);
                Assert.Equal(F.Bob, engine.GetIdentity().Key);
            }
        }
    }
}
