/*
 * Describes a scheduled item: its type, its user keys, a start and end moment with offset, text,
 * flags and an optional Repeat rule, and turns it into concrete periods inside a requested window.
 * The Local properties convert the stored moments through PeriodOffset.GetLocalDateTime, and
 * ExpandRepeat, ExpandRepeatExceptions and ToRepeatString work on those local values. Normalize
 * puts the fields into the shapes the Validate checks require, such as midnight dates for all-day
 * topics and anniversary and holiday flags only on all-day topics. Import copies the key list and
 * the Repeat, and equality compares every serialized field after the base check.
 */
namespace Weldefen.Coolendar2Api.DataContracts
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.Serialization;
	using Weldefen.CoolendarCommonApi.DataContracts;
	using Weldefen.Coolendar2Api.DataContracts.Data;



	/// <summary>
	/// KnownType lets the DataContractSerializer read a RealTopic wherever a Topic is declared.
	/// </summary>
	[KnownType(typeof(RealTopic))]
	[DataContract]
	public class Topic : DataContractBase, IEquatable<Topic>, ISchedulable
	{
		[DataMember]
		public TopicType Type
		{
			get
			{
				return this.type;
			}

			set
			{
				this.SetProperty( ref this.type, value );
			}
		}

		[DataMember]
		public IList<int> UserKeys
		{
			get
			{
				return this.userKeys;
			}

			set
			{
				this.SetProperty( ref this.userKeys, value );
			}
		}

		[DataMember]
		public DateTimeOffset StartDate
		{
			get
			{
				return this.startDate;
			}

			set
			{
				this.SetProperty( ref this.startDate, value );
			}
		}
        
		public DateTime LocalStartDate
		{
			get
			{
				return PeriodOffset.GetLocalDateTime( this.IsAllDay, this.StartDate ).Value;
			}
		}

		[DataMember]
		public DateTimeOffset EndDate
		{
			get
			{
				return this.endDate;
			}

			set
			{
				this.SetProperty( ref this.endDate, value );
			}
		}

		public DateTime LocalEndDate
		{
			get
			{
				return PeriodOffset.GetLocalDateTime( this.IsAllDay, this.EndDate ).Value;
			}
		}

		[DataMember]
		public string Name
		{
			get
			{
				return this.name;
			}

			set
			{
				this.SetProperty( ref this.name, value );
			}
		}

		[DataMember]
		public string Description
		{
			get
			{
				return this.description;
			}

			set
			{
				this.SetProperty( ref this.description, value );
			}
		}

		[DataMember]
		public bool IsAllDay
		{
			get
			{
				return this.isAllDay;
			}

			set
			{
				this.SetProperty( ref this.isAllDay, value );
			}
		}

		[DataMember]
		public bool IsAnniversary
		{
			get
			{
				return this.isAnniversary;
			}

			set
			{
				this.SetProperty( ref this.isAnniversary, value );
			}
		}

		[DataMember]
		public bool IsHoliday
		{
			get
			{
				return this.isHoliday;
			}

			set
			{
				this.SetProperty( ref this.isHoliday, value );
			}
		}

		[DataMember]
		public bool IsImportant
		{
			get
			{
				return this.isImportant;
			}

			set
			{
				this.SetProperty( ref this.isImportant, value );
			}
		}

		[DataMember]
		public Repeat Repeat
		{
			get
			{
				return this.repeat;
			}

			set
			{
				this.SetProperty( ref this.repeat, value );
			}
		}

		public DateTime? LocalRepeatEndDate
		{
			get
			{
				if(this.Repeat == null)
				{
					return null;
				}
				return PeriodOffset.GetLocalDateTime( this.IsAllDay, this.Repeat.EndDate );
			}
		}

		[DataMember]
		public DateTimeOffset? CreateDate
		{
			get
			{
				return this.createDate;
			}

			set
			{
				this.SetProperty( ref this.createDate, value );
			}
		}

		/// <summary>
		/// Always passes false for the all-day flag, so the creation stamp is converted the same
		/// way whatever IsAllDay holds; a null CreateDate is passed straight in.
		/// </summary>
		public DateTime? LocalCreateDate
		{
			get
			{
				return PeriodOffset.GetLocalDateTime( false, this.CreateDate );
			}
		}


		/// <summary>
		/// Returns the occurrences that fall in the local window from startDate to endDate,
		/// choosing one of three paths by Type and Repeat.
		/// </summary>
		public IList<Period> ExpandRepeat( DateTime startDate, DateTime endDate )
		{
			// LongService topics ignore Repeat and recur yearly on the month and day of
			// LocalStartDate. The loop walks whole days from startDate.Date up to endDate and adds
			// a one-day all-day period on each match, skipping a first day that lies before a
			// startDate with a time part. For example, a start on March 5 with a window covering
			// two years gives two periods, and a February 29 start matches only in leap years.
			if ( this.Type == TopicType.LongService )
			{
				List<Period> result = new List<Period>();

				for ( DateTime dateTime = startDate.Date; dateTime < endDate; dateTime = dateTime.AddDays( 1 ) )
				{
					if ( dateTime.Month == LocalStartDate.Month )
					{
						if ( dateTime.Day == LocalStartDate.Day && dateTime >= startDate )
						{
							result.Add( new Period( true ) { StartDate = dateTime, EndDate = dateTime.AddDays( 1 ) } );
						}
					}
				}

				return result;
			}
			else
			{
				if ( this.Repeat != null )
				{
					// Repeat.Expand receives the local start, end and repeat end together with the
					// window and works out the occurrences.
					return this.Repeat.Expand( this.LocalStartDate, this.LocalEndDate, this.LocalRepeatEndDate, startDate, endDate );
				}
				else if (
					this.LocalStartDate >= startDate && this.LocalStartDate < endDate ||
					this.LocalEndDate > startDate && this.LocalEndDate <= endDate ||
					this.LocalStartDate < startDate && this.LocalEndDate > endDate )
				{
					// Reached when the single occurrence overlaps the window: it starts in it,
					// ends in it, or spans all of it. For example, a topic from 10:00 to 12:00 and
					// a window from 11:00 to 13:00 match the second test, because 12:00 is after
					// 11:00 and not after 13:00.
					return new[] { new Period() { StartDate = this.LocalStartDate, EndDate = this.LocalEndDate } };
				}
				else
				{
					// A topic that ends exactly at startDate, or starts exactly at endDate, is not
					// returned.
					return EmptyArray<Period>.Value;
				}
			}
		}

		/// <summary>
		/// Returns an empty list when there is no Repeat; otherwise Repeat.ExpandExceptions works
		/// from the local start and end.
		/// </summary>
		public IList<KeyValuePair<int, Period>> ExpandRepeatExceptions()
		{
			if ( this.Repeat == null )
			{
				return EmptyArray<KeyValuePair<int, Period>>.Value;
			}
			else
			{
				return this.Repeat.ExpandExceptions( this.LocalStartDate, this.LocalEndDate );
			}
		}

		public string ToRepeatString()
		{
			if ( this.Repeat == null )
			{
				return null;
			}

			return this.Repeat.ToString( this.IsAllDay, this.LocalStartDate );
		}

		public override void Normalize()
		{
			base.Normalize();

			if ( this.UserKeys == null )
			{
				this.UserKeys = EmptyArray<int>.Value;
			}
			else
			{
				// Removes duplicate keys and stores the result as an array, so later Add calls on
				// UserKeys throw NotSupportedException; a null list becomes an empty one, so
				// ValidateUserKeys passes.
				this.UserKeys = this.UserKeys.Distinct().ToArray();
			}

			// All-day topics keep only the date part of each moment and keep its offset, so 15:30
			// at +09:00 becomes 00:00 at +09:00, which is the shape ValidatePeriod requires.
			if ( this.IsAllDay )
			{
				this.StartDate = new DateTimeOffset( this.StartDate.Date, this.StartDate.Offset );
				this.EndDate = new DateTimeOffset( this.EndDate.Date, this.EndDate.Offset );
			}

			// Stores blank or whitespace-only text as null.
			if ( string.IsNullOrWhiteSpace( this.Name ) )
			{
				this.Name = null;
			}

			if ( string.IsNullOrWhiteSpace( this.Description ) )
			{
				this.Description = null;
			}

			if ( this.Repeat != null )
			{
				// The Repeat normalizes itself first; for all-day topics its end date is then cut
				// to midnight, as ValidateRepeatEndDate requires.
				this.Repeat.Normalize();

				if ( this.IsAllDay && this.Repeat.EndDate != null )
				{
					this.Repeat.EndDate = new DateTimeOffset( this.Repeat.EndDate.Value.Date, this.Repeat.EndDate.Value.Offset );
				}
			}

			// IsAnniversary is settled first so the holiday line reads the corrected value, and
			// together the two lines make the flags pass ValidateIsAnniversary and
			// ValidateIsHoliday. For example, a timed topic with both flags set ends with both
			// false.
			this.IsAnniversary = this.IsAllDay && this.IsAnniversary;
			this.IsHoliday = this.IsAllDay && this.IsAnniversary && this.IsHoliday;
		}

		public void Import( Topic objectToImport )
		{
			if ( objectToImport == null )
			{
				throw new ArgumentNullException( "objectToImport" );
			}

			base.Import( objectToImport );

			this.Type = objectToImport.Type;

			// Copies UserKeys and Repeat into new objects so the two topics do not share them; the
			// other fields are values or strings.
			this.UserKeys = objectToImport.UserKeys == null ? null : objectToImport.UserKeys.ToArray();

			this.StartDate = objectToImport.StartDate;
			this.EndDate = objectToImport.EndDate;
			this.Name = objectToImport.Name;
			this.Description = objectToImport.Description;
			this.IsAllDay = objectToImport.IsAllDay;
			this.IsAnniversary = objectToImport.IsAnniversary;
			this.IsHoliday = objectToImport.IsHoliday;
			this.IsImportant = objectToImport.IsImportant;

			if ( objectToImport.Repeat != null )
			{
				this.Repeat = new Repeat( objectToImport.Repeat );
			}
			else
			{
				this.Repeat = null;
			}

			this.CreateDate = objectToImport.CreateDate;
		}

		public override int GetHashCode()
		{
			// Hashes only Type, StartDate and EndDate, which Equals also compares, so equal topics
			// hash alike. DateTimeOffset compares and hashes by UTC instant, so the same moment at
			// different offsets counts as equal.
			return ( int )this.Type ^ this.StartDate.GetHashCode() ^ this.EndDate.GetHashCode();
		}

		public override bool Equals( object obj )
		{
			return this.Equals( obj as Topic );
		}

		public bool Equals( Topic other )
		{
			if ( (object)other == null )
			{
				return false;
			}

			if ( !base.Equals( other ) )
			{
				return false;
			}

			return this.Type == other.Type
				&& Equals( this.UserKeys, other.UserKeys )
				&& this.StartDate == other.StartDate
				&& this.EndDate == other.EndDate
				&& this.Name == other.Name
				&& this.Description == other.Description
				&& this.IsAllDay == other.IsAllDay
				&& this.IsAnniversary == other.IsAnniversary
				&& this.IsHoliday == other.IsHoliday
				&& this.IsImportant == other.IsImportant
				&& Equals( this.Repeat, other.Repeat ) == true
				&& this.CreateDate == other.CreateDate;
		}

		/// <summary>
		/// After the PeriodOffset check, an all-day period must sit at midnight in its own offset;
		/// 00:00 at +09:00 passes, while 00:30 throws.
		/// </summary>
		public static void ValidatePeriod( bool isAllDay, DateTimeOffset startDate, DateTimeOffset endDate )
		{
			PeriodOffset.ValidatePeriod( startDate, endDate );

			if ( isAllDay )
			{
				if ( startDate != new DateTimeOffset( startDate.Date, startDate.Offset ) )
				{
					throw new ArgumentException( string.Format( Properties.Resources.S_TheNameCanNotHaveTimeValue, Properties.Resources.N_AllDayTopicStartDate ) );
				}

				if ( endDate != new DateTimeOffset( endDate.Date, endDate.Offset ) )
				{
					throw new ArgumentException( string.Format( Properties.Resources.S_TheNameCanNotHaveTimeValue, Properties.Resources.N_AllDayTopicEndDate ) );
				}
			}
		}

		public void ValidatePeriod()
		{
			ValidatePeriod( this.IsAllDay, this.StartDate, this.EndDate );
		}

		public static void ValidateUserKeys( IList<int> userKeys )
		{
			if ( userKeys == null )
			{
				throw new ArgumentNullException( string.Format( Properties.Resources.S_TheNameCanNotBeNull, "UserKeys" ) );
			}
		}

		public void ValidateUserKeys()
		{
			ValidateUserKeys( this.UserKeys );
		}

		public static void ValidateIsAnniversary( bool isAllDay, bool isAnniversary )
		{
			if ( isAnniversary && !isAllDay )
			{
				throw new ArgumentException( Properties.Resources.S_AnniversaryMustBeAllDaySchedule );
			}
		}

		public void ValidateIsAnniversary()
		{
			ValidateIsAnniversary( this.IsAllDay, this.IsAnniversary );
		}

		public static void ValidateIsHoliday( bool isAllDay, bool isAnniversary, bool isHoliday )
		{
			if ( isHoliday )
			{
				if (!isAllDay || !isAnniversary)
				{
					throw new ArgumentException(Properties.Resources.S_HolidayMustBeAllDayScheduleNAnniversarySchedule);
				}
			}
		}

		public void ValidateIsHoliday()
		{
			ValidateIsHoliday( this.IsAllDay, this.IsAnniversary, this.IsHoliday );
		}

		/// <summary>
		/// The repeat end may equal the topic end but may not come before it, and a null repeat end
		/// passes this check; for all-day topics a given repeat end must also fall at midnight.
		/// </summary>
		public static void ValidateRepeatEndDate( bool isAllDay, DateTimeOffset startDate, DateTimeOffset endDate, DateTimeOffset? repeatEndDate )
		{
			PeriodOffset.ValidatePeriod( startDate, endDate );

			if ( repeatEndDate != null && endDate > repeatEndDate.Value )
			{
				throw new ArgumentException( Properties.Resources.S_RepeatEndDateMustBeGreaterThanOrEqualToTopicEndDate );
			}

			if ( isAllDay && repeatEndDate != null )
			{
				if ( repeatEndDate.Value != new DateTimeOffset( repeatEndDate.Value.Date, repeatEndDate.Value.Offset ) )
				{
					throw new ArgumentException( string.Format( Properties.Resources.S_TheNameCanNotHaveTimeValue, Properties.Resources.N_AllDayTopicRepeatEndDate ) );
				}
			}
		}

		/// <summary>
		/// A null Repeat is allowed; otherwise the Repeat validates itself before its end date is
		/// checked against the topic period.
		/// </summary>
		public static void ValidateRepeat( bool isAllDay, DateTimeOffset startDate, DateTimeOffset endDate, Repeat repeat )
		{
			if ( repeat == null )
			{
				return;
			}

			repeat.Validate();

			ValidateRepeatEndDate( isAllDay, startDate, endDate, repeat.EndDate );
		}

		public void ValidateRepeat()
		{
			ValidateRepeat( this.IsAllDay, this.StartDate, this.EndDate, this.Repeat );
		}

		/// <summary>
		/// Runs the checks in a fixed order, and any check that throws stops the rest.
		/// </summary>
		public override void Validate()
		{
			base.Validate();

			this.ValidatePeriod();
			this.ValidateUserKeys();
			this.ValidateIsAnniversary();
			this.ValidateIsHoliday();
			this.ValidateRepeat();
		}



		private TopicType type;
		private IList<int> userKeys;
		private DateTimeOffset startDate;
		private DateTimeOffset endDate;
		private string name;
		private string description;
		private bool isAllDay;
		private bool isAnniversary;
		private bool isHoliday;
		private bool isImportant;
		private Repeat repeat;
		private DateTimeOffset? createDate;



		public Topic() { }

		public Topic( bool createDefault ) : base( createDefault ) { }

		public Topic( Topic objectToImport )
		{
			this.Import(objectToImport);
		}

		public override void ResetToDefaults()
		{
			base.ResetToDefaults();

			this.Type = TopicType.Birthday;
			this.UserKeys = EmptyArray<int>.Value;
			// Defaults to a timed topic that starts at the current moment and ends one day later,
			// so the reset object has no midnight requirement and passes the anniversary and
			// holiday checks.
			this.StartDate = DateTimeOffset.Now;
			this.EndDate = this.StartDate.AddDays( 1 );
			this.Name = null;
			this.Description = null;
			this.IsAllDay = false;
			this.IsAnniversary = false;
			this.IsHoliday = false;
			this.IsImportant = false;
			this.Repeat = null;
			this.CreateDate = null;
		}
	}
}
