using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Properties;
using Weldefen.Coolendar2Api.DataContracts.Data;
using System;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Weldefen.CoolendarCommonApi.DataContracts
{
    /// <summary>
    /// The repeat of a schedule or topic, as stored in CL2_ScheduleRepeats and
    /// CL2_ScheduleRepeatExceptions. The first occurrence is the owner's own period; the rule
    /// (type, subtype, day-of-week mask) is read against the owner's local start date. EndDate is
    /// exclusive: an occurrence belongs to the repeat when it starts before EndDate. Null means no
    /// end.
    /// </summary>
    [DataContract]
    public class Repeat : DataContractBase, IEquatable<Repeat>
    {
        DateTimeOffset? endDate;
        RepeatIntervalType intervalType;
        RepeatIntervalSubtype? intervalSubtype;
        string intervalDayOfWeeks;
        int interval;
        IList<int> exceptionPositions;

        public Repeat() : base() { }
        public Repeat(bool generatedWithInitManually) : base(generatedWithInitManually) { }
        public Repeat(Repeat objectToImport) { Import(objectToImport); }

        /// <summary>
        /// A reset repeat is an endless daily repeat with no exceptions.
        /// </summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            EndDate = null;
            IntervalType = RepeatIntervalType.Daily;
            IntervalSubtype = null;
            IntervalDayOfWeeks = null;
            Interval = 1;
            ExceptionPositions = new int[0];
        }

        #region DataMembers

        [DataMember]
        public DateTimeOffset? EndDate
        {
            get { return endDate; }
            set { SetProperty(ref endDate, value); }
        }

        [DataMember]
        public RepeatIntervalType IntervalType
        {
            get { return intervalType; }
            set { SetProperty(ref intervalType, value); }
        }

        [DataMember]
        public RepeatIntervalSubtype? IntervalSubtype
        {
            get { return intervalSubtype; }
            set { SetProperty(ref intervalSubtype, value); }
        }

        /// <summary>
        /// Seven characters, Sunday to Saturday, '1' for a day the weekly repeat falls on and '0'
        /// otherwise. Null unless IntervalType is Week.
        /// </summary>
        [DataMember]
        public string IntervalDayOfWeeks
        {
            get { return intervalDayOfWeeks; }
            set { SetProperty(ref intervalDayOfWeeks, value); }
        }

        [DataMember]
        public int Interval
        {
            get { return interval; }
            set { SetProperty(ref interval, value); }
        }

        /// <summary>
        /// The 0-based positions of the occurrences that are left out (0 is the first occurrence),
        /// as CL2_ScheduleRepeatExceptions stores them.
        /// </summary>
        [DataMember]
        public IList<int> ExceptionPositions
        {
            get { return exceptionPositions; }
            set { SetProperty(ref exceptionPositions, value); }
        }
        #endregion DataMembers

        #region Expansion
        /// <summary>
        /// Returns the occurrences, exceptions left out, that overlap the window [windowStart,
        /// windowEnd), in start order. The overlap test is the one Schedule.ExpandRepeat applies to
        /// a schedule without repeat. Each occurrence lasts localEnd - localStart.
        /// </summary>
        public IList<Period> Expand(DateTime localStart, DateTime localEnd, DateTime? localRepeatEnd, DateTime windowStart, DateTime windowEnd)
        {
            var result = new List<Period>();
            var duration = localEnd - localStart;
            int position = 0;
            foreach (var start in EnumerateStartDates(localStart, duration))
            {
                // An occurrence starting after the window ends cannot overlap it; one starting
                // exactly at its end still can when it lasts no time.
                if ((localRepeatEnd.HasValue && start >= localRepeatEnd.Value) || start > windowEnd) { break; }
                if (ExceptionPositions == null || !ExceptionPositions.Contains(position))
                {
                    var end = start + duration;
                    if (
                            (start >= windowStart && start < windowEnd)
                         || (end > windowStart && end <= windowEnd)
                         || (start < windowStart && end > windowEnd)
                       )
                    {
                        result.Add(new Period() { StartDate = start, EndDate = end });
                    }
                }
                position++;
            }
            return result;
        }

        /// <summary>
        /// Pairs each exception position with the period of the occurrence it leaves out, in
        /// position order. The repeat end is not applied, so a position past it still gets its
        /// period.
        /// </summary>
        public IList<KeyValuePair<int, Period>> ExpandExceptions(DateTime localStart, DateTime localEnd)
        {
            var result = new List<KeyValuePair<int, Period>>();
            if (ExceptionPositions == null || ExceptionPositions.Count == 0) { return result; }
            var positions = ExceptionPositions.Where(p => p >= 0).Distinct().OrderBy(p => p).ToList();
            if (positions.Count == 0) { return result; }
            var duration = localEnd - localStart;
            int position = 0;
            int next = 0;
            foreach (var start in EnumerateStartDates(localStart, duration))
            {
                if (position == positions[next])
                {
                    result.Add(new KeyValuePair<int, Period>(position, new Period() { StartDate = start, EndDate = start + duration }));
                    if (++next == positions.Count) { break; }
                }
                position++;
            }
            return result;
        }

        /// <summary>
        /// Returns the 0-based position of the occurrence with the start and end of period, or -1
        /// when period is no occurrence of this repeat. Positions count the excepted occurrences
        /// too, so the result is the position an exception is stored under.
        /// </summary>
        public int IndexOf(DateTime localStart, DateTime localEnd, DateTime? localRepeatEnd, Period period)
        {
            if (period == null || period.StartDate == null) { return -1; }
            var duration = localEnd - localStart;
            int position = 0;
            foreach (var start in EnumerateStartDates(localStart, duration))
            {
                if ((localRepeatEnd.HasValue && start >= localRepeatEnd.Value) || start > period.StartDate.Value) { break; }
                if (start == period.StartDate.Value && start + duration == period.EndDate) { return position; }
                position++;
            }
            return -1;
        }

        /// <summary>
        /// The start of every occurrence, from localStart on, without end and without exceptions.
        /// The k-th period (day, week, month or year, stepping by Interval) yields its matching
        /// days at the time of day of localStart. The sequence stops where dates run out, that is
        /// before the first occurrence whose end (start + duration) is past DateTime.MaxValue.
        /// </summary>
        IEnumerable<DateTime> EnumerateStartDates(DateTime localStart, TimeSpan duration)
        {
            // An Interval below 1 fails ValidateInterval; it is taken as 1 here so that an
            // unvalidated repeat cannot step in place.
            int step = Math.Max(1, Interval);
            for (long k = 0; ; k += step)
            {
                IList<DateTime> dates;
                try
                {
                    dates = GetDates(localStart, (int)Math.Min(k, int.MaxValue));
                    if (dates.Count > 0) { dates.Last().Add(duration); }
                }
                catch (ArgumentOutOfRangeException)
                {
                    // Past DateTime.MaxValue.
                    yield break;
                }
                foreach (var date in dates)
                {
                    if (date >= localStart) { yield return date; }
                }
            }
        }

        /// <summary>
        /// The occurrence starts in the k-th day, week, month or year counted from the one holding
        /// localStart, in order.
        /// </summary>
        IList<DateTime> GetDates(DateTime localStart, int k)
        {
            var time = localStart.TimeOfDay;
            var startDate = localStart.Date;
            var dates = new List<DateTime>();
            switch (IntervalType)
            {
                case RepeatIntervalType.Week:
                    {
                        var mask = IntervalDayOfWeeks ?? GetIntervalDayOfWeeks(localStart.DayOfWeek);
                        var sunday = startDate.AddDays(-(int)startDate.DayOfWeek).AddDays(7.0 * k);
                        for (int d = 0; d < 7 && d < mask.Length; d++)
                        {
                            if (mask[d] == '1') { dates.Add(sunday.AddDays(d) + time); }
                        }
                        break;
                    }
                case RepeatIntervalType.Month:
                    {
                        var month = new DateTime(startDate.Year, startDate.Month, 1).AddMonths(k);
                        var date = GetMonthDate(startDate, month.Year, month.Month, IntervalSubtype ?? RepeatIntervalSubtype.MonthDay);
                        if (date.HasValue) { dates.Add(date.Value + time); }
                        break;
                    }
                case RepeatIntervalType.Year:
                    {
                        var year = new DateTime(startDate.Year, 1, 1).AddYears(k).Year;
                        var date = GetYearDate(startDate, year, IntervalSubtype ?? RepeatIntervalSubtype.Dates);
                        if (date.HasValue) { dates.Add(date.Value + time); }
                        break;
                    }
                default:
                    dates.Add(startDate.AddDays(k) + time);
                    break;
            }
            return dates;
        }

        /// <summary>
        /// The day of the month (year, month) that subtype picks for a repeat starting on
        /// startDate, or null when that month has no such day.
        /// </summary>
        static DateTime? GetMonthDate(DateTime startDate, int year, int month, RepeatIntervalSubtype subtype)
        {
            int days = DateTime.DaysInMonth(year, month);
            switch (subtype)
            {
                case RepeatIntervalSubtype.DayOfWeeks:
                    return GetNthDayOfWeek(year, month, GetNth(startDate), startDate.DayOfWeek);
                case RepeatIntervalSubtype.ReverseDayOfWeeks:
                    return GetReverseNthDayOfWeek(year, month, GetReverseNth(startDate), startDate.DayOfWeek);
                case RepeatIntervalSubtype.LastDay:
                    return new DateTime(year, month, days);
                default:
                    return startDate.Day <= days ? new DateTime(year, month, startDate.Day) : (DateTime?)null;
            }
        }

        /// <summary>
        /// The day of year that subtype picks for a repeat starting on startDate, or null when that
        /// year has no such day.
        /// </summary>
        static DateTime? GetYearDate(DateTime startDate, int year, RepeatIntervalSubtype subtype)
        {
            switch (subtype)
            {
                case RepeatIntervalSubtype.DayOfWeeksInMonth:
                    return GetNthDayOfWeek(year, startDate.Month, GetNth(startDate), startDate.DayOfWeek);
                case RepeatIntervalSubtype.ReverseDayOfWeeksInMonth:
                    return GetReverseNthDayOfWeek(year, startDate.Month, GetReverseNth(startDate), startDate.DayOfWeek);
                case RepeatIntervalSubtype.LastDayInMonth:
                    return new DateTime(year, startDate.Month, DateTime.DaysInMonth(year, startDate.Month));
                case RepeatIntervalSubtype.DayOfWeeksInYear:
                    {
                        var first = new DateTime(year, 1, 1);
                        var date = first.AddDays(((int)startDate.DayOfWeek - (int)first.DayOfWeek + 7) % 7 + 7 * ((startDate.DayOfYear - 1) / 7));
                        return date.Year == year ? date : (DateTime?)null;
                    }
                case RepeatIntervalSubtype.ReverseDayOfWeeksInYear:
                    {
                        var last = new DateTime(year, 12, 31);
                        int nth = (new DateTime(startDate.Year, 12, 31).DayOfYear - startDate.DayOfYear) / 7;
                        var date = last.AddDays(-(((int)last.DayOfWeek - (int)startDate.DayOfWeek + 7) % 7) - 7 * nth);
                        return date.Year == year ? date : (DateTime?)null;
                    }
                case RepeatIntervalSubtype.LastDayInYear:
                    return new DateTime(year, 12, 31);
                default:
                    return startDate.Day <= DateTime.DaysInMonth(year, startDate.Month) ? new DateTime(year, startDate.Month, startDate.Day) : (DateTime?)null;
            }
        }

        /// <summary>The week of the month date falls in: 1 for days 1 to 7, and so on.</summary>
        static int GetNth(DateTime date) { return (date.Day - 1) / 7 + 1; }

        /// <summary>The week of the month date falls in, counted from the end: 1 for the last 7 days.</summary>
        static int GetReverseNth(DateTime date) { return (DateTime.DaysInMonth(date.Year, date.Month) - date.Day) / 7 + 1; }

        static DateTime? GetNthDayOfWeek(int year, int month, int nth, DayOfWeek dayOfWeek)
        {
            var first = new DateTime(year, month, 1);
            int day = 1 + ((int)dayOfWeek - (int)first.DayOfWeek + 7) % 7 + 7 * (nth - 1);
            return day <= DateTime.DaysInMonth(year, month) ? new DateTime(year, month, day) : (DateTime?)null;
        }

        static DateTime? GetReverseNthDayOfWeek(int year, int month, int nth, DayOfWeek dayOfWeek)
        {
            var last = new DateTime(year, month, DateTime.DaysInMonth(year, month));
            int day = last.Day - ((int)last.DayOfWeek - (int)dayOfWeek + 7) % 7 - 7 * (nth - 1);
            return day >= 1 ? new DateTime(year, month, day) : (DateTime?)null;
        }

        /// <summary>
        /// The IntervalDayOfWeeks mask with the given days set, e.g. "0010000" for Tuesday.
        /// </summary>
        public static string GetIntervalDayOfWeeks(params DayOfWeek[] dayOfWeeks)
        {
            var mask = "0000000".ToCharArray();
            foreach (var dayOfWeek in dayOfWeeks) { mask[(int)dayOfWeek] = '1'; }
            return new string(mask);
        }
        #endregion Expansion

        /// <summary>
        /// A localized description such as "every 2 weeks on Monday, Friday", built from the
        /// N_ resources with the interval and the days taken from localStart. The time of day is
        /// added unless the owner is all-day.
        /// </summary>
        public string ToString(bool isAllDay, DateTime localStart)
        {
            var format = CultureInfo.CurrentCulture.DateTimeFormat;
            string text;
            switch (IntervalType)
            {
                case RepeatIntervalType.Week:
                    {
                        var mask = IntervalDayOfWeeks ?? GetIntervalDayOfWeeks(localStart.DayOfWeek);
                        var days = string.Join(", ", Enumerable.Range(0, Math.Min(7, mask.Length)).Where(d => mask[d] == '1').Select(d => format.GetDayName((DayOfWeek)d)));
                        text = Interval == 1 ? string.Format(Resources.N_WeeklyOnTheDayOfWeeks, days) : string.Format(Resources.N_EveryTheWeeksOnTheDayOfWeeks, Interval, days);
                        break;
                    }
                case RepeatIntervalType.Month:
                    {
                        var condition = GetConditionString(localStart, format);
                        text = Interval == 1 ? string.Format(Resources.N_MonthlyOnTheCondition, condition) : string.Format(Resources.N_EveryTheMonthsOnTheCondition, Interval, condition);
                        break;
                    }
                case RepeatIntervalType.Year:
                    {
                        var condition = GetConditionString(localStart, format);
                        text = Interval == 1 ? string.Format(Resources.N_AnnuallyOnTheCondition, condition) : string.Format(Resources.N_EveryTheYearsOnTheCondition, Interval, condition);
                        break;
                    }
                default:
                    text = Interval == 1 ? Resources.N_EveryDay : string.Format(Resources.N_EveryTheNDays, Interval);
                    break;
            }
            return isAllDay ? text : text + " " + localStart.ToString("t", format);
        }

        string GetConditionString(DateTime localStart, DateTimeFormatInfo format)
        {
            var dayName = format.GetDayName(localStart.DayOfWeek);
            var monthName = format.GetMonthName(localStart.Month);
            int dayOfYearNth = (localStart.DayOfYear - 1) / 7 + 1;
            int dayOfYearReverseNth = (new DateTime(localStart.Year, 12, 31).DayOfYear - localStart.DayOfYear) / 7 + 1;
            switch (IntervalSubtype)
            {
                case RepeatIntervalSubtype.DayOfWeeks:
                    return string.Format(Resources.N_TheNthDayOfWeek, GetNth(localStart), dayName);
                case RepeatIntervalSubtype.ReverseDayOfWeeks:
                    return string.Format(Resources.N_TheReverseNthDayOfWeek, GetReverseNth(localStart), dayName);
                case RepeatIntervalSubtype.LastDay:
                case RepeatIntervalSubtype.LastDayInYear:
                    return Resources.N_LastDay;
                case RepeatIntervalSubtype.Dates:
                    return string.Format(Resources.N_SpecificMonth, monthName) + " " + string.Format(Resources.N_SpecificDay, localStart.Day);
                case RepeatIntervalSubtype.DayOfWeeksInMonth:
                    return string.Format(Resources.N_TheNthDayOfWeekInTheMonth, monthName, GetNth(localStart), dayName);
                case RepeatIntervalSubtype.ReverseDayOfWeeksInMonth:
                    return string.Format(Resources.N_TheReverseNthDayOfWeekInTheMonth, monthName, GetReverseNth(localStart), dayName);
                case RepeatIntervalSubtype.LastDayInMonth:
                    return string.Format(Resources.N_LastDayInTheMonth, monthName);
                case RepeatIntervalSubtype.DayOfWeeksInYear:
                    return string.Format(Resources.N_TheNthDayOfWeek, dayOfYearNth, dayName);
                case RepeatIntervalSubtype.ReverseDayOfWeeksInYear:
                    return string.Format(Resources.N_TheReverseNthDayOfWeek, dayOfYearReverseNth, dayName);
                default:
                    return string.Format(Resources.N_TheNthDay, localStart.Day);
            }
        }

        /// <summary>
        /// Clears the subtype and the day-of-week mask where the interval type takes none, and
        /// keeps each exception position once, in order. A null exception list becomes empty.
        /// </summary>
        public override void Normalize()
        {
            base.Normalize();
            if (IntervalType != RepeatIntervalType.Week) { IntervalDayOfWeeks = null; }
            if (IntervalType == RepeatIntervalType.Date || IntervalType == RepeatIntervalType.Week) { IntervalSubtype = null; }
            ExceptionPositions = ExceptionPositions == null ? new int[0] : ExceptionPositions.Distinct().OrderBy(p => p).ToArray();
        }

        public void Import(Repeat objectToImport)
        {
            if (objectToImport == null) { throw new ArgumentNullException("objectToImport"); }
            base.Import(objectToImport);
            EndDate = objectToImport.EndDate;
            IntervalType = objectToImport.IntervalType;
            IntervalSubtype = objectToImport.IntervalSubtype;
            IntervalDayOfWeeks = objectToImport.IntervalDayOfWeeks;
            Interval = objectToImport.Interval;
            // The copy gets its own list.
            ExceptionPositions = objectToImport.ExceptionPositions == null ? null : objectToImport.ExceptionPositions.ToArray();
        }

        public override int GetHashCode() { return (int)IntervalType ^ Interval ^ EndDate.GetHashCode(); }
        public override bool Equals(object obj) { return Equals(obj as Repeat); }
        public bool Equals(Repeat other)
        {
            return other != null
                && base.Equals(other as DataContractBase)
                && EndDate == other.EndDate
                && IntervalType == other.IntervalType
                && IntervalSubtype == other.IntervalSubtype
                && IntervalDayOfWeeks == other.IntervalDayOfWeeks
                && Interval == other.Interval
                && DataContractBase.Equals(ExceptionPositions, other.ExceptionPositions);
        }

        #region Validations
        static readonly DataConstraint IntervalConstraint = new DataConstraint { Nullable = false, MinimumNumber = 1 };

        /// <summary>
        /// A weekly repeat needs a mask of seven '0'/'1' characters with at least one day set;
        /// other repeats take none. A monthly or yearly repeat needs a subtype of its own kind;
        /// daily and weekly repeats take none.
        /// </summary>
        public static void ValidateIntervalType(RepeatIntervalType intervalType, RepeatIntervalSubtype? intervalSubtype, string intervalDayOfWeeks)
        {
            if (intervalType == RepeatIntervalType.Week)
            {
                if (intervalDayOfWeeks == null) { throw new ArgumentException(Resources.S_IntervalDayOfWeekCanNotBeNullForNonWeekInterval); }
                if (intervalDayOfWeeks.Length != 7 || intervalDayOfWeeks.Any(c => c != '0' && c != '1')) { throw new ArgumentException(Resources.S_InvalidIntervalDayOfWeek); }
                if (intervalDayOfWeeks.IndexOf('1') < 0) { throw new ArgumentException(Resources.S_IntervalDayOfWeekCanNotBeEmpty); }
            }
            else if (intervalDayOfWeeks != null) { throw new ArgumentException(Resources.S_IntervalDayOfWeekMustBeNullForNonWeekInterval); }

            switch (intervalType)
            {
                case RepeatIntervalType.Date:
                case RepeatIntervalType.Week:
                    if (intervalSubtype != null) { throw new ArgumentException(Resources.S_IntervalSubtypeMustBeNullForDayOrWeekInterval); }
                    break;
                case RepeatIntervalType.Month:
                    if (intervalSubtype == null) { throw new ArgumentException(Resources.S_IntervalSubtypeCanNotBeNullForMonthOrYearInterval); }
                    if (intervalSubtype.Value > RepeatIntervalSubtype.LastDay) { throw new ArgumentException(Resources.S_InvalidIntervalSubtypeForMonthInterval); }
                    break;
                case RepeatIntervalType.Year:
                    if (intervalSubtype == null) { throw new ArgumentException(Resources.S_IntervalSubtypeCanNotBeNullForMonthOrYearInterval); }
                    if (intervalSubtype.Value < RepeatIntervalSubtype.Dates || intervalSubtype.Value > RepeatIntervalSubtype.LastDayInYear) { throw new ArgumentException(Resources.S_InvalidIntervalSubtypeForYearInterval); }
                    break;
                default:
                    throw new ArgumentException("Unknown RepeatIntervalType: " + intervalType);
            }
        }
        public void ValidateIntervalType() { ValidateIntervalType(IntervalType, IntervalSubtype, IntervalDayOfWeeks); }

        public static void ValidateInterval(int interval)
        {
            IntervalConstraint.Validate(Resources.N_Interval, interval);
        }
        public void ValidateInterval() { ValidateInterval(Interval); }

        /// <summary>
        /// Each position must be one RawScheduleRepeatException accepts.
        /// </summary>
        public static void ValidateExceptionPositions(IList<int> exceptionPositions)
        {
            if (exceptionPositions == null) { throw new ArgumentException(string.Format(Resources.S_TheNameCanNotBeNull, "ExceptionPositions")); }
            foreach (var position in exceptionPositions) { RawScheduleRepeatException.ValidatePosition(position); }
        }
        public void ValidateExceptionPositions() { ValidateExceptionPositions(ExceptionPositions); }

        public override void Validate()
        {
            base.Validate();
            this.ValidateIntervalType();
            this.ValidateInterval();
            this.ValidateExceptionPositions();
        }
        #endregion Validations
    }
}
