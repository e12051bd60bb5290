/*
 * Grants one user, by key, Read or Write authority on a calendar as an entry of
 * Calendar.SharedUsers, in the same way as the group entry. Equality needs a matching key and
 * authority, so Distinct in Calendar.Normalize drops only exact repeats.
 */
using System;
using System.Runtime.Serialization;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.DataContracts
{
	[DataContract]
	public class CalendarSharedUser : DataContractBase, IEquatable<CalendarSharedUser>
	{
		private int userKey;
		private CalendarAuthority authority;

		public CalendarSharedUser()
		{
		}

		public CalendarSharedUser(bool createDefault)
			: base(createDefault)
		{
		}

		/// <summary>
		/// Throws ArgumentNullException on null through Import, so a null entry in a source list
		/// stops Calendar.Import.
		/// </summary>
		public CalendarSharedUser(CalendarSharedUser objectToImport)
		{
			Import(objectToImport);
		}

		public override void ResetToDefaults()
		{
			base.ResetToDefaults();

			UserKey = -1;
			Authority = CalendarAuthority.Read;
		}

		[DataMember]
		public int UserKey
		{
			get
			{
				return userKey;
			}

			set
			{
				SetProperty(ref userKey, value);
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

		public void Import(CalendarSharedUser objectToImport)
		{
			if (objectToImport == null)
			{
				throw new ArgumentNullException("objectToImport");
			}

			base.Import(objectToImport);

			UserKey = objectToImport.UserKey;
			Authority = objectToImport.Authority;
		}

		public override int GetHashCode()
		{
			// The hash is the user key XOR the authority's integer value, which fits Equals
			// because Equals compares the same two fields.
			return UserKey ^ (int)Authority;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as CalendarSharedUser);
		}

		public bool Equals(CalendarSharedUser other)
		{
			if (other == null)
			{
				return false;
			}

			return base.Equals(other) && UserKey == other.UserKey && Authority == other.Authority;
		}
	}
}
