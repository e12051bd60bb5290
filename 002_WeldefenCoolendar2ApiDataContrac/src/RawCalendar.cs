/*
 * Holds a calendar's stored fields: its key, owner, name, description, default importance, default
 * colour and creation time. Validation limits live in two static DataConstraint objects built once
 * in the static constructor, and Validate applies them to Name and Description.
 * GetActualIsImportant and GetActualColor merge these defaults with a user's CalendarUserSetting,
 * whose non-null values win.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Media;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.CoolendarCommonApi.DataContracts;
using CoolendarDataProperties = Weldefen.Coolendar2Api.DataContracts.Properties.Resources;

namespace Weldefen.Coolendar2Api.DataContracts
{
	[DataContract]
	public class RawCalendar : DataContractBase, IEquatable<RawCalendar>
	{
		public static readonly Color DefaultDefaultColor = Color.FromArgb(255, 97, 155, 239);

		private int key;
		private int ownerKey;
		private string name;
		private string description;
		private bool defaultIsImportant;
		private Color defaultColor;
		private DateTimeOffset createDate;

		public RawCalendar()
		{
		}

		public RawCalendar(bool createDefault)
			: base(createDefault)
		{
		}

		public RawCalendar(RawCalendar objectToImport)
		{
			Import(objectToImport);
		}

		/// <summary>
		/// CreateDate takes the current time when reset. Equals compares CreateDate, so two default
		/// calendars made at different moments are not equal.
		/// </summary>
		public override void ResetToDefaults()
		{
			base.ResetToDefaults();

			Key = -1;
			OwnerKey = -1;
			Name = "Unnamed calendar";
			Description = null;
			DefaultIsImportant = false;
			DefaultColor = DefaultDefaultColor;
			CreateDate = DateTimeOffset.Now;
		}

		[DataMember]
		public int Key
		{
			get
			{
				return key;
			}

			set
			{
				SetProperty(ref key, value);
			}
		}

		[DataMember]
		public int OwnerKey
		{
			get
			{
				return ownerKey;
			}

			set
			{
				SetProperty(ref ownerKey, value);
			}
		}

		[DataMember]
		public string Name
		{
			get
			{
				return name;
			}

			set
			{
				SetProperty(ref name, value);
			}
		}

		[DataMember]
		public string Description
		{
			get
			{
				return description;
			}

			set
			{
				SetProperty(ref description, value);
			}
		}

		[DataMember]
		public bool DefaultIsImportant
		{
			get
			{
				return defaultIsImportant;
			}

			set
			{
				SetProperty(ref defaultIsImportant, value);
			}
		}

		[DataMember]
		public Color DefaultColor
		{
			get
			{
				return defaultColor;
			}

			set
			{
				SetProperty(ref defaultColor, value);
			}
		}

		[DataMember]
		public DateTimeOffset CreateDate
		{
			get
			{
				return createDate;
			}

			set
			{
				SetProperty(ref createDate, value);
			}
		}

		/// <summary>
		/// DateTimeOffset.LocalDateTime converts to the time zone of the machine running the code,
		/// so the value differs between machines in different time zones for the same stored
		/// CreateDate.
		/// </summary>
		public DateTime LocalCreateDate
		{
			get
			{
				return CreateDate.LocalDateTime;
			}
		}

		public override void Normalize()
		{
			base.Normalize();

			// Blank or whitespace-only text becomes null, so "   " and "" both end as null. After
			// Normalize, a blank Name reaches ValidateName as null, and NameConstraint is set up
			// as non-nullable.
			if (string.IsNullOrWhiteSpace(Name))
			{
				Name = null;
			}

			if (string.IsNullOrWhiteSpace(Description))
			{
				Description = null;
			}
		}

		public void Import(RawCalendar objectToImport)
		{
			if (objectToImport == null)
			{
				throw new ArgumentNullException("objectToImport");
			}

			base.Import(objectToImport);

			Key = objectToImport.Key;
			OwnerKey = objectToImport.OwnerKey;
			Name = objectToImport.Name;
			Description = objectToImport.Description;
			DefaultIsImportant = objectToImport.DefaultIsImportant;
			DefaultColor = objectToImport.DefaultColor;
			CreateDate = objectToImport.CreateDate;
		}

		public override int GetHashCode()
		{
			// The hash is the Key alone, and Calendar.GetHashCode builds on this value.
			return Key;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as RawCalendar);
		}

		public bool Equals(RawCalendar other)
		{
			if (other == null)
			{
				return false;
			}

			return base.Equals(other) && Key == other.Key && OwnerKey == other.OwnerKey && Name == other.Name && Description == other.Description && DefaultIsImportant == other.DefaultIsImportant && DefaultColor == other.DefaultColor && CreateDate == other.CreateDate;
		}

		private static DataConstraint NameConstraint { get; set; }
		private static DataConstraint DescriptionConstraint { get; set; }

		static RawCalendar()
		{
			// Both constraints are built once per type, before first use, and are shared by every
			// instance and by the static Validate methods.
			NameConstraint =
				new DataConstraint
				{
					Nullable = false,
					MaximumLength = 100,
				};
			DescriptionConstraint =
				new DataConstraint
				{
					MaximumLength = 1000,
				};
		}

		public static void ValidateName(string name)
		{
			NameConstraint.Validate(CoolendarDataProperties.N_CalendarName, name);
		}

		public void ValidateName()
		{
			ValidateName(Name);
		}

		public static void ValidateDescription(string description)
		{
			DescriptionConstraint.Validate(CoolendarDataProperties.N_CalendarDescription, description);
		}

		public void ValidateDescription()
		{
			ValidateDescription(Description);
		}

		public override void Validate()
		{
			base.Validate();

			ValidateName();
			ValidateDescription();
		}

		public bool GetActualIsImportant(CalendarUserSetting calendarUserSetting = null)
		{
			// A null setting or a null override falls back to the calendar value. With
			// DefaultIsImportant false, a setting holding true gives true, and a setting holding
			// null gives false.
			return (calendarUserSetting == null || calendarUserSetting.IsImportant == null) ? DefaultIsImportant : calendarUserSetting.IsImportant.Value;
		}

		public Color GetActualColor(CalendarUserSetting calendarUserSetting = null)
		{
			// Colour uses the same fallback: only a setting with a non-null Color replaces
			// DefaultColor.
			return (calendarUserSetting == null || calendarUserSetting.Color == null) ? DefaultColor : calendarUserSetting.Color.Value;
		}
	}
}
