/*
 * Checks through live Core channels how calendars are added, read, listed, edited and deleted, and
 * how group and user shares decide which signed-in user sees or changes them. Each test signs in
 * fresh channels through ServerFixture and adds its own calendars with AddCalendar. Calendars from
 * earlier tests in the shared Server collection stay in the databases, so the list checks use
 * Contains rather than exact counts. Refusals reach the client as FaultException. Per-user
 * settings are checked too, including how an unknown calendar key is answered on read and on
 * write.
 */
using System.Linq;
using System.ServiceModel;
using System.Windows.Media;
using Weldefen.Coolendar2Api.DataContracts;
using Xunit;
using F = Server.Tests.ServerFixture;

namespace Server.Tests
{
    /// <summary>Calendars with shares and user settings, and Authorizer's rules on them.</summary>
    [Collection("Server")]
    public class CalendarTests
    {
        /// <summary>
        /// Adds one calendar owned by owner and returns its new key; Single holds because exactly
        /// one calendar is sent. ScheduleTests also uses it to make a calendar for its schedules.
        /// </summary>
        internal static int AddCalendar(Weldefen.Coolendar2Api.WcfServices.ICore core, int owner, string name, params CalendarSharedGroup[] sharedGroups)
        {
            return core.AddCalendar(new[] { new Calendar(true) { OwnerKey = owner, Name = name, SharedGroups = sharedGroups } }).Single();
        }

        [Fact]
        public void AddCalendar_SharedToAGroup_IsReadByItsMembersOnly()
        {
            var alice = F.SignedIn("alice");
            // The share gives the Company group read authority; the lines below show it reaching
            // Bob, who sits in one of Company's child groups.
            var shared = AddCalendar(alice, F.Alice, "Team", new CalendarSharedGroup { GroupKey = F.Company, Authority = CalendarAuthority.Read });
            var personal = AddCalendar(alice, F.Alice, "Personal");
            var calendar = alice.GetCalendarByKey(new[] { shared }).Single();
            Assert.Equal("Team", calendar.Name);
            Assert.Equal(F.Company, calendar.SharedGroups.Single().GroupKey);

            // Bob is in Dev, a child of Company: he reads the shared calendar, not the personal one.
            var bob = F.SignedIn("bob");
            // Asking by both keys gives Bob only the shared one: a key he can not read is dropped
            // from the answer rather than faulted.
            Assert.Equal(new[] { shared }, bob.GetCalendarByKey(new[] { shared, personal }).Select(p => p.Key));
            var listed = bob.GetCalendar(new CalendarFilter()).Select(p => p.Key).ToList();
            Assert.Contains(shared, listed);
            Assert.DoesNotContain(personal, listed);
            // The admin user, stored with bAdmin set, reads both calendars, the personal one
            // included.
            Assert.Equal(2, F.SignedIn("admin").GetCalendarByKey(new[] { shared, personal }).Count);
        }

        [Fact]
        public void GetCalendarEx_WithTheCallersOwnSecurityFilter_StillGivesOnlyReadableCalendars()
        {
            var alice = F.SignedIn("alice");
            var shared = AddCalendar(alice, F.Alice, "Ex shared", new CalendarSharedGroup { GroupKey = F.Dev, Authority = CalendarAuthority.Read });
            var personal = AddCalendar(alice, F.Alice, "Ex personal");
            var aliceFilter = new CalendarSecurityFilter { UserKey = F.Alice };
            var bob = F.SignedIn("bob");
            // Bob passes a security filter naming Alice, yet her personal calendar still stays
            // out, so the filter does not let a caller read as another user; the count call must
            // agree with the list.
            var keys = bob.GetCalendarEx(new CalendarFilter(), aliceFilter).Select(p => p.Key).ToList();
            Assert.Contains(shared, keys);
            Assert.DoesNotContain(personal, keys);
            Assert.Equal(keys.Count, bob.GetCalendarCountEx(new CalendarFilter(), aliceFilter));
            Assert.Contains(personal, F.SignedIn("admin").GetCalendarEx(new CalendarFilter(), aliceFilter).Select(p => p.Key));
        }

        [Fact]
        public void EditAndDeleteCalendar_OfAnotherUser_AreRefusedAsFaults()
        {
            var alice = F.SignedIn("alice");
            var key = AddCalendar(alice, F.Alice, "Mine");
            var calendar = alice.GetCalendarByKey(new[] { key }).Single();
            var bob = F.SignedIn("bob");
            calendar.Name = "Taken";
            // Bob has no share on the calendar yet, so both his edit and his delete are refused.
            Assert.Throws<FaultException>(() => bob.EditCalendar(new[] { calendar }));
            Assert.Throws<FaultException>(() => bob.DeleteCalendar(new[] { key }));

            calendar.Name = "Renamed";
            // Giving Bob write authority is part of the same edit, and afterwards he reads the new
            // name.
            calendar.SharedUsers = new[] { new CalendarSharedUser { UserKey = F.Bob, Authority = CalendarAuthority.Write } };
            Assert.Equal(new[] { key }, alice.EditCalendar(new[] { calendar }));
            Assert.Equal("Renamed", bob.GetCalendarByKey(new[] { key }).Single().Name);
            Assert.Equal(1, alice.DeleteCalendar(new[] { key }));
            Assert.Empty(alice.GetCalendarByKey(new[] { key }));
        }

        [Fact]
        public void CalendarUserSetting_IsKeptPerUser_AndAnUnknownCalendarIsRefused()
        {
            var alice = F.SignedIn("alice");
            var key = AddCalendar(alice, F.Alice, "Shared", new CalendarSharedGroup { GroupKey = F.Dev, Authority = CalendarAuthority.Read });
            var other = AddCalendar(alice, F.Alice, "Other", new CalendarSharedGroup { GroupKey = F.Dev, Authority = CalendarAuthority.Read });
            var bob = F.SignedIn("bob");
            bob.SetCalendarUserSetting(new[]
            {
                new CalendarUserSetting { CalendarKey = key, Color = Color.FromArgb(255, 1, 2, 3), IsInUse = false },
                new CalendarUserSetting { CalendarKey = other, IsImportant = true, IsInUse = true },
            });
            // 9999 is a key no calendar has; the answer still holds one setting per requested key
            // in request order, so settings[2] echoes it back, while the set call below faults on
            // it.
            var settings = bob.GetCalendarUserSetting(new[] { key, other, 9999 });
            Assert.Equal(Color.FromArgb(255, 1, 2, 3), settings[0].Color);
            Assert.False(settings[0].IsInUse);
            Assert.True(settings[1].IsImportant);
            Assert.Equal(9999, settings[2].CalendarKey);
            // Settings are kept per user: Bob's colour does not show up for Alice, whose setting
            // has none.
            Assert.Null(alice.GetCalendarUserSetting(new[] { key }).Single().Color);
            Assert.Throws<FaultException>(() => bob.SetCalendarUserSetting(new[] { new CalendarUserSetting { CalendarKey = 9999, IsInUse = true } }));
        }
    }
}
