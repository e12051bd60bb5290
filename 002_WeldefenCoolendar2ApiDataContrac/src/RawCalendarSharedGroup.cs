using System;
using System.Runtime.Serialization;

using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>
    /// Represents a raw calendar/shared_group.
    /// </summary>
    [DataContract]
    public class RawCalendarSharedGroup
        : CalendarSharedGroup
        , IEquatable<RawCalendarSharedGroup>
    {
        private int calendarKey;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the RawCalendarSharedGroup class.
        /// </summary>
        public RawCalendarSharedGroup()
        {
        }

        /// <summary>
        /// Initializes a new instance of the RawCalendarSharedGroup class.
        /// </summary>
        /// <param name="createDefault">Whether or not the defaults should be set.</param>
        public RawCalendarSharedGroup(bool createDefault)
            : base(createDefault)
        {
        }

        /// <summary>
        /// Initializes a new instance of the RawCalendarSharedGroup class.
        /// </summary>
        /// <param name="objectToImport">The object to import.</param>
        public RawCalendarSharedGroup(RawCalendarSharedGroup objectToImport)
        {
            // A null source throws ArgumentNullException from Import.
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
            // Reset sets the calendar key to -1 after the inherited reset.
            CalendarKey = -1;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the unique identifier of the calendar.
        /// </summary>
        [DataMember]
        public int CalendarKey
        {
            get { return calendarKey; }
            set { SetProperty(ref calendarKey, value); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Imports the properties from the specified object to this object.
        /// </summary>
        /// <param name="objectToImport">The object to import.</param>
        public void Import(RawCalendarSharedGroup objectToImport)
        {
            if (objectToImport == null)
                throw new ArgumentNullException("objectToImport");

            // The inherited CalendarSharedGroup state is copied first, then CalendarKey.
            base.Import(objectToImport);
            CalendarKey = objectToImport.CalendarKey;
        }

        #endregion

        #region Overrideden Methods

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        public override int GetHashCode()
        {
            // Only CalendarKey feeds the hash. Records for the same calendar hash alike whatever
            // their inherited values.
            return CalendarKey;
        }

        /// <summary>
        /// Determines whether this instance and another specified object have the same value.
        /// </summary>
        /// <param name="obj">The object to compare.</param>
        public override bool Equals(object obj)
        {
            return Equals(obj as RawCalendarSharedGroup);
        }

        /// <summary>
        /// Determines whether this instance and another specified RawCalendarSharedGroup object have the same value.
        /// </summary>
        /// <param name="other">The RawCalendarSharedGroup object to compare.</param>
        public bool Equals(RawCalendarSharedGroup other)
        {
            // The base comparison runs first, then CalendarKey. Equals(object) casts with as, so a
            // plain CalendarSharedGroup passed in is never equal to this record.
            return other != null
                && base.Equals(other)
                && CalendarKey == other.CalendarKey;
        }

        #endregion
    }
}
