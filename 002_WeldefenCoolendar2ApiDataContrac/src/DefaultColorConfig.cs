using System;
using System.Runtime.Serialization;
using System.Windows.Media;

using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>
    /// Defines the server configuration.
    /// </summary>
    [DataContract]
    public class DefaultColorConfig : ServerUserConfig, IEquatable<DefaultColorConfig>
    {
        /// <summary>
        /// User define config name.
        /// </summary>
        [Constant]
        public const string ServerUserConfigName = "Coolendar DefaultColorConfig";

        /// <summary>
        /// Default topic color.
        /// </summary>
        [Constant]
        public static readonly Color? DefaultTopicColor = null;
        /// <summary>
        /// Default birthday topic color.
        /// </summary>
        [Constant]
        public static readonly Color? DefaultBirthdayTopicColor = null;
        /// <summary>
        /// Default long service topic color.
        /// </summary>
        [Constant]
        public static readonly Color? DefaultLongServiceTopicColor = null;
        /// <summary>
        /// Default business trip color.
        /// </summary>
        [Constant]
        public static readonly Color? DefaultBusinessTripTopicColor = null;
        /// <summary>
        /// Default leave topic color.
        /// </summary>
        [Constant]
        public static readonly Color? DefaultLeaveTopicColor = null;
        /// <summary>
        /// Default resource topic color.
        /// </summary>
        [Constant]
        public static readonly Color? DefaultResourceTopicColor = null;
        /// <summary>
        /// Default custom topic color.
        /// </summary>
        [Constant]
        public static readonly Color? DefaultCustomTopicColor = null;
        /// <summary>
        /// Default task color.
        /// </summary>
        [Constant]
        public static readonly Color? DefaultTaskColor = null;
        /// <summary>
        /// Default schedule color.
        /// </summary>
        [Constant]
        public static readonly Color? DefaultScheduleColor = null;

        #region instance fields

        /// <summary>
        /// One nullable colour per kind of entry. The nine slots are reset, imported, hashed and
        /// compared as one set. A new slot must be added to all four places, or copies and equality
        /// will miss it.
        /// </summary>
        private Color? topicColor;

        private Color? birthdayTopicColor;
        private Color? longServiceTopicColor;
        private Color? businessTripTopicColor;
        private Color? leaveTopicColor;
        private Color? resourceTopicColor;
        private Color? customTopicColor;

        private Color? taskColor;

        private Color? scheduleColor;

        #endregion

        #region construction and destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultColorConfig"/> class.
        /// </summary>
        public DefaultColorConfig()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultColorConfig"/> class.
        /// </summary>
        /// <param name="createDefault">
        /// Indicates whether create default data automatically.
        /// </param>
        public DefaultColorConfig(bool createDefault)
            : base(createDefault)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultColorConfig"/> class.
        /// </summary>
        /// <param name="objectToImport">
        /// The object to import.
        /// </param>
        public DefaultColorConfig(DefaultColorConfig objectToImport)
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
            // Base members are reset first, then the nine colour slots.
            base.ResetToDefaults();

            // Every default is null, so after a reset each slot holds no value rather than a
            // colour.
            this.TopicColor = DefaultTopicColor;
            this.BirthdayTopicColor = DefaultBirthdayTopicColor;
            this.LongServiceTopicColor = DefaultLongServiceTopicColor;
            this.BusinessTripTopicColor = DefaultBusinessTripTopicColor;
            this.LeaveTopicColor = DefaultLeaveTopicColor;
            this.ResourceTopicColor = DefaultResourceTopicColor;
            this.CustomTopicColor = DefaultCustomTopicColor;
            this.TaskColor = DefaultTaskColor;
            this.ScheduleColor = DefaultScheduleColor;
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
        /// Gets or sets the color of topic.
        /// </summary>
        [DataMember]
        public Color? TopicColor
        {
            get { return this.topicColor; }
            set { this.SetProperty(ref this.topicColor, value); }
        }

        /// <summary>
        /// Gets or sets the color of birthday topic.
        /// </summary>
        [DataMember]
        public Color? BirthdayTopicColor
        {
            get { return this.birthdayTopicColor; }
            set { this.SetProperty(ref this.birthdayTopicColor, value); }
        }

        /// <summary>
        /// Gets or sets the color of long service topic.
        /// </summary>
        [DataMember]
        public Color? LongServiceTopicColor
        {
            get { return this.longServiceTopicColor; }
            set { this.SetProperty(ref this.longServiceTopicColor, value); }
        }

        /// <summary>
        /// Gets or sets the color of business trip topic.
        /// </summary>
        [DataMember]
        public Color? BusinessTripTopicColor
        {
            get { return this.businessTripTopicColor; }
            set { this.SetProperty(ref this.businessTripTopicColor, value); }
        }

        /// <summary>
        /// Gets or sets the color of leave topic.
        /// </summary>
        [DataMember]
        public Color? LeaveTopicColor
        {
            get { return this.leaveTopicColor; }
            set { this.SetProperty(ref this.leaveTopicColor, value); }
        }

        /// <summary>
        /// Gets or sets the color of resource topic.
        /// </summary>
        [DataMember]
        public Color? ResourceTopicColor
        {
            get { return this.resourceTopicColor; }
            set { this.SetProperty(ref this.resourceTopicColor, value); }
        }

        /// <summary>
        /// Gets or sets the color of custom topic.
        /// </summary>
        [DataMember]
        public Color? CustomTopicColor
        {
            get { return this.customTopicColor; }
            set { this.SetProperty(ref this.customTopicColor, value); }
        }

        /// <summary>
        /// Gets or sets the color of task.
        /// </summary>
        [DataMember]
        public Color? TaskColor
        {
            get { return this.taskColor; }
            set { this.SetProperty(ref this.taskColor, value); }
        }

        /// <summary>
        /// Gets or sets the color of schedule.
        /// </summary>
        [DataMember]
        public Color? ScheduleColor
        {
            get { return this.scheduleColor; }
            set { this.SetProperty(ref this.scheduleColor, value); }
        }

        #endregion

        #region operation

        /// <summary>
        /// Import.
        /// </summary>
        /// <param name="objectToImport">
        /// The object whose properties to be imported.
        /// </param>
        public void Import(DefaultColorConfig objectToImport)
        {
            if (objectToImport == null)
            {
                throw new ArgumentNullException("objectToImport");
            }

            base.Import(objectToImport);

            // Color? is a value type, so each assignment copies the colour. Later changes to the
            // source cannot reach this instance.
            this.TopicColor = objectToImport.TopicColor;
            this.BirthdayTopicColor = objectToImport.BirthdayTopicColor;
            this.LongServiceTopicColor = objectToImport.LongServiceTopicColor;
            this.BusinessTripTopicColor = objectToImport.BusinessTripTopicColor;
            this.LeaveTopicColor = objectToImport.LeaveTopicColor;
            this.ResourceTopicColor = objectToImport.ResourceTopicColor;
            this.CustomTopicColor = objectToImport.CustomTopicColor;
            this.TaskColor = objectToImport.TaskColor;
            this.ScheduleColor = objectToImport.ScheduleColor;
        }

        #endregion

        #region IValidatableObject implementation.

        /// <summary>
        /// An empty slot maps to 0, so it leaves the combined XOR unchanged. A set slot contributes
        /// Color's own hash code.
        /// </summary>
        private int ToIntForGetHashCode(System.Windows.Media.Color? value)
        {
            if (value.HasValue)
            {
                return value.Value.GetHashCode();
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A 32-bit signed integer hash code.
        /// </returns>
        public override int GetHashCode()
        {
            // XOR of all nine slots. Every slot is also compared in Equals, so equal configs
            // always hash alike. With every slot null, as after a reset, the result is 0. Base
            // members are left out, and that still holds because Equals only adds conditions.
            return ToIntForGetHashCode(this.TopicColor)
                ^ ToIntForGetHashCode(this.BirthdayTopicColor)
                ^ ToIntForGetHashCode(this.LongServiceTopicColor)
                ^ ToIntForGetHashCode(this.BusinessTripTopicColor)
                ^ ToIntForGetHashCode(this.LeaveTopicColor)
                ^ ToIntForGetHashCode(this.ResourceTopicColor)
                ^ ToIntForGetHashCode(this.CustomTopicColor)
                ^ ToIntForGetHashCode(this.TaskColor)
                ^ ToIntForGetHashCode(this.ScheduleColor);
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
            // Any argument that is not a DefaultColorConfig becomes null and compares unequal.
            return this.Equals(obj as DefaultColorConfig);
        }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to this instance.
        /// </summary>
        /// <param name="other">The object to compare with this instance.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="object"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(DefaultColorConfig other)
        {
            // Null is never equal. Otherwise the base members and all nine slots must match. The
            // lifted == on Color? treats two empty slots as equal and an empty slot as unequal to
            // any colour.
            if (other == null)
            {
                return false;
            }
            else if (base.Equals(other)
                && this.TopicColor == other.TopicColor
                && this.BirthdayTopicColor == other.BirthdayTopicColor
                && this.LongServiceTopicColor == other.LongServiceTopicColor
                && this.BusinessTripTopicColor == other.BusinessTripTopicColor
                && this.LeaveTopicColor == other.LeaveTopicColor
                && this.ResourceTopicColor == other.ResourceTopicColor
                && this.CustomTopicColor == other.CustomTopicColor
                && this.TaskColor == other.TaskColor
                && this.ScheduleColor == other.ScheduleColor)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
    }
}
