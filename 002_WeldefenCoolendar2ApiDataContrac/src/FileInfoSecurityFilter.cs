using System;
using System.Collections.Generic;
using System.Linq;
using Weldefen.CoolendarCommonApi.DataContracts;
using System.Runtime.Serialization;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
	/// <summary>
	/// Represents the security filter for the file entries
	/// </summary>
	[DataContract]
	public class FileInfoSecurityFilter : SecurityFilter, IEquatable<FileInfoSecurityFilter>
	{
		private IList<int> calendarKeys;
		private IList<int> groupKeys;
		private int? userKey;

		/// <summary>
		/// Initializes a new instance of the FileInfoSecurityFilter class
		/// </summary>
		public FileInfoSecurityFilter()
			: base()
		{ }

		/// <summary>
		/// Initializes a new instance of the FileInfoSecurityFilter class
		/// </summary>
		/// <param name="createDefault">though this value is ignored, it is needed because there are other constructors that accepts parameter in this type</param>
		public FileInfoSecurityFilter(bool createDefault)
			: base(createDefault)
		{ }

		/// <summary>
		/// Initializes a new instance of the FileInfoSecurityFilter class by making a shallow copy of the specified parameter
		/// </summary>
		/// <param name="objectToImport">The object to import</param>
		/// <exception cref="ArgumentNullException">if objectToImport is null</exception>
		public FileInfoSecurityFilter(FileInfoSecurityFilter objectToImport)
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
			CalendarKeys = null;
			GroupKeys = null;
			UserKey = null;
		}

		/// <summary>
		/// Gets or sets the calendar key
		/// </summary>
		[DataMember]
		public IList<int> CalendarKeys
		{
			get { return calendarKeys; }
			set { SetProperty(ref calendarKeys, value); }
		}

		/// <summary>
		/// Gets or sets the group key
		/// </summary>
		[DataMember]
		public IList<int> GroupKeys
		{
			get { return groupKeys; }
			set { SetProperty(ref groupKeys, value); }
		}

		/// <summary>
		/// Gets or sets the user key
		/// </summary>
		[DataMember]
		public int? UserKey
		{
			get { return userKey; }
			set { SetProperty(ref userKey, value); }
		}

		/// <summary>
		/// Applies a normalization logic (such as set a small value to zero)
		/// </summary>
		/// <exception cref="NotSupportedException">if this object is read-only</exception>
		/// <remarks>this method does not call ValidationRules property's Normalize()</remarks>
		public override void Normalize()
		{
			// UserKey is not touched by Normalize.
			base.Normalize();

			if (CalendarKeys != null)
			{
				// An empty list is never kept: it is replaced by the inherited
				// NoDataReturnedButNotEmptyKeyArray, while null is left as null, so the two states
				// stay distinct. A non-empty list loses its duplicates and becomes an array.
				if (CalendarKeys.Any())
					CalendarKeys = CalendarKeys.Distinct().ToArray();
				else
					CalendarKeys = NoDataReturnedButNotEmptyKeyArray;
			}
			if (GroupKeys != null)
			{
				// GroupKeys gets the same handling as CalendarKeys.
				if (GroupKeys.Any())
					GroupKeys = GroupKeys.Distinct().ToArray();
				else
					GroupKeys = NoDataReturnedButNotEmptyKeyArray;
			}
		}

		/// <summary>
		/// Imports the content from the specified parameter by shallow copy
		/// </summary>
		/// <param name="objectToImport">The object to import</param>
		/// <exception cref="ArgumentNullException">if objectToImport is null</exception>
		/// <remarks>this method calls the base class implementation and then copy this type's own members</remarks>
		public void Import(FileInfoSecurityFilter objectToImport)
		{
			if (objectToImport == null)
				throw new ArgumentNullException("objectToImport");

			base.Import(objectToImport);

			// The lists are copied into new arrays, so later edits to the source's lists don't
			// reach this filter.
			if (objectToImport.CalendarKeys != null)
				CalendarKeys = objectToImport.CalendarKeys.ToArray();
			else
				CalendarKeys = null;
			if (objectToImport.GroupKeys != null)
				GroupKeys = objectToImport.GroupKeys.ToArray();
			else
				GroupKeys = null;
			UserKey = objectToImport.UserKey;
		}

		/// <summary>
		/// Returns the hash code of this object
		/// </summary>
		/// <returns>the hash code of this object</returns>
		public override int GetHashCode()
		{
			// Unlike FileInfoFilter, null counts as 0 here, so a null list and an empty one hash
			// alike. Only counts enter: CalendarKeys {1, 2} and GroupKeys {5, 6} give 2 ^ 2 = 0,
			// and UserKey 7 then yields 7.
			return (CalendarKeys == null ? 0 : CalendarKeys.Count()) ^
			(GroupKeys == null ? 0 : GroupKeys.Count()) ^
			(UserKey == null ? 0 : (int)UserKey);
		}

		/// <summary>
		/// Determines whether the given object is equal to this object
		/// </summary>
		/// <param name="obj">The object to compare to this object</param>
		/// <returns>true if the content of the passed object is same to this object</returns>
		public override bool Equals(object obj)
		{
			return Equals(obj as FileInfoSecurityFilter);
		}

		/// <summary>
		/// Determines whether the given object is equal to this object
		/// </summary>
		/// <param name="other">The object to compare to this object</param>
		/// <returns>true if the content of the passed object is same to this object</returns>
		public bool Equals(FileInfoSecurityFilter other)
		{
			if (other == null)
				return false;

			// The list members compare by content through DataContractBase.Equals: two nulls are
			// equal, a null never equals a list, and otherwise the elements must match in order.
			return base.Equals(other) &&
				Equals(CalendarKeys, other.CalendarKeys) &&
				Equals(GroupKeys, other.GroupKeys) &&
				UserKey == other.UserKey;
		}
	}
}
