/*
 * Tests how a repeat rule expands into occurrences, how exceptions and occurrence positions work,
 * copying and serialization, and validation, for the interval types and their subtypes. Most cases
 * go through Starts, which expands a one-hour first occurrence with no repeat end over a window
 * and keeps only the start times. D builds dates at 09:00 unless an hour is given, so windows
 * built with hour 0 open at midnight before the first occurrence. The first test drives the same
 * logic through Schedule, which carries the rule together with its own start and end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.DataContracts;
using Xunit;
using RepeatRule = Weldefen.CoolendarCommonApi.DataContracts.Repeat;

namespace Repeat.Tests
{
    public class RepeatTests
    {
        /// <summary>
        /// Hour 9 is the default, so occurrences start at 09:00, while window bounds passed hour 0
        /// fall at midnight.
        /// </summary>
        static DateTime D(int year, int month, int day, int hour = 9) { return new DateTime(year, month, day, hour, 0, 0); }

        static RepeatRule Rule(RepeatIntervalType type, RepeatIntervalSubtype? subtype = null, string mask = null, int interval = 1)
        {
            // Only the interval fields are set here; the repeat end and exception positions stay
            // unset unless a test assigns them.
            return new RepeatRule(true) { IntervalType = type, IntervalSubtype = subtype, IntervalDayOfWeeks = mask, Interval = interval };
        }

        /// <summary>One-hour occurrences from start, no repeat end, over [from, to).</summary>
        static DateTime[] Starts(RepeatRule repeat, DateTime start, DateTime from, DateTime to)
        {
            // Expand takes the first occurrence's start and end, the repeat end (null means
            // endless here) and the window. Each period's StartDate is nullable, so Value unwraps
            // it.
            return repeat.Expand(start, start.AddHours(1), null, from, to).Select(p => p.StartDate.Value).ToArray();
        }

        [Fact]
        public void ScheduleExpandsItsWeeklyRepeatWithoutTheExceptionAndFindsTheOccurrenceAgain()
        {
            // Wednesday 3 January 2024, 09:00-10:00, every week on Monday and Wednesday, up to
            // Monday 22 January 09:00 (exclusive); the second occurrence (Monday 8th) is excepted.
            var schedule = new Schedule(true)
            {
                StartDate = new DateTimeOffset(D(2024, 1, 3)),
                EndDate = new DateTimeOffset(D(2024, 1, 3, 10)),
                Repeat = new RepeatRule(true)
                {
                    IntervalType = RepeatIntervalType.Week,
                    IntervalDayOfWeeks = RepeatRule.GetIntervalDayOfWeeks(DayOfWeek.Monday, DayOfWeek.Wednesday),
                    EndDate = new DateTimeOffset(D(2024, 1, 22)),
                    ExceptionPositions = new List<int> { 1 },
                },
            };
            // The schedule is normalized and validated before expanding, so an invalid rule throws
            // here rather than inside the assertions.
            schedule.NormalizeNValidate();

            // The January window holds positions 0 to 4: Wed 3, Mon 8, Wed 10, Mon 15 and Wed 17.
            // Mon 22 is the exclusive end, and position 1 is excepted, which leaves four starts.
            var periods = schedule.ExpandRepeat(D(2024, 1, 1, 0), D(2024, 2, 1, 0));

            Assert.Equal(new[] { D(2024, 1, 3), D(2024, 1, 10), D(2024, 1, 15), D(2024, 1, 17) }, periods.Select(p => p.StartDate.Value));
            // Every occurrence keeps the one-hour length of the schedule's own start and end.
            Assert.All(periods, p => Assert.Equal(TimeSpan.FromHours(1), p.EndDate.Value - p.StartDate.Value));
            var exception = Assert.Single(schedule.ExpandRepeatExceptions());
            // The exception is keyed by its position 1 and carries the period it would have had,
            // Monday 8 January from 09:00 to 10:00.
            Assert.Equal(1, exception.Key);
            Assert.Equal(new Period() { StartDate = D(2024, 1, 8), EndDate = D(2024, 1, 8, 10) }, exception.Value);
            // periods[2] is 15 January. Its index is 3, not 2, because the excepted 8 January
            // still counts among the positions.
            Assert.Equal(3, schedule.IndexOfExpandedRepeat(periods[2]));
            // This only checks that some text is produced; the wording is not pinned.
            Assert.False(string.IsNullOrEmpty(schedule.ToRepeatString()));
        }

        [Fact]
        public void RepeatSurvivesCopyAndSerializationWithItsExceptions()
        {
            // The rule repeats every second day until 1 March, and its exceptions are given out of
            // order.
            var repeat = Rule(RepeatIntervalType.Daily, interval: 2);
            repeat.EndDate = new DateTimeOffset(D(2024, 3, 1));
            repeat.ExceptionPositions = new[] { 4, 2 };

            // After the copy constructor, the assertion shows the exception list is a new
            // collection, so changing the copy's list leaves the original alone.
            var copy = new RepeatRule(repeat);
            // Serialize and Parse round-trip the rule through text.
            var parsed = DataContractBase.Parse<RepeatRule>(repeat.Serialize());

            Assert.True(DataContractBase.Equals(repeat, copy));
            Assert.NotSame(repeat.ExceptionPositions, copy.ExceptionPositions);
            Assert.True(DataContractBase.Equals(repeat, parsed));
            // A rule built with Daily reads back as Date and still compares equal to the original.
            Assert.Equal(RepeatIntervalType.Date, parsed.IntervalType);
            // Dropping position 2 from the copy makes the rules unequal, so exception positions
            // take part in DataContractBase.Equals.
            copy.ExceptionPositions = new[] { 4 };
            Assert.False(DataContractBase.Equals(repeat, copy));
        }

        [Fact]
        public void DaysStepByTheIntervalAndWeeksStartFromTheFirstMaskedDayOnOrAfterTheStart()
        {
            // Every third day from 1 January gives the 1st, 4th, 7th and 10th; the 13th lies past
            // the window end of 11 January 00:00.
            Assert.Equal(new[] { D(2024, 1, 1), D(2024, 1, 4), D(2024, 1, 7), D(2024, 1, 10) },
                Starts(Rule(RepeatIntervalType.Date, interval: 3), D(2024, 1, 1), D(2024, 1, 1, 0), D(2024, 1, 11, 0)));

            // Start Wednesday 3 January, every 2 weeks on Monday and Friday: Monday 1st lies before
            // the start, so the first occurrence is Friday 5th; the week of 8th is skipped.
            Assert.Equal(new[] { D(2024, 1, 5), D(2024, 1, 15), D(2024, 1, 19), D(2024, 1, 29) },
                Starts(Rule(RepeatIntervalType.Week, mask: "0100010", interval: 2), D(2024, 1, 3), D(2024, 1, 1, 0), D(2024, 2, 1, 0)));
        }

        [Fact]
        public void MonthSubtypesPickTheirDayInEveryMonth()
        {
            // A three-month window from 1 January to 1 April 00:00 is used. With interval 2 on
            // LastDay, January and March are taken and February skipped, even though the start is
            // the 15th.
            var from = D(2024, 1, 1, 0);
            // The window end is exclusive, so an occurrence on 1 April 09:00 could not appear in
            // any of these results.
            var to = D(2024, 4, 1, 0);
            // '0': the 31st, so February is skipped.
            Assert.Equal(new[] { D(2024, 1, 31), D(2024, 3, 31) },
                Starts(Rule(RepeatIntervalType.Month, RepeatIntervalSubtype.MonthDay), D(2024, 1, 31), from, to));
            // '1': Tuesday 9 January is the second Tuesday.
            Assert.Equal(new[] { D(2024, 1, 9), D(2024, 2, 13), D(2024, 3, 12) },
                Starts(Rule(RepeatIntervalType.Month, RepeatIntervalSubtype.DayOfWeeks), D(2024, 1, 9), from, to));
            // '2': Friday 26 January is the last Friday.
            Assert.Equal(new[] { D(2024, 1, 26), D(2024, 2, 23), D(2024, 3, 29) },
                Starts(Rule(RepeatIntervalType.Month, RepeatIntervalSubtype.ReverseDayOfWeeks), D(2024, 1, 26), from, to));
            // '3': the last day, from the start's month on, every second month.
            Assert.Equal(new[] { D(2024, 1, 31), D(2024, 3, 31) },
                Starts(Rule(RepeatIntervalType.Month, RepeatIntervalSubtype.LastDay, interval: 2), D(2024, 1, 15), from, to));
        }

        [Fact]
        public void YearSubtypesOfTheStartsMonthPickTheirDay()
        {
            // A five-year window holds both leap years, 2024 and 2028. For every-second-year B the
            // years are 2024, 2026 and 2028, and the fourth Thursday of November 2026 is the 26th.
            var from = D(2024, 1, 1, 0);
            // The C and D cases pass shorter window ends of their own, 2027 and 2026, so they list
            // three and two years.
            var to = D(2029, 1, 1, 0);
            // 'A': 29 February only in leap years.
            Assert.Equal(new[] { D(2024, 2, 29), D(2028, 2, 29) },
                Starts(Rule(RepeatIntervalType.Year, RepeatIntervalSubtype.Dates), D(2024, 2, 29), from, to));
            // 'B': the fourth Thursday of November, every second year.
            Assert.Equal(new[] { D(2024, 11, 28), D(2026, 11, 26), D(2028, 11, 23) },
                Starts(Rule(RepeatIntervalType.Year, RepeatIntervalSubtype.DayOfWeeksInMonth, interval: 2), D(2024, 11, 28), from, to));
            // 'C': the last Monday of May.
            Assert.Equal(new[] { D(2024, 5, 27), D(2025, 5, 26), D(2026, 5, 25) },
                Starts(Rule(RepeatIntervalType.Year, RepeatIntervalSubtype.ReverseDayOfWeeksInMonth), D(2024, 5, 27), from, D(2027, 1, 1, 0)));
            // 'D': the last day of February.
            Assert.Equal(new[] { D(2024, 2, 29), D(2025, 2, 28) },
                Starts(Rule(RepeatIntervalType.Year, RepeatIntervalSubtype.LastDayInMonth), D(2024, 2, 29), from, D(2026, 1, 1, 0)));
        }

        [Fact]
        public void YearSubtypesOfTheWholeYearPickTheirDay()
        {
            // The window covers three years, 2024 to 2026. The start dates pick the weekday and
            // its count from the year's start or end, and G shows a start in June still finds 31
            // December of the same year.
            var from = D(2024, 1, 1, 0);
            var to = D(2027, 1, 1, 0);
            // 'E': Monday 8 January is the second Monday of the year.
            Assert.Equal(new[] { D(2024, 1, 8), D(2025, 1, 13), D(2026, 1, 12) },
                Starts(Rule(RepeatIntervalType.Year, RepeatIntervalSubtype.DayOfWeeksInYear), D(2024, 1, 8), from, to));
            // 'F': Monday 23 December is the second Monday from the end of the year.
            Assert.Equal(new[] { D(2024, 12, 23), D(2025, 12, 22), D(2026, 12, 21) },
                Starts(Rule(RepeatIntervalType.Year, RepeatIntervalSubtype.ReverseDayOfWeeksInYear), D(2024, 12, 23), from, to));
            // 'G': 31 December, starting in the start's own year.
            Assert.Equal(new[] { D(2024, 12, 31), D(2025, 12, 31), D(2026, 12, 31) },
                Starts(Rule(RepeatIntervalType.Year, RepeatIntervalSubtype.LastDayInYear), D(2024, 6, 1), from, to));
        }

        [Fact]
        public void ExceptionsKeepTheirPositionsAndIndexOfCountsThem()
        {
            // The rule repeats daily with no interval given, and its exceptions are listed out of
            // order.
            var repeat = Rule(RepeatIntervalType.Date);
            repeat.ExceptionPositions = new[] { 9, 3, 1 };
            var start = D(2024, 1, 1);
            var end = D(2024, 1, 1, 10);
            // The repeat end is 6 January 00:00, so positions 0 to 4 fall on the 1st to the 5th.
            DateTime? repeatEnd = D(2024, 1, 6, 0);

            // Exceptions 1 and 3 remove the 2nd and 4th, which leaves the 1st, 3rd and 5th;
            // position 9 lies past the repeat end and removes nothing.
            var periods = repeat.Expand(start, end, repeatEnd, D(2023, 12, 1, 0), D(2024, 2, 1, 0));
            Assert.Equal(new[] { D(2024, 1, 1), D(2024, 1, 3), D(2024, 1, 5) }, periods.Select(p => p.StartDate.Value));

            // The repeat end does not apply to exceptions: position 9 still has its day.
            var exceptions = repeat.ExpandExceptions(start, end);
            // The exceptions come back sorted by position whatever order they were given in.
            Assert.Equal(new[] { 1, 3, 9 }, exceptions.Select(e => e.Key));
            Assert.Equal(new[] { D(2024, 1, 2), D(2024, 1, 4), D(2024, 1, 10) }, exceptions.Select(e => e.Value.StartDate.Value));

            // The 4th is position 3 and is found even though it is excepted.
            Assert.Equal(3, repeat.IndexOf(start, end, repeatEnd, new Period() { StartDate = D(2024, 1, 4), EndDate = D(2024, 1, 4, 10) }));
            // periods[2] is the 5th, which is position 4.
            Assert.Equal(4, repeat.IndexOf(start, end, repeatEnd, periods[2]));
            // The 6th at 09:00 lies past the repeat end, so the period is not an occurrence.
            Assert.Equal(-1, repeat.IndexOf(start, end, repeatEnd, new Period() { StartDate = D(2024, 1, 6), EndDate = D(2024, 1, 6, 10) }));
            // A period must match an occurrence's start and end exactly: a shifted start or a
            // longer end gives -1.
            Assert.Equal(-1, repeat.IndexOf(start, end, repeatEnd, new Period() { StartDate = D(2024, 1, 3, 11), EndDate = D(2024, 1, 3, 12) }));
            Assert.Equal(-1, repeat.IndexOf(start, end, repeatEnd, new Period() { StartDate = D(2024, 1, 3), EndDate = D(2024, 1, 3, 11) }));
        }

        [Fact]
        public void RepeatEndIsExclusive()
        {
            var repeat = Rule(RepeatIntervalType.Date);
            var start = D(2024, 1, 1);
            var window = new[] { D(2024, 1, 1, 0), D(2024, 2, 1, 0) };

            // With daily occurrences from the 1st at 09:00, an end of 5 January 09:00 excludes the
            // 5th and gives 4. One second later the 5th is included and gives 5.
            Assert.Equal(4, repeat.Expand(start, start.AddHours(1), D(2024, 1, 5), window[0], window[1]).Count);
            Assert.Equal(5, repeat.Expand(start, start.AddHours(1), D(2024, 1, 5).AddSeconds(1), window[0], window[1]).Count);
            // A repeat end equal to the first start leaves no occurrence at all, not even the
            // first.
            Assert.Empty(repeat.Expand(start, start.AddHours(1), start, window[0], window[1]));
        }

        [Fact]
        public void WindowEdgesFollowTheNoRepeatOverlapTest()
        {
            // These are daily one-hour occurrences at 09:00 from 1 January.
            var repeat = Rule(RepeatIntervalType.Date);
            var start = D(2024, 1, 1);
            // 10:00 on the 2nd to 09:00 on the 3rd: the 2nd only touches the start, the 3rd only
            // touches the end.
            Assert.Empty(Starts(repeat, start, D(2024, 1, 2, 10), D(2024, 1, 3, 9)));
            // A window inside one occurrence.
            Assert.Equal(new[] { D(2024, 1, 2) }, Starts(repeat, start, D(2024, 1, 2, 9).AddMinutes(15), D(2024, 1, 2, 9).AddMinutes(45)));

            // Zero-length occurrences at both window edges, checked against a schedule without
            // repeat at the same instants.
            var from = D(2024, 1, 2);
            var to = D(2024, 1, 3);
            // Start equals end here, so each occurrence has zero length at 09:00, and those on the
            // 2nd and 3rd sit exactly on the window's from and to.
            var expanded = repeat.Expand(start, start, null, from, to).Select(p => p.StartDate.Value).ToArray();
            // For each edge instant, a schedule without repeat is expanded over the same window;
            // the edges it counts are the ones the repeat must return.
            var single = new[] { from, to }.Where(d =>
                new Schedule(true) { StartDate = new DateTimeOffset(d), EndDate = new DateTimeOffset(d) }.ExpandRepeat(from, to).Count == 1);
            Assert.Equal(single, expanded);
            // Both edges count. A zero-length occurrence at the window end is included, unlike the
            // one-hour occurrence above that only touched the end.
            Assert.Equal(new[] { from, to }, expanded);
        }

        [Fact]
        public void ValidationRefusesMismatchedIntervalFields()
        {
            // ValidateIntervalType takes the type, subtype and weekday mask, and the three calls
            // below are valid combinations that must not throw.
            Action<RepeatIntervalType, RepeatIntervalSubtype?, string> check = RepeatRule.ValidateIntervalType;
            check(RepeatIntervalType.Week, null, "0100000");
            check(RepeatIntervalType.Month, RepeatIntervalSubtype.LastDay, null);
            check(RepeatIntervalType.Year, RepeatIntervalSubtype.LastDayInYear, null);

            // A weekly rule needs a mask of seven characters, each 0 or 1, with at least one day
            // set. A missing mask, a six-character mask, a letter and all zeros each throw.
            Assert.Throws<ArgumentException>(() => check(RepeatIntervalType.Week, null, null));
            Assert.Throws<ArgumentException>(() => check(RepeatIntervalType.Week, null, "010000"));
            Assert.Throws<ArgumentException>(() => check(RepeatIntervalType.Week, null, "01x0000"));
            Assert.Throws<ArgumentException>(() => check(RepeatIntervalType.Week, null, "0000000"));
            // A weekly rule takes no subtype.
            Assert.Throws<ArgumentException>(() => check(RepeatIntervalType.Week, RepeatIntervalSubtype.LastDay, "0100000"));
            // A daily rule takes neither a mask nor a subtype.
            Assert.Throws<ArgumentException>(() => check(RepeatIntervalType.Date, null, "0100000"));
            Assert.Throws<ArgumentException>(() => check(RepeatIntervalType.Date, RepeatIntervalSubtype.MonthDay, null));
            // A monthly rule needs a subtype, and Dates belongs to the year subtypes.
            Assert.Throws<ArgumentException>(() => check(RepeatIntervalType.Month, null, null));
            Assert.Throws<ArgumentException>(() => check(RepeatIntervalType.Month, RepeatIntervalSubtype.Dates, null));
            // A yearly rule needs a subtype, and DayOfWeeks belongs to the month subtypes.
            Assert.Throws<ArgumentException>(() => check(RepeatIntervalType.Year, null, null));
            Assert.Throws<ArgumentException>(() => check(RepeatIntervalType.Year, RepeatIntervalSubtype.DayOfWeeks, null));
            // An interval of 0 is refused.
            Assert.Throws<ArgumentException>(() => RepeatRule.ValidateInterval(0));

            // A daily rule with a subtype and a mask, and with exceptions holding a duplicate and
            // a negative position, fails Validate.
            var repeat = Rule(RepeatIntervalType.Date, RepeatIntervalSubtype.LastDay, "0100000");
            repeat.ExceptionPositions = new[] { 2, -1, 2 };
            Assert.Throws<ArgumentException>(() => repeat.Validate());
            // Normalize drops the fields a daily repeat takes none of; the negative position stays
            // and is still refused.
            repeat.Normalize();
            // Normalize clears the subtype and mask and drops the duplicate 2, which leaves the
            // positions as -1 then 2.
            Assert.Null(repeat.IntervalSubtype);
            Assert.Null(repeat.IntervalDayOfWeeks);
            Assert.Equal(new[] { -1, 2 }, repeat.ExceptionPositions);
            Assert.Throws<ArgumentException>(() => repeat.Validate());
            // With only position 2 left, the rule passes Validate.
            repeat.ExceptionPositions = new[] { 2 };
            repeat.Validate();
        }
    }
}
