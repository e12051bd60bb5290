using System;
using System.Runtime.Serialization;

using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>
    /// Represents a remind-timing of scheduled time.
    /// The value of property Time consider as a time of property TimeType.
    /// </summary>
    [DataContract]
    public class RemindTiming
        : DataContractBase
        , IEquatable<RemindTiming>
    {
        /// <summary>
        /// Default value for IsInUse.
        /// </summary>
        public const bool DefaultIsInUse = true;

        /// <summary>
        /// Default value for Time.
        /// </summary>
        public const int DefaultTime = 0;

        /// <summary>
        /// Default value for TimeType.
        /// </summary>
        public const RemindTimingTimeType DefaultTimeType = RemindTimingTimeType.Minute;

        /// <summary>The maximum number of weeks the RemindTiming can be represented</summary>
        public const int MaxWeeks = 5;

        /// <summary>The maximum number of days the RemindTiming can be represented</summary>
        public const int MaxDays = 35;

        /// <summary>The maximum number of hours the RemindTiming can be represented</summary>
        public const int MaxHours = 840;

        /// <summary>The maximum number of minutes the RemindTiming can be represented</summary>
        public const int MaxMinutes = 50400;

        private bool isInUse;
        private int time;
        private RemindTimingTimeType timeType;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the RemindTiming class.
        /// </summary>
        public RemindTiming()
        {
        }

        /// <summary>
        /// Initializes a new instance of the RemindTiming class.
        /// </summary>
        /// <param name="createDefault">Whether or not the defaults should be set.</param>
        public RemindTiming(bool createDefault)
            : base(createDefault)
        {
        }

        /// <summary>
        /// Initializes a new instance of the RemindTiming class.
        /// </summary>
        /// <param name="objectToImport">The object to import.</param>
        public RemindTiming(RemindTiming objectToImport)
        {
            Import(objectToImport);
        }

        #endregion // Constructors

        #region DataContractBase implementation

        /// <summary>
        /// Resets all properties to their default values.
        /// </summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            IsInUse = DefaultIsInUse;
            Time = DefaultTime;
            TimeType = DefaultTimeType;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets whether or not this remind-timing is in-use.
        /// </summary>
        [DataMember]
        public bool IsInUse
        {
            get { return isInUse; }
            set { SetProperty(ref isInUse, value); }
        }

        /// <summary>
        /// Gets or sets the time of scheduled time.
        /// The value of property Time consider as a time of property TimeType.
        /// If value of this property is 0, this RemindTiming means that remind at a scheduled time.
        /// </summary>
        [DataMember]
        public int Time
        {
            get { return time; }
            set { SetProperty(ref time, value); }
        }

        /// <summary>
        /// Gets or sets the remind-timing type (ex: Week, Day, Hour, Minute) of scheduled time.
        /// </summary>
        [DataMember]
        public RemindTimingTimeType TimeType
        {
            get { return timeType; }
            set { SetProperty(ref timeType, value); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the time of scheduled time represented in minute.
        /// </summary>
        /// <param name="timeType">The remind-timing type (ex: Week, Day, Hour, Minute) of scheduled time.</param>
        /// <param name="time">The time of scheduled time when user want to reminder.</param>
        /// <returns>The time of scheduled time represented in minute.</returns>
        /// <exception cref="ArgumentException">Unknown type detected.</exception>
        public static int GetTimeInMinute(RemindTimingTimeType timeType, int time)
        {
            switch (timeType)
            {
                case RemindTimingTimeType.Week:
                    // One week is 7 × 24 × 60 = 10,080 minutes, so 5 weeks gives 50,400. The
                    // product is not range checked: above 213,044 weeks it exceeds Int32.MaxValue
                    // and wraps in an unchecked context. Validated values stay within 50,400
                    // minutes.
                    return time * 7 * 24 * 60;

                case RemindTimingTimeType.Day:
                    // One day is 1,440 minutes, so 35 days gives 50,400.
                    return time * 24 * 60;

                case RemindTimingTimeType.Hour:
                    return time * 60;

                case RemindTimingTimeType.Minute:
                    return time;

                // An enum value outside the four named members, such as a cast integer, lands
                // here.
                default:
                    throw new ArgumentException(String.Format("An unknown RemindTimingTimeType '{0}' has been detected.", timeType));
            }
        }

        /// <summary>
        /// Gets the time of scheduled time represented in minute.
        /// </summary>
        /// <returns>The time of scheduled time represented in minute.</returns>
        /// <exception cref="ArgumentException">Unknown TimeType detected.</exception>
        public int GetTimeInMinute()
        {
            return GetTimeInMinute(this.TimeType, this.Time);
        }

        /// <summary>
        /// Returns a string that represents the current RemindTiming.
        /// </summary>
        /// <param name="timeType">The remind-timing type (ex: Week, Day, Hour, Minute) of scheduled time.</param>
        /// <param name="time">The time of scheduled time when user want to reminder.</param>
        /// <returns>The current RemindTiming.</returns>
        /// <exception cref="ArgumentException">Unknown type detected.</exception>
        public static string ToString(RemindTimingTimeType timeType, int time)
        {
            // Zero short-circuits before the switch. An unknown TimeType with Time 0 therefore
            // returns the scheduled-time text instead of throwing, unlike GetTimeInMinute.
            if (time == 0)
                return Resources.N_ScheduledTime;

            switch (timeType)
            {
                case RemindTimingTimeType.Week:
                    // Only 1 uses the singular text. Every other value, including negatives, is
                    // formatted into the plural resource.
                    if (time == 1)
                        return Resources.N_AWeekBeforeScheduledTime;
                    else
                        return String.Format(Resources.N_TheNWeeksBeforeScheduledTime, time);

                case RemindTimingTimeType.Day:
                    if (time == 1)
                        return Resources.N_ADayBeforeScheduledTime;
                    else
                        return String.Format(Resources.N_TheNDaysBeforeScheduledTime, time);

                case RemindTimingTimeType.Hour:
                    if (time == 1)
                        return Resources.N_AHourBeforeScheduledTime;
                    else
                        return String.Format(Resources.N_TheNHoursBeforeScheduledTime, time);

                case RemindTimingTimeType.Minute:
                    if (time == 1)
                        return Resources.N_AMinuteBeforeScheduledTime;
                    else
                        return String.Format(Resources.N_TheNMinutesBeforeScheduledTime, time);

                default:
                    throw new ArgumentException(String.Format("An unknown RemindTimingTimeType '{0}' has been detected.", timeType));
            }
        }

        /// <summary>
        /// Returns a string that represents the current RemindTiming.
        /// </summary>
        public override string ToString()
        {
            return ToString(TimeType, Time);
        }

        /// <summary>
        /// Imports the properties from the specified object to this object.
        /// </summary>
        /// <param name="objectToImport">The object to import.</param>
        public void Import(RemindTiming objectToImport)
        {
            if (objectToImport == null)
                throw new ArgumentNullException("objectToImport");

            base.Import(objectToImport);
            IsInUse = objectToImport.IsInUse;
            Time = objectToImport.Time;
            TimeType = objectToImport.TimeType;
        }

        #endregion

        #region Overrideden Methods

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        public override int GetHashCode()
        {
            // Only Time feeds the hash, so 1 Week and 1 Minute collide. Equal objects still share
            // Time, which keeps the hash consistent with Equals.
            return Time;
        }

        /// <summary>
        /// Determines whether this instance and another specified object have the same value.
        /// </summary>
        /// <param name="obj">The object to compare.</param>
        public override bool Equals(object obj)
        {
            return Equals(obj as RemindTiming);
        }

        /// <summary>
        /// Determines whether this instance and another specified RemindTiming object have the same value.
        /// </summary>
        /// <param name="other">The RemindTiming object to compare.</param>
        public bool Equals(RemindTiming other)
        {
            // Time and TimeType are compared as stored, not converted to minutes. So 1 Hour does
            // not equal 60 Minute.
            return other != null
                && base.Equals(other)
                && IsInUse == other.IsInUse
                && Time == other.Time
                && TimeType == other.TimeType;
        }

        #endregion

        #region Validations

        private static DataConstraint TimeConstraint { get; set; }

        /// <summary>
        /// The static constructor runs before the first use of a static member, so TimeConstraint
        /// is set before any ValidateTime call.
        /// </summary>
        static RemindTiming()
        {
            TimeConstraint = new DataConstraint
            {
                Nullable = false,
                MinimumNumber = 0,
            };
        }

        /// <summary>
        /// Tests that the specified time has correct values.
        /// </summary>
        /// <param name="timeType">The remind-timing type (ex: Week, Day, Hour, Minute) of scheduled time.</param>
        /// <param name="time">The time of scheduled time when user want to reminder.</param>
        /// <exception cref="ArgumentException">The value was a not valid.</exception>
        public static void ValidateTime(RemindTimingTimeType timeType, int time)
        {
            // TimeConstraint is set up in the static constructor with a minimum of 0. It runs
            // before the per-unit maximum, so a negative Time fails here and never reaches the
            // switch.
            TimeConstraint.Validate(Resources.N_RemindTimingTime, time);

            // The four limits cover the same span in every unit: 5 weeks = 35 days = 840 hours =
            // 50,400 minutes. Changing TimeType therefore keeps the longest allowed reminder the
            // same; keep the four constants in step.
            switch (timeType)
            {
                case RemindTimingTimeType.Week:
                    if (time > MaxWeeks)
                        throw new ArgumentException(String.Format(Resources.S_RemindTimingTimeCanNotExceedTheNumberOfWeek, MaxWeeks));
                    break;

                case RemindTimingTimeType.Day:
                    if (time > MaxDays)
                        throw new ArgumentException(String.Format(Resources.S_RemindTimingTimeCanNotExceedTheNumberOfDay, MaxDays));
                    break;

                case RemindTimingTimeType.Hour:
                    if (time > MaxHours)
                        throw new ArgumentException(String.Format(Resources.S_RemindTimingTimeCanNotExceedTheNumberOfHour, MaxHours));
                    break;

                case RemindTimingTimeType.Minute:
                    if (time > MaxMinutes)
                        throw new ArgumentException(String.Format(Resources.S_RemindTimingTimeCanNotExceedTheNumberOfMinute, MaxMinutes));
                    break;

                default:
                    throw new ArgumentException(String.Format("Unknown RemindTimingTimeType '{0}' has been detected.", timeType));
            }
        }

        /// <summary>
        /// Tests that the Time has correct values.
        /// </summary>
        /// <exception cref="ArgumentException">The value was a not valid.</exception>
        public void ValidateTime()
        {
            ValidateTime(this.TimeType, this.Time);
        }

        /// <summary>
        /// Tests that each property has valid values.
        /// </summary>
        /// <exception cref="ArgumentException">At least one value was not valid.</exception>
        public override void Validate()
        {
            // The base checks run first, and the first failure throws before ValidateTime is
            // reached.
            base.Validate();
            ValidateTime();
        }

        #endregion
    }
}
