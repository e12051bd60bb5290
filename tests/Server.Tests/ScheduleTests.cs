/*
 * Checks schedules on Core: adding one with a weekly repeat and an exception, expanding it into
 * real periods within a date window, and keeping it from a user who can not read its calendar
 * until it is shared with that user directly. Every schedule comes from AddWeeklySchedule, owned
 * by Alice and put in a calendar made for that test alone. Lookups therefore filter by that
 * calendar or key rather than counting all schedules.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.WcfServices;
using Weldefen.CoolendarCommonApi.DataContracts;
using Xunit;
using F = Server.Tests.ServerFixture;

namespace Server.Tests
{
    /// <summary>Schedules with repeats, exceptions, calendars and settings; real schedules in a window.</summary>
    [Collection("Server")]
    public class ScheduleTests
    {
        // Mondays 9:00-10:00 from 2030-01-07 until 2030-02-04 (exclusive): 7, 14, 21 and 28 January.
        private static readonly DateTime Start = new DateTime(2030, 1, 7, 9, 0, 0);

        /// <summary>
        /// Adds one schedule of a single hour from Start, repeating weekly until 2030-02-04 with
        /// exception position 1, and returns its new key.
        /// </summary>
        private static int AddWeeklySchedule(ICore core, int calendarKey, string name)
        {
            return core.AddSchedule(new[]
            {
                new Schedule(true)
                {
                    OwnerKey = F.Alice, Name = name,
                    StartDate = new DateTimeOffset(Start), EndDate = new DateTimeOffset(Start.AddHours(1)),
                    CalendarKeys = new[] { calendarKey },
                    Repeat = new Repeat(true) { IntervalType = RepeatIntervalType.Week, IntervalDayOfWeeks = "0100000", Interval = 1, EndDate = new DateTimeOffset(new DateTime(2030, 2, 4)), ExceptionPositions = new[] { 1 } },
                },
            }).Single();
        }

        [Fact]
        public void AddSchedule_WithARepeatAndAnException_ReadsBackWhole()
        {
            var alice = F.SignedIn("alice");
            var calendarKey = CalendarTests.AddCalendar(alice, F.Alice, "Meetings");
            var key = AddWeeklySchedule(alice, calendarKey, "Weekly");
            var schedule = alice.GetScheduleByKey(new[] { key }).Single();
            // LocalStartDate gives back the same local time that went in through a DateTimeOffset.
            Assert.Equal(Start, schedule.LocalStartDate);
            Assert.Equal(new[] { calendarKey }, schedule.CalendarKeys);
            Assert.Equal(RepeatIntervalType.Week, schedule.Repeat.IntervalType);
            Assert.Equal("0100000", schedule.Repeat.IntervalDayOfWeeks);
            Assert.Equal(new[] { 1 }, schedule.Repeat.ExceptionPositions);
            Assert.Contains(key, alice.GetSchedule(new ScheduleFilter { CalendarFilter = new ScheduleCalendarFilter { IncludedKeys = new[] { calendarKey } } }).Select(p => p.Key));
        }

        [Fact]
        public void GetRealSchedule_ExpandsTheRepeatInTheWindowWithoutTheException()
        {
            var alice = F.SignedIn("alice");
            var calendarKey = CalendarTests.AddCalendar(alice, F.Alice, "Expanded");
            var key = AddWeeklySchedule(alice, calendarKey, "Expanded");
            // The window opens on 10 January, after the first occurrence, and runs past the
            // repeat's end.
            var filter = new RealScheduleFilter
            {
                CalendarFilter = new ScheduleCalendarFilter { IncludedKeys = new[] { calendarKey } },
                StartDate = new DateTimeOffset(new DateTime(2030, 1, 10)), EndDate = new DateTimeOffset(new DateTime(2030, 3, 1)),
            };
            var real = alice.GetRealSchedule(filter).Single(p => p.Key == key);
            // Of the 7, 14, 21 and 28 January occurrences, the window drops the 7th and exception
            // position 1 drops the 14th, leaving 21 and 28.
            Assert.Equal(new[] { 21, 28 }, real.ExpandedPeriods.Select(p => p.StartDate.Value.LocalDateTime.Day));
        }

        [Fact]
        public void Schedules_InAnotherUsersCalendar_AreHiddenAndCanNotBeEditedOrDeleted()
        {
            var alice = F.SignedIn("alice");
            // This calendar has no shares, so Bob has no way to reach the schedule yet.
            var calendarKey = CalendarTests.AddCalendar(alice, F.Alice, "Private");
            var key = AddWeeklySchedule(alice, calendarKey, "Private");
            var schedule = alice.GetScheduleByKey(new[] { key }).Single();
            var bob = F.SignedIn("bob");
            Assert.Empty(bob.GetScheduleByKey(new[] { key }));
            Assert.Throws<FaultException>(() => bob.EditSchedule(new[] { schedule }));
            Assert.Throws<FaultException>(() => bob.DeleteSchedule(new[] { key }));

            // The same edit removes the repeat and shares the schedule with Bob directly; Bob then
            // reads it back without a repeat.
            schedule.Repeat = null;
            schedule.SharedUserKeys = new[] { F.Bob };
            Assert.Equal(new[] { key }, alice.EditSchedule(new[] { schedule }));
            var shared = bob.GetScheduleByKey(new[] { key }).Single();
            Assert.Null(shared.Repeat);
            // Bob can keep his own setting on a schedule he reaches only through the user share.
            bob.SetScheduleUserSetting(new[] { new ScheduleUserSetting { ScheduleKey = key, IsImportant = true } });
            Assert.True(bob.GetScheduleUserSetting(new[] { key }).Single().IsImportant);
            Assert.Equal(1, alice.DeleteSchedule(new[] { key }));
            Assert.Empty(alice.GetScheduleByKey(new[] { key }));
        }
    }
}
