/*
 * Holds the core fields of one calendar schedule as a serializable data contract: start, end and
 * creation instants, key, owner key, name, description, and the all-day, anniversary, holiday and
 * default-importance flags. Every property setter here goes through SetProperty from
 * DataContractBase. ResetToDefaults, Normalize, Import, Equals and Validate each call the base
 * version first and then handle this class's fields, and derived schedule types chain onto them
 * the same way. Normalize brings dates and flags into the shapes the Validate* checks demand, so
 * normalizing before validating avoids rejections for time-of-day or flag mismatches.
 */
using Weldefen.Coolendar2Api.DataContracts.Properties;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.CoolendarCommonApi.DataContracts;
using System;
using System.Runtime.Serialization;
using System.Windows.Media;

namespace Weldefen.Coolendar2Api.DataContracts
{
    [DataContract]
    public class RawSchedule : DataContractBase, IEquatable<RawSchedule>
    {
        DateTimeOffset startDate;
        DateTimeOffset endDate;
        int key;
        string name;
        string description;
        int ownerKey;
        bool isAllDay;
        bool isAnniversary;
        bool isHoliday;
        bool defaultIsImportant;
        DateTimeOffset createDate;

        public RawSchedule() : base() { }
        public RawSchedule(bool createDefault) : base(createDefault) { }
        /// <summary>
        /// Copy constructor: fills every field from the source through Import, which throws
        /// ArgumentNullException on a null source.
        /// </summary>
        public RawSchedule(RawSchedule objectToImport) { Import(objectToImport); }

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            // EndDate is derived from the StartDate just set, so a reset schedule spans exactly
            // one day from that moment; CreateDate reads the clock again and may differ slightly
            // from StartDate.
            StartDate = DateTimeOffset.Now;
            EndDate = StartDate.AddDays(1);
            // A reset schedule carries -1 as its key, and OwnerKey below gets the same value.
            Key = -1;
            Name = "No named schedule";
            Description = null;
            OwnerKey = -1;
            IsAllDay = false;
            IsAnniversary = false;
            IsHoliday = false;
            DefaultIsImportant = false;
            CreateDate = DateTimeOffset.Now;
        }

        #region DataMembers

        [DataMember]
        public DateTimeOffset StartDate
        {
            get { return startDate; }
            set { SetProperty(ref startDate, value); }
        }
        /// <summary>
        /// Converts StartDate to a local DateTime through PeriodOffset, passing IsAllDay along, and
        /// unwraps the nullable result with .Value; LocalEndDate below works the same way on
        /// EndDate.
        /// </summary>
        public DateTime LocalStartDate { get { return PeriodOffset.GetLocalDateTime(IsAllDay, StartDate).Value; } }

        [DataMember]
        public DateTimeOffset EndDate
        {
            get { return endDate; }
            set { SetProperty(ref endDate, value); }
        }
        public DateTime LocalEndDate { get { return PeriodOffset.GetLocalDateTime(IsAllDay, EndDate).Value; } }

        [DataMember]
        public int Key
        {
            get { return key; }
            set { SetProperty(ref key, value); }
        }

        [DataMember]
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        [DataMember]
        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        [DataMember]
        public int OwnerKey
        {
            get { return ownerKey; }
            set { SetProperty(ref ownerKey, value); }
        }

        [DataMember]
        public bool IsAllDay
        {
            get { return isAllDay; }
            set { SetProperty(ref isAllDay, value); }
        }

        [DataMember]
        public bool IsAnniversary
        {
            get { return isAnniversary; }
            set { SetProperty(ref isAnniversary, value); }
        }

        [DataMember]
        public bool IsHoliday
        {
            get { return isHoliday; }
            set { SetProperty(ref isHoliday, value); }
        }

        [DataMember]
        public bool DefaultIsImportant
        {
            get { return defaultIsImportant; }
            set { SetProperty(ref defaultIsImportant, value); }
        }

