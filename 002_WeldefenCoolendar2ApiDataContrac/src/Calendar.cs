/*
 * Extends the basic calendar record with two lists, shared groups and shared users, each entry
 * pairing a key with a read or write authority. Normalize, Import, equality and Validate each run
 * the base class step first and then handle the two lists. Normalize turns a null list into an
 * empty one, while Import copies a null list as null. Validate throws on a null list, so it should
 * follow Normalize on imported data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.Coolendar2Api.DataContracts.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;
using CoolendarDataProperties = Weldefen.Coolendar2Api.DataContracts.Properties.Resources;

namespace Weldefen.Coolendar2Api.DataContracts
{
	[DataContract]
	public class Calendar : RawCalendar, IEquatable<Calendar>
	{
		private IList<CalendarSharedGroup> sharedGroups;
		private IList<CalendarSharedUser> sharedUsers;

		public Calendar()
		{
		}

		public Calendar(bool createDefault)
			: base(createDefault)
		{
		}

		/// <summary>
		/// Builds a deep copy: each shared entry is copied on its own instead of sharing the source
		/// lists.
		/// </summary>
		public Calendar(Calendar objectToImport)
		{
			Import(objectToImport);
		}

		public override void ResetToDefaults()
		{
			base.ResetToDefaults();

			SharedGroups = EmptyArray<CalendarSharedGroup>.Value;
			SharedUsers = EmptyArray<CalendarSharedUser>.Value;
		}

		[DataMember]
		public IList<CalendarSharedGroup> SharedGroups
		{
			get
			{
				return sharedGroups;
			}

			set
			{
				SetProperty(ref sharedGroups, value);
			}
		}

		[DataMember]
		public IList<CalendarSharedUser> SharedUsers
		{
			get
			{
				return sharedUsers;
			}

			set
			{
				SetProperty(ref sharedUsers, value);
			}
		}

		public override void Normalize()
		{
			base.Normalize();

			// Entries are normalized before Distinct runs, so duplicates are judged on normalized
			// values. Null entries are skipped here, and Distinct keeps at most one null, which
			// Validate later rejects.
			if (SharedGroups != null)
			{
				foreach (var sharedGroup in SharedGroups)
				{
					if (sharedGroup != null)
					{
						sharedGroup.Normalize();
					}
				}

				// Distinct compares key and authority, so one group listed with both Read and
				// Write keeps both entries. The result is an array, so the list is fixed-size
				// afterwards and Add or Remove on it throws.
				SharedGroups = SharedGroups.Distinct().ToArray();
			}
			else
			{
				SharedGroups = EmptyArray<CalendarSharedGroup>.Value;
			}

			if (SharedUsers != null)
			{
				foreach (var sharedUser in SharedUsers)
				{
					if (sharedUser != null)
					{
						sharedUser.Normalize();
					}
				}

				SharedUsers = SharedUsers.Distinct().ToArray();
			}
			else
			{
				SharedUsers = EmptyArray<CalendarSharedUser>.Value;
			}
		}

		public void Import(Calendar objectToImport)
		{
			if (objectToImport == null)
			{
				throw new ArgumentNullException("objectToImport");
			}

			base.Import(objectToImport);

			if (objectToImport.SharedGroups != null)
			{
				// Each entry goes through the copy constructor, so a null entry in the source list
				// throws ArgumentNullException.
				SharedGroups = new CalendarSharedGroup[objectToImport.SharedGroups.Count];
				for (var sharedGroupIndex = 0; sharedGroupIndex < SharedGroups.Count; sharedGroupIndex++)
				{
					SharedGroups[sharedGroupIndex] = new CalendarSharedGroup(objectToImport.SharedGroups[sharedGroupIndex]);
				}
			}
			else
			{
				SharedGroups = null;
			}

			if (objectToImport.SharedUsers != null)
			{
				SharedUsers = new CalendarSharedUser[objectToImport.SharedUsers.Count];
				for (var sharedUserIndex = 0; sharedUserIndex < SharedUsers.Count; sharedUserIndex++)
				{
					SharedUsers[sharedUserIndex] = new CalendarSharedUser(objectToImport.SharedUsers[sharedUserIndex]);
				}
			}
			else
			{
				SharedUsers = null;
			}
		}

		public override int GetHashCode()
		{
			// Uses -1 for a null list. For Key 5, two groups and null users the hash is 5 ^ 2 ^ -1
			// = -8.
			return base.GetHashCode() ^ (SharedGroups != null ? SharedGroups.Count : -1) ^ (SharedUsers != null ? SharedUsers.Count : -1);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as Calendar);
		}

		public bool Equals(Calendar other)
		{
			if (other == null)
			{
				return false;
			}

			return base.Equals(other) && DataContractBase.Equals(SharedGroups, other.SharedGroups) && DataContractBase.Equals(SharedUsers, other.SharedUsers);
		}

		/// <summary>
		/// Throws on a null list or a null entry, then validates the entries in order and stops at
		/// the first failure.
		/// </summary>
		public static void ValidateSharedGroups(IList<CalendarSharedGroup> sharedGroups)
		{
			if (sharedGroups == null)
			{
				throw new ArgumentNullException(string.Format(Resources.S_TheNameCanNotBeNull, "SharedGroups"));
			}

			foreach (var sharedGroup in sharedGroups)
			{
				if (sharedGroup == null)
				{
					throw new ArgumentNullException(string.Format(Resources.S_TheNameCanNotContainNull, "SharedGroups"));
				}

				sharedGroup.Validate();
			}
		}

		public void ValidateSharedGroups()
		{
			ValidateSharedGroups(SharedGroups);
		}

		public static void ValidateSharedUsers(IList<CalendarSharedUser> sharedUsers)
		{
			if (sharedUsers == null)
			{
				throw new ArgumentNullException(string.Format(Resources.S_TheNameCanNotBeNull, "SharedUsers"));
			}

			foreach (var sharedUser in sharedUsers)
			{
				if (sharedUser == null)
				{
					throw new ArgumentNullException(string.Format(Resources.S_TheNameCanNotContainNull, "SharedUsers"));
				}

				sharedUser.Validate();
			}
		}

		public void ValidateSharedUsers()
		{
			ValidateSharedUsers(SharedUsers);
		}

		public override void Validate()
		{
			base.Validate();

			ValidateSharedGroups();
			ValidateSharedUsers();
		}
	}
}
