using System;
using System.Runtime.Serialization;

using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>
    /// Defines the server configuration.
    /// </summary>
    [DataContract]
    public class SyncConfig : ServerUserConfig, IEquatable<SyncConfig>
    {
        /// <summary>
        /// User define config name.
        /// </summary>
        [Constant]
        public const string ServerUserConfigName = "Coolendar SyncConfig";

        /// <summary>
        /// Default interval milliseconds.
        /// </summary>
        [Constant]
        public static readonly int DefaultIntervalMilliseconds = 120000;
        /// <summary>
        /// Minimum interval milliseconds.
        /// </summary>
        [Constant]
        public static readonly int MinimumIntervalMilliseconds = 60000;
        /// <summary>
        /// Maxmum interval milliseconds.
        /// </summary>
        [Constant]
        public static readonly int MaximumIntervalMilliseconds = Int32.MaxValue;

        /// <summary>
        /// Built once in the static constructor and shared by all instances. Every interval check
        /// goes through it.
        /// </summary>
        private static DataConstraint IntervalMillisecondsConstraint { get; set; }

        #region instance fields

        private int intervalMilliseconds;

        #endregion

        #region construction and destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncConfig"/> class.
        /// </summary>
        public SyncConfig()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncConfig"/> class.
        /// </summary>
        /// <param name="createDefault">
        /// Indicates whether create default data automatically.
        /// </param>
        public SyncConfig(bool createDefault)
            : base(createDefault)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncConfig"/> class.
        /// </summary>
        /// <param name="objectToImport">
        /// The object to import.
        /// </param>
        public SyncConfig(SyncConfig objectToImport)
        {
            // Import throws ArgumentNullException on null, so this constructor does too. It chains
            // to the parameterless base constructor, not base(createDefault), and then copies
            // every member from the source.
            this.Import(objectToImport);
        }

        #endregion

        #region IServerUserConfig implementation

        /// <summary>
        /// Reset to defaults.
        /// </summary>
        public override void ResetToDefaults()
        {
            // Base members are reset before the interval. Import and Validate also handle base
            // members first.
            base.ResetToDefaults();

            // 120000 ms is two minutes, twice the 60000 ms minimum, so the default is inside the
            // validated range.
            this.IntervalMilliseconds = DefaultIntervalMilliseconds;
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
        /// Gets or sets the interval milliseconds.
        /// </summary>
        [DataMember]
        public int IntervalMilliseconds
        {
            get { return this.intervalMilliseconds; }
            set { this.SetProperty(ref this.intervalMilliseconds, value); }
        }

        #endregion

        #region operation

        /// <summary>
        /// Import.
        /// </summary>
        /// <param name="objectToImport">
        /// The object whose properties to be imported.
        /// </param>
        public void Import(SyncConfig objectToImport)
        {
            if (objectToImport == null)
            {
                throw new ArgumentNullException("objectToImport");
            }

            base.Import(objectToImport);

            this.IntervalMilliseconds = objectToImport.IntervalMilliseconds;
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
            // Only the interval feeds the hash. Equals also requires the intervals to match, so
            // equal configs always share a hash code.
            return this.IntervalMilliseconds;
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
            // Any argument that is not a SyncConfig becomes null here and compares unequal.
            return this.Equals(obj as SyncConfig);
        }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to this instance.
        /// </summary>
        /// <param name="other">The object to compare with this instance.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="object"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(SyncConfig other)
        {
            if (other == null)
            {
                return false;
            }
            else
            {
                // The base members must match as well as the interval.
                return base.Equals(other)
                    && this.IntervalMilliseconds == other.IntervalMilliseconds;
            }
        }

        #endregion

        #region static operation

        /// <summary>
        /// Initializes static members of the <see cref="SyncConfig"/> class.
        /// </summary>
        static SyncConfig()
        {
            // Static field initializers run before this body, so the minimum and maximum already
            // hold their values when copied in.
            IntervalMillisecondsConstraint = new DataConstraint();
            IntervalMillisecondsConstraint.Nullable = false;
            IntervalMillisecondsConstraint.OnlyInteger = true;
            IntervalMillisecondsConstraint.MinimumNumber = MinimumIntervalMilliseconds;
            // Int32.MaxValue milliseconds is about 24.8 days. No int can exceed it, so for an int
            // argument only the 60000 ms floor can fail.
            IntervalMillisecondsConstraint.MaximumNumber = MaximumIntervalMilliseconds;
        }

        /// <summary>
        /// Validates the specified arguments.
        /// </summary>
        /// <param name="intervalMilliseconds">
        /// The interval milliseconds.
        /// </param>
        public static void ValidateIntervalMilliseconds(int intervalMilliseconds)
        {
            // Checks the value against the constraint's range of 60000 to Int32.MaxValue, which
            // excludes zero and negative intervals.
            IntervalMillisecondsConstraint.Validate(Resources.N_SyncIntervalTime, intervalMilliseconds);
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        public void ValidateIntervalMilliseconds()
        {
            ValidateIntervalMilliseconds(this.IntervalMilliseconds);
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        public override void Validate()
        {
            // Base validation runs first, so a base failure is reported before an interval
            // failure.
            base.Validate();

            this.ValidateIntervalMilliseconds();
        }

        #endregion
    }
}
