using System;
using System.Runtime.Serialization;

using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>
    /// Represents RealTopicFilter.
    /// </summary>
    [DataContract]
    public class RealTopicFilter : Filter, IEquatable<RealTopicFilter>
    {
        private TopicTypes? types;
        private DateTimeOffset startDate;
        private DateTimeOffset endDate;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the RealTopicFilter class.
        /// </summary>
        public RealTopicFilter()
        {
        }

        /// <summary>
        /// Initializes a new instance of the RealTopicFilter class.
        /// </summary>
        /// <param name="createDefault">Whether or not the defaults should be set.</param>
        public RealTopicFilter(bool createDefault)
            : base(createDefault)
        {
        }

        /// <summary>
        /// Initializes a new instance of the RealTopicFilter class.
        /// </summary>
        /// <param name="objectToImport">The object to import.</param>
        public RealTopicFilter(RealTopicFilter objectToImport)
        {
            // A null source throws ArgumentNullException from Import, so this constructor never
            // yields a half-filled copy.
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
            // Null is the reset value and passes ValidateTypes. An explicit zero flag set would
            // fail it.
            Types = null;
            // Each assignment reads the clock separately, so EndDate can end up a few ticks after
            // StartDate instead of exactly equal to it.
            StartDate = DateTimeOffset.Now;
            EndDate = DateTimeOffset.Now;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the types of the RealTopic Owner to retrieve.
        /// </summary>
        [DataMember]
        public TopicTypes? Types
        {
            get { return types; }
            set { SetProperty(ref types, value); }
        }

        /// <summary>
        /// Gets or sets StartDate.
        /// </summary>
        [DataMember]
        public DateTimeOffset StartDate
        {
            get { return startDate; }
            set { SetProperty(ref startDate, value); }
        }

        /// <summary>
        /// Gets or sets EndDate.
        /// </summary>
        [DataMember]
        public DateTimeOffset EndDate
        {
            get { return endDate; }
            set { SetProperty(ref endDate, value); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Imports the properties from the specified object to this object.
        /// </summary>
        /// <param name="objectToImport">The object to import.</param>
        public void Import(RealTopicFilter objectToImport)
        {
            if (objectToImport == null)
                throw new ArgumentNullException("objectToImport");

            // The null check runs first, so the base import never sees a null source. The
            // inherited Filter state is copied before this class's own fields.
            base.Import(objectToImport);
            Types = objectToImport.Types;
            StartDate = objectToImport.StartDate;
            EndDate = objectToImport.EndDate;
        }

        #endregion

        #region Overrideden Methods

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        public override int GetHashCode()
        {
            if (Types.HasValue)
            {
                // Types has a value here, so the enum converts to its integer flag value. Only
                // Types feeds the hash, so filters that differ only in StartDate or EndDate hash
                // alike, and a null Types shares hash 0 with any zero-valued flag set.
                return Convert.ToInt32(Types);
            }
            return 0;
        }

        /// <summary>
        /// Determines whether this instance and another specified object have the same value.
        /// </summary>
        /// <param name="obj">The object to compare.</param>
        public override bool Equals(object obj)
        {
            return Equals(obj as RealTopicFilter);
        }

        /// <summary>
        /// Determines whether this instance and another specified RealTopicFilter object have the same value.
        /// </summary>
        /// <param name="other">The RealTopicFilter object to compare.</param>
        public bool Equals(RealTopicFilter other)
        {
            // DateTimeOffset equality compares the instant, not the offset. So 10:00 +02:00 equals
            // 08:00 +00:00 here, even though the two values print differently.
            return other != null
                && base.Equals(other)
                && Types == other.Types
                && StartDate == other.StartDate
                && EndDate == other.EndDate;
        }

        #endregion

        #region Validations

        /// <summary>
        /// Tests that the specified types has correct values.
        /// </summary>
        /// <param name="types">The types to test.</param>
        /// <exception cref="ArgumentException">The value was a not valid.</exception>
        public static void ValidateTypes(TopicTypes? types)
        {
            // Types nullable because a null value means any RealTopic types. S_NullableFlagsCanNotBeZero prohibits zero types.
            if (!types.HasValue)
                return;

            // When this is a nullable field, that it should have at least one flag.
            if (types.Value == 0)
                throw new ArgumentException(Resources.S_NullableFlagsCanNotBeZero);
        }

        /// <summary>
        /// Tests that the Types has correct values.
        /// </summary>
        /// <exception cref="ArgumentException">The value was a not valid.</exception>
        public void ValidateTypes()
        {
            ValidateTypes(this.Types);
        }

        /// <summary>
        /// Tests that startDate and endDate has correct values.
        /// </summary>
        /// <param name="startDate">The startDate to test.</param>
        /// <param name="endDate">The endDate to test.</param>
        /// <exception cref="ArgumentException">The value was a not valid.</exception>
        public static void ValidatePeriod(DateTimeOffset startDate, DateTimeOffset endDate)
        {
            // The period rules are not repeated here. Whatever PeriodOffset.ValidatePeriod accepts
            // or rejects holds for this filter too.
            PeriodOffset.ValidatePeriod(startDate, endDate);
        }

        /// <summary>
        /// Tests that StartDate and EndDate has correct values.
        /// </summary>
        /// <exception cref="ArgumentException">The value was a not valid.</exception>
        public void ValidatePeriod()
        {
            ValidatePeriod(this.StartDate, this.EndDate);
        }

        /// <summary>
        /// Tests that each property has valid values.
        /// </summary>
        /// <exception cref="ArgumentException">At least one value was not valid.</exception>
        public override void Validate()
        {
            // Checks run in this order and the first failure throws. A bad period is therefore
            // only reported once the base and Types checks pass.
            base.Validate();
            ValidateTypes();
            ValidatePeriod();
        }

        #endregion
    }
}
