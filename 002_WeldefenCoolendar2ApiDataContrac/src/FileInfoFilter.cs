using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
	/// <summary>
	/// Represents the filter for the file infos
	/// </summary>
	[DataContract]
	public class FileInfoFilter : Filter, IEquatable<FileInfoFilter>
	{
		private FileLinkTargetCondition linkTarget;
		private bool? isLinked;
		/// <summary>
		/// After Import or Normalize this holds an array, and calling Add or Remove on an array
		/// through IList throws NotSupportedException.
		/// </summary>
		private IList<int> ownerKeys;
		private long? minimumSize;
		private long? maximumSize;
		private bool? isUploaded;
		private string searchWords;

		/// <summary>
		/// Initializes a new instance of the FileInfoFilter class
		/// </summary>
		public FileInfoFilter()
			: base()
		{ }

		/// <summary>
		/// Initializes a new instance of the FileInfoFilter class
		/// </summary>
		/// <param name="createDefault">though this value is ignored, it is needed because there are other constructors that accepts parameter in this type</param>
		public FileInfoFilter(bool createDefault)
			: base(createDefault)
		{ }

		/// <summary>
		/// Initializes a new instance of the FileInfoFilter class by making a shallow copy of the specified parameter
		/// </summary>
		/// <param name="objectToImport">The object to import</param>
		/// <exception cref="ArgumentNullException">if objectToImport is null</exception>
		public FileInfoFilter(FileInfoFilter objectToImport)
			: this()
		{
			// This copies through Import, so a null argument throws ArgumentNullException.
			Import(objectToImport);
		}

		/// <summary>
		/// Resets the content to the defaults.
		/// </summary>
		public override void ResetToDefaults()
		{
			// Every condition resets to null. The link target and size validators accept null.
			base.ResetToDefaults();
			LinkTarget = null;
			IsLinked = null;
			OwnerKeys = null;
			MinimumSize = null;
			MaximumSize = null;
			IsUploaded = null;
			SearchWords = null;
		}

		/// <summary>
		/// Gets or sets the link target condition
		/// </summary>
		[DataMember]
		public FileLinkTargetCondition LinkTarget
		{
			get { return linkTarget; }
			set { SetProperty(ref linkTarget, value); }
		}

		/// <summary>
		/// Gets or sets the condition of whether the file is actually linked to the target
		/// </summary>
		[DataMember]
		public bool? IsLinked
		{
			get { return isLinked; }
			set { SetProperty(ref isLinked, value); }
		}

		/// <summary>
		/// Gets or sets the owner keys
		/// </summary>
		[DataMember]
		public IList<int> OwnerKeys
		{
			get { return ownerKeys; }
			set { SetProperty(ref ownerKeys, value); }
		}

		/// <summary>
		/// Gets or sets the minimum file size condition
		/// </summary>
		[DataMember]
		public long? MinimumSize
		{
			get { return minimumSize; }
			set { SetProperty(ref minimumSize, value); }
		}

		/// <summary>
		/// Gets or sets the maximum file size condition
		/// </summary>
		[DataMember]
		public long? MaximumSize
		{
			get { return maximumSize; }
			set { SetProperty(ref maximumSize, value); }
		}

		/// <summary>
		/// Gets or sets whether the file is actually uploaded
		/// </summary>
		[DataMember]
		public bool? IsUploaded
		{
			get { return isUploaded; }
			set { SetProperty(ref isUploaded, value); }
		}

		/// <summary>
		/// Gets or sets search words
		/// </summary>
		[DataMember]
		public string SearchWords
		{
			get { return searchWords; }
			set { SetProperty(ref searchWords, value); }
		}

		/// <summary>
		/// Applies a normalization logic (such as set a small value to zero)
		/// </summary>
		/// <exception cref="NotSupportedException">if this object is read-only</exception>
		/// <remarks>this method does not call ValidationRules property's Normalize()</remarks>
		public override void Normalize()
		{
			base.Normalize();

			// LinkTarget normalizes itself, and a null target is left as is.
			if (LinkTarget != null)
				LinkTarget.Normalize();

			// Duplicates are removed and first-occurrence order is kept, so {3, 1, 3, 2} becomes
			// {3, 1, 2}. An empty list stays empty rather than becoming null.
			if (OwnerKeys != null)
				OwnerKeys = OwnerKeys.Distinct().ToArray();

			// Negative bounds are clamped to zero, e.g. -10 becomes 0, so the size validators pass
			// afterwards.
			if (MinimumSize != null && MinimumSize < 0)
				MinimumSize = 0;

			if (MaximumSize != null && MaximumSize < 0)
				MaximumSize = 0;

			// NormalizeSearchWords and ValidateSearchWords come from the base filter. The result
			// always replaces SearchWords, even when it was null.
			SearchWords = NormalizeSearchWords(SearchWords);
		}

		/// <summary>
		/// Imports the content from the specified parameter by shallow copy
		/// </summary>
		/// <param name="objectToImport">The object to import</param>
		/// <exception cref="ArgumentNullException">if objectToImport is null</exception>
		/// <remarks>this method calls the base class implementation and then copy this type's own members</remarks>
		public void Import(FileInfoFilter objectToImport)
		{
			if (objectToImport == null)
				throw new ArgumentNullException("objectToImport");

			base.Import(objectToImport);

			// LinkTarget is copied through its copy constructor and OwnerKeys into a new array, so
			// later edits to the source's objects don't reach this filter.
			if (objectToImport.LinkTarget != null)
				LinkTarget = new FileLinkTargetCondition(objectToImport.LinkTarget);
			else
				LinkTarget = null;
			IsLinked = objectToImport.IsLinked;
			if (objectToImport.OwnerKeys != null)
				OwnerKeys = objectToImport.OwnerKeys.ToArray();
			else
				OwnerKeys = null;
			MinimumSize = objectToImport.MinimumSize;
			MaximumSize = objectToImport.MaximumSize;
			IsUploaded = objectToImport.IsUploaded;
			SearchWords = objectToImport.SearchWords;
		}

		/// <summary>
		/// Returns the hash code of this object
		/// </summary>
		/// <returns>the hash code of this object</returns>
		public override int GetHashCode()
		{
			// Null members contribute -1. IsLinked maps true to 1 and false to 0, and OwnerKeys
			// contributes only its count, so the hash ignores the key values. XOR cancels equal
			// terms: IsLinked true (1) with IsUploaded true (1) gives 0, just as both false does.
			return (LinkTarget == null ? -1 : LinkTarget.GetHashCode()) ^
				(IsLinked == null ? -1 : (bool)IsLinked ? 1 : 0) ^
				(OwnerKeys == null ? -1 : OwnerKeys.Count()) ^
				(MinimumSize == null ? -1 : MinimumSize.Value.GetHashCode()) ^
				(MaximumSize == null ? -1 : MaximumSize.Value.GetHashCode()) ^
				(IsUploaded == null ? -1 : Convert.ToInt32(IsUploaded));
		}

		/// <summary>
		/// Determines whether the given object is equal to this object
		/// </summary>
		/// <param name="obj">The object to compare to this object</param>
		/// <returns>true if the content of the passed object is same to this object</returns>
		public override bool Equals(object obj)
		{
			return Equals(obj as FileInfoFilter);
		}

		/// <summary>
		/// Determines whether the given object is equal to this object
		/// </summary>
		/// <param name="other">The object to compare to this object</param>
		/// <returns>true if the content of the passed object is same to this object</returns>
		public bool Equals(FileInfoFilter other)
		{
			if (other == null)
				return false;

			// LinkTarget and OwnerKeys go through DataContractBase.Equals, which returns true when
			// both are null, compares lists element by element and otherwise calls the left value's
			// Equals.
			return base.Equals(other) &&
				Equals(LinkTarget, other.LinkTarget) &&
				IsLinked == other.IsLinked &&
				Equals(OwnerKeys, other.OwnerKeys) &&
				MinimumSize == other.MinimumSize &&
				MaximumSize == other.MaximumSize &&
				IsUploaded == other.IsUploaded &&
				SearchWords == other.SearchWords;
		}

		/// <summary>
		/// Validates the link target condition
		/// </summary>
		/// <param name="linkTarget">The link target condition to validate</param>
		/// <exception cref="ArgumentException">the link target condition is not value one</exception>
		/// <remarks>Null value is valid one</remarks>
		public static void ValidateLinkTarget(FileLinkTargetCondition linkTarget)
		{
			if (linkTarget == null)
				return;

			linkTarget.Validate();
		}

		/// <summary>
		/// Validates the link target condition
		/// </summary>
		/// <exception cref="ArgumentException">the link target condition is not value one</exception>
		/// <remarks>Null value is valid one</remarks>
		public void ValidateLinkTarget()
		{
			ValidateLinkTarget(LinkTarget);
		}

		/// <summary>
		/// Validates the minimum size
		/// </summary>
		/// <param name="minimumSize">The minimum size to validate</param>
		/// <exception cref="ArgumentException">the minimum size is not value one</exception>
		/// <remarks>Null value is valid one</remarks>
		public static void ValidateMinimumSize(long? minimumSize)
		{
			// Null means no lower bound and is accepted, and so is zero.
			if (minimumSize == null)
				return;

			if (minimumSize < 0)
				throw new ArgumentException(string.Format(Resources.S_TheNameCanNotBeLessThanZero, "MinimumSize"));
		}

		/// <summary>
		/// Validates the minimum size
		/// </summary>
		/// <exception cref="ArgumentException">the minimum size is not value one</exception>
		/// <remarks>Null value is valid one</remarks>
		public void ValidateMinimumSize()
		{
			ValidateMinimumSize(MinimumSize);
		}

		/// <summary>
		/// Validates the maximum size
		/// </summary>
		/// <param name="maximumSize">The maximum size to validate</param>
		/// <exception cref="ArgumentException">the maximum size is not value one</exception>
		/// <remarks>Null value is valid one</remarks>
		public static void ValidateMaximumSize(long? maximumSize)
		{
			if (maximumSize == null)
				return;

			if (maximumSize < 0)
				throw new ArgumentException(string.Format(Resources.S_TheNameCanNotBeLessThanZero, "MaximumSize"));
		}

		/// <summary>
		/// Validates the maximum size
		/// </summary>
		/// <exception cref="ArgumentException">the maximum size is not value one</exception>
		/// <remarks>Null value is valid one</remarks>
		public void ValidateMaximumSize()
		{
			ValidateMaximumSize(MaximumSize);
		}

		/// <summary>
		/// Validates the search words
		/// </summary>
		/// <exception cref="ArgumentException">the search condition is not value one</exception>
		public void ValidateSearchWords()
		{
			ValidateSearchWords(SearchWords);
		}

		/// <summary>
		/// Checks if this object has valid value.
		/// </summary>
		/// <exception cref="ArgumentException">this object has invalid value</exception>
		public override void Validate()
		{
			// OwnerKeys and IsLinked have no check here. Only the link target, the size bounds and
			// the search words are validated, after the base class.
			base.Validate();
			this.ValidateLinkTarget();
			this.ValidateMinimumSize();
			this.ValidateMaximumSize();
			ValidateSearchWords();
		}
	}
}
