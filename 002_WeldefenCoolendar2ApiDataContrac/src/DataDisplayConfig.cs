/*
 * A server-side user setting, stored under the fixed name in ServerUserConfigName, that holds two
 * ratios, day counts before and after a base date, and two optional move step counts. Normalize
 * pulls each value into its allowed range: it clamps the required ints and sets an out-of-range
 * optional count to null. Validate checks the same ranges through one static DataConstraint per
 * property, built in the static constructor. The Minimum and Maximum constants feed both paths, so
 * changing a bound changes normalizing and validating together.
 */
using System;
using System.CodeDom;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.Coolendar2Api.DataContracts.Properties;

using Weldefen.CoolendarCommonApi;
using Weldefen.CoolendarCommonApi.DataContracts;


namespace Weldefen.Coolendar2Api.DataContracts
{
	[DataContract]
	public class DataDisplayConfig : ServerUserConfig, IEquatable<DataDisplayConfig>
	{
		/// <summary>
		/// Required ints, each with a range that starts at 0.
		/// </summary>
		private int ratioBeforeBase, ratioAfterBase;

		private int dayCountBeforeBaseDate, dayCountAfterBaseDate;

		/// <summary>
		/// Null means no move step is set; a set value must lie in its own range, 1 to 5 weeks or 1
		/// to 7 days.
		/// </summary>
		private int? weekCountForMove, dayCountForMove;


		public const string ServerUserConfigName = "Coolendar DataDisplayConfig";


		public const int DefaultRatioBeforeBase = 0;

		public const int DefaultRatioAfterBase = 1;

		public const int MinimumRatioForBase = 0;

		/// <summary>
		/// With int.MaxValue as the top, ratios are bounded only from below: the upper clamp in
		/// Normalize can never fire for an int, and any non-negative int is in range.
		/// </summary>
		public const int MaximumRatioForBase = int.MaxValue;


		public const int DefaultDayCountBeforeBaseDate = 0;

		public const int DefaultDayCountAfterBaseDate = 6;

		public const int MinimumDayCountForBaseDate = 0;

		/// <summary>
		/// Day counts before and after the base date each run from 0 to 7; the default after-count
		/// of 6 lies inside that range.
		/// </summary>
		public const int MaximumDayCountForBaseDate = 7;


		/// <summary>
		/// Declared static readonly rather than const because a nullable int cannot be a constant;
		/// both move counts default to null.
		/// </summary>
		public static readonly int? DefaultWeekCountForMove = null;

		public const int MinimumWeekCountForMove = 1;

		public const int MaximumWeekCountForMove = 5;


		public static readonly int? DefaultDayCountForMove = null;

		public const int MinimumDayCountForMove = 1;

		public const int MaximumDayCountForMove = 7;


		public DataDisplayConfig()
			: base()
		{

		}

		public DataDisplayConfig(bool createDefault)
			: base(createDefault)
		{

		}

		/// <exception cref="ArgumentNullException" />
		public DataDisplayConfig(DataDisplayConfig objectToImport)
			: this()
		{
			Import(objectToImport);
		}

		/// <summary>
		/// Restores every property to its Default value after the base reset; each default lies
		/// within the ranges that Normalize and Validate use.
		/// </summary>
		public override void ResetToDefaults()
		{
			base.ResetToDefaults();


			RatioBeforeBase = DefaultRatioBeforeBase;

			RatioAfterBase = DefaultRatioAfterBase;


			DayCountBeforeBaseDate = DefaultDayCountBeforeBaseDate;

			DayCountAfterBaseDate = DefaultDayCountAfterBaseDate;


			WeekCountForMove = DefaultWeekCountForMove;

			DayCountForMove = DefaultDayCountForMove;
		}


		/// <summary>
		/// Fixed for the type rather than stored per instance, and not a data member.
		/// </summary>
		public override string ConfigName

		{
			get { return ServerUserConfigName; }
		}


		[DataMember]
		public int RatioBeforeBase

		{
			get { return ratioBeforeBase; }

			set { SetProperty(ref ratioBeforeBase, value); }
		}

		[DataMember]
		public int RatioAfterBase

		{
			get { return ratioAfterBase; }

			set { SetProperty(ref ratioAfterBase, value); }
		}


		[DataMember]
		public int DayCountBeforeBaseDate

		{
			get { return dayCountBeforeBaseDate; }

			set { SetProperty(ref dayCountBeforeBaseDate, value); }
		}

		[DataMember]
		public int DayCountAfterBaseDate

		{
			get { return dayCountAfterBaseDate; }

			set { SetProperty(ref dayCountAfterBaseDate, value); }
		}


