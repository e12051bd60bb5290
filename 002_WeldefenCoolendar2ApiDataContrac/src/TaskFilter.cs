/*
 * Filters tasks by completion, importance, a due-date period and search words, on top of the
 * common Filter members. Every extra predicate is null after reset. Normalize strips the time of
 * day from both dates and normalizes the search words. Validate rejects dates that still carry a
 * time, then hands the period check to PeriodOffset.ValidatePeriod and checks the search words.
 * Running Normalize before Validate therefore keeps dates from failing the time-of-day check.
 */
using System;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
    [DataContract]
    public class TaskFilter : Filter, IEquatable<TaskFilter>
    {
        #region Fields

        /// <summary>
        /// Null, true and false are three separate states for these flags. Equals tells null apart
        /// from false, but GetHashCode maps both to 0.
        /// </summary>
        private bool? isCompleted;
        private bool? isImportant;
        private DateTimeOffset? startDate;
        private DateTimeOffset? endDate;
        private string searchWords;

        #endregion

        #region Constructors

        public TaskFilter()
        {
        }

        public TaskFilter(bool createDefault)
            : base(createDefault)
        {
        }

        public TaskFilter(TaskFilter objectToImport)
        {
            this.Import(objectToImport);
        }

        #endregion

        #region Initialization

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            this.IsCompleted = null;
            this.IsImportant = null;
            this.StartDate = null;
            this.EndDate = null;
            this.SearchWords = null;
        }

        #endregion

        #region Predicates

        #region IsCompleted

        [DataMember]
        public bool? IsCompleted
        {
            get { return this.isCompleted; }
            set { this.SetProperty(ref this.isCompleted, value); }
        }

        #endregion

        #region IsImportant

        [DataMember]
        public bool? IsImportant
        {
            get { return this.isImportant; }
            set { this.SetProperty(ref this.isImportant, value); }
        }

        #endregion

        #region StartDate

        [DataMember]
        public DateTimeOffset? StartDate
        {
            get { return this.startDate; }
            set { this.SetProperty(ref this.startDate, value); }
        }

        #endregion

        #region EndDate

        [DataMember]
        public DateTimeOffset? EndDate
        {
            get { return this.endDate; }
            set { this.SetProperty(ref this.endDate, value); }
        }

        #endregion

        #region SearchWords

        [DataMember]
        public string SearchWords
        {
            get { return this.searchWords; }
            set { this.SetProperty(ref this.searchWords, value); }
        }
        #endregion

        #endregion

        #region Normalization

        public override void Normalize()
        {
            base.Normalize();
            if (this.StartDate.HasValue)
            {
                // Keeps the date and the offset and drops the time of day. For example, 14:30 at
                // +09:00 becomes 00:00 at +09:00 on the same day, and the offset is not converted.
                this.StartDate = new DateTimeOffset(this.StartDate.Value.Date, this.StartDate.Value.Offset);
            }

            if (this.EndDate.HasValue)
            {
                this.EndDate = new DateTimeOffset(this.EndDate.Value.Date, this.EndDate.Value.Offset);
            }

            // SearchWords is rewritten with Filter's shared normalization, the same call
            // UserFilter makes.
            this.SearchWords = Filter.NormalizeSearchWords(this.SearchWords);
        }

        #endregion

        #region Import

        public void Import(TaskFilter objectToImport)
        {
            if (objectToImport == null)
            {
                throw new ArgumentNullException("objectToImport");
            }

            // Every member copied here is a value or a string, so plain assignment is enough.
            base.Import(objectToImport);
            this.IsCompleted = objectToImport.IsCompleted;
            this.IsImportant = objectToImport.IsImportant;
            this.StartDate = objectToImport.StartDate;
            this.EndDate = objectToImport.EndDate;
            this.SearchWords = objectToImport.SearchWords;
        }

        #endregion

        #region Equality

        public override int GetHashCode()
        {
            // Only the two flags feed the hash: true counts as 1, false and null as 0. Both true
            // gives 1 ^ 1 = 0, the same hash as both null.
            return (this.IsCompleted == null ? 0 : Convert.ToInt32(this.IsCompleted.Value))
                ^ (this.IsImportant == null ? 0 : Convert.ToInt32(this.IsImportant.Value));
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as TaskFilter);
        }

        public bool Equals(TaskFilter other)
        {
            if (ReferenceEquals(other, null)) return false;
            // DateTimeOffset equality compares instants, so two dates with different offsets that
            // name the same moment are equal here.
            return base.Equals(other)
                && this.IsCompleted == other.IsCompleted
                && this.IsImportant == other.IsImportant
                && this.StartDate == other.StartDate
                && this.EndDate == other.EndDate
                && this.SearchWords == other.SearchWords;
        }

        #endregion

        #region Validation

        /// <exception cref="ArgumentException">startDate is illegal.</exception>
        /// <exception cref="ArgumentException">endDat is illegal.</exception>
        /// <exception cref="ArgumentException">endDat is illegal.</exception>
        public static void ValidatePeriod(DateTimeOffset? startDate, DateTimeOffset? endDate)
        {
            if (startDate != null)
            {
                // A value equals its own midnight only when its time of day is zero. Any hours,
                // minutes, seconds or ticks make this throw, naming the start-date resource.
                if (startDate.Value != new DateTimeOffset(startDate.Value.Date, startDate.Value.Offset))
                {
                    throw new ArgumentException(string.Format(Resources.S_TheNameCanNotHaveTimeValue, Resources.N_SearchStartDueDate));
                }
            }

            if (endDate != null)
            {
                // The end date follows the same rule and is reported with the end-date resource
                // name.
                if (endDate.Value != new DateTimeOffset(endDate.Value.Date, endDate.Value.Offset))
                {
                    throw new ArgumentException(string.Format(Resources.S_TheNameCanNotHaveTimeValue, Resources.N_SearchEndDueDate));
                }
            }

            // The time-of-day checks for start and end both run before the shared period check, so
            // the first problem found is the one reported.
            PeriodOffset.ValidatePeriod(startDate, endDate);
        }

        /// <exception cref="ArgumentException">startDate is illegal.</exception>
        /// <exception cref="ArgumentException">endDat is illegal.</exception>
        /// <exception cref="ArgumentException">endDat is illegal.</exception>
        public void ValidatePeriod()
        {
            ValidatePeriod(this.StartDate, this.EndDate);
        }

        /// <exception cref="ArgumentException">searchWords is invalid.</exception>
        public void ValidateSearchWords()
        {
            Filter.ValidateSearchWords(this.SearchWords);
        }

        /// <exception cref="ArgumentException">searchWords is invalid.</exception>
        public override void Validate()
        {
            // Checks run in this order: base, period, search words. The first failing check
            // throws.
            base.Validate();
            this.ValidatePeriod();
            this.ValidateSearchWords();
        }

        #endregion
    }
}
