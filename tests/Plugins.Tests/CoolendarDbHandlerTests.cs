/*
 * Writes calendars, shares, schedules, repeats and file links through the SqlCe4 handler from the
 * shared fixture's importer. It then reads them back by key and through the security filters.
 * Every test adds rows to the collection-wide database and leaves them there. For that reason the
 * assertions look only at the keys the test got back, or filter by an owner key no other test here
 * uses. Each visibility check runs one query per user and group set and looks for the test's own
 * key in the result.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.DataContracts;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>
    /// The SqlCe4 plug-in (014) over a calendar database made by the migration API: the calendar
    /// and schedule rows the server assembles its answers from.
    /// </summary>
    [Collection("Plugins")]
    public class CoolendarDbHandlerTests
    {
        /// <summary>
        /// This fixed creation time is used for every row these tests add.
        /// </summary>
        private static readonly DateTime Created = new DateTime(2026, 1, 2, 3, 4, 5);
        private readonly PluginsFixture fixture;

        public CoolendarDbHandlerTests(PluginsFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void CalendarsAreVisibleToTheOwnerAndThroughTheirShares()
        {
            using (var handler = fixture.Importer.CreateCoolendarDbHandler())
            {
                // Owner 1 creates the calendar, and the key returned is used in every later lookup
                // and share.
                int key = handler.AddCalendar(1, "Team plans", "Shared", true, Color.FromArgb(255, 10, 20, 30), Created);
                // Group 2 gets read access and user 3 gets write access, which gives two share
                // rows to read back.
                handler.AddCalendarSharedGroup(key, 2, CalendarAuthority.Read);
                handler.AddCalendarSharedUser(key, 3, CalendarAuthority.Write);

                var calendar = Assert.Single(handler.GetCalendar(new[] { key }));
                Assert.Equal(1, calendar.OwnerKey);
                Assert.Equal("Team plans", calendar.Name);
                Assert.Equal(Color.FromArgb(255, 10, 20, 30), calendar.DefaultColor);
                Assert.True(calendar.DefaultIsImportant);
                Assert.Equal(CalendarAuthority.Read, Assert.Single(handler.GetCalendarSharedGroup(new[] { key })).Authority);
                Assert.Equal(CalendarAuthority.Write, Assert.Single(handler.GetCalendarSharedUser(new[] { key })).Authority);

                // GroupKeys holds the groups the user stands in. Null leaves only the user's own
                // key and user shares to match.
                Func<int?, int[], bool> isVisible = (userKey, groupKeys) => handler
                    .GetCalendar(new CalendarFilter(true), new CalendarSecurityFilter(true) { UserKey = userKey, GroupKeys = groupKeys })
                    .Any(c => c.Key == key);
                // Owner 1 sees the calendar by ownership, user 2 through group 2 in its list, and
                // user 3 through the user share. User 4, in group 4, has none of these.
                Assert.True(isVisible(1, null));
                Assert.True(isVisible(2, new[] { 2, 1 }));
                Assert.True(isVisible(3, null));
                Assert.False(isVisible(4, new[] { 4 }));
                // The count goes through the same security filter, so a search match hidden from
                // user 4 counts as 0.
                Assert.Equal(0, handler.GetCalendarCount(new CalendarFilter(true) { SearchWords = "plans" }, new CalendarSecurityFilter(true) { UserKey = 4 }));
            }
        }

        [Fact]
        public void CalendarPagesFollowTheSort()
        {
            using (var handler = fixture.Importer.CreateCoolendarDbHandler())
            {
                // Owner 9 is used by no other test here, so the filter below sees exactly these
                // three calendars despite the other rows in the shared database.
                var keys = Enumerable.Range(0, 3).Select(i => handler.AddCalendar(9, "Page " + i, null, false, Color.FromArgb(255, 0, 0, 0), Created)).ToArray();

                // Sorting keys descending gives keys[2], keys[1], keys[0], and Index 1 with Count
                // 2 skips the first. The assertion therefore also requires new calendars to get
                // increasing keys.
                var page = handler.GetCalendar(new CalendarFilter(true) { OwnerKeys = new[] { 9 } }, null, new Range { Index = 1, Count = 2 },
                    new Sort<CalendarSortTarget> { Target = CalendarSortTarget.Key, Direction = ListSortDirection.Descending });

                Assert.Equal(new[] { keys[1], keys[0] }, page.Select(c => c.Key));
            }
        }

        [Fact]
        public void ScheduleWithRepeatAndExceptionsRoundTrips()
        {
            using (var handler = fixture.Importer.CreateCoolendarDbHandler())
            {
                var start = new DateTime(2026, 3, 2, 9, 0, 0);
                int calendarKey = handler.AddCalendar(1, "Weekly", null, false, Color.FromArgb(255, 0, 0, 0), Created);
                // AddSchedule returns the key that the calendar link, the repeat and the
                // exceptions are attached to.
                int key = handler.AddSchedule(start, start.AddHours(1), "Stand-up", "Room 1", 1, false, false, false, true, Created);
                handler.AddScheduleCalendar(key, calendarKey);
                // The repeat runs weekly with no end date. The mask "0100000" marks Monday, the
                // weekday of 2 March 2026, following the layout the repeat tests comment as
                // "0100010" for Monday and Friday.
                handler.AddScheduleRepeat(key, start, null, RepeatIntervalType.Week, null, "0100000", 1);
                // Positions 2 and 5 are stored as separate exception rows; they are sorted on
                // read-back because storage order is not part of the check.
                handler.AddScheduleRepeatException(key, 2);
                handler.AddScheduleRepeatException(key, 5);

                var schedule = Assert.Single(handler.GetSchedule(new[] { key }));
                Assert.Equal("Stand-up", schedule.Name);
                // StartDate comes back as a DateTimeOffset whose DateTime part equals the local
                // time written.
                Assert.Equal(start, schedule.StartDate.DateTime);
                Assert.Equal(start.AddHours(1), schedule.EndDate.DateTime);
                var repeat = Assert.Single(handler.GetScheduleRepeat(new[] { key }));
                Assert.Equal(start, repeat.StartDate.DateTime);
                Assert.Null(repeat.EndDate);
                Assert.Equal(RepeatIntervalType.Week, repeat.IntervalType);
                Assert.Null(repeat.IntervalSubtype);
                Assert.Equal("0100000", repeat.IntervalDayOfWeeks);
                Assert.Equal(1, repeat.Interval);
                Assert.Equal(new[] { 2, 5 }, handler.GetScheduleRepeatException(new[] { key }).Select(e => e.Position).OrderBy(p => p));
                Assert.Equal(calendarKey, Assert.Single(handler.GetScheduleCalendar(new[] { key })).CalendarKey);

                // An endless repeat reaches a later window through its calendar; once it ends, it does not.
                Func<bool> isInJune = () => handler
                    .GetScheduleRepeat(new ScheduleRepeatFilter(true) { StartDate = new DateTimeOffset(new DateTime(2026, 6, 1)), EndDate = new DateTimeOffset(new DateTime(2026, 6, 8)) },
                        new ScheduleSecurityFilter(true) { CalendarKeys = new[] { calendarKey } })
                    .Any(r => r.ScheduleKey == key);
                // With no end date, the repeat overlaps the 1 to 8 June window and is found
                // through its calendar key.
                Assert.True(isInJune());
                // The edit returns true and sets the end to 1 April. The same query then misses
                // the schedule, so the window filter uses the repeat end.
                Assert.True(handler.EditScheduleRepeat(key, start, new DateTime(2026, 4, 1), RepeatIntervalType.Week, null, "0100000", 1));
                Assert.False(isInJune());
            }
        }

        [Fact]
        public void FilesAreVisibleThroughLinksToReadableTargets()
        {
            using (var handler = fixture.Importer.CreateCoolendarDbHandler())
            {
                int calendarKey = handler.AddCalendar(1, "Files", null, false, Color.FromArgb(255, 0, 0, 0), Created);
                // The calendar is shared for reading with group 2, and the schedule below is
                // shared with user 3.
                handler.AddCalendarSharedGroup(calendarKey, 2, CalendarAuthority.Read);
                int scheduleKey = handler.AddSchedule(Created, Created.AddHours(1), "Review", null, 1, false, false, false, false, Created);
                handler.AddScheduleSharedUser(scheduleKey, 3);
                // Owner 1 owns both files; others can see them only through the links added next.
                int calendarFile = handler.AddFileInfo(1, "plan.txt", 10, true, Created);
                int scheduleFile = handler.AddFileInfo(1, "minutes.txt", 20, true, Created);
                handler.AddFileLink(FileLinkTargetType.Calendar, calendarKey, calendarFile, 1, Created);
                handler.AddFileLink(FileLinkTargetType.Schedule, scheduleKey, scheduleFile, 1, Created);

                // Only this test's two file keys are kept, since files from other tests may also
                // be visible to these users.
                Func<int, int[], int[]> visible = (userKey, groupKeys) => handler
                    .GetFileInfo(new FileInfoFilter(true), new FileInfoSecurityFilter(true) { UserKey = userKey, GroupKeys = groupKeys })
                    .Select(f => f.Key).Where(k => k == calendarFile || k == scheduleFile).OrderBy(k => k).ToArray();
                // Owner 1 sees both files, group 2 only the calendar's file, user 3 only the
                // schedule's file, and user 4 neither.
                Assert.Equal(new[] { calendarFile, scheduleFile }, visible(1, null));
                Assert.Equal(new[] { calendarFile }, visible(2, new[] { 2 }));
                Assert.Equal(new[] { scheduleFile }, visible(3, null));
                Assert.Empty(visible(4, new[] { 4 }));
                // Each link reports the type of its target. The types are ordered by enum value,
                // so Calendar must sort before Schedule.
                Assert.Equal(new[] { FileLinkTargetType.Calendar, FileLinkTargetType.Schedule },
                    handler.GetFileLink(new[] { calendarFile, scheduleFile }).Select(l => l.Key.Target.Type).OrderBy(t => t).ToArray());
            }
        }
    }
}
