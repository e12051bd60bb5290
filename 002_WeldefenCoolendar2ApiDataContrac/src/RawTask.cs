using System;
using System.Linq;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.CoolendarCommonApi.DataContracts;
using System.Runtime.Serialization;
using Weldefen.Coolendar2Api.DataContracts.Properties;
using System.Windows.Media;

namespace Weldefen.Coolendar2Api.DataContracts
{
	/// <summary>
	/// A task record with text, two flags, an optional colour and an optional due date kept as a
	/// date without a time of day.
	/// </summary>
	[DataContract]
	public class RawTask : DataContractBase, IEquatable<RawTask>
	{
		private int ownerKey;
		private int key;
		private string content;
		private bool isCompleted;
		private bool isImportant;
		private Color? color;

		/// <summary>
		/// defines the default color value for color property
		/// </summary>
		public static readonly Color? DefaultColor = null;

		/// <summary>
		/// DueDate holds the day after the one shown to the user. GetUserFriendlyDueDate and
		/// GetDueDate convert between the two.
		/// </summary>
		private DateTimeOffset? dueDate;
		private DateTimeOffset createDate;

		/// <summary>
		/// Initializes a new instance of the RawTask class
		/// </summary>
		public RawTask()
			: base()
		{ }

		/// <summary>
		/// Initializes a new instance of the RawTask class
		/// </summary>
		/// <param name="createDefault">though this value is ignored, it is needed because there are other constructors that accepts parameter in this type</param>
		public RawTask(bool createDefault)
			: base(createDefault)
		{ }

		/// <summary>
		/// Initializes a new instance of the RawTask class by making a shallow copy of the specified parameter
		/// </summary>
		/// <param name="objectToImport">The object to import</param>
		/// <exception cref="ArgumentNullException">if objectToImport is null</exception>
		public RawTask(RawTask objectToImport)
			: this()
		{
			Import(objectToImport);
		}

		/// <summary>
		/// Resets the content to the defaults.
		/// </summary>
		public override void ResetToDefaults()
		{
			base.ResetToDefaults();
			OwnerKey = -1;
			Key = -1;
			// Content resets to "Unknown". CreateDate gets the current local time, so two resets
			// at different moments are not Equal.
			Content = "Unknown";
			IsCompleted = false;
			IsImportant = false;
			Color = DefaultColor;
			DueDate = null;
			CreateDate = DateTimeOffset.Now;
		}

		[DataMember]
		public int OwnerKey
		{
			get { return ownerKey; }
			set { SetProperty(ref ownerKey, value); }
		}

		[DataMember]
		public int Key
		{
			get { return key; }
			set { SetProperty(ref key, value); }
		}

		[DataMember]
		public string Content
		{
			get { return content; }
			set { SetProperty(ref content, value); }
		}

		[DataMember]
		public bool IsCompleted
		{
			get { return isCompleted; }
			set { SetProperty(ref isCompleted, value); }
		}

		[DataMember]
		public bool IsImportant
		{
			get { return isImportant; }
			set { SetProperty(ref isImportant, value); }
		}

		/// <summary>
		/// Null is the default value, held in DefaultColor.
		/// </summary>
		[DataMember]
		public Color? Color
		{
			get { return color; }
			set { SetProperty(ref color, value); }
		}

		/// <summary>
		/// Gets or sets the due date
		/// </summary>
		[DataMember]
		public DateTimeOffset? DueDate
		{
			get { return dueDate; }
			set { SetProperty(ref dueDate, value); }
		}

		/// <summary>
		/// This is not a data member, so it is recomputed from DueDate and never serialized.
		/// </summary>
		public DateTime? LocalDueDate
		{
			get { return PeriodOffset.GetLocalDateTime(true, DueDate); }
		}

		[DataMember]
		public DateTimeOffset CreateDate
		{
			get { return createDate; }
			set { SetProperty(ref createDate, value); }
		}

		/// <summary>
		/// Converts CreateDate to the machine's time zone. It is not serialized.
		/// </summary>
		public DateTime LocalCreateDate
		{
			get { return CreateDate.LocalDateTime; }
		}

		/// <summary>
		/// Gets the user friendly due date from the DueDate property
		/// </summary>
		/// <param name="dueDate">The DueDate property</param>
		public static DateTimeOffset? GetUserFriendlyDueDate(DateTimeOffset? dueDate)
		{
			if (dueDate == null)
				return null;

			// Shifts one day back, so a stored due date at 00:00 on the 11th reads as the 10th.
			// Throws ArgumentOutOfRangeException within a day of DateTimeOffset.MinValue.
			DateTimeOffset value = ((DateTimeOffset)dueDate).AddDays(-1.0);
			return value;
		}

		/// <summary>
		/// Gets the user-friendly local due date from the local (in DateTime type) due date
		/// </summary>
		public static DateTime? GetLocalUserFriendlyDueDate(DateTime? localDueDate)
		{
			if (localDueDate == null)
				return null;

			// Applies the same one-day shift to local DateTime values, and Kind is kept.
			DateTime value = ((DateTime)localDueDate).AddDays(-1.0);
			return value;
		}

		/// <summary>
		/// Gets the original due date from the DueDate property value
		/// </summary>
		/// <param name="userFriendlyDueDate">The DueDate property</param>
		public static DateTimeOffset? GetDueDate(DateTimeOffset? userFriendlyDueDate)
		{
			if (userFriendlyDueDate == null)
				return null;

			// This is the inverse of GetUserFriendlyDueDate: the 10th entered by the user is
			// stored as the 11th. Throws within a day of DateTimeOffset.MaxValue.
			DateTimeOffset value = ((DateTimeOffset)userFriendlyDueDate).AddDays(1.0);
			return value;
		}

