using System;
using System.Linq;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.CoolendarCommonApi.DataContracts;
using System.Runtime.Serialization;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
	/// <summary>
	/// Represents a file info
	/// </summary>
	[DataContract]
	public class FileInfo : DataContractBase, IEquatable<FileInfo>
	{
		private int key;
		private int ownerKey;
		private string name;
		private long size;
		private bool isUploaded;
		private DateTimeOffset createDate;

		/// <summary>
		/// Initializes a new instance of the FileInfo class
		/// </summary>
		public FileInfo()
			: base()
		{ }

		/// <summary>
		/// Initializes a new instance of the FileInfo class
		/// </summary>
		/// <param name="createDefault">though this value is ignored, it is needed because there are other constructors that accepts parameter in this type</param>
		public FileInfo(bool createDefault)
			: base(createDefault)
		{ }

		/// <summary>
		/// Initializes a new instance of the FileInfo class by making a shallow copy of the specified parameter
		/// </summary>
		/// <param name="objectToImport">The object to import</param>
		/// <exception cref="ArgumentNullException">if objectToImport is null</exception>
		public FileInfo(FileInfo objectToImport)
			: this()
		{
			// Import overwrites every member this type declares, so values the parameterless
			// constructor may have set are replaced. A null argument throws before anything is
			// copied.
			Import(objectToImport);
		}

		/// <summary>
		/// Resets the content to the defaults.
		/// </summary>
		public override void ResetToDefaults()
		{
			base.ResetToDefaults();
			Key = -1;
			OwnerKey = -1;
			Name = "Unnamed file";
			Size = 0;
			IsUploaded = false;
			// CreateDate takes the current local time with its offset, so two objects reset at
			// different moments are not Equal.
			CreateDate = DateTimeOffset.Now;
		}

		/// <summary>
		/// Gets or sets the key of this file
		/// </summary>
		[DataMember]
		public int Key
		{
			get { return key; }
			set { SetProperty(ref key, value); }
		}

		/// <summary>
		/// Gets or sets the key of the owner
		/// </summary>
		[DataMember]
		public int OwnerKey
		{
			get { return ownerKey; }
			set { SetProperty(ref ownerKey, value); }
		}

		/// <summary>
		/// Gets or sets the name of the file
		/// </summary>
		[DataMember]
		public string Name
		{
			get { return name; }
			set { SetProperty(ref name, value); }
		}

		/// <summary>
		/// Gets or sets the size of the file (in bytes)
		/// </summary>
		[DataMember]
		public long Size
		{
			get { return size; }
			set { SetProperty(ref size, value); }
		}

		/// <summary>
		/// Gets or sets whether this file is actually uploaded
		/// </summary>
		[DataMember]
		public bool IsUploaded
		{
			get { return isUploaded; }
			set { SetProperty(ref isUploaded, value); }
		}

		/// <summary>
		/// Gets or sets the created date
		/// </summary>
		[DataMember]
		public DateTimeOffset CreateDate
		{
			get { return createDate; }
			set { SetProperty(ref createDate, value); }
		}

		/// <summary>
		/// Gets the create date time in the local time zone
		/// </summary>
		public DateTime LocalCreateDate
		{
			// Converts to the machine's time zone and drops the offset: 10:00 +09:00 read on a
			// UTC+01:00 machine gives 02:00. This is not a data member, so it is never serialized.
			get { return CreateDate.LocalDateTime; }
		}

		/// <summary>
		/// Applies a normalization logic (such as set a small value to zero)
		/// </summary>
		/// <exception cref="NotSupportedException">if this object is read-only</exception>
		/// <remarks>this method does not call ValidationRules property's Normalize()</remarks>
		public override void Normalize()
		{
			base.Normalize();

			// A blank or whitespace-only name becomes null, and Validate then checks it against a
			// constraint declared with Nullable = false.
			if (string.IsNullOrWhiteSpace(Name))
				Name = null;

			// A negative size is clamped to zero, e.g. -5 becomes 0, so ValidateSize passes after
			// Normalize.
			if (Size < 0)
				Size = 0;
		}

		/// <summary>
		/// Imports the content from the specified parameter by shallow copy
		/// </summary>
		/// <param name="objectToImport">The object to import</param>
		/// <exception cref="ArgumentNullException">if objectToImport is null</exception>
		/// <remarks>this method calls the base class implementation and then copy this type's own members</remarks>
		public void Import(FileInfo objectToImport)
		{
			if (objectToImport == null)
				throw new ArgumentNullException("objectToImport");

			base.Import(objectToImport);

			Key = objectToImport.Key;
			OwnerKey = objectToImport.OwnerKey;
			Name = objectToImport.Name;
			Size = objectToImport.Size;
			IsUploaded = objectToImport.IsUploaded;
			CreateDate = objectToImport.CreateDate;
		}

		/// <summary>
		/// Returns the hash code of this object
		/// </summary>
		/// <returns>the hash code of this object</returns>
		public override int GetHashCode()
		{
			// Key is the only field in the hash. Equals also compares Key, so equal objects always
			// hash alike. Changing Key while the object sits in a hashed collection loses it
			// there.
			return Key;
		}

		/// <summary>
		/// Determines whether the given object is equal to this object
		/// </summary>
		/// <param name="obj">The object to compare to this object</param>
		/// <returns>true if the content of the passed object is same to this object</returns>
		public override bool Equals(object obj)
		{
			return Equals(obj as FileInfo);
		}

		/// <summary>
		/// Determines whether the given object is equal to this object
		/// </summary>
		/// <param name="other">The object to compare to this object</param>
		/// <returns>true if the content of the passed object is same to this object</returns>
		public bool Equals(FileInfo other)
		{
			if (other == null)
				return false;

			// CreateDate uses DateTimeOffset equality, which compares instants, so 09:00 +02:00
			// equals 07:00 +00:00.
			return base.Equals(other) &&
				   Key == other.Key &&
				   OwnerKey == other.OwnerKey &&
				   Name == other.Name &&
				   Size == other.Size &&
				   IsUploaded == other.IsUploaded &&
				   CreateDate == other.CreateDate;
		}

		private static DataConstraint NameConstraint { get; set; }

		static FileInfo()
		{
			// A name is required and may have at most 255 characters.
			NameConstraint = new DataConstraint
			{
				Nullable = false,
				MaximumLength = 255
			};
		}
		/// <summary>
		/// Validates the specified name
		/// </summary>
		/// <param name="name">The name to validate</param>
		/// <exception cref="ArgumentException">the specified name is not value one</exception>
		public static void ValidateName(string name)
		{
			NameConstraint.Validate(Resources.N_FileName, name);
		}

		/// <summary>
		/// Validates the Name
		/// </summary>
		/// <exception cref="ArgumentException">the name is not valid one</exception>
		public void ValidateName()
		{
			ValidateName(Name);
		}

		/// <summary>
		/// Validates the specified size
		/// </summary>
		/// <param name="size">The size to validate</param>
		/// <exception cref="ArgumentException">the specified size is not value one</exception>
		public static void ValidateSize(long size)
		{
			if (size < 0)
				throw new ArgumentException(string.Format(Resources.S_TheNameCanNotBeLessThanZero, "Size"));
		}

		/// <summary>
		/// Validates the size
		/// </summary>
		/// <exception cref="ArgumentException">the name size is not valid one</exception>
		public void ValidateSize()
		{
			ValidateSize(Size);
		}

		/// <summary>
		/// Checks if this object has valid value.
		/// </summary>
		/// <exception cref="ArgumentException">this object has invalid value</exception>
		public override void Validate()
		{
			// The checks run in this order and the first failure throws, so later checks are
			// skipped.
			base.Validate();
			this.ValidateName();
			this.ValidateSize();
		}
	}
}
