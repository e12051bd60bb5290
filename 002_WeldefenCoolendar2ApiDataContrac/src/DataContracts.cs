/*
 * Defines serializable data contracts for schedules. One group is link records that tie a schedule
 * or calendar to other records by integer keys, plus repeat rules and repeat exceptions; the other
 * group is two filters for querying schedules and repeat rules. Every class works the same way:
 * private backing fields sit behind [DataMember] properties that write through SetProperty, and
 * ResetToDefaults assigns defaults (-1 for keys). Import copies another instance after
 * base.Import, and the copy constructor uses Import. Equality ANDs base.Equals with a
 * field-by-field comparison. Validate runs base.Validate and then static per-field checks, and the
 * filters also offer Normalize.
 */
using Weldefen.Coolendar2Api.DataContracts.Properties;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.CoolendarCommonApi.DataContracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

#pragma warning disable 1591 // XML документация

namespace Weldefen.Coolendar2Api.DataContracts
{
    #region RawCalendarSharedUser

    /// <summary>
    /// Adds a calendar key to the inherited shared-user data, so two instances are equal only when
    /// the base data and CalendarKey both match.
    /// </summary>
    [DataContract]
    public class RawCalendarSharedUser : CalendarSharedUser, IEquatable<RawCalendarSharedUser>
    {
        private int calendarKey;

        public RawCalendarSharedUser() { }

        public RawCalendarSharedUser(bool createDefault)
            : base(createDefault) { }

        /// <summary>
        /// The copy constructor goes through Import, so a null source throws ArgumentNullException
        /// instead of yielding an empty instance.
        /// </summary>
        public RawCalendarSharedUser(RawCalendarSharedUser objectToImport) { Import(objectToImport); }

        /// <summary>
        /// The base reset runs first, and then the key is set to -1, so a freshly reset instance
        /// carries -1 until a real key is assigned.
        /// </summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            CalendarKey = -1;
        }

        [DataMember]
        public int CalendarKey
        {
            get { return calendarKey; }
            set { SetProperty(ref calendarKey, value); }
        }

        /// <summary>
        /// Base fields are copied first and CalendarKey last, and each assignment goes through the
        /// property setter, so SetProperty sees every copied value.
        /// </summary>
        public void Import(RawCalendarSharedUser objectToImport)
        {
            if (objectToImport == null) throw new ArgumentNullException("objectToImport");
            base.Import(objectToImport);

            CalendarKey = objectToImport.CalendarKey;
        }

        /// <summary>
        /// The hash comes from CalendarKey alone, and Equals requires equal CalendarKey, so equal
        /// objects always hash alike; two users with key 7 both hash to 7 whatever their base data.
        /// </summary>
        public override int GetHashCode()
        {
            return CalendarKey;
        }