		/// <summary>
		/// Gets the local (in DateTime type) due date from the user-friendly local due date
		/// </summary>
		public static DateTime? GetLocalDueDate(DateTime? localUserFriendlyDueDate)
		{
			if (localUserFriendlyDueDate == null)
				return null;

			// This is the inverse of GetLocalUserFriendlyDueDate.
			DateTime value = ((DateTime)localUserFriendlyDueDate).AddDays(1.0);
			return value;
		}

		/// <summary>
		/// Applies a normalization logic (such as set a small value to zero)
		/// </summary>
		/// <exception cref="NotSupportedException">if this object is read-only</exception>
		/// <remarks>this method does not call ValidationRules property's Normalize()</remarks>
		public override void Normalize()
		{
			// After Normalize, DueDate is midnight in its own offset. For example, 14:30 +02:00
			// becomes 00:00 +02:00 on the same day without being converted to another offset, so
			// ValidateDueDate passes.
			base.Normalize();

			// Blank content becomes null, and Validate then checks it against a constraint
			// declared with Nullable = false.
			if (string.IsNullOrWhiteSpace(Content))
				Content = null;

			//Drops time value from DueDate
			if (DueDate != null)
				DueDate = new DateTimeOffset(DueDate.Value.Date, DueDate.Value.Offset);
		}

		/// <summary>
		/// Imports the content from the specified parameter by shallow copy
		/// </summary>
		/// <param name="objectToImport">The object to import</param>
		/// <exception cref="ArgumentNullException">if objectToImport is null</exception>
		/// <remarks>this method calls the base class implementation and then copy this type's own members</remarks>
		public void Import(RawTask objectToImport)
		{
			if (objectToImport == null)
				throw new ArgumentNullException("objectToImport");

			base.Import(objectToImport);

			OwnerKey = objectToImport.OwnerKey;
			Key = objectToImport.Key;
			Content = objectToImport.Content;
			IsCompleted = objectToImport.IsCompleted;
			IsImportant = objectToImport.IsImportant;
			Color = objectToImport.Color;
			DueDate = objectToImport.DueDate;
			CreateDate = objectToImport.CreateDate;
		}

		/// <summary>
		/// Returns the hash code of this object
		/// </summary>
		/// <returns>the hash code of this object</returns>
		public override int GetHashCode()
		{
			// Key alone forms the hash. Equals also compares Key, so equal tasks hash alike.
			return Key;
		}

		/// <summary>
		/// Determines whether the given object is equal to this object
		/// </summary>
		/// <param name="obj">The object to compare to this object</param>
		/// <returns>true if the content of the passed object is same to this object</returns>
		public override bool Equals(object obj)
		{
			return Equals(obj as RawTask);
		}

		/// <summary>
		/// Determines whether the given object is equal to this object
		/// </summary>
		/// <param name="other">The object to compare to this object</param>
		/// <returns>true if the content of the passed object is same to this object</returns>
		public bool Equals(RawTask other)
		{
			if (other == null)
				return false;

			// DueDate and CreateDate compare as instants, so 00:00 +02:00 equals 22:00 +00:00 on
			// the day before.
			return base.Equals(other) &&
				OwnerKey == other.OwnerKey &&
				Key == other.Key &&
				Content == other.Content &&
				IsCompleted == other.IsCompleted &&
				IsImportant == other.IsImportant &&
				Color == other.Color &&
				DueDate == other.DueDate &&
				CreateDate == other.CreateDate;
		}

		private static DataConstraint ContentConstraint { get; set; }
		static RawTask()
		{
			// Content is required and may have at most 100 characters.
			ContentConstraint = new DataConstraint
			{
				Nullable = false,
				MaximumLength = 100
			};
		}
		/// <summary>
		/// Validates the specified content
		/// </summary>
		/// <param name="content">The content to validate</param>
		/// <exception cref="ArgumentException">the specified content is not value one</exception>
		public static void ValidateContent(string content)
		{
			ContentConstraint.Validate(Resources.N_TaskContent, content);
		}

		/// <summary>
		/// Validates content
		/// </summary>
		/// <exception cref="ArgumentException">the content is not valid one</exception>
		public void ValidateContent()
		{
			ValidateContent(Content);
		}

		/// <summary>
		/// Validates the specified DueDate property
		/// </summary>
		/// <param name="DueDate">The due date to validate</param>
		/// <exception cref="ArgumentException">the specified DueDate property is not value one</exception>
		/// <remarks>Null value is valid one</remarks>
		public static void ValidateDueDate(DateTimeOffset? DueDate)
		{
			if (DueDate == null)
				return;

			// DateTimeOffset != compares instants, and the rebuilt value shares the offset, so any
			// time of day fails, even one millisecond past midnight.
			if (DueDate != new DateTimeOffset(DueDate.Value.Date, DueDate.Value.Offset))
				throw new ArgumentException(string.Format(Resources.S_TheNameCanNotHaveTimeValue, Resources.N_DueDate));
		}

		/// <summary>
		/// Validates the DueDate
		/// </summary>
		/// <exception cref="ArgumentException">the DueDate is not valid one</exception>
		/// <remarks>Null value is valid one</remarks>
		public void ValidateDueDate()
		{
			ValidateDueDate(DueDate);
		}

		/// <summary>
		/// Checks if this object has valid value.
		/// </summary>
		/// <exception cref="ArgumentException">this object has invalid value</exception>
		public override void Validate()
		{
			base.Validate();
			this.ValidateContent();
			this.ValidateDueDate();
		}
	}
}
