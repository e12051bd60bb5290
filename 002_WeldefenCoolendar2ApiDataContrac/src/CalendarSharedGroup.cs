/*
 * Grants one group, by its key, Read or Write authority on a calendar, as an entry of
 * Calendar.SharedGroups. Two entries are equal only when both key and authority match, and
 * Calendar.Normalize relies on that when it removes duplicates.
 */
using System;
using System.Runtime.Serialization;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.DataContracts
{
	[DataContract]
	public class CalendarSharedGroup : DataContractBase, IEquatable<CalendarSharedGroup>
	{
		private int groupKey;
		private CalendarAuthority authority;

		public CalendarSharedGroup()
		{
		}

		public CalendarSharedGroup(bool createDefault)
			: base(createDefault)
		{
		}

		/// <summary>
		/// Copies the key and authority through Import, which throws ArgumentNullException when
		/// given null.
		/// </summary>
		public CalendarSharedGroup(CalendarSharedGroup objectToImport)
		{
			Import(objectToImport);
		}

		public override void ResetToDefaults()
		{
			base.ResetToDefaults();

			GroupKey = -1;
			Authority = CalendarAuthority.Read;
		}

		[DataMember]
		public int GroupKey
		{
			get
			{
				return groupKey;
			}

			set
			{
				SetProperty(ref groupKey, value);
			}
		}

		[DataMember]
		public CalendarAuthority Authority
		{
			get
			{
				return authority;
			}

			set
			{
				SetProperty(ref authority, value);
			}
		}

		public void Import(CalendarSharedGroup objectToImport)
		{
			if (objectToImport == null)
			{
				throw new ArgumentNullException("objectToImport");
			}

			base.Import(objectToImport);

			GroupKey = objectToImport.GroupKey;
			Authority = objectToImport.Authority;
		}

		public override int GetHashCode()
		{
			// XORs the key with the enum's integer value, so equal entries always hash alike,
			// while entries for different groups may still collide.
			return GroupKey ^ (int)Authority;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as CalendarSharedGroup);
		}

		public bool Equals(CalendarSharedGroup other)
		{
			if (other == null)
			{
				return false;
			}

			return base.Equals(other) && GroupKey == other.GroupKey && Authority == other.Authority;
		}
	}
}
