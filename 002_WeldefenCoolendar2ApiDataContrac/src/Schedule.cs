/*
 * Adds repeat rules and three key lists (calendar, shared group, shared user) to the base schedule
 * fields, and turns the schedule into concrete periods within a time window. ExpandRepeat,
 * ExpandRepeatExceptions, IndexOfExpandedRepeat and ToRepeatString work on the local start and end
 * times from the base class and hand off to Repeat when one is set. Normalize, Import, Equals and
 * Validate chain to the RawSchedule versions first and then handle the Repeat and the key lists,
 * which Normalize keeps distinct and non-null. The KnownType attribute lets a data contract
 * serializer carry a RealSchedule where a Schedule is declared.
 */
using Weldefen.Coolendar2Api.DataContracts.Properties;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.CoolendarCommonApi.DataContracts;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Weldefen.Coolendar2Api.DataContracts
{
    [DataContract]
    [KnownType(typeof(RealSchedule))]
    public class Schedule : RawSchedule, IEquatable<Schedule>, ISchedulable
    {
        Repeat repeat;
        IList<int> calendarKeys;
        IList<int> sharedGroupKeys;
        IList<int> sharedUserKeys;

        public Schedule() : base() { }
        public Schedule(bool createDefault) : base(createDefault) { }
        public Schedule(Schedule objectToImport) { Import(objectToImport); }

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            Repeat = null;
            CalendarKeys = EmptyArray<int>.Value;
            SharedGroupKeys = EmptyArray<int>.Value;
            SharedUserKeys = EmptyArray<int>.Value;
        }
        /// <summary>
        /// The ISchedulable importance flag maps straight onto DefaultIsImportant, not onto any
        /// per-user setting.
        /// </summary>
        bool ISchedulable.IsImportant { get { return DefaultIsImportant; } set { DefaultIsImportant = value; } }

        /// <summary>For calculate the period, you must compare with LocalRepeatEndDate. Because it can be null.
        /// </summary>
        [DataMember]
        public Repeat Repeat
        {
            get { return repeat; }
            set { SetProperty(ref repeat, value); }
        }
        /// <summary>
        /// If Repeat is null, then returns null.
        /// </summary>
        public DateTime? LocalRepeatEndDate
        {
            // Uses the same IsAllDay-aware conversion as LocalStartDate, so the repeat end can be
            // compared with the local start and end times.
            get { return (Repeat == null ? null : PeriodOffset.GetLocalDateTime(IsAllDay, Repeat.EndDate)); }
        }

        [DataMember]
        public IList<int> CalendarKeys
        {
            get { return calendarKeys; }
            set { SetProperty(ref calendarKeys, value); }
        }

        [DataMember]
        public IList<int> SharedGroupKeys
        {
            get { return sharedGroupKeys; }
            set { SetProperty(ref sharedGroupKeys, value); }
        }

        [DataMember]
        public IList<int> SharedUserKeys
        {
            get { return sharedUserKeys; }
            set { SetProperty(ref sharedUserKeys, value); }
        }

        /// <summary>
        /// Returns the occurrences overlapping the window from startDate to endDate, in local time;
        /// with a Repeat the work goes to Repeat.Expand, otherwise only the single period is
        /// tested.
        /// </summary>
        public IList<Period> ExpandRepeat(DateTime startDate, DateTime endDate)
        {
            if (Repeat != null)
            {
                return Repeat.Expand(LocalStartDate, LocalEndDate, LocalRepeatEndDate, startDate, endDate);
            }
            else
            {
                // Overlap test for a one-off schedule: start inside [startDate, endDate), end
                // inside (startDate, endDate], or spanning the whole window. Example: a schedule
                // of 09:00–11:00 with a window of 10:00–12:00 matches on its end; a schedule
                // ending exactly at 10:00 or starting exactly at 12:00 does not.
                if (
                        (LocalStartDate >= startDate && LocalStartDate < endDate)
                     || (LocalEndDate > startDate && LocalEndDate <= endDate)
                     || (LocalStartDate < startDate && LocalEndDate > endDate)
                   )
                {
                    return new[] { new Period() { StartDate = LocalStartDate, EndDate = LocalEndDate } };
                }
                else
                {
                    return EmptyArray<Period>.Value;
                }
            }
        }

        /// <summary>
        /// A non-repeating schedule has no exceptions, so an empty array is returned instead of
        /// calling into Repeat.
        /// </summary>
        public IList<KeyValuePair<int, Period>> ExpandRepeatExceptions()
        {
            if (Repeat == null)
            {
                return EmptyArray<KeyValuePair<int, Period>>.Value;
            }
            else
            {
                return Repeat.ExpandExceptions(LocalStartDate, LocalEndDate);
            }
        }

        /// <summary>
        /// Requires a non-null Repeat; unlike the methods above there is no branch for a schedule
        /// without one.
        /// </summary>
        public int IndexOfExpandedRepeat(Period period)
        {
            return Repeat.IndexOf(LocalStartDate, LocalEndDate, LocalRepeatEndDate, period);
        }

        public string ToRepeatString()
        {
            // Null when nothing repeats; otherwise Repeat formats itself from the all-day flag and
            // the local start.
            return Repeat == null ? null : Repeat.ToString(IsAllDay, LocalStartDate);
        }

        public override void Normalize()
        {
            base.Normalize();
            if (Repeat != null)
            {
                Repeat.Normalize();
                // After Repeat's own normalization, an all-day schedule's repeat end is cut to
                // midnight with its offset kept, matching the check in ValidateRepeatEndDate.
                if (IsAllDay && Repeat.EndDate.HasValue) { Repeat.EndDate = new DateTimeOffset(Repeat.EndDate.Value.Date, Repeat.EndDate.Value.Offset); }
            }
            // Each key list is deduplicated into a new array, e.g. {3, 3, 7} becomes {3, 7}, and
            // null becomes an empty array so the null checks in Validate pass.
            if (CalendarKeys != null) { CalendarKeys = CalendarKeys.Distinct().ToArray(); } else { CalendarKeys = EmptyArray<int>.Value; }
            if (SharedGroupKeys != null) { SharedGroupKeys = SharedGroupKeys.Distinct().ToArray(); } else { SharedGroupKeys = EmptyArray<int>.Value; }
            if (SharedUserKeys != null) { SharedUserKeys = SharedUserKeys.Distinct().ToArray(); } else { SharedUserKeys = EmptyArray<int>.Value; }
        }

        public void Import(Schedule objectToImport)
        {
            if (objectToImport == null) { throw new ArgumentNullException("objectToImport"); }
            base.Import(objectToImport);
            // Repeat is rebuilt from the source and each key list is copied with ToArray, so later
            // changes to the source's lists do not show up here; null lists stay null.
            if (objectToImport.Repeat != null) { Repeat = new Repeat(objectToImport.Repeat); } else { Repeat = null; }
            if (objectToImport.CalendarKeys != null) { CalendarKeys = objectToImport.CalendarKeys.ToArray(); } else { CalendarKeys = null; }
            if (objectToImport.SharedGroupKeys != null) { SharedGroupKeys = objectToImport.SharedGroupKeys.ToArray(); } else { SharedGroupKeys = null; }
            if (objectToImport.SharedUserKeys != null) { SharedUserKeys = objectToImport.SharedUserKeys.ToArray(); } else { SharedUserKeys = null; }
        }

        public override int GetHashCode() { return Key; }
        public override bool Equals(object obj) { return Equals(obj as Schedule); }
        public bool Equals(Schedule other)
        {
            return other != null
                && base.Equals(other as RawSchedule)
                && DataContractBase.Equals(Repeat, other.Repeat)
                && DataContractBase.Equals(CalendarKeys, other.CalendarKeys)
                && DataContractBase.Equals(SharedGroupKeys, other.SharedGroupKeys)
                && DataContractBase.Equals(SharedUserKeys, other.SharedUserKeys);
        }

        #region Validations
        /// <summary>
        /// Rechecks the base period, then requires the repeat end not to precede the schedule end:
        /// a schedule end of 18:00 with a repeat end of 17:00 throws, equal values pass. For
        /// all-day schedules the repeat end must also sit at midnight.
        /// </summary>
        public static void ValidateRepeatEndDate(bool isAllDay, DateTimeOffset startDate, DateTimeOffset endDate, DateTimeOffset? repeatEndDate)
        {
            PeriodOffset.ValidatePeriod(startDate, endDate);
            if (repeatEndDate.HasValue && endDate > repeatEndDate.Value)
            { throw new ArgumentException(Resources.S_RepeatEndDateMustBeGreaterThanOrEqualToScheduleEndDate); }
            if (isAllDay && repeatEndDate.HasValue)
            {
                if (repeatEndDate.Value != new DateTimeOffset(repeatEndDate.Value.Date, repeatEndDate.Value.Offset))
                { throw new ArgumentException(string.Format(Resources.S_TheNameCanNotHaveTimeValue, Resources.N_AllDayScheduleRepeatEndDate)); }
            }
        }
        public static void ValidateRepeat(bool isAllDay, DateTimeOffset startDate, DateTimeOffset endDate, Repeat repeat)
        {
            // No Repeat means nothing to check; otherwise the Repeat validates itself before its
            // end date is compared with the schedule's.
            if (repeat == null) { return; }
            repeat.Validate();
            ValidateRepeatEndDate(isAllDay, startDate, endDate, repeat.EndDate);
        }
        public void ValidateRepeat() { ValidateRepeat(IsAllDay, StartDate, EndDate, Repeat); }

        public static void ValidateCalendarKeys(IList<int> calendarKeys)
        {
            if (calendarKeys == null) { throw new ArgumentException(string.Format(Resources.S_TheNameCanNotBeNull, "CalendarKeys")); }
            // no more validation
        }
        public void ValidateCalendarKeys() { ValidateCalendarKeys(CalendarKeys); }

        public static void ValidateSharedGroupKeys(IList<int> sharedGroupKeys)
        {
            if (sharedGroupKeys == null) { throw new ArgumentException(string.Format(Resources.S_TheNameCanNotBeNull, "SharedGroupKeys")); }
            // no more validation
        }
        public void ValidateSharedGroupKeys() { ValidateSharedGroupKeys(SharedGroupKeys); }

        public static void ValidateSharedUserKeys(IList<int> sharedUserKeys)
        {
            if (sharedUserKeys == null) { throw new ArgumentException(string.Format(Resources.S_TheNameCanNotBeNull, "SharedUserKeys")); }
            // no more validation
        }
        public void ValidateSharedUserKeys() { ValidateSharedUserKeys(SharedUserKeys); }

        /// <summary>
        /// Base checks run first, so period, name and flag errors are reported before any repeat or
        /// key-list error.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            this.ValidateRepeat();
            this.ValidateCalendarKeys();
            this.ValidateSharedGroupKeys();
            this.ValidateSharedUserKeys();
        }
        #endregion Validations
    }
}
