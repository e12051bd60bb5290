using System;
using System.Runtime.Serialization;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.CoolendarCommonApi.DataContracts
{
    /// <summary>
    /// A span between two instants, either bound optional. Compared by value (instants, so the
    /// same moment written with different offsets is equal).
    /// </summary>
    [DataContract]
    public class PeriodOffset : DataContractBase, IEquatable<PeriodOffset>
    {
        DateTimeOffset? startDate;
        DateTimeOffset? endDate;

        public PeriodOffset() { }
        public PeriodOffset(PeriodOffset objectToImport) { Import(objectToImport); }

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            StartDate = null;
            EndDate = null;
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

        public void Import(PeriodOffset objectToImport)
        {
            if (objectToImport == null) { throw new ArgumentNullException("objectToImport"); }
            base.Import(objectToImport);
            StartDate = objectToImport.StartDate;
            EndDate = objectToImport.EndDate;
        }

        public override int GetHashCode() { return StartDate.GetHashCode() ^ EndDate.GetHashCode(); }
        public override bool Equals(object obj) { return Equals(obj as PeriodOffset); }
        public bool Equals(PeriodOffset other)
        {
            return other != null && base.Equals(other) && StartDate == other.StartDate && EndDate == other.EndDate;
        }

        public override void Validate()
        {
            base.Validate();
            ValidatePeriod(StartDate, EndDate);
        }

        /// <summary>
        /// The local form of value. All-day values are stored as midnight in their own offset, so
        /// they keep their wall-clock date; other values are converted to local time. Null gives
        /// null.
        /// </summary>
        public static DateTime? GetLocalDateTime(bool isAllDay, DateTimeOffset? value)
        {
            if (value == null) { return null; }
            return isAllDay ? value.Value.DateTime : value.Value.LocalDateTime;
        }

        /// <summary>
        /// Either bound may be null. When both are set, the end may not be before the start; equal
        /// bounds pass.
        /// </summary>
        /// <exception cref="ArgumentException">endDate is before startDate.</exception>
        public static void ValidatePeriod(DateTimeOffset? startDate, DateTimeOffset? endDate)
        {
            if (startDate != null && endDate != null && endDate.Value < startDate.Value)
            { throw new ArgumentException(string.Format(Resources.S_EndDateMustBeGreaterThanStartDate, "EndDate")); }
        }
    }
}
