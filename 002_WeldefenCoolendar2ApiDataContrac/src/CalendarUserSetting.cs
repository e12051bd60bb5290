/*
 * Stores one user's overrides for a calendar, found by CalendarKey: whether it is important, its
 * colour, and whether it is in use. A null IsImportant or Color means no override.
 * RawCalendar.GetActualIsImportant and GetActualColor then fall back to the calendar's own
 * defaults.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Media;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.DataContracts
{
	[DataContract]
	public class CalendarUserSetting : DataContractBase, IEquatable<CalendarUserSetting>
	{
		public static readonly bool? DefaultIsImportant = null; // calendar default.
		public static readonly Color? DefaultColor = null; // calendar default.
		/// <summary>
		/// IsInUse is not nullable, so it has no calendar default and starts true.
		/// </summary>
		public const bool DefaultIsInUse = true;

		private int calendarKey;
		private bool? isImportant;
		private Color? color;
		private bool isInUse;

		public CalendarUserSetting()
		{
		}

		public CalendarUserSetting(bool createDefault)
			: base(createDefault)
		{
		}

		public CalendarUserSetting(CalendarUserSetting objectToImport)
		{
			Import(objectToImport);
		}

		/// <summary>
		/// Resetting clears both overrides to null, so a fresh setting leaves GetActualIsImportant
		/// and GetActualColor returning the calendar defaults.
		/// </summary>
		public override void ResetToDefaults()
		{
			base.ResetToDefaults();

			CalendarKey = -1;
			IsImportant = DefaultIsImportant;
			Color = DefaultColor;
			IsInUse = DefaultIsInUse;
		}

		[DataMember]
		public int CalendarKey
		{
			get
			{
				return calendarKey;
			}

			set
			{
				SetProperty(ref calendarKey, value);
			}
		}

		[DataMember]
		public bool? IsImportant
		{
			get
			{
				return isImportant;
			}

			set
			{
				SetProperty(ref isImportant, value);
			}
		}

		[DataMember]
		public Color? Color
		{
			get
			{
				return color;
			}

			set
			{
				SetProperty(ref color, value);
			}
		}

		[DataMember]
		public bool IsInUse
		{
			get
			{
				return isInUse;
			}

			set
			{
				SetProperty(ref isInUse, value);
			}
		}

		public void Import(CalendarUserSetting objectToImport)
		{
			if (objectToImport == null)
			{
				throw new ArgumentNullException("objectToImport");
			}

			base.Import(objectToImport);

			CalendarKey = objectToImport.CalendarKey;
			IsImportant = objectToImport.IsImportant;
			Color = objectToImport.Color;
			IsInUse = objectToImport.IsInUse;
		}

		public override int GetHashCode()
		{
			// Hashing by CalendarKey alone fits Equals, which also compares the key. Settings for
			// one calendar that differ only in colour share a hash.
			return CalendarKey;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as CalendarUserSetting);
		}

		public bool Equals(CalendarUserSetting other)
		{
			if (other == null)
			{
				return false;
			}

			return base.Equals(other) && CalendarKey == other.CalendarKey && IsImportant == other.IsImportant && Color == other.Color && IsInUse == other.IsInUse;
		}
	}
}