		[DataMember]
		public int? WeekCountForMove

		{
			get { return weekCountForMove; }

			set { SetProperty(ref weekCountForMove, value); }
		}

		[DataMember]
		public int? DayCountForMove

		{
			get { return dayCountForMove; }

			set { SetProperty(ref dayCountForMove, value); }
		}


		public override void Normalize()
		{
			base.Normalize();


			// Clamps rather than rejects, so a ratio of -5 becomes 0.
			if (RatioBeforeBase < MinimumRatioForBase) { RatioBeforeBase = MinimumRatioForBase; }

			if (RatioBeforeBase > MaximumRatioForBase) { RatioBeforeBase = MaximumRatioForBase; }


			if (RatioAfterBase < MinimumRatioForBase) { RatioAfterBase = MinimumRatioForBase; }

			if (RatioAfterBase > MaximumRatioForBase) { RatioAfterBase = MaximumRatioForBase; }


			// For example, a DayCountBeforeBaseDate of -2 becomes 0 and a DayCountAfterBaseDate of
			// 10 becomes 7.
			if (DayCountBeforeBaseDate < MinimumDayCountForBaseDate) { DayCountBeforeBaseDate = MinimumDayCountForBaseDate; }
			
			if (DayCountBeforeBaseDate > MaximumDayCountForBaseDate) { DayCountBeforeBaseDate = MaximumDayCountForBaseDate; }


			if (DayCountAfterBaseDate < MinimumDayCountForBaseDate) { DayCountAfterBaseDate = MinimumDayCountForBaseDate; }

			if (DayCountAfterBaseDate > MaximumDayCountForBaseDate) { DayCountAfterBaseDate = MaximumDayCountForBaseDate; }


			// A lifted comparison with null is false on both sides, so null stays null. A value
			// out of range is dropped rather than clamped: 0 or 6 weeks becomes null, while 3 is
			// kept.
			if ((WeekCountForMove < MinimumWeekCountForMove) || (WeekCountForMove > MaximumWeekCountForMove))
			{
				WeekCountForMove = null;
			}

			// Days follow the same rule: 8 becomes null and 7 is kept.
			if ((DayCountForMove < MinimumDayCountForMove) || (DayCountForMove > MaximumDayCountForMove))
			{
				DayCountForMove = null;
			}
		}

		/// <exception cref="ArgumentNullException" />
		public void Import(DataDisplayConfig objectToImport)
		{
			// A null source throws. Otherwise the base state is copied first, then the six
			// properties as they are, with no clamping.
			if (objectToImport == null)
			{
				throw (new ArgumentNullException("objectToImport"));
			}
			else
			{
				base.Import(objectToImport);


				this.RatioBeforeBase = objectToImport.RatioBeforeBase;

				this.RatioAfterBase = objectToImport.RatioAfterBase;


				this.DayCountBeforeBaseDate = objectToImport.DayCountBeforeBaseDate;

				DayCountAfterBaseDate = objectToImport.DayCountAfterBaseDate;


				WeekCountForMove = objectToImport.WeekCountForMove;

				DayCountForMove = objectToImport.DayCountForMove;
			}
		}


		public override int GetHashCode()
		{
			// XORs the six ints, using 0 for a null move count, so null and an explicit 0 hash
			// alike. Equals still tells them apart, and base state is left out.
			return (
				RatioBeforeBase ^ RatioAfterBase ^ DayCountBeforeBaseDate ^ DayCountAfterBaseDate ^
				(WeekCountForMove == null ? 0 : WeekCountForMove.Value) ^
				(DayCountForMove == null ? 0 : DayCountForMove.Value));
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as DataDisplayConfig);
		}

		public bool Equals(DataDisplayConfig other)
		{
			// The nullable counts use lifted ==, so null equals null but differs from any value.
			return (
				(other != null) && base.Equals(other) &&
				(RatioBeforeBase == other.RatioBeforeBase) && (RatioAfterBase == other.RatioAfterBase) &&
				(DayCountBeforeBaseDate == other.DayCountBeforeBaseDate) &&
				(DayCountAfterBaseDate == other.DayCountAfterBaseDate) && (WeekCountForMove == other.WeekCountForMove) &&
				(DayCountForMove == other.DayCountForMove));
		}


		private static DataConstraint RatioBeforeBaseConstraint { get; set; }

		private static DataConstraint RatioAfterBaseConstraint { get; set; }


		private static DataConstraint DayCountBeforeBaseDateConstraint { get; set; }

		private static DataConstraint DayCountAfterBaseDateConstraint { get; set; }


		private static DataConstraint WeekCountForMoveConstraint { get; set; }

		private static DataConstraint DayCountForMoveConstraint { get; set; }


