using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.Coolendar2Api.DataContracts.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>
    /// Defines the server configuration.
    /// </summary>
    [DataContract]
    public class RemindConfig : ServerUserConfig, IEquatable<RemindConfig>
    {
        /// <summary>
        /// User define config name.
        /// </summary>
        [Constant]
        public const string ServerUserConfigName = "Coolendar RemindConfig";

        /// <summary>
        /// Default is in use.
        /// </summary>
        [Constant]
        public const bool DefaultIsInUse = true;
        /// <summary>
        /// Default do not remind when full screen.
        /// </summary>
        [Constant]
        public const bool DefaultDoNotRemindWhenFullScreen = false;
        /// <summary>
        /// Default is sound in use.
        /// </summary>
        [Constant]
        public const bool DefaultIsSoundInUse = true;
        /// <summary>
        /// Default sound type.
        /// </summary>
        [Constant]
        public const RemindSoundType DefaultSoundType = RemindSoundType.Default;
        /// <summary>
        /// Default custom sound path.
        /// </summary>
        [Constant]
        public const string DefaultCustomSoundPath = null;
        /// <summary>
        /// Default is topic ignored.
        /// </summary>
        [Constant]
        public const bool DefaultIsTopicIgnored = false;
        /// <summary>
        /// Default is birthday topic ignored.
        /// </summary>
        [Constant]
        public const bool DefaultIsBirthdayTopicIgnored = false;
        /// <summary>
        /// Default is long service topic ignored.
        /// </summary>
        [Constant]
        public const bool DefaultIsLongServiceTopicIgnored = false;
        /// <summary>
        /// Default is business trip topic ignored.
        /// </summary>
        [Constant]
        public const bool DefaultIsBusinessTripTopicIgnored = false;
        /// <summary>
        /// Default is leave topic ignored.
        /// </summary>
        [Constant]
        public const bool DefaultIsLeaveTopicIgnored = false;
        /// <summary>
        /// Default is resource topic ignored.
        /// </summary>
        [Constant]
        public const bool DefaultIsResourceTopicIgnored = false;
        /// <summary>
        /// Default is custom topic ignored.
        /// </summary>
        [Constant]
        public const bool DefaultIsCustomTopicIgnored = false;
        /// <summary>
        /// Default is task ignored.
        /// </summary>
        [Constant]
        public const bool DefaultIsTaskIgnored = false;
        /// <summary>
        /// Default is complete task ignored.
        /// </summary>
        [Constant]
        public const bool DefaultIsCompleteTaskIgnored = true;
        /// <summary>
        /// Default is incomplete task ignored.
        /// </summary>
        [Constant]
        public const bool DefaultIsIncompleteTaskIgnored = false;
        /// <summary>
        /// Default is schedule ignored.
        /// </summary>
        [Constant]
        public const bool DefaultIsScheduleIgnored = false;
        /// <summary>
        /// Default is calendarless schedule ignored.
        /// </summary>
        [Constant]
        public const bool DefaultIsCalendarlessScheduleIgnored = false;
        /// <summary>
        /// Default ignored calendar keys.
        /// </summary>
        [Constant]
        public static readonly IList<int> DefaultIgnoredCalendarKeys = EmptyArray<int>.Value;

        /// <summary>
        /// Nullable with a 1000-character limit, as set in the static constructor.
        /// </summary>
        private static DataConstraint CustomSoundPathConstraint { get; set; }

        #region instance fields

        private bool isInUse;
        private bool doNotRemindWhenFullScreen;

        private bool isSoundInUse;
        private RemindSoundType soundType;
        private string customSoundPath;

        /// <summary>
        /// Order matters here. Equals compares entries position by position.
        /// </summary>
        private IList<RemindTiming> remindTimings;

        private bool isTopicIgnored;
        private bool isBirthdayTopicIgnored;
        private bool isLongServiceTopicIgnored;
        private bool isBusinessTripTopicIgnored;
        private bool isLeaveTopicIgnored;
        private bool isResourceTopicIgnored;
        private bool isCustomTopicIgnored;

        private bool isTaskIgnored;
        private bool isCompleteTaskIgnored;
        private bool isIncompleteTaskIgnored;

        private bool isScheduleIgnored;
        private bool isCalendarlessScheduleIgnored;

        /// <summary>
        /// Import stores an array built with ToArray, and so does Normalize when the list is
        /// non-null. As IList&lt;int&gt;, such an array is fixed size, so Add or Remove on it
        /// throws NotSupportedException.
        /// </summary>
        private IList<int> ignoredCalendarKeys;

        #endregion

        #region construction and destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="RemindConfig"/> class.
        /// </summary>
        public RemindConfig()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemindConfig"/> class.
        /// </summary>
        /// <param name="createDefault">
        /// Indicates whether create default data automatically.
        /// </param>
        public RemindConfig(bool createDefault)
            : base(createDefault)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RemindConfig"/> class.
        /// </summary>
        /// <param name="objectToImport">
        /// The object to import.
        /// </param>
        public RemindConfig(RemindConfig objectToImport)
        {
            // Import throws ArgumentNullException on null, so this constructor does too. It chains
            // to base(). Timing entries are rebuilt rather than shared with the source.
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

            this.IsInUse = DefaultIsInUse;
            this.DoNotRemindWhenFullScreen = DefaultDoNotRemindWhenFullScreen;

            this.IsSoundInUse = DefaultIsSoundInUse;
            this.SoundType = DefaultSoundType;
            this.CustomSoundPath = DefaultCustomSoundPath;

            // Each reset builds a new array of new RemindTiming objects, so no two configs share
            // timing entries. The defaults are 0, 30, and 1 in days. The first two keep whatever
            // TimeType RemindTiming(true) gives them.
            this.RemindTimings = new RemindTiming[]
            {
                new RemindTiming(true) { Time = 0 },
                new RemindTiming(true) { Time = 30 },
                new RemindTiming(true) { Time = 1, TimeType = RemindTimingTimeType.Day }
            };

            this.IsTopicIgnored = DefaultIsTopicIgnored;
            this.IsBirthdayTopicIgnored = DefaultIsBirthdayTopicIgnored;
            this.IsLongServiceTopicIgnored = DefaultIsLongServiceTopicIgnored;
            this.IsBusinessTripTopicIgnored = DefaultIsBusinessTripTopicIgnored;
            this.IsLeaveTopicIgnored = DefaultIsLeaveTopicIgnored;
            this.IsResourceTopicIgnored = DefaultIsResourceTopicIgnored;
            this.IsCustomTopicIgnored = DefaultIsCustomTopicIgnored;

            this.IsTaskIgnored = DefaultIsTaskIgnored;
            this.IsCompleteTaskIgnored = DefaultIsCompleteTaskIgnored;
            this.IsIncompleteTaskIgnored = DefaultIsIncompleteTaskIgnored;

            this.IsScheduleIgnored = DefaultIsScheduleIgnored;
            this.IsCalendarlessScheduleIgnored = DefaultIsCalendarlessScheduleIgnored;

            // The shared default instance itself is assigned, not a copy, so every reset config
            // holds the same list object.
            this.IgnoredCalendarKeys = DefaultIgnoredCalendarKeys;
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
        /// Gets or sets a value indicating whether this instance is in use.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is in use; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsInUse
        {
            get { return this.isInUse; }
            set { this.SetProperty(ref this.isInUse, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [do not remind when full screen].
        /// </summary>
        /// <value>
        /// <c>true</c> if [do not remind when full screen]; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool DoNotRemindWhenFullScreen
        {
            get { return this.doNotRemindWhenFullScreen; }
            set { this.SetProperty(ref this.doNotRemindWhenFullScreen, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is sound in use.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is sound in use; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsSoundInUse
        {
            get { return this.isSoundInUse; }
            set { this.SetProperty(ref this.isSoundInUse, value); }
        }

        /// <summary>
        /// Gets or sets the type of the sound.
        /// </summary>
        /// <value>
        /// The type of the sound.
        /// </value>
        [DataMember]
        public RemindSoundType SoundType
        {
            get { return this.soundType; }
            set { this.SetProperty(ref this.soundType, value); }
        }

        /// <summary>
        /// Gets or sets the custom sound path.
        /// </summary>
        /// <value>
        /// The custom sound path.
        /// </value>
        [DataMember]
        public string CustomSoundPath
        {
            get { return this.customSoundPath; }
            set { this.SetProperty(ref this.customSoundPath, value); }
        }

        /// <summary>
        /// Gets or sets the remind timings.
        /// </summary>
        /// <value>
        /// The remind timings.
        /// </value>
        [DataMember]
        public IList<RemindTiming> RemindTimings
        {
            get { return this.remindTimings; }
            set { this.SetProperty(ref this.remindTimings, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is topic ignored.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is topic ignored; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsTopicIgnored
        {
            get { return this.isTopicIgnored; }
            set { this.SetProperty(ref this.isTopicIgnored, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is birthday topic ignored.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is birthday topic ignored; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsBirthdayTopicIgnored
        {
            get { return this.isBirthdayTopicIgnored; }
            set { this.SetProperty(ref this.isBirthdayTopicIgnored, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is long service topic ignored.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is long service topic ignored; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsLongServiceTopicIgnored
        {
            get { return this.isLongServiceTopicIgnored; }
            set { this.SetProperty(ref this.isLongServiceTopicIgnored, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is business trip topic ignored.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is business trip topic ignored; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsBusinessTripTopicIgnored
        {
            get { return this.isBusinessTripTopicIgnored; }
            set { this.SetProperty(ref this.isBusinessTripTopicIgnored, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is leave topic ignored.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is leave topic ignored; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsLeaveTopicIgnored
        {
            get { return this.isLeaveTopicIgnored; }
            set { this.SetProperty(ref this.isLeaveTopicIgnored, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is resource topic ignored.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is resource topic ignored; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsResourceTopicIgnored
        {
            get { return this.isResourceTopicIgnored; }
            set { this.SetProperty(ref this.isResourceTopicIgnored, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is custom topic ignored.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is custom topic ignored; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsCustomTopicIgnored
        {
            get { return this.isCustomTopicIgnored; }
            set { this.SetProperty(ref this.isCustomTopicIgnored, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is task ignored.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is task ignored; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsTaskIgnored
        {
            get { return this.isTaskIgnored; }
            set { this.SetProperty(ref this.isTaskIgnored, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is complete task ignored.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is complete task ignored; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsCompleteTaskIgnored
        {
            get { return this.isCompleteTaskIgnored; }
            set { this.SetProperty(ref this.isCompleteTaskIgnored, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is incomplete task ignored.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is incomplete task ignored; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsIncompleteTaskIgnored
        {
            get { return this.isIncompleteTaskIgnored; }
            set { this.SetProperty(ref this.isIncompleteTaskIgnored, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is schedule ignored.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is schedule ignored; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsScheduleIgnored
        {
            get { return this.isScheduleIgnored; }
            set { this.SetProperty(ref this.isScheduleIgnored, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is calendarless schedule ignored.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is calendarless schedule ignored; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool IsCalendarlessScheduleIgnored
        {
            get { return this.isCalendarlessScheduleIgnored; }
            set { this.SetProperty(ref this.isCalendarlessScheduleIgnored, value); }
        }

        /// <summary>
        /// Gets or sets the ignored calendar keys.
        /// </summary>
        /// <value>
        /// The ignored calendar keys.
        /// </value>
        [DataMember]
        public IList<int> IgnoredCalendarKeys
        {
            get { return this.ignoredCalendarKeys; }
            set { this.SetProperty(ref this.ignoredCalendarKeys, value); }
        }

        #endregion

        #region normalize

        /// <summary>
        /// Normalize.
        /// </summary>
        public override void Normalize()
        {
            base.Normalize();

            // Empty or whitespace-only paths become null. Other paths lose surrounding whitespace,
            // so "  ding.wav " becomes "ding.wav".
            if (String.IsNullOrWhiteSpace(this.CustomSoundPath))
            {
                this.CustomSoundPath = null;
            }
            else
            {
                this.CustomSoundPath = this.CustomSoundPath.Trim();
            }

            if (this.RemindTimings != null)
            {
                // Entries are normalized before Distinct, so duplicates are judged on normalized
                // values. Null entries are skipped here and stay in the list.
                foreach (var rt in this.RemindTimings)
                {
                    if (rt != null)
                    {
                        rt.Normalize();
                    }
                }

                // Distinct uses RemindTiming's default equality, and repeated nulls collapse to
                // one. The result is a new array.
                this.RemindTimings = this.RemindTimings.Distinct().ToArray();
            }
            else
            {
                // After Normalize neither list is null. After Import, a null source list stays
                // null.
                this.RemindTimings = EmptyArray<RemindTiming>.Value;
            }

            if (this.IgnoredCalendarKeys != null)
            {
                // Duplicate keys are dropped, so { 3, 3, 7 } becomes { 3, 7 }.
                this.IgnoredCalendarKeys = this.IgnoredCalendarKeys.Distinct().ToArray();
            }
            else
            {
                this.IgnoredCalendarKeys = EmptyArray<int>.Value;
            }
        }

        #endregion

        #region operation

        /// <summary>
        /// Import.
        /// </summary>
        /// <param name="objectToImport">The object whose properties to be imported.</param>
        public void Import(RemindConfig objectToImport)
        {
            if (objectToImport == null)
            {
                throw new ArgumentNullException("objectToImport");
            }

            base.Import(objectToImport);

            this.IsInUse = objectToImport.IsInUse;
            this.DoNotRemindWhenFullScreen = objectToImport.DoNotRemindWhenFullScreen;

            this.IsSoundInUse = objectToImport.IsSoundInUse;
            this.SoundType = objectToImport.SoundType;
            // Strings are immutable, so sharing the reference is enough.
            this.CustomSoundPath = objectToImport.CustomSoundPath;

            if (objectToImport.RemindTimings != null)
            {
                // The array is sized to the source count. Each slot receives a new RemindTiming
                // object built from the source entry, never the source object itself.
                var arrRemindTimings = new RemindTiming[objectToImport.RemindTimings.Count];
                for (var index = 0; index <arrRemindTimings.Length; index++)
                {
                    arrRemindTimings[index] = new RemindTiming(objectToImport.RemindTimings[index]);
                }
                this.RemindTimings = arrRemindTimings;
            }
            else
            {
                // Null is copied as null, not replaced by an empty list. Normalize is what turns
                // null into an empty list.
                this.RemindTimings = null;
            }

            this.IsTopicIgnored = objectToImport.IsTopicIgnored;
            this.IsBirthdayTopicIgnored = objectToImport.IsBirthdayTopicIgnored;
            this.IsLongServiceTopicIgnored = objectToImport.IsLongServiceTopicIgnored;
            this.IsBusinessTripTopicIgnored = objectToImport.IsBusinessTripTopicIgnored;
            this.IsLeaveTopicIgnored = objectToImport.IsLeaveTopicIgnored;
            this.IsResourceTopicIgnored = objectToImport.IsResourceTopicIgnored;
            this.IsCustomTopicIgnored = objectToImport.IsCustomTopicIgnored;

            this.IsTaskIgnored = objectToImport.IsTaskIgnored;
            this.IsCompleteTaskIgnored = objectToImport.IsCompleteTaskIgnored;
            this.IsIncompleteTaskIgnored = objectToImport.IsIncompleteTaskIgnored;

            this.IsScheduleIgnored = objectToImport.IsScheduleIgnored;
            this.IsCalendarlessScheduleIgnored = objectToImport.IsCalendarlessScheduleIgnored;
            if (objectToImport.IgnoredCalendarKeys != null)
            {
                // ToArray takes a snapshot, so later changes to the source list do not show here.
                this.IgnoredCalendarKeys = objectToImport.IgnoredCalendarKeys.ToArray();
            }
            else
            {
                this.IgnoredCalendarKeys = null;
            }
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
            // Uses only IsInUse, DoNotRemindWhenFullScreen and the timing count. Equals requires
            // all three to match, so equal configs hash alike. Example: in use, not suppressed,
            // with three timings, gives 1 ^ 0 ^ 3 = 2.
            return Convert.ToInt32(this.IsInUse)
                ^ Convert.ToInt32(this.DoNotRemindWhenFullScreen)
                ^ ((this.RemindTimings == null) ? 0 : this.RemindTimings.Count);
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
            // Any argument that is not a RemindConfig becomes null and compares unequal.
            return this.Equals(obj as RemindConfig);
        }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to this instance.
        /// </summary>
        /// <param name="other">The object to compare with this instance.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="object"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(RemindConfig other)
        {
            if (other == null)
            {
                return false;
            }
            else if (!base.Equals(other))
            {
                return false;
            }
            else if (this.IsInUse != other.IsInUse
                || this.DoNotRemindWhenFullScreen != other.DoNotRemindWhenFullScreen
                || this.IsSoundInUse != other.IsSoundInUse
                || this.SoundType != other.SoundType
                || this.CustomSoundPath != other.CustomSoundPath
                || this.IsTopicIgnored != other.IsTopicIgnored
                || this.IsBirthdayTopicIgnored != other.IsBirthdayTopicIgnored
                || this.IsLongServiceTopicIgnored != other.IsLongServiceTopicIgnored
                || this.IsBusinessTripTopicIgnored != other.IsBusinessTripTopicIgnored
                || this.IsLeaveTopicIgnored != other.IsLeaveTopicIgnored
                || this.IsResourceTopicIgnored != other.IsResourceTopicIgnored
                || this.IsCustomTopicIgnored != other.IsCustomTopicIgnored
                || this.IsTaskIgnored != other.IsTaskIgnored
                || this.IsCompleteTaskIgnored != other.IsCompleteTaskIgnored
                || this.IsIncompleteTaskIgnored != other.IsIncompleteTaskIgnored
                || this.IsScheduleIgnored != other.IsScheduleIgnored
                || this.IsCalendarlessScheduleIgnored != other.IsCalendarlessScheduleIgnored
                || !DataContractBase.Equals(this.IgnoredCalendarKeys, other.IgnoredCalendarKeys))
            {
                // A differing flag, sound type, sound path or ignored-keys list makes the configs
                // unequal. String != compares the paths ordinally and case-sensitively.
                return false;
            }
            else if (Object.ReferenceEquals(this.RemindTimings, other.RemindTimings))
            {
                // Covers the same list object and the case where both lists are null.
                return true;
            }
            else if (this.RemindTimings == null)
            {
                // Only one side can be null at this point.
                return false;
            }
            else if (other.RemindTimings == null)
            {
                return false;
            }
            else if (this.RemindTimings.Count != other.RemindTimings.Count)
            {
                return false;
            }
            else
            {
                // Entries are compared in order, so the same timings in a different order are
                // unequal.
                for (var index = 0; index < this.RemindTimings.Count; index++)
                {
                    if (!DataContractBase.Equals(this.RemindTimings[index], other.RemindTimings[index]))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        #endregion

        #region static operation

        /// <summary>
        /// Initializes static members of the <see cref="RemindConfig"/> class.
        /// </summary>
        static RemindConfig()
        {
            CustomSoundPathConstraint = new DataConstraint();
            CustomSoundPathConstraint.Nullable = true;
            // The length limit is in characters. Nullable is set, so a null path is permitted.
            CustomSoundPathConstraint.MaximumLength = 1000;
        }

        /// <summary>
        /// Validates the specified is sound in use.
        /// </summary>
        /// <param name="isSoundInUse">if set to <c>true</c> [is sound in use].</param>
        /// <param name="soundType">Type of the sound.</param>
        /// <param name="customSoundPath">The custom sound path.</param>
        /// <exception cref="System.ArgumentException">
        /// </exception>
        public static void ValidateCustomSoundPath(bool isSoundInUse, RemindSoundType soundType, string customSoundPath)
        {
            // The length check applies even when sound is off or the type is not Custom.
            CustomSoundPathConstraint.Validate(Resources.N_CustomSoundPath, customSoundPath);

            // A path is required only when sound is on and the type is Custom. Empty or
            // whitespace-only counts as missing, matching Normalize, which turns such paths into
            // null.
            if (isSoundInUse
                && soundType == RemindSoundType.Custom
                && String.IsNullOrWhiteSpace(customSoundPath))
            {
                throw new ArgumentException(
                    String.Format(
                    Resources.S_TheNameIsRequired, Resources.N_CustomSoundPath));
            }
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        public void ValidateCustomSoundPath()
        {
            ValidateCustomSoundPath(this.IsSoundInUse, this.SoundType, this.CustomSoundPath);
        }

        /// <summary>
        /// Validates the specified remind timings.
        /// </summary>
        /// <param name="remindTimings">The remind timings.</param>
        /// <exception cref="System.ArgumentException">
        /// </exception>
        public static void ValidateRemindTimings(IList<RemindTiming> remindTimings)
        {
            // A null list throws ArgumentException, not ArgumentNullException. An empty list
            // passes.
            if (remindTimings == null)
            {
                throw new ArgumentException(
                    String.Format(
                    Resources.S_TheNameCanNotBeNull, Resources.N_RemindTimingCollection));
            }

            foreach (var rt in remindTimings)
            {
                if (rt == null)
                {
                    throw new ArgumentException(
                        String.Format(
                        Resources.S_TheNameCanNotBeNull, Resources.N_RemindTiming));
                }

                // Every entry is validated before any duplicate check, so GetTimeInMinute only
                // runs on entries that passed validation.
                rt.Validate();
            }

            // Pairs are compared by time in minutes, so entries in different units clash when they
            // come to the same minute count. With a count of 0 or 1 the loop does not run.
            for (var index = 0; index < remindTimings.Count - 1; index++)
            {
                for (var index2 = index + 1; index2 < remindTimings.Count; index2++)
                {
                    if (remindTimings[index].GetTimeInMinute() == remindTimings[index2].GetTimeInMinute())
                    {
                        throw new ArgumentException(Resources.S_DuplicatedRemindTimingsExist);
                    }
                }
            }
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        public void ValidateRemindTimings()
        {
            ValidateRemindTimings(this.RemindTimings);
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        public override void Validate()
        {
            // Base validation runs first, so its failure is reported before any reminder failure.
            base.Validate();

            // Timings are checked before the sound path, so a timing error is the one reported
            // when both fail.
            this.ValidateRemindTimings();
            this.ValidateCustomSoundPath();
        }

        #endregion
    }
}
