/*
 * Narrows a security check to a set of group keys and an optional user key. It follows the usual
 * reset, normalize, copy and equality steps of the data contracts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.DataContracts
{
	[DataContract]
	public class CalendarSecurityFilter : SecurityFilter, IEquatable<CalendarSecurityFilter>
	{
		private IList<int> groupKeys;
		private int? userKey;

		public CalendarSecurityFilter()
		{
		}

		public CalendarSecurityFilter(bool createDefault)
			: base(createDefault)
		{
		}

		public CalendarSecurityFilter(CalendarSecurityFilter objectToImport)
		{
			Import(objectToImport);
		}

		public override void ResetToDefaults()
		{
			base.ResetToDefaults();

			GroupKeys = null;
			UserKey = null;
		}

		[DataMember]
		public IList<int> GroupKeys
		{
			get
			{
				return groupKeys;
			}

			set
			{
				SetProperty(ref groupKeys, value);
			}
		}

		[DataMember]
		public int? UserKey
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

		public override void Normalize()
		{
			base.Normalize();

			// Null stays null, and a non-empty list loses its duplicates. An empty list becomes
			// the shared one-element array holding int.MinValue, so after Normalize GroupKeys is
			// never an empty list.
			if (GroupKeys != null)
			{
				if (GroupKeys.Any())
				{
					GroupKeys = GroupKeys.Distinct().ToArray();
				}
				else
				{
					GroupKeys = NoDataReturnedButNotEmptyKeyArray;
				}
			}
		}

		public void Import(CalendarSecurityFilter objectToImport)
		{
			if (objectToImport == null)
			{
				throw new ArgumentNullException("objectToImport");
			}

			base.Import(objectToImport);

			if (objectToImport.GroupKeys != null)
			{
				// ToArray copies the keys, so the two filters do not share a list.
				GroupKeys = objectToImport.GroupKeys.ToArray();
			}
			else
			{
				GroupKeys = null;
			}

			UserKey = objectToImport.UserKey;
		}

		public override int GetHashCode()
		{
			// XORs the key count with the user key, using 0 for null. Three group keys and UserKey
			// 5 give 3 ^ 5 = 6.
			return (GroupKeys != null ? GroupKeys.Count : 0) ^ (UserKey != null ? UserKey.Value : 0);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as CalendarSecurityFilter);
		}

		public bool Equals(CalendarSecurityFilter other)
		{
			if (other == null)
			{
				return false;
			}

			return base.Equals(other) && DataContractBase.Equals(GroupKeys, other.GroupKeys) && UserKey == other.UserKey;
		}
	}
}