		/// <summary>
		/// Runs once, before the first instance is created or any static member is used, so the
		/// constraints are set before any Validate method reads them. Each constraint reuses the
		/// Minimum and Maximum constants that Normalize uses, and only the two move constraints
		/// allow null.
		/// </summary>
		static DataDisplayConfig()
		{
			#region Constraints

			RatioBeforeBaseConstraint = new DataConstraint
			{
				Nullable = false,

				OnlyInteger = true,

				MinimumNumber = MinimumRatioForBase,

				MaximumNumber = MaximumRatioForBase
			};


			RatioAfterBaseConstraint = new DataConstraint
			{
				Nullable = false,

				OnlyInteger = true,

				MinimumNumber = MinimumRatioForBase,

				MaximumNumber = MaximumRatioForBase
			};


			DayCountBeforeBaseDateConstraint = new DataConstraint
			{
				Nullable = false,

				OnlyInteger = true,

				MinimumNumber = MinimumDayCountForBaseDate,

				MaximumNumber = MaximumDayCountForBaseDate
			};


			DayCountAfterBaseDateConstraint = new DataConstraint
			{
				Nullable = false,

				OnlyInteger = true,

				MinimumNumber = MinimumDayCountForBaseDate,

				MaximumNumber = MaximumDayCountForBaseDate
			};


			WeekCountForMoveConstraint = new DataConstraint
			{
				Nullable = true,

				OnlyInteger = true,

				MinimumNumber = MinimumWeekCountForMove,

				MaximumNumber = MaximumWeekCountForMove
			};


			DayCountForMoveConstraint = new DataConstraint
			{
				Nullable = true,

				OnlyInteger = true,

				MinimumNumber = MinimumDayCountForMove,

				MaximumNumber = MaximumDayCountForMove
			};

			#endregion
		}


		public static void ValidateRatioBeforeBase(int ratioBeforeBase)
		{
			// Passes the property's display name from Resources and the value to the shared
			// constraint; what a failure throws is decided by DataConstraint.
			RatioBeforeBaseConstraint.Validate(Resources.N_RatioBeforeBase, ratioBeforeBase);
		}

		public void ValidateRatioBeforeBase()
		{
			ValidateRatioBeforeBase(RatioBeforeBase);
		}

		public static void ValidateRatioAfterBase(int ratioAfterBase)
		{
			RatioAfterBaseConstraint.Validate(Resources.N_RatioAfterBase, ratioAfterBase);
		}

		public void ValidateRatioAfterBase()
		{
			ValidateRatioAfterBase(RatioAfterBase);
		}


		public static void ValidateDayCountBeforeBaseDate(int dayCountBeforeBaseDate)
		{
			DayCountBeforeBaseDateConstraint.Validate(Resources.N_DayCountBeforeBaseDate, dayCountBeforeBaseDate);
		}

		public void ValidateDayCountBeforeBaseDate()
		{
			ValidateDayCountBeforeBaseDate(DayCountBeforeBaseDate);
		}

		public static void ValidateDayCountAfterBaseDate(int dayCountAfterBaseDate)
		{
			DayCountAfterBaseDateConstraint.Validate(Resources.N_DayCountAfterBaseDate, dayCountAfterBaseDate);
		}

		public void ValidateDayCountAfterBaseDate()
		{
			ValidateDayCountAfterBaseDate(DayCountAfterBaseDate);
		}
	

		public static void ValidateWeekCountForMove(int? weekCountForMove)
		{
			// The int? is passed as it is, so null reaches a constraint that has Nullable set to
			// true.
			WeekCountForMoveConstraint.Validate(Resources.N_WeekCountForMove, weekCountForMove);
		}

		public void ValidateWeekCountForMove()
		{
			ValidateWeekCountForMove(WeekCountForMove);
		}

		public static void ValidateDayCountForMove(int? dayCountForMove)
		{
			DayCountForMoveConstraint.Validate(Resources.N_DayCountForMove, dayCountForMove);
		}

		public void ValidateDayCountForMove()
		{
			ValidateDayCountForMove(DayCountForMove);
		}


		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		public override void Validate()
		{
			// Base checks run first, then ratios, day counts and move counts, and the first throw
			// stops the remaining checks. Values are not clamped here, so call Normalize first to
			// bring them into the constraint ranges.
			base.Validate();


			this.ValidateRatioBeforeBase();

			this.ValidateRatioAfterBase();


			this.ValidateDayCountBeforeBaseDate();

			this.ValidateDayCountAfterBaseDate();


			this.ValidateWeekCountForMove();

			this.ValidateDayCountForMove();
		}
	}
}