        [DataMember]
        public DateTimeOffset CreateDate
        {
            get { return createDate; }
            set { SetProperty(ref createDate, value); }
        }
        /// <summary>
        /// Unlike LocalStartDate and LocalEndDate, this ignores IsAllDay and uses the plain
        /// DateTimeOffset.LocalDateTime conversion.
        /// </summary>
        public DateTime LocalCreateDate { get { return CreateDate.LocalDateTime; } }
        #endregion DataMembers

        public override void Normalize()
        {
            base.Normalize();
            // For all-day schedules the time of day is cut to midnight while the offset is kept,
            // e.g. 10:30 +09:00 becomes 00:00 +09:00 on the same date, which is exactly the shape
            // ValidatePeriod requires.
            if (IsAllDay)
            {
                StartDate = new DateTimeOffset(StartDate.Date, StartDate.Offset);
                EndDate = new DateTimeOffset(EndDate.Date, EndDate.Offset);
            }
            // Blank text becomes null; for Name this makes ValidateName fail, since NameConstraint
            // is not nullable.
            if (string.IsNullOrWhiteSpace(Name)) { Name = null; }
            if (string.IsNullOrWhiteSpace(Description)) { Description = null; }
            // Order matters: the holiday line reads the already-normalized IsAnniversary. Example:
            // IsAllDay false, IsAnniversary true, IsHoliday true ends with both flags false, so
            // ValidateIsAnniversary and ValidateIsHoliday then pass.
            IsAnniversary = IsAllDay && IsAnniversary;
            IsHoliday = IsAllDay && IsAnniversary && IsHoliday;
        }

        /// <summary>
        /// Copies every field of this level after base.Import; all of them are value types or
        /// strings, so the two objects share nothing that can be changed in place.
        /// </summary>
        public void Import(RawSchedule objectToImport)
        {
            if (objectToImport == null) { throw new ArgumentNullException("objectToImport"); }
            base.Import(objectToImport);
            StartDate = objectToImport.StartDate;
            EndDate = objectToImport.EndDate;
            Key = objectToImport.Key;
            Name = objectToImport.Name;
            Description = objectToImport.Description;
            OwnerKey = objectToImport.OwnerKey;
            IsAllDay = objectToImport.IsAllDay;
            IsAnniversary = objectToImport.IsAnniversary;
            IsHoliday = objectToImport.IsHoliday;
            DefaultIsImportant = objectToImport.DefaultIsImportant;
            CreateDate = objectToImport.CreateDate;
        }

        /// <summary>
        /// Hashes on Key alone; because Equals also requires equal Keys, equal objects always share
        /// a hash, while schedules differing only in other fields collide.
        /// </summary>
        public override int GetHashCode() { return Key; }
        public override bool Equals(object obj) { return Equals(obj as RawSchedule); }
        /// <summary>
        /// Compares the base-class part and then every field; strings use ordinal ==, and
        /// DateTimeOffset == compares the instant, so the same moment written in different offsets
        /// counts as equal.
        /// </summary>
        public bool Equals(RawSchedule other)
        {
            return other != null
                && base.Equals(other as DataContractBase)
                && StartDate == other.StartDate
                && EndDate == other.EndDate
                && Key == other.Key
                && Name == other.Name
                && Description == other.Description
                && OwnerKey == other.OwnerKey
                && IsAllDay == other.IsAllDay
                && IsAnniversary == other.IsAnniversary
                && IsHoliday == other.IsHoliday
                && DefaultIsImportant == other.DefaultIsImportant
                && CreateDate == other.CreateDate;
        }

        #region Validations

        static DataConstraint NameConstraint { get; set; }
        static DataConstraint DescriptionConstraint { get; set; }

        /// <summary>
        /// Builds the shared constraints once for the type: Name must be non-null and at most 100
        /// long; Description only gets a limit of 1000, its nullability left at DataConstraint's
        /// default.
        /// </summary>
        static RawSchedule()
        {
            NameConstraint = new DataConstraint();
            NameConstraint.Nullable = false;
            NameConstraint.MaximumLength = 100;

            DescriptionConstraint = new DataConstraint();
            DescriptionConstraint.MaximumLength = 1000;
        }

