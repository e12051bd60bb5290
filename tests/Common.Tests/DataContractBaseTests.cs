/*
 * Exercises the shared data contract behaviour through CalendarFilter, WindowPersistence and the
 * period types. It covers freezing a normalized copy, element-wise equality and hashing, and round
 * trips through Serialize and Parse. It also covers the period checks and local-time conversions
 * of PeriodOffset.
 */
using System;
using System.Collections.Generic;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.DataContracts;
using Xunit;

namespace Common.Tests
{
    public class DataContractBaseTests
    {
        static CalendarFilter NewFilter()
        {
            // The duplicate owner key 3 and the padded, double-spaced words give normalization
            // something to change.
            return new CalendarFilter(true) { OwnerKeys = new List<int> { 3, 1, 3 }, DefaultIsImportant = true, SearchWords = "  team   plan " };
        }

        [Fact]
        public void FrozenCopyRefusesChangesAndLeavesTheSourceAlone()
        {
            var source = NewFilter();
            // The frozen copy drops the duplicate 3 but keeps first-seen order, giving {3, 1}. It
            // also trims the words and collapses their spaces to one.
            var frozen = source.CopyNNormalizeNValidateNFreeze();

            Assert.Equal(new[] { 3, 1 }, frozen.OwnerKeys);
            Assert.Equal("team plan", frozen.SearchWords);
            // Once frozen, setters and Normalize throw NotSupportedException, while a second
            // Freeze throws InvalidOperationException.
            Assert.Throws<NotSupportedException>(() => frozen.SearchWords = "other");
            Assert.Throws<NotSupportedException>(() => frozen.Normalize());
            Assert.Throws<InvalidOperationException>(() => frozen.Freeze());
            // The source keeps its original words and stays writable.
            Assert.Equal("  team   plan ", source.SearchWords);
            source.SearchWords = "other";
        }

        [Fact]
        public void EqualityComparesListsElementWiseAndIgnoresFrozenState()
        {
            var left = NewFilter();
            var copy = new CalendarFilter(left);
            // The copy constructor stores the owner keys as an int[] even though the source held a
            // List<int>.
            Assert.IsType<int[]>(copy.OwnerKeys);
            Assert.True(left.Equals(copy));
            copy.Freeze();
            Assert.True(copy.Equals(left));
            // Freezing does not take part in Equals or GetHashCode.
            Assert.Equal(left.GetHashCode(), copy.GetHashCode());

            var other = NewFilter();
            // {3, 3, 1} is not equal to {3, 1, 3}: lists compare element by element, in order.
            other.OwnerKeys = new[] { 3, 3, 1 };
            Assert.False(left.Equals(other));
            other.OwnerKeys = null;
            Assert.False(left.Equals(other));
            // The static list comparison treats two nulls as equal and a null against a list as
            // unequal.
            Assert.True(DataContractBase.Equals<IList<int>>(null, null));
            Assert.False(DataContractBase.Equals<IList<int>>(new[] { 1 }, null));

            // A default window's unset (NaN) position and size still equal themselves.
            var window = new WindowPersistence(true);
            Assert.True(window.Equals(new WindowPersistence(window)));
            // Changing a single member, Width, is enough to make the windows unequal.
            Assert.False(window.Equals(new WindowPersistence(window) { Width = 100 }));
        }

        [Fact]
        public void SerializeParseRoundTripsAndMissingMembersTakeTheirDefaults()
        {
            var source = NewFilter();
            var text = source.Serialize();
            var parsed = DataContractBase.Parse<CalendarFilter>(text);
            Assert.Equal(source, parsed);
            // A parsed filter is equal to its source and is not frozen, so its setters still work.
            parsed.SearchWords = "other";

            // SearchTargets is written but left out here; deserialization runs ResetToDefaults
            // first, so the default (All) stays rather than the zero a constructor-less object has.
            source.SearchTargets = CalendarSearchTargets.Name;
            text = source.Serialize();
            var start = text.IndexOf("<SearchTargets>", StringComparison.Ordinal);
            // The end index is moved past the closing tag, so Remove cuts out the whole
            // SearchTargets element.
            var end = text.IndexOf("</SearchTargets>", StringComparison.Ordinal) + "</SearchTargets>".Length;
            parsed = DataContractBase.Parse<CalendarFilter>(text.Remove(start, end - start));
            Assert.Equal(CalendarFilter.DefaultSearchTargets, parsed.SearchTargets);
            Assert.Equal(source.OwnerKeys, parsed.OwnerKeys);
        }

        [Fact]
        public void PeriodRulesFollowTheOffsetsAndTheAllDayForm()
        {
            // A start value with a +9 hour offset makes the two conversions below give different
            // results.
            var start = new DateTimeOffset(2024, 3, 1, 0, 0, 0, TimeSpan.FromHours(9));
            PeriodOffset.ValidatePeriod(start, start);
            PeriodOffset.ValidatePeriod(null, start);
            // An end equal to the start, or a null start, is allowed, but an end one tick earlier
            // than the start throws. The instance Validate applies the same rule.
            Assert.Throws<ArgumentException>(() => PeriodOffset.ValidatePeriod(start, start.AddTicks(-1)));
            Assert.Throws<ArgumentException>(() => new PeriodOffset { StartDate = start, EndDate = start.AddDays(-1) }.Validate());

            // For an all-day value the date is taken as written in its own offset, at midnight,
            // whatever the machine's time zone. Otherwise the value is converted to the machine's
            // local time, and a null stays null.
            Assert.Equal(new DateTime(2024, 3, 1), PeriodOffset.GetLocalDateTime(true, start));
            Assert.Equal(start.LocalDateTime, PeriodOffset.GetLocalDateTime(false, start));
            Assert.Null(PeriodOffset.GetLocalDateTime(false, null));

            var period = new Period(new PeriodOffset { StartDate = start, EndDate = start.AddHours(1) });
            // A Period built from a PeriodOffset carries local times, the same values as
            // LocalDateTime gives.
            Assert.Equal(new Period { StartDate = start.LocalDateTime, EndDate = start.AddHours(1).LocalDateTime }, period);
        }
    }
}
