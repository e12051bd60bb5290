/*
 * Holds a server's description and capability settings as a serializable data contract: a version
 * string, server name and description, topic support flags, two file limits and file support
 * flags. Values come in through the setters, the copy constructor or Import, or are set by
 * ResetToDefaults. Normalize then cleans the strings and makes each flag group agree with its
 * master flag (IsTopicSupported, IsFileReceiveSupported), and Validate checks the version and the
 * two limits. Equals and GetHashCode cover every property, and Equals also defers to the base
 * class.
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
	public class CoreMetadata : DataContractBase, IEquatable<CoreMetadata>
	{
		/// <summary>
		/// Kept as plain text; only ValidateVersion checks it as a System.Version, so any text can
		/// be stored until Validate runs.
		/// </summary>
		private string version;

		private string serverName, serverDescription;

		/// <summary>
		/// Master flag of the topic group below; after Normalize it is true exactly when at least
		/// one sub-flag is still true.
		/// </summary>
		private bool isTopicSupported;

		private bool
			isBirthdayTopicSupported, isLongServiceTopicSupported, isLeaveTopicSupported,
			isBusinessTripTopicSupported, isResourceTopicSupported, isCustomTopicSupported;


		/// <summary>
		/// Held as a long so the limit can pass the int range; ValidateMaxReceivedFileSize rejects
		/// zero and negatives.
		/// </summary>
		private long maxReceivedFileSize;

		private int maxItemAttachedFileCount;

		private bool
			isFileReceiveSupported, isCalendarAttachedFileSupported, isScheduleAttachedFileSupported,
			isTaskAttachedFileSupported, isFolderSupported;


		public const bool DefaultIsTopicSupported = false;

		public const bool DefaultIsBirthdayTopicSupported = false;

		public const bool DefaultIsLongServiceTopicSupported = false;

		public const bool DefaultIsLeaveTopicSupported = false;

		public const bool DefaultIsBusinessTripTopicSupported = false;

		public const bool DefaultIsResourceTopicSupported = false;

		public const bool DefaultIsCustomTopicSupported = false;


		/// <summary>
		/// 1 * 1024 * 1024 * 1024 = 1,073,741,824 (2^30); the product is computed in int and fits,
		/// since it is below int.MaxValue.
		/// </summary>
		public const long DefaultMaxReceivedFileSize = 1 * 1024 * 1024 * 1024;

		public const int DefaultMaxItemAttachedFileCount = 20;

		public const bool DefaultIsFileReceiveSupported = false;

		public const bool DefaultIsCalendarAttachedFileSupported = false;

		public const bool DefaultIsScheduleAttachedFileSupported = false;

		public const bool DefaultIsTaskAttachedFileSupported = false;

		public const bool DefaultIsFolderSupported = false;


		public CoreMetadata()
			: base()
		{

		}

		public CoreMetadata(bool createDefault)
			: base(createDefault)
		{

		}

		/// <exception cref="ArgumentNullException" />
		public CoreMetadata(CoreMetadata objectToImport)
			: this()
		{
			// The parameterless chain runs first, then every property is copied; a null source
			// throws ArgumentNullException from Import.
			Import(objectToImport);
		}

		/// <summary>
		/// Resets the base first, then every property here. All flags end false and both limits
		/// take their positive defaults, so a reset object comes through Normalize unchanged and
		/// passes this class's checks in Validate.
		/// </summary>
		public override void ResetToDefaults()
		{
			base.ResetToDefaults();

			this.Version = "0.0.0.0";

			this.ServerName = null;

			this.ServerDescription = null;

			IsTopicSupported = false;


			IsBirthdayTopicSupported = false;

			IsLongServiceTopicSupported = false;

			IsLeaveTopicSupported = false;

			IsBusinessTripTopicSupported = false;

			IsResourceTopicSupported = false;

			IsCustomTopicSupported = false;


			MaxReceivedFileSize = DefaultMaxReceivedFileSize;

			MaxItemAttachedFileCount = DefaultMaxItemAttachedFileCount;

			IsFileReceiveSupported = false;


			IsCalendarAttachedFileSupported = false;

			IsScheduleAttachedFileSupported = false;

			IsTaskAttachedFileSupported = false;

			IsFolderSupported = false;
		}


		[DataMember]
		public string Version

		{
			get { return version; }

			set { SetProperty(ref version, value); }
		}


		[DataMember]
		public string ServerName

		{
			get { return serverName; }

			set { SetProperty(ref serverName, value); }
		}

		[DataMember]
		public string ServerDescription

		{
			get { return serverDescription; }

			set { SetProperty(ref serverDescription, value); }
		}


		[DataMember]
		public bool IsTopicSupported

		{
			get { return isTopicSupported; }

			set { SetProperty(ref isTopicSupported, value); }
		}

		[DataMember]
		public bool IsBirthdayTopicSupported

		{
			get { return isBirthdayTopicSupported; }

			set { SetProperty(ref isBirthdayTopicSupported, value); }
		}

		[DataMember]
		public bool IsLongServiceTopicSupported

		{
			get { return isLongServiceTopicSupported; }

			set { SetProperty(ref isLongServiceTopicSupported, value); }
		}

		[DataMember]
		public bool IsLeaveTopicSupported

		{
			get { return isLeaveTopicSupported; }

			set { SetProperty(ref isLeaveTopicSupported, value); }
		}

		[DataMember]
		public bool IsBusinessTripTopicSupported

		{
			get { return isBusinessTripTopicSupported; }

			set { SetProperty(ref isBusinessTripTopicSupported, value); }
		}

		[DataMember]
		public bool IsResourceTopicSupported

		{
			get { return isResourceTopicSupported; }

			set { SetProperty(ref isResourceTopicSupported, value); }
		}

		[DataMember]
		public bool IsCustomTopicSupported

		{
			get { return isCustomTopicSupported; }

			set { SetProperty(ref isCustomTopicSupported, value); }
		}


		[DataMember]
		public long MaxReceivedFileSize

		{
			get { return maxReceivedFileSize; }

			set { SetProperty(ref maxReceivedFileSize, value); }
		}

		[DataMember]
		public int MaxItemAttachedFileCount

		{
			get { return maxItemAttachedFileCount; }

			set { SetProperty(ref maxItemAttachedFileCount, value); }
		}

		[DataMember]
		public bool IsFileReceiveSupported

		{
			get { return isFileReceiveSupported; }

			set { SetProperty(ref isFileReceiveSupported, value); }
		}


		[DataMember]
		public bool IsCalendarAttachedFileSupported

		{
			get { return isCalendarAttachedFileSupported; }

			set { SetProperty(ref isCalendarAttachedFileSupported, value); }
		}

		[DataMember]
		public bool IsScheduleAttachedFileSupported

		{
			get { return isScheduleAttachedFileSupported; }

			set { SetProperty(ref isScheduleAttachedFileSupported, value); }
		}

		[DataMember]
		public bool IsTaskAttachedFileSupported

		{
			get { return isTaskAttachedFileSupported; }

			set { SetProperty(ref isTaskAttachedFileSupported, value); }
		}

		[DataMember]
		public bool IsFolderSupported

		{
			get { return isFolderSupported; }

			set { SetProperty(ref isFolderSupported, value); }
		}


		/// <summary>
		/// Null, empty and whitespace-only text become null, and anything else is trimmed, so " 1.2
		/// " becomes "1.2" and "   " becomes null. This gives Equals a single form for blank
		/// values.
		/// </summary>
		private static string NormalizeString(string value)
		{
			if (String.IsNullOrWhiteSpace(value))
			{
				return null;
			}
			else
			{
				return value.Trim();
			}
		}

		public override void Normalize()
		{
			base.Normalize();


			// A blank Version becomes null here, and ValidateVersion later rejects it, because
			// System.Version.Parse throws ArgumentNullException for null.
			Version = NormalizeString(Version);

			ServerName = NormalizeString(ServerName);

			ServerDescription = NormalizeString(ServerDescription);


			// Each sub-flag survives only if the master was set, using the master's old value;
			// this step must run before the master is recomputed below.
			IsBirthdayTopicSupported = (IsTopicSupported && IsBirthdayTopicSupported);

			IsLongServiceTopicSupported = (IsTopicSupported && IsLongServiceTopicSupported);

			IsLeaveTopicSupported = (IsTopicSupported && IsLeaveTopicSupported);

			IsBusinessTripTopicSupported = (IsTopicSupported && IsBusinessTripTopicSupported);

			IsResourceTopicSupported = (IsTopicSupported && IsResourceTopicSupported);

			IsCustomTopicSupported = (IsTopicSupported && IsCustomTopicSupported);


			// The master becomes the OR of the cleaned sub-flags. For example, a true master with
			// only IsLeaveTopicSupported true stays true, a true master with no sub-flags becomes
			// false, and a false master clears every sub-flag and stays false.
			IsTopicSupported = (
				IsBirthdayTopicSupported || IsLongServiceTopicSupported || IsLeaveTopicSupported ||
				IsBusinessTripTopicSupported || IsResourceTopicSupported || IsCustomTopicSupported);


			// The same two steps apply to files: sub-flags are cleared unless
			// IsFileReceiveSupported was set, then IsFileReceiveSupported is recomputed from them.
			// The two limits are not clamped; Validate rejects bad values instead.
			IsCalendarAttachedFileSupported = (IsFileReceiveSupported && IsCalendarAttachedFileSupported);

			IsScheduleAttachedFileSupported = (IsFileReceiveSupported && IsScheduleAttachedFileSupported);

			IsTaskAttachedFileSupported = (IsFileReceiveSupported && IsTaskAttachedFileSupported);

			IsFolderSupported = (IsFileReceiveSupported && IsFolderSupported);


			IsFileReceiveSupported = (
				IsCalendarAttachedFileSupported || IsScheduleAttachedFileSupported || 
				IsTaskAttachedFileSupported || IsFolderSupported);
		}

		/// <exception cref="ArgumentNullException" />
		public void Import(CoreMetadata objectToImport)
		{
			// A null source throws before anything changes. Otherwise the base state is copied
			// first, then each property through its setter, without Normalize or Validate, so
			// values keep whatever form the source had.
			if (objectToImport == null)
			{
				throw (new ArgumentNullException("objectToImport"));
			}
			else
			{
				base.Import(objectToImport);


				this.Version = objectToImport.Version;

				this.ServerName = objectToImport.ServerName;

				this.ServerDescription = objectToImport.ServerDescription;

				this.IsTopicSupported = objectToImport.IsTopicSupported;


				this.IsBirthdayTopicSupported = objectToImport.IsBirthdayTopicSupported;

				this.IsLongServiceTopicSupported = objectToImport.IsLongServiceTopicSupported;

				this.IsLeaveTopicSupported = objectToImport.IsLeaveTopicSupported;

				this.IsBusinessTripTopicSupported = objectToImport.IsBusinessTripTopicSupported;

				this.IsResourceTopicSupported = objectToImport.IsResourceTopicSupported;

				this.IsCustomTopicSupported = objectToImport.IsCustomTopicSupported;


				this.MaxReceivedFileSize = objectToImport.MaxReceivedFileSize;

				this.MaxItemAttachedFileCount = objectToImport.MaxItemAttachedFileCount;

				this.IsFileReceiveSupported = objectToImport.IsFileReceiveSupported;


				this.IsCalendarAttachedFileSupported = objectToImport.IsCalendarAttachedFileSupported;

				this.IsScheduleAttachedFileSupported = objectToImport.IsScheduleAttachedFileSupported;

				this.IsTaskAttachedFileSupported = objectToImport.IsTaskAttachedFileSupported;

				this.IsFolderSupported = objectToImport.IsFolderSupported;
			}
		}


		public override int GetHashCode()
		{
			// XORs one term per property: -1 for a null string or a false flag, 1 for a true flag,
			// and the string's own hash otherwise. (int) MaxReceivedFileSize keeps only the low 32
			// bits in the default unchecked context; the default of 1,073,741,824 fits as it is.
			// Base state is left out, and equal objects still hash alike because Equals compares
			// all of these properties.
			return (
				(Version == null ? -1 : Version.GetHashCode()) ^
				(ServerName == null ? -1 : ServerName.GetHashCode()) ^
				(ServerDescription == null ? -1 : ServerDescription.GetHashCode()) ^
				(IsTopicSupported ? 1 : -1) ^
				(IsBirthdayTopicSupported ? 1 : -1) ^ (IsLongServiceTopicSupported ? 1 : -1) ^
				(IsLeaveTopicSupported ? 1 : -1) ^ (IsBusinessTripTopicSupported ? 1 : -1) ^
				(IsResourceTopicSupported ? 1 : -1) ^ (IsCustomTopicSupported ? 1 : -1) ^
				(int) MaxReceivedFileSize ^ MaxItemAttachedFileCount ^ (IsFileReceiveSupported ? 1 : -1) ^
				(IsCalendarAttachedFileSupported ? 1 : -1) ^ (IsScheduleAttachedFileSupported ? 1 : -1) ^
				(IsTaskAttachedFileSupported ? 1 : -1) ^ (IsFolderSupported ? 1 : -1));
		}

		/// <summary>
		/// Any argument that is not a CoreMetadata, including null, becomes null through 'as', and
		/// the typed Equals then returns false.
		/// </summary>
		public override bool Equals(object obj)
		{
			return Equals(obj as CoreMetadata);
		}

		public bool Equals(CoreMetadata other)
		{
			// Strings compare with ==, which is ordinal and case-sensitive, so "Server" and
			// "server" differ, and a trimmed value differs from an untrimmed one unless Normalize
			// ran on both.
			return (
				(other != null) && base.Equals(other) &&
				(Version == other.Version) && (ServerName == other.ServerName) &&
				(ServerDescription == other.ServerDescription) && (IsTopicSupported == other.IsTopicSupported) &&
				(IsBirthdayTopicSupported == other.IsBirthdayTopicSupported) &&
				(IsLongServiceTopicSupported == other.IsLongServiceTopicSupported) &&
				(IsLeaveTopicSupported == other.IsLeaveTopicSupported) &&
				(IsBusinessTripTopicSupported == other.IsBusinessTripTopicSupported) &&
				(IsResourceTopicSupported == other.IsResourceTopicSupported) &&
				(IsCustomTopicSupported == other.IsCustomTopicSupported) &&
				(MaxReceivedFileSize == other.MaxReceivedFileSize) &&
				(MaxItemAttachedFileCount == other.MaxItemAttachedFileCount) &&
				(IsFileReceiveSupported == other.IsFileReceiveSupported) &&
				(IsCalendarAttachedFileSupported == other.IsCalendarAttachedFileSupported) &&
				(IsScheduleAttachedFileSupported == other.IsScheduleAttachedFileSupported) &&
				(IsTaskAttachedFileSupported == other.IsTaskAttachedFileSupported) &&
				(IsFolderSupported == other.IsFolderSupported));
		}


		/// <summary>
		/// Throws whatever System.Version.Parse throws, for example ArgumentNullException for null,
		/// ArgumentException for fewer than two or more than four parts, and FormatException for a
		/// non-numeric part. The parsed value is discarded.
		/// </summary>
		public static void ValidateVersion(string version)
		{
			System.Version.Parse(version);
		}

		/// <exception cref="FormatException" />
		public void ValidateVersion()
		{
			ValidateVersion(Version);
		}


		/// <exception cref="ArgumentOutOfRangeException" />
		public static void ValidateMaxReceivedFileSize(long maxReceivedFileSize)
		{
			// Zero is rejected along with negatives; the message puts the property name into a
			// resource format string.
			if (maxReceivedFileSize <= 0L)
			{
				throw (new ArgumentOutOfRangeException(
					string.Format(Resources.S_TheNameCanNotBeLessThanOrEqualToZero, "MaxReceivedFileSize")));
			}
		}

		/// <exception cref="ArgumentOutOfRangeException" />
		public void ValidateMaxReceivedFileSize()
		{
			ValidateMaxReceivedFileSize(MaxReceivedFileSize);
		}


		/// <exception cref="ArgumentOutOfRangeException" />
		public static void ValidateMaxItemAttachedFileCount(int maxItemAttachedFileCount)
		{
			// Same rule as for the size limit: the count must be at least 1.
			if (maxItemAttachedFileCount <= 0)
			{
				throw (new ArgumentOutOfRangeException(
					string.Format(Resources.S_TheNameCanNotBeLessThanOrEqualToZero, "MaxItemAttachedFileCount")));
			}
		}

		/// <exception cref="ArgumentOutOfRangeException" />
		public void ValidateMaxItemAttachedFileCount()
		{
			ValidateMaxItemAttachedFileCount(MaxItemAttachedFileCount);
		}

		/// <exception cref="ArgumentNullException" />
		/// <exception cref="FormatException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		public override void Validate()
		{
			// Base checks run first, then version, size limit and count, and the first check that
			// throws stops the rest. Normalize is not called here, so callers who want blank
			// strings and flag groups cleaned must call it first.
			base.Validate();


			this.ValidateVersion();


			this.ValidateMaxReceivedFileSize();

			this.ValidateMaxItemAttachedFileCount();
		}
	}
}
