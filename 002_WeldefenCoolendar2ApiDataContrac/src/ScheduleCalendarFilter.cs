/*
 * Filters by two lists of integer keys, one of keys to include and one of keys to exclude, on top
 * of the base Filter. Normalize reduces the lists toward null in a fixed order. Import copies both
 * lists into new arrays, and equality compares the two lists after the base check.
 */
namespace Weldefen.Coolendar2Api.DataContracts
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.Serialization;
	using Weldefen.CoolendarCommonApi.DataContracts;
	

	[DataContract]
	public class ScheduleCalendarFilter : Filter, IEquatable<ScheduleCalendarFilter>
	{
		[DataMember]
		public IList<int> IncludedKeys
		{
			get
			{
				return this.includedKeys;
			}

			set
			{
				this.SetProperty( ref this.includedKeys, value );
			}
		}

		[DataMember]
		public IList<int> ExcludedKeys
		{
			get
			{
				return this.excludedKeys;
			}

			set
			{
				this.SetProperty( ref this.excludedKeys, value );
			}
		}

		private IList<int> includedKeys;
		private IList<int> excludedKeys;



		public ScheduleCalendarFilter()
		{
		}

		public ScheduleCalendarFilter( bool createDefault )
			: base( createDefault )
		{
		}

		public ScheduleCalendarFilter( ScheduleCalendarFilter objectToImport )
		{
			this.Import( objectToImport );
		}

		public override void ResetToDefaults()
		{
			base.ResetToDefaults();

			this.IncludedKeys = null;
			this.ExcludedKeys = null;
		}

		public override void Normalize()
		{
			base.Normalize();

			if ( this.IncludedKeys != null )
			{
				this.IncludedKeys = this.IncludedKeys.Distinct().ToArray();
			}

			if ( this.ExcludedKeys != null )
			{
				// Turns an empty excluded list into null; this runs before the check below, so an
				// empty excluded list does not cause IncludedKeys to be cleared.
				if ( this.ExcludedKeys.Any() )
				{
					this.ExcludedKeys = this.ExcludedKeys.Distinct().ToArray();
				}
				else
				{
					this.ExcludedKeys = null;
				}
			}

			// Drops an empty included list only when exclusions exist; for example, Included []
			// with Excluded [5, 5] ends as Included null and Excluded [5], while Included [] with
			// Excluded [] ends as Included [] and Excluded null.
			if ( this.IncludedKeys != null && !this.IncludedKeys.Any() && this.ExcludedKeys != null )
			{
				this.IncludedKeys = null;
			}
		}

		public void Import( ScheduleCalendarFilter objectToImport )
		{
			if ( objectToImport == null )
			{
				throw new ArgumentNullException( "objectToImport" );
			}

			base.Import( objectToImport );

			if ( objectToImport.IncludedKeys != null )
			{
				this.IncludedKeys = objectToImport.IncludedKeys.ToArray();
			}
			else
			{
				this.IncludedKeys = null;
			}

			if ( objectToImport.ExcludedKeys != null )
			{
				this.ExcludedKeys = objectToImport.ExcludedKeys.ToArray();
			}
			else
			{
				this.ExcludedKeys = null;
			}
		}

		public override int GetHashCode()
		{
			// Uses only the two counts, with a null list counting as 0; for example, 2 included
			// and 3 excluded keys hash to 2 ^ 3 = 1.
			return ( this.IncludedKeys == null ? 0 : this.IncludedKeys.Count ) ^ ( this.ExcludedKeys == null ? 0 : this.ExcludedKeys.Count );
		}

		public override bool Equals( object obj )
		{
			return this.Equals( obj as ScheduleCalendarFilter );
		}

		public bool Equals( ScheduleCalendarFilter other )
		{
			if ( (object)other == null )
			{
				return false;
			}

			return base.Equals( other )
				&& DataContractBase.Equals( this.IncludedKeys, other.IncludedKeys )
				&& DataContractBase.Equals( this.ExcludedKeys, other.ExcludedKeys );
		}
	}
}
