/*
 * Holds the criteria of a calendar search on top of the common Filter fields: owner keys, an
 * important flag, which targets to search and the search words. ResetToDefaults leaves every
 * criterion empty except SearchTargets, which becomes All. Normalize removes duplicate owner keys
 * and passes the words through NormalizeSearchWords. Validate requires non-zero targets and checks
 * the words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Weldefen.Coolendar2Api.DataContracts.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.DataContracts
{
	[DataContract]
	public class CalendarFilter : Filter, IEquatable<CalendarFilter>
	{
		public const CalendarSearchTargets DefaultSearchTargets = CalendarSearchTargets.All;

		private IList<int> ownerKeys;
		private bool? defaultIsImportant;
		private CalendarSearchTargets searchTargets;
		private string searchWords;

		public CalendarFilter()
		{
		}

		public CalendarFilter(bool createDefault)
			: base(createDefault)
		{
		}

		public CalendarFilter(CalendarFilter objectToImport)
		{
			Import(objectToImport);
		}

		public override void ResetToDefaults()
		{
			base.ResetToDefaults();

			OwnerKeys = null;
			DefaultIsImportant = null;
			SearchTargets = DefaultSearchTargets;
			SearchWords = null;
		}

		[DataMember]
		public IList<int> OwnerKeys
		{
			get
			{
				return ownerKeys;
			}

			set
			{
				SetProperty(ref ownerKeys, value);
			}
		}

		[DataMember]
		public bool? DefaultIsImportant
		{
			get
			{
				return defaultIsImportant;
			}

			set
			{
				SetProperty(ref defaultIsImportant, value);
			}
		}

		[DataMember]
		public CalendarSearchTargets SearchTargets
		{
			get
			{
				return searchTargets;
			}

			set
			{
				SetProperty(ref searchTargets, value);
			}
		}

		[DataMember]
		public string SearchWords
		{
			get
			{
				return searchWords;
			}

			set
			{
				SetProperty(ref searchWords, value);
			}
		}

		public override void Normalize()
		{
			base.Normalize();

			// A null OwnerKeys stays null, and Import also keeps it apart from an empty list.
			// Duplicates collapse, so {3, 3, 7} becomes {3, 7} in a fixed-size array.
			if (OwnerKeys != null)
			{
				OwnerKeys = OwnerKeys.Distinct().ToArray();
			}

			SearchWords = NormalizeSearchWords(SearchWords);
		}

		public void Import(CalendarFilter objectToImport)
		{
			if (objectToImport == null)
			{
				throw new ArgumentNullException("objectToImport");
			}

			base.Import(objectToImport);

			if (objectToImport.OwnerKeys != null)
			{
				// ToArray gives this filter its own copy, so later changes to the source list do
				// not show here.
				OwnerKeys = objectToImport.OwnerKeys.ToArray();
			}
			else
			{
				OwnerKeys = null;
			}

			DefaultIsImportant = objectToImport.DefaultIsImportant;
			SearchTargets = objectToImport.SearchTargets;
			SearchWords = objectToImport.SearchWords;
		}

		/// <summary>
		/// The hash depends only on the OwnerKeys count, 0 when null. Filters that differ only in
		/// words or targets share a hash and are told apart by Equals.
		/// </summary>
		public override int GetHashCode()
		{
			if (OwnerKeys != null)
			{
				return OwnerKeys.Count;
			}

			return 0;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as CalendarFilter);
		}

		public bool Equals(CalendarFilter other)
		{
			if (other == null)
			{
				return false;
			}

			return base.Equals(other) && DataContractBase.Equals(OwnerKeys, other.OwnerKeys) && DefaultIsImportant == other.DefaultIsImportant && SearchTargets == other.SearchTargets && SearchWords == other.SearchWords;
		}

		public static void ValidateSearchTargets(CalendarSearchTargets searchTargets)
		{
			// Only zero is rejected; any other value passes, including ones not named in
			// CalendarSearchTargets.
			if (searchTargets == 0)
			{
				throw new ArgumentException(Resources.S_SearchTargetsCanNotBeZero);
			}
		}

		public void ValidateSearchTargets()
		{
			ValidateSearchTargets(SearchTargets);
		}

		public void ValidateSearchWords()
		{
			ValidateSearchWords(SearchWords);
		}

		public override void Validate()
		{
			base.Validate();

			ValidateSearchTargets();
			ValidateSearchWords();
		}
	}
}