        /// <summary>
        /// For an argument of another type, `as` yields null, and the typed overload then returns
        /// false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as RawCalendarSharedUser);
        }

        public bool Equals(RawCalendarSharedUser other)
        {
            if (other == null) return false;

            return
                base.Equals(other) &&
                CalendarKey == other.CalendarKey
                ;
        }
    }

    #endregion

    #region RawScheduleCalendar

    /// <summary>
    /// Links one schedule to one calendar through a pair of integer keys, with value equality over
    /// both keys.
    /// </summary>
    [DataContract]
    public class RawScheduleCalendar : DataContractBase, IEquatable<RawScheduleCalendar>
    {
        private int scheduleKey;
        private int calendarKey;

        public RawScheduleCalendar() { }

        public RawScheduleCalendar(bool createDefault)
            : base(createDefault) { }

        public RawScheduleCalendar(RawScheduleCalendar objectToImport) { Import(objectToImport); }

        /// <summary>
        /// Both keys become -1 after the base reset.
        /// </summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            ScheduleKey = -1;
            CalendarKey = -1;
        }

        [DataMember]
        public int ScheduleKey
        {
            get { return scheduleKey; }
            set { SetProperty(ref scheduleKey, value); }
        }

        [DataMember]
        public int CalendarKey
        {
            get { return calendarKey; }
            set { SetProperty(ref calendarKey, value); }
        }

        public void Import(RawScheduleCalendar objectToImport)
        {
            if (objectToImport == null) throw new ArgumentNullException("objectToImport");
            base.Import(objectToImport);

            ScheduleKey = objectToImport.ScheduleKey;
            CalendarKey = objectToImport.CalendarKey;
        }

        /// <summary>
        /// The two keys are XORed: ScheduleKey 3 and CalendarKey 5 give 3 ^ 5 = 6, and the swapped
        /// pair also gives 6, so only Equals tells the two orders apart.
        /// </summary>
        public override int GetHashCode()
        {
            return
                ScheduleKey ^
                CalendarKey
                ;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as RawScheduleCalendar);
        }

        /// <summary>
        /// Each key is compared separately after base equality, so (3, 5) and (5, 3) are not equal
        /// even though they share a hash.
        /// </summary>
        public bool Equals(RawScheduleCalendar other)
        {
            if (other == null) return false;

            return
                base.Equals(other) &&
                ScheduleKey == other.ScheduleKey &&
                CalendarKey == other.CalendarKey
                ;
        }
    }

    #endregion

    #region RawScheduleRepeat

    /// <summary>
    /// A repeat rule attached to a schedule by ScheduleKey. It holds a start date and an optional
    /// end date, an interval type with an optional subtype, a day-of-week string and an interval
    /// count.
    /// </summary>
    [DataContract]
    public class RawScheduleRepeat : DataContractBase, IEquatable<RawScheduleRepeat>
    {
        private int scheduleKey;
        private DateTimeOffset startDate;
        private DateTimeOffset? endDate;
        private RepeatIntervalType intervalType;
        private RepeatIntervalSubtype? intervalSubtype;
        private string intervalDayOfWeeks;
        private int interval;

        public RawScheduleRepeat() { }

        public RawScheduleRepeat(bool createDefault)
            : base(createDefault) { }

        public RawScheduleRepeat(RawScheduleRepeat objectToImport) { Import(objectToImport); }

        /// <summary>
        /// These defaults depend on the clock: StartDate is DateTimeOffset.Now and EndDate is
        /// exactly one day later. Two instances reset moments apart therefore differ in StartDate
        /// and do not compare equal.
        /// </summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            ScheduleKey = -1;
            StartDate = DateTimeOffset.Now;
            EndDate = StartDate.AddDays(1);
            IntervalType = RepeatIntervalType.Daily;
            IntervalSubtype = null;
            IntervalDayOfWeeks = null;
            Interval = 10;
        }

        [DataMember]
        public int ScheduleKey
        {
            get { return scheduleKey; }
            set { SetProperty(ref scheduleKey, value); }
        }

        [DataMember]
        public DateTimeOffset StartDate
        {
            get { return startDate; }
            set { SetProperty(ref startDate, value); }
        }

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
        /// All seven fields are copied after the base import. The day-of-week string is shared by
        /// reference, which does no harm because strings are immutable.
        /// </summary>
        public void Import(RawScheduleRepeat objectToImport)
        {
            if (objectToImport == null) throw new ArgumentNullException("objectToImport");
            base.Import(objectToImport);

            ScheduleKey = objectToImport.ScheduleKey;
            StartDate = objectToImport.StartDate;
            EndDate = objectToImport.EndDate;
            IntervalType = objectToImport.IntervalType;
            IntervalSubtype = objectToImport.IntervalSubtype;
            IntervalDayOfWeeks = objectToImport.IntervalDayOfWeeks;
            Interval = objectToImport.Interval;
        }

        /// <summary>
        /// Only ScheduleKey feeds the hash, which stays consistent because Equals demands equal
        /// ScheduleKey. Rules for the same schedule with different periods share a hash and are
        /// separated only by Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return ScheduleKey;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as RawScheduleRepeat);
        }

        /// <summary>
        /// EndDate and IntervalSubtype use lifted ==, so two nulls are equal and null against a
        /// value is not. DateTimeOffset == compares instants, so one moment written with two
        /// different offsets counts as equal. The string comparison is ordinal and case-sensitive.
        /// </summary>
        public bool Equals(RawScheduleRepeat other)
        {
            if (other == null) return false;

            return
                base.Equals(other) &&
                ScheduleKey == other.ScheduleKey &&
                StartDate == other.StartDate &&
                EndDate == other.EndDate &&
                IntervalType == other.IntervalType &&
                IntervalSubtype == other.IntervalSubtype &&
                IntervalDayOfWeeks == other.IntervalDayOfWeeks &&
                Interval == other.Interval
                ;
        }

        #region Period

        /// <summary>
        /// The start date here cannot be null; only the end date is optional. The pair goes to
        /// PeriodOffset.ValidatePeriod unchanged.
        /// </summary>
        public static void ValidatePeriod(
            DateTimeOffset startDate,
            DateTimeOffset? endDate)
        {
            PeriodOffset.ValidatePeriod(startDate, endDate);
        }

        /// <summary>
        /// Checks the instance's current StartDate and EndDate with the static check.
        /// </summary>
        public void ValidatePeriod()
        {
            ValidatePeriod(StartDate, EndDate);
        }

        #endregion

        #region Interval

        /// <summary>
        /// The type, the subtype and the day-of-week string go to Repeat.ValidateIntervalType
        /// together in one call rather than being checked one by one here.
        /// </summary>
        public static void ValidateIntervalType(
            RepeatIntervalType intervalType,
            RepeatIntervalSubtype? intervalSubtype,
            string intervalDayOfWeek)
        {
            Repeat.ValidateIntervalType(intervalType, intervalSubtype, intervalDayOfWeek);
        }

        public void ValidateIntervalType()
        {
            ValidateIntervalType(IntervalType, IntervalSubtype, IntervalDayOfWeeks);
        }

        /// <summary>
        /// The interval count is handed to Repeat.ValidateInterval unchanged.
        /// </summary>
        public static void ValidateInterval(int interval)
        {
            Repeat.ValidateInterval(interval);
        }

        public void ValidateInterval()
        {
            ValidateInterval(Interval);
        }

        #endregion

        /// <summary>
        /// Base validation runs first, then the period, interval-type and interval checks in that
        /// order, each reading the current property values.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            this.ValidatePeriod();
            this.ValidateIntervalType();
            this.ValidateInterval();
        }
    }

    #endregion

    #region RawScheduleRepeatException

    /// <summary>
    /// Marks one position within a schedule's repeat sequence by ScheduleKey and Position, with
    /// value equality over both.
    /// </summary>
    [DataContract]
    public class RawScheduleRepeatException : DataContractBase, IEquatable<RawScheduleRepeatException>
    {
        private int scheduleKey;
        private int position;

        public RawScheduleRepeatException() { }

        public RawScheduleRepeatException(bool createDefault)
            : base(createDefault) { }

        public RawScheduleRepeatException(RawScheduleRepeatException objectToImport) { Import(objectToImport); }

        /// <summary>
        /// A Position of 0 is the lowest value PositionConstraint accepts, so the reset default
        /// passes ValidatePosition.
        /// </summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            ScheduleKey = -1;
            Position = 0;
        }

        [DataMember]
        public int ScheduleKey
        {
            get { return scheduleKey; }
            set { SetProperty(ref scheduleKey, value); }
        }

        [DataMember]
        public int Position
        {
            get { return position; }
            set { SetProperty(ref position, value); }
        }

        public void Import(RawScheduleRepeatException objectToImport)
        {
            if (objectToImport == null) throw new ArgumentNullException("objectToImport");
            base.Import(objectToImport);

            ScheduleKey = objectToImport.ScheduleKey;
            Position = objectToImport.Position;
        }

        /// <summary>
        /// The two fields are XORed: ScheduleKey 2 with Position 0 gives 2, and so does ScheduleKey
        /// 0 with Position 2.
        /// </summary>
        public override int GetHashCode()
        {
            return
                ScheduleKey ^
                Position
                ;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as RawScheduleRepeatException);
        }

        public bool Equals(RawScheduleRepeatException other)
        {
            if (other == null) return false;

            return
                base.Equals(other) &&
                ScheduleKey == other.ScheduleKey &&
                Position == other.Position
                ;
        }

        #region Position

        /// <summary>
        /// Built once by the static constructor and shared by all instances; afterwards
        /// ValidatePosition only reads it.
        /// </summary>
        private static DataConstraint PositionConstraint { get; set; }

        /// <summary>
        /// Allows 0 through 32767 (Int16.MaxValue), not nullable. For example, 0 and 32767 pass,
        /// while -1 and 40000 fall outside the range.
        /// </summary>
        static RawScheduleRepeatException()
        {
            PositionConstraint = new DataConstraint();
            PositionConstraint.Nullable = false;
            PositionConstraint.MinimumNumber = 0;
            PositionConstraint.MaximumNumber = 32767;
        }

        /// <summary>
        /// Passes a resource name string with the value to the shared constraint. Because it is
        /// static, callers can check a value before assigning it.
        /// </summary>
        public static void ValidatePosition(int position)
        {
            PositionConstraint.Validate(Resources.N_ScheduleExceptionPosition, position);
        }

        public void ValidatePosition()
        {
            ValidatePosition(Position);
        }

        #endregion

        /// <summary>
        /// Base validation runs first, then the position range check.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            this.ValidatePosition();
        }
    }

    #endregion

    #region RawScheduleSharedGroup

    /// <summary>
    /// Links one schedule to one group through a pair of integer keys, with value equality over
    /// both.
    /// </summary>
    [DataContract]
    public class RawScheduleSharedGroup : DataContractBase, IEquatable<RawScheduleSharedGroup>
    {
        private int scheduleKey;
        private int groupKey;

        public RawScheduleSharedGroup() { }

        public RawScheduleSharedGroup(bool createDefault)
            : base(createDefault) { }

        public RawScheduleSharedGroup(RawScheduleSharedGroup objectToImport) { Import(objectToImport); }

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            ScheduleKey = -1;
            GroupKey = -1;
        }

        [DataMember]
        public int ScheduleKey
        {
            get { return scheduleKey; }
            set { SetProperty(ref scheduleKey, value); }
        }

        [DataMember]
        public int GroupKey
        {
            get { return groupKey; }
            set { SetProperty(ref groupKey, value); }
        }

        public void Import(RawScheduleSharedGroup objectToImport)
        {
            if (objectToImport == null) throw new ArgumentNullException("objectToImport");
            base.Import(objectToImport);

            ScheduleKey = objectToImport.ScheduleKey;
            GroupKey = objectToImport.GroupKey;
        }

        public override int GetHashCode()
        {
            // XOR of the two keys: ScheduleKey 4 with GroupKey 1 gives 5, as does ScheduleKey 1
            // with GroupKey 4.
            return
                ScheduleKey ^
                GroupKey
                ;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as RawScheduleSharedGroup);
        }

        public bool Equals(RawScheduleSharedGroup other)
        {
            if (other == null) return false;

            return
                base.Equals(other) &&
                ScheduleKey == other.ScheduleKey &&
                GroupKey == other.GroupKey
                ;
        }
    }

    #endregion

    #region RawScheduleSharedUser

    /// <summary>
    /// Links one schedule to one user through a pair of integer keys, with value equality over
    /// both.
    /// </summary>
    [DataContract]
    public class RawScheduleSharedUser : DataContractBase, IEquatable<RawScheduleSharedUser>
    {
        private int scheduleKey;
        private int userKey;

        public RawScheduleSharedUser() { }

        public RawScheduleSharedUser(bool createDefault)
            : base(createDefault) { }

        public RawScheduleSharedUser(RawScheduleSharedUser objectToImport) { Import(objectToImport); }

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            ScheduleKey = -1;
            UserKey = -1;
        }

        [DataMember]
        public int ScheduleKey
        {
            get { return scheduleKey; }
            set { SetProperty(ref scheduleKey, value); }
        }

        [DataMember]
        public int UserKey
        {
            get { return userKey; }
            set { SetProperty(ref userKey, value); }
        }

        public void Import(RawScheduleSharedUser objectToImport)
        {
            if (objectToImport == null) throw new ArgumentNullException("objectToImport");
            base.Import(objectToImport);

            ScheduleKey = objectToImport.ScheduleKey;
            UserKey = objectToImport.UserKey;
        }

        public override int GetHashCode()
        {
            // XOR of the two keys, so equal objects hash alike and swapped key pairs share a hash
            // value.
            return
                ScheduleKey ^
                UserKey
                ;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as RawScheduleSharedUser);
        }

        public bool Equals(RawScheduleSharedUser other)
        {
            if (other == null) return false;

            return
                base.Equals(other) &&
                ScheduleKey == other.ScheduleKey &&
                UserKey == other.UserKey
                ;
        }
    }

    #endregion
    #region ScheduleFilter

    /// <summary>
    /// Search criteria for schedules. Nullable members hold optional criteria, OwnerKeys is a list
    /// of owner keys, and SearchTargets and SearchWords hold a text search. Normalize and Validate
    /// are meant to run on it before use.
    /// </summary>
    [DataContract]
    public class ScheduleFilter : Filter, IEquatable<ScheduleFilter>
    {
        /// <summary>
        /// ResetToDefaults restores this value, and ValidateSearchTargets rejects only None, so a
        /// reset filter passes that check.
        /// </summary>
        public const ScheduleSearchTargets DefaultSearchTargets = ScheduleSearchTargets.All;

        private ScheduleCalendarFilter calendarFilter;
        private DateTimeOffset? startDate;
        private DateTimeOffset? endDate;
        /// <summary>
        /// After Normalize or Import this holds an array, and arrays are fixed size, so Add or
        /// Remove through IList throws NotSupportedException; assign a new list instead.
        /// </summary>
        private IList<int> ownerKeys;
        private bool? isAllDay;
        private bool? isAnniversary;
        private bool? isHoliday;
        private bool? defaultIsImportant;
        private ScheduleSearchTargets searchTargets;
        private string searchWords;

        public ScheduleFilter() { }

        public ScheduleFilter(bool createDefault)
            : base(createDefault) { }

        public ScheduleFilter(ScheduleFilter objectToImport) { Import(objectToImport); }

        /// <summary>
        /// Every optional criterion becomes null after the base reset, and SearchTargets returns to
        /// DefaultSearchTargets.
        /// </summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            CalendarFilter = null;
            StartDate = null;
            EndDate = null;
            OwnerKeys = null;
            IsAllDay = null;
            IsAnniversary = null;
            IsHoliday = null;
            DefaultIsImportant = null;
            SearchTargets = DefaultSearchTargets;
            SearchWords = null;
        }

        [DataMember]
        public ScheduleCalendarFilter CalendarFilter
        {
            get { return calendarFilter; }
            set { SetProperty(ref calendarFilter, value); }
        }

        [DataMember]
        public DateTimeOffset? StartDate
        {
            get { return startDate; }
            set { SetProperty(ref startDate, value); }
        }

        [DataMember]
        public DateTimeOffset? EndDate
        {
            get { return endDate; }
            set { SetProperty(ref endDate, value); }
        }

        [DataMember]
        public IList<int> OwnerKeys
        {
            get { return ownerKeys; }
            set { SetProperty(ref ownerKeys, value); }
        }

        [DataMember]
        public bool? IsAllDay
        {
            get { return isAllDay; }
            set { SetProperty(ref isAllDay, value); }
        }

        [DataMember]
        public bool? IsAnniversary
        {
            get { return isAnniversary; }
            set { SetProperty(ref isAnniversary, value); }
        }

        [DataMember]
        public bool? IsHoliday
        {
            get { return isHoliday; }
            set { SetProperty(ref isHoliday, value); }
        }

        [DataMember]
        public bool? DefaultIsImportant
        {
            get { return defaultIsImportant; }
            set { SetProperty(ref defaultIsImportant, value); }
        }

        [DataMember]
        public ScheduleSearchTargets SearchTargets
        {
            get { return searchTargets; }
            set { SetProperty(ref searchTargets, value); }
        }

        [DataMember]
        public string SearchWords
        {
            get { return searchWords; }
            set { SetProperty(ref searchWords, value); }
        }

        /// <summary>
        /// Base normalization runs first. The nested calendar filter is then normalized in place,
        /// duplicate owner keys are dropped, and search words go through NormalizeSearchWords. For
        /// example, OwnerKeys {4, 4, 9} becomes the array {4, 9}, and a null list stays null.
        /// </summary>
        public override void Normalize()
        {
            base.Normalize();

            if (CalendarFilter != null) CalendarFilter.Normalize();
            if (OwnerKeys != null) OwnerKeys = OwnerKeys.Distinct().ToArray();
            SearchWords = NormalizeSearchWords(SearchWords);
        }

        /// <summary>
        /// Makes a deep copy: the calendar filter is rebuilt through its copy constructor and the
        /// owner keys are copied with ToArray. Later edits to the source's list or nested filter
        /// therefore do not reach this one, and nulls stay null.
        /// </summary>
        public void Import(ScheduleFilter objectToImport)
        {
            if (objectToImport == null) throw new ArgumentNullException("objectToImport");
            base.Import(objectToImport);

            if (objectToImport.CalendarFilter != null) CalendarFilter = new ScheduleCalendarFilter(objectToImport.CalendarFilter);
            else CalendarFilter = null;
            StartDate = objectToImport.StartDate;
            EndDate = objectToImport.EndDate;
            if (objectToImport.OwnerKeys != null) OwnerKeys = objectToImport.OwnerKeys.ToArray();
            else OwnerKeys = null;
            IsAllDay = objectToImport.IsAllDay;
            IsAnniversary = objectToImport.IsAnniversary;
            IsHoliday = objectToImport.IsHoliday;
            DefaultIsImportant = objectToImport.DefaultIsImportant;
            SearchTargets = objectToImport.SearchTargets;
            SearchWords = objectToImport.SearchWords;
        }

        /// <summary>
        /// Only the calendar filter's hash and the owner-key count feed the hash; dates, flags and
        /// search terms do not. With no calendar filter and three owner keys it is 0 ^ 3 = 3.
        /// </summary>
        public override int GetHashCode()
        {
            return (CalendarFilter == null ? 0 : CalendarFilter.GetHashCode()) ^ (OwnerKeys == null ? 0 : OwnerKeys.Count);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ScheduleFilter);
        }

        /// <summary>
        /// The reference-type members are compared with the static two-argument
        /// DataContractBase.Equals rather than ==, while the nullable dates and flags use lifted
        /// ==.
        /// </summary>
        public bool Equals(ScheduleFilter other)
        {
            if (other == null) return false;

            return
                base.Equals(other) &&
                DataContractBase.Equals(CalendarFilter, other.CalendarFilter) &&
                StartDate == other.StartDate &&
                EndDate == other.EndDate &&
                DataContractBase.Equals(OwnerKeys, other.OwnerKeys) &&
                IsAllDay == other.IsAllDay &&
                IsAnniversary == other.IsAnniversary &&
                IsHoliday == other.IsHoliday &&
                DefaultIsImportant == other.DefaultIsImportant &&
                SearchTargets == other.SearchTargets &&
                SearchWords == other.SearchWords
                ;
        }

        #region Period

        /// <summary>
        /// Both ends may be null here, unlike the repeat rule, whose start is required. The pair
        /// goes to PeriodOffset.ValidatePeriod.
        /// </summary>
        public static void ValidatePeriod(
            DateTimeOffset? startDate,
            DateTimeOffset? endDate)
        {
            PeriodOffset.ValidatePeriod(startDate, endDate);
        }

        public void ValidatePeriod()
        {
            ValidatePeriod(StartDate, EndDate);
        }

        #endregion

        #region SearchTargets

        /// <summary>
        /// Throws ArgumentException only for None; any other value passes, including values not
        /// named in the enum.
        /// </summary>
        public static void ValidateSearchTargets(ScheduleSearchTargets searchTargets)
        {
            if (searchTargets == ScheduleSearchTargets.None) throw new ArgumentException(Resources.S_SearchTargetsCanNotBeZero);
        }

        public void ValidateSearchTargets()
        {
            ValidateSearchTargets(SearchTargets);
        }

        #endregion

        #region SearchWords

        /// <summary>
        /// Forwards SearchWords to the static check inherited from Filter.
        /// </summary>
        public void ValidateSearchWords()
        {
            Filter.ValidateSearchWords(SearchWords);
        }

        #endregion

        /// <summary>
        /// Base validation runs first, then the period, search-target and search-word checks in
        /// that order.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            this.ValidatePeriod();
            this.ValidateSearchTargets();
            ValidateSearchWords();
        }
    }

    #endregion

    #region ScheduleRepeatFilter

    /// <summary>
    /// Criteria for querying repeat rules: an optional calendar filter, an optional period and an
    /// optional IsInfinite flag, with no owner keys or search words.
    /// </summary>
    [DataContract]
    public class ScheduleRepeatFilter : Filter, IEquatable<ScheduleRepeatFilter>
    {
        private ScheduleCalendarFilter calendarFilter;
        private DateTimeOffset? startDate;
        private DateTimeOffset? endDate;
        private bool? isInfinite;

        public ScheduleRepeatFilter() { }

        public ScheduleRepeatFilter(bool createDefault)
            : base(createDefault) { }

        public ScheduleRepeatFilter(ScheduleRepeatFilter objectToImport) { Import(objectToImport); }

        /// <summary>
        /// All four criteria become null after the base reset.
        /// </summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            CalendarFilter = null;
            StartDate = null;
            EndDate = null;
            IsInfinite = null;
        }

        [DataMember]
        public ScheduleCalendarFilter CalendarFilter
        {
            get { return calendarFilter; }
            set { SetProperty(ref calendarFilter, value); }
        }

        [DataMember]
        public DateTimeOffset? StartDate
        {
            get { return startDate; }
            set { SetProperty(ref startDate, value); }
        }

        [DataMember]
        public DateTimeOffset? EndDate
        {
            get { return endDate; }
            set { SetProperty(ref endDate, value); }
        }

        [DataMember]
        public bool? IsInfinite
        {
            get { return isInfinite; }
            set { SetProperty(ref isInfinite, value); }
        }

        /// <summary>
        /// Apart from the base step, only the nested calendar filter is normalized, since this
        /// filter has no lists or search words.
        /// </summary>
        public override void Normalize()
        {
            base.Normalize();

            if (CalendarFilter != null) CalendarFilter.Normalize();
        }

        /// <summary>
        /// The nested calendar filter is copied through its copy constructor, so the two filters
        /// never share it; dates and the flag are copied as values.
        /// </summary>
        public void Import(ScheduleRepeatFilter objectToImport)
        {
            if (objectToImport == null) throw new ArgumentNullException("objectToImport");
            base.Import(objectToImport);

            if (objectToImport.CalendarFilter != null) CalendarFilter = new ScheduleCalendarFilter(objectToImport.CalendarFilter);
            else CalendarFilter = null;
            StartDate = objectToImport.StartDate;
            EndDate = objectToImport.EndDate;
            IsInfinite = objectToImport.IsInfinite;
        }

        /// <summary>
        /// An absent nullable member contributes 0, and IsInfinite maps null to -1, true to 1 and
        /// false to 0 so its three states differ. With all else absent, true hashes to 1, false to
        /// 0 and null to -1.
        /// </summary>
        public override int GetHashCode()
        {
            return
                (CalendarFilter == null ? 0 : CalendarFilter.GetHashCode()) ^
                (!StartDate.HasValue ? 0 : StartDate.GetHashCode()) ^
                (!EndDate.HasValue ? 0 : EndDate.GetHashCode()) ^
                (!IsInfinite.HasValue ? -1 : IsInfinite.Value ? 1 : 0)
                ;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ScheduleRepeatFilter);
        }

        /// <summary>
        /// The calendar filter is compared with the static DataContractBase.Equals, and dates and
        /// the flag with lifted ==, so two nulls match.
        /// </summary>
        public bool Equals(ScheduleRepeatFilter other)
        {
            if (other == null) return false;

            return
                base.Equals(other) &&
                DataContractBase.Equals(CalendarFilter, other.CalendarFilter) &&
                StartDate == other.StartDate &&
                EndDate == other.EndDate &&
                IsInfinite == other.IsInfinite
                ;
        }

        #region Period

        public static void ValidatePeriod(
            DateTimeOffset? startDate,
            DateTimeOffset? endDate)
        {
            PeriodOffset.ValidatePeriod(startDate, endDate);
        }

        public void ValidatePeriod()
        {
            ValidatePeriod(StartDate, EndDate);
        }

        #endregion

        /// <summary>
        /// Only base validation and the period check run here.
        /// </summary>
        public override void Validate()
        {
            base.Validate();

            this.ValidatePeriod();
        }
    }

    #endregion
}

#pragma warning restore 1591 // XML документация
