/*
 * Holds a local-time span whose bounds are optional. It can be built empty, with reset defaults,
 * as a copy of another Period or from a PeriodOffset. Every setter goes through SetProperty, so a
 * frozen period refuses changes to either bound. Equality and the hash use both bounds and the
 * exact type, and Validate rejects an end that lies before the start.
 */
using System;
using System.Runtime.Serialization;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.CoolendarCommonApi.DataContracts
{
    /// <summary>
    /// A span of local (wall-clock) time, such as one occurrence of a repeated schedule. Periods
    /// are compared by value.
    /// </summary>
    [DataContract]
    public class Period : DataContractBase, IEquatable<Period>
    {
        DateTime? startDate;
        DateTime? endDate;

        public Period() { }
        public Period(bool createDefault) : base(createDefault) { }
        /// <summary>
        /// CopyNNormalizeNValidateNFreeze calls this copy constructor through Activator; the copy
        /// starts unfrozen whatever the state of its source.
        /// </summary>
        public Period(Period objectToImport) { Import(objectToImport); }

        /// <summary>
        /// Takes both bounds of periodOffset as local times.
        /// </summary>
        public Period(PeriodOffset periodOffset)
        {
            if (periodOffset == null) { throw new ArgumentNullException("periodOffset"); }
            // Because isAllDay is false, each bound becomes LocalDateTime: 09:00 +00:00 read on a
            // machine at +09:00 gives 18:00. Null bounds stay null.
            StartDate = PeriodOffset.GetLocalDateTime(false, periodOffset.StartDate);
            EndDate = PeriodOffset.GetLocalDateTime(false, periodOffset.EndDate);
        }

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            StartDate = null;
            EndDate = null;
        }

        [DataMember]
        public DateTime? StartDate
        {
            get { return startDate; }
            set { SetProperty(ref startDate, value); }
        }

        [DataMember]
        public DateTime? EndDate
        {
            get { return endDate; }
            set { SetProperty(ref endDate, value); }
        }

        public void Import(Period objectToImport)
        {
            if (objectToImport == null) { throw new ArgumentNullException("objectToImport"); }
            base.Import(objectToImport);
            StartDate = objectToImport.StartDate;
            EndDate = objectToImport.EndDate;
        }

        /// <summary>
        /// Null bounds hash to 0; because of the XOR, a period whose two bounds are equal also
        /// hashes to 0.
        /// </summary>
        public override int GetHashCode() { return StartDate.GetHashCode() ^ EndDate.GetHashCode(); }
        public override bool Equals(object obj) { return Equals(obj as Period); }
        public bool Equals(Period other)
        {
            // base.Equals adds the exact-type test, so a derived instance with the same bounds is
            // not equal; DateTime == compares ticks and ignores Kind.
            return other != null && base.Equals(other) && StartDate == other.StartDate && EndDate == other.EndDate;
        }

        public override void Validate()
        {
            base.Validate();
            // Equal bounds pass, and a missing bound skips the check entirely.
            if (StartDate != null && EndDate != null && EndDate.Value < StartDate.Value)
            { throw new ArgumentException(string.Format(Resources.S_EndDateMustBeGreaterThanStartDate, "EndDate")); }
        }

        /// <summary>
        /// A null bound prints as empty text, so a period with both bounds null gives " - ".
        /// </summary>
        public override string ToString() { return StartDate + " - " + EndDate; }
    }
}
