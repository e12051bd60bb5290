/*
 * Extends Topic with a list of PeriodOffset values that goes with the topic through serialization,
 * copying, normalization and validation. Each override calls the Topic version first and then
 * handles the list, so the Topic rules are applied before the list is touched.
 */
namespace Weldefen.Coolendar2Api.DataContracts
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.Serialization;
	using Weldefen.CoolendarCommonApi.DataContracts;
	using Weldefen.Coolendar2Api.DataContracts.Data;



	[DataContract]
	public class RealTopic : Topic, IEquatable<RealTopic>
	{
		[DataMember]
		public IList<PeriodOffset> ExpandedPeriods
		{
			get
			{
				return this.expandedPeriods;
			}

			set
			{
				this.SetProperty( ref this.expandedPeriods, value );
			}
		}



		private IList<PeriodOffset> expandedPeriods;



		public RealTopic()
		{
		}

		public RealTopic( bool createDefault )
			: base( createDefault )
		{
		}

		public RealTopic( RealTopic objectToImport )
		{
			this.Import( objectToImport );
		}

		public override void ResetToDefaults()
		{
			base.ResetToDefaults();

			// Resets to an empty list rather than null, so ValidateExpandedPeriods passes on a
			// reset object.
			this.ExpandedPeriods = EmptyArray<PeriodOffset>.Value;
		}

		public override void Normalize()
		{
			base.Normalize();

			if ( this.ExpandedPeriods != null )
			{
				// Removes duplicates using PeriodOffset equality and stores the result as a
				// fixed-size array, so later Add calls on this list throw NotSupportedException; a
				// null list becomes an empty one.
				this.ExpandedPeriods = this.ExpandedPeriods.Distinct().ToArray();
			}
			else
			{
				this.ExpandedPeriods = EmptyArray<PeriodOffset>.Value;
			}
		}

		public void Import( RealTopic objectToImport )
		{
			if ( objectToImport == null )
			{
				throw new ArgumentNullException( "objectToImport" );
			}

			base.Import( objectToImport );

			// Copies each entry through PeriodOffset's copy constructor, so the two topics do not
			// hold the same PeriodOffset objects; a null source list stays null.
			if ( objectToImport.ExpandedPeriods != null )
			{
				PeriodOffset[] expandedPeriods = new PeriodOffset[objectToImport.ExpandedPeriods.Count];
				for ( int i = 0; i < expandedPeriods.Length; ++i )
				{
					expandedPeriods[i] = new PeriodOffset( objectToImport.ExpandedPeriods[i] );
				}
				this.ExpandedPeriods = expandedPeriods;
			}
			else
			{
				this.ExpandedPeriods = null;
			}
		}

		public override int GetHashCode()
		{
			// Mixes the base hash with the list count, or with -1 for a null list; for example,
			// three periods give base ^ 3.
			return base.GetHashCode() ^ ( this.ExpandedPeriods != null ? this.ExpandedPeriods.Count : -1 );
		}

		public override bool Equals( object obj )
		{
			return this.Equals( obj as RealTopic );
		}

		public bool Equals( RealTopic other )
		{
			if ( (object)other == null )
			{
				return false;
			}

			return base.Equals( other )
				&& Equals( this.ExpandedPeriods, other.ExpandedPeriods );
		}

		public static void ValidateExpandedPeriods( IList<PeriodOffset> expandedPeriods )
		{
			if ( expandedPeriods == null )
			{
				throw new ArgumentException( string.Format( Properties.Resources.S_TheNameCanNotBeNull, "ExpandedPeriods" ) );
			}
		}

		public void ValidateExpandedPeriods()
		{
			ValidateExpandedPeriods( this.ExpandedPeriods );
		}

		public override void Validate()
		{
			base.Validate();

			this.ValidateExpandedPeriods();
		}
	}
}
