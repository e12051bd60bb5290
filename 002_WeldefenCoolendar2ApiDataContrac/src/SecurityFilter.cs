/*
 * Base of the security filters, with no fields of its own. The KnownType attributes let
 * DataContractSerializer read the five listed derived filters wherever a SecurityFilter is
 * declared.
 */
using System;
using System.Runtime.Serialization;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.DataContracts
{
	[DataContract]
	[KnownType(typeof(CalendarSecurityFilter))]
	[KnownType(typeof(FolderSecurityFilter))]
	[KnownType(typeof(ScheduleSecurityFilter))]
	[KnownType(typeof(FileInfoSecurityFilter))]
	[KnownType(typeof(TaskSecurityFilter))]
	public class SecurityFilter : DataContractBase, IEquatable<SecurityFilter>
	{
		/// <summary>
		/// CalendarSecurityFilter.Normalize uses this one-element int.MinValue array in place of an
		/// empty key list. Being static, one instance is shared by every filter that uses it.
		/// </summary>
		protected static readonly int[] NoDataReturnedButNotEmptyKeyArray = new[] { int.MinValue };

		public SecurityFilter()
		{
		}

		public SecurityFilter(bool createDefault)
			: base(createDefault)
		{
		}

		public SecurityFilter(SecurityFilter objectToImport)
		{
			Import(objectToImport);
		}

		public void Import(SecurityFilter objectToImport)
		{
			if (objectToImport == null)
			{
				throw new ArgumentNullException("objectToImport");
			}

			base.Import(objectToImport);
		}

		public override int GetHashCode()
		{
			// Every instance hashes to 0, so any two filters that Equals finds equal also hash
			// alike.
			return 0;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as SecurityFilter);
		}

		public bool Equals(SecurityFilter other)
		{
			if (other == null)
			{
				return false;
			}

			return base.Equals(other);
		}
	}
}