        /// <summary>
        /// First checks the start/end pair with PeriodOffset.ValidatePeriod, then for all-day
        /// schedules requires both ends to sit at midnight in their own offset: 00:00 +09:00
        /// passes, 00:30 +09:00 throws ArgumentException naming the offending end.
        /// </summary>
        public static void ValidatePeriod(bool isAllDay, DateTimeOffset startDate, DateTimeOffset endDate)
        {
            PeriodOffset.ValidatePeriod(startDate, endDate);
            if (isAllDay)
            {
                if (startDate != new DateTimeOffset(startDate.Date, startDate.Offset))
                { throw new ArgumentException(string.Format(Resources.S_TheNameCanNotHaveTimeValue, Resources.N_AllDayScheduleStartDate)); }
                if (endDate != new DateTimeOffset(endDate.Date, endDate.Offset))
                { throw new ArgumentException(string.Format(Resources.S_TheNameCanNotHaveTimeValue, Resources.N_AllDayScheduleEndDate)); }
            }
        }
        public void ValidatePeriod() { ValidatePeriod(IsAllDay, StartDate, EndDate); }

        public static void ValidateName(string name)
        {
            NameConstraint.Validate(Resources.N_ScheduleName, name);
        }
        public void ValidateName() { ValidateName(Name); }

        public static void ValidateDescription(string description)
        {
            DescriptionConstraint.Validate(Resources.N_ScheduleDescription, description);
        }
        public void ValidateDescription() { ValidateDescription(Description); }

        public static void ValidateIsAnniversary(bool isAllDay, bool isAnniversary)
        {
            // An anniversary is only allowed on an all-day schedule.
            if (isAnniversary && !isAllDay) { throw new ArgumentException(Resources.S_AnniversaryMustBeAllDaySchedule); }
            // no more validation
        }
        public void ValidateIsAnniversary() { ValidateIsAnniversary(IsAllDay, IsAnniversary); }

        public static void ValidateIsHoliday(bool isAllDay, bool isAnniversary, bool isHoliday)
        {
            // A holiday needs both IsAllDay and IsAnniversary; isHoliday true with either of them
            // false throws.
            if (isHoliday && (!isAllDay || !isAnniversary)) { throw new ArgumentException(Resources.S_HolidayMustBeAllDayScheduleNAnniversarySchedule); }
            // no more validation
        }
        public void ValidateIsHoliday() { ValidateIsHoliday(IsAllDay, IsAnniversary, IsHoliday); }

        /// <summary>
        /// Runs the base checks, then each field check in turn; the first failure throws and the
        /// remaining checks do not run.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            this.ValidatePeriod();
            this.ValidateName();
            this.ValidateDescription();
            this.ValidateIsAnniversary();
            this.ValidateIsHoliday();
        }
        #endregion Validations
        #region Actual Importance and Color
        public bool GetActualIsImportant(ScheduleUserSetting scheduleUserSetting = null)
        {
            // A user setting overrides the schedule's default importance only when its IsImportant
            // has a value; a null setting or a null IsImportant falls back to DefaultIsImportant.
            return scheduleUserSetting == null || scheduleUserSetting.IsImportant == null ? DefaultIsImportant : scheduleUserSetting.IsImportant.Value;
        }
        /// <summary>
        /// Same fallback rule for color, but static: the caller supplies the inferred color, which
        /// is returned unless the user setting carries its own Color.
        /// </summary>
        public static Color GetActualColor(Color inferedColor, ScheduleUserSetting scheduleUserSetting = null)
        {
            return scheduleUserSetting == null || scheduleUserSetting.Color == null ? inferedColor : scheduleUserSetting.Color.Value;
        }
        #endregion Actual Importance and Color
    }
}
