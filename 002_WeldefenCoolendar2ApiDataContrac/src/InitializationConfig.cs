using System;
using System.Runtime.Serialization;

using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>
    /// Defines the InitializationConfig configuration.
    /// </summary>
    [DataContract]
    public class InitializationConfig : ServerUserConfig, IEquatable<InitializationConfig>
    {
        /// <summary>
        /// User define config name.
        /// </summary>
        [Constant]
        public const string ServerUserConfigName = "Coolendar InitializationConfig";

        #region instance fields

        /// <summary>
        /// Covered by reset, Import, hashing and equality.
        /// </summary>
        private bool isMyScheduleCalendarInitialized;

        #endregion

        #region construction and destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="InitializationConfig"/> class.
        /// </summary>
        public InitializationConfig()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InitializationConfig"/> class.
        /// </summary>
        /// <param name="createDefault">
        /// Indicates whether create default data automatically.
        /// </param>
        public InitializationConfig(bool createDefault)
            : base(createDefault)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InitializationConfig"/> class.
        /// </summary>
        /// <param name="objectToImport">
        /// The object to import.
        /// </param>
        public InitializationConfig(InitializationConfig objectToImport)
        {
            // Import throws ArgumentNullException on null, so this constructor does too. It chains
            // to base(), not base(createDefault).
            this.Import(objectToImport);
        }

        #endregion

        #region IServerUserConfig implementation

        /// <summary>
        /// Reset to defaults.
        /// </summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();

            // After a reset the config reports the calendar as not initialized.
            this.IsMyScheduleCalendarInitialized = false;
        }

        /// <summary>
        /// Gets the name of configuration.
        /// </summary>
        /// <value>The configuration name.</value>
        public override string ConfigName
        {
            get { return ServerUserConfigName; }
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets or sets a value indicating whether this instance is my schedule calendar initialized.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is my schedule calendar initialized; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsMyScheduleCalendarInitialized
        {
            get { return this.isMyScheduleCalendarInitialized; }
            set { this.SetProperty(ref this.isMyScheduleCalendarInitialized, value); }
        }

        #endregion

        #region operation

        /// <summary>
        /// Import.
        /// </summary>
        /// <param name="objectToImport">
        /// The object whose properties to be imported.
        /// </param>
        public void Import(InitializationConfig objectToImport)
        {
            if (objectToImport == null)
            {
                throw new ArgumentNullException("objectToImport");
            }

            base.Import(objectToImport);

            this.IsMyScheduleCalendarInitialized = objectToImport.IsMyScheduleCalendarInitialized;
        }

        #endregion

        #region IValidatableObject implementation.

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A 32-bit signed integer hash code.
        /// </returns>
        public override int GetHashCode()
        {
            // Convert.ToInt32 maps true to 1 and false to 0, so only two hash values exist. Equal
            // configs share the flag and so share the hash.
            return Convert.ToInt32(this.IsMyScheduleCalendarInitialized);
        }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">
        /// The <see cref="object"/> to compare with this instance.
        /// </param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="object"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Any argument that is not an InitializationConfig becomes null and compares unequal.
            return this.Equals(obj as InitializationConfig);
        }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to this instance.
        /// </summary>
        /// <param name="other">The object to compare with this instance.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="object"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(InitializationConfig other)
        {
            if (other == null)
            {
                return false;
            }
            else
            {
                // The base members and the flag must both match.
                return base.Equals(other)
                    && this.IsMyScheduleCalendarInitialized == other.IsMyScheduleCalendarInitialized;
            }
        }

        #endregion
    }
}
