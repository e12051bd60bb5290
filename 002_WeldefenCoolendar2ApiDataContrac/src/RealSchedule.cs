/*
 * Extends a schedule with ExpandedPeriods, a list of PeriodOffset values kept alongside the
 * inherited repeat rules. ResetToDefaults and Normalize leave the list empty rather than null,
 * Import builds a fresh array of copied periods, and Validate adds a non-null check after all
 * inherited checks.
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
    public class RealSchedule : Schedule, IEquatable<RealSchedule>
    {
        IList<PeriodOffset> expandedPeriods;

        public RealSchedule() : base() { }
        public RealSchedule(bool createDefault) : base(createDefault) { }
        public RealSchedule(RealSchedule objectToImport) { Import(objectToImport); }

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            ExpandedPeriods = EmptyArray<PeriodOffset>.Value;
        }

        [DataMember]
        public IList<PeriodOffset> ExpandedPeriods
        {
            get { return expandedPeriods; }
            set { SetProperty(ref expandedPeriods, value); }
        }

        public override void Normalize()
        {
            base.Normalize();
            // Removes duplicates as judged by PeriodOffset's own equality and replaces a null list
            // with an empty one, so ValidateExpandedPeriods passes after normalizing.
            if (ExpandedPeriods != null) { ExpandedPeriods = ExpandedPeriods.Distinct().ToArray(); } else { ExpandedPeriods = EmptyArray<PeriodOffset>.Value; }
        }

        public void Import(RealSchedule objectToImport)
        {
            if (objectToImport == null) { throw new ArgumentNullException("objectToImport"); }
            base.Import(objectToImport);
            if (objectToImport.ExpandedPeriods != null)
            {
                // Each period is rebuilt through its copy constructor, so the two schedules hold
                // separate PeriodOffset objects; a null source list stays null here, unlike in
                // Normalize.
                var periods = new PeriodOffset[objectToImport.ExpandedPeriods.Count];
                for (int i = 0; i < periods.Length; i++) { periods[i] = new PeriodOffset(objectToImport.ExpandedPeriods[i]); }
                ExpandedPeriods = periods;
            }
            else { ExpandedPeriods = null; }
        }

        /// <summary>
        /// Same Key-only hash as the base classes; this stays consistent because Equals still
        /// compares Key through base.Equals.
        /// </summary>
        public override int GetHashCode() { return Key; }
        public override bool Equals(object obj) { return Equals(obj as RealSchedule); }
        public bool Equals(RealSchedule other)
        {
            return other != null
                && base.Equals(other as Schedule)
                && DataContractBase.Equals(ExpandedPeriods, other.ExpandedPeriods);
        }

        #region Validations
        public static void ValidateExpandedPeriods(IList<PeriodOffset> expandedPeriods)
        {
            if (expandedPeriods == null) { throw new ArgumentException(string.Format(Resources.S_TheNameCanNotBeNull, "ExpandedPeriods")); }
            // no more validation
        }
        public void ValidateExpandedPeriods() { ValidateExpandedPeriods(ExpandedPeriods); }

        public override void Validate()
        {
            base.Validate();
            this.ValidateExpandedPeriods();
        }
        #endregion Validations
    }
}
