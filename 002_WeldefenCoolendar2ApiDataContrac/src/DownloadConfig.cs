using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Weldefen.Coolendar2Api.DataContracts.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>
    ///     Represents configurations for downloading files.
    /// </summary>
    [DataContract]
    public class DownloadConfig : ClientUserConfig, IEquatable<DownloadConfig>
    {
        /// <summary>
        ///     Specifies the file name of the XML file where the configuration information
        ///     is stored.
        /// </summary>
        internal static readonly String FileName;

        /// <summary>
        ///     Specifies the absolute file path of the XML file where the configuration information
        ///     is stored.
        /// </summary>
        internal static readonly String AbsoluteFilePath;

        /// <summary>Specifies the default value for the <see cref="DefaultFolderPath" /> property.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never), SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings", MessageId = "Microsoft.Security", Justification = "Not talking about URI.")]
        public static readonly String DefaultDefaultFolderPath;

        /// <summary>
        ///     Specifies the default value for the <see cref="IsCompletedDownloadNotified" /> property.
        /// </summary>
        public const Boolean DefaultIsCompletedDownloadNotified = true;

        /// <summary>
        /// Assigns the read-only static fields once, before any instance or static member is used.
        /// </summary>
        static DownloadConfig()
        {
            FileName = "DownloadConfig.xml";
            // The leading separator is required because the base class concatenates this value to
            // its base paths. On Windows the value is "\DownloadConfig.xml".
            AbsoluteFilePath = Path.DirectorySeparatorChar + FileName;
            // The default download folder is under the user's documents folder, separate from the
            // configuration folder.
            DefaultDefaultFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Melmemex", "Coolendar", "Downloads");
        }

        /// <summary>Creates an instance.</summary>
        public DownloadConfig()
        {
        }

        /// <summary>
        ///     Creates an instance with the option for creating default values.
        /// </summary>
        /// <param name="createDefault">
        ///     True to create an instance with default values,
        ///     otherwise create an empty instance.
        /// </param>
        public DownloadConfig(Boolean createDefault) : base(createDefault)
        {
        }

        /// <summary>
        ///     Creates an instance to import from an existing instance.
        /// </summary>
        /// <param name="objectToImport">An existing instance to copy.</param>
        public DownloadConfig(DownloadConfig objectToImport)
        {
            // Import throws ArgumentNullException for a null argument, so this constructor does
            // too.
            Import(objectToImport);
        }

        /// <overloads>Reset this instance to defaults.</overloads>
        /// <summary>Resets this instance to defaults.</summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            IsCompletedDownloadNotified = DefaultIsCompletedDownloadNotified;
            // The default path is rooted and has no trailing separator, so it passes
            // ValidateDefaultFolderPath.
            DefaultFolderPath = DefaultDefaultFolderPath;
        }

        private Boolean isCompletedDownloadNotified;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private String defaultFolderPath;

        /// <summary>
        ///     Represents a flag indicating whether the users want to be notified when a file is
        ///     downloaded.
        /// </summary>
        [DataMember]
        public Boolean IsCompletedDownloadNotified
        {
            get { return isCompletedDownloadNotified; }
            set { SetProperty(ref isCompletedDownloadNotified, value); }
        }

        /// <summary>
        ///     Represents a default folder path where all of downloaded files are stored.
        /// </summary>
        [DataMember]
        public String DefaultFolderPath
        {
            get { return defaultFolderPath; }
            set { SetProperty(ref defaultFolderPath, value); }
        }

        /// <summary>Loads the configurations stored in the XML file.</summary>
        /// <returns>
        ///     The configurations loaded from the file. If not present, it returns the configurations
        ///     with default values.
        /// </returns>
        public static DownloadConfig Load()
        {
            Boolean isBasePathFromAssembly;
            // The location is decided before reading, so both the loaded result and the fallback
            // keep the same base path.
            String filePath = GetFilePathForRead(AbsoluteFilePath, out isBasePathFromAssembly);

            try
            {
                var instance = Parse<DownloadConfig>(ReadFromFile(filePath));
                // Set after parsing because the flag is not serialized and would otherwise keep
                // its field default.
                instance.IsBasePathFromAssembly = isBasePathFromAssembly;
                // A file that parses but fails validation also falls through to the defaults
                // below.
                instance.NormalizeNValidate();
                return instance;
            }
            catch
            {
                // A missing, unreadable, malformed or invalid file is not reported. Defaults are
                // returned with the same base path, so the next Save writes to where the read
                // looked.
                return new DownloadConfig(true) {IsBasePathFromAssembly = isBasePathFromAssembly};
            }
        }

        /// <summary>Stores the configurations in the XML file.</summary>
        public void Save()
        {
            // An invalid configuration throws here before any write, so the existing file is left
            // intact.
            NormalizeNValidate();
            WriteToFile(GetFilePathForWrite(AbsoluteFilePath), Serialize());
        }

        /// <summary>Normalizes the specified value.</summary>
        /// <param name="value">The source value.</param>
        /// <returns>
        ///     The file path normalized by:
        ///     <list type="bullet">
        ///         <item>Trimming the trailing directory separator characters unless it is a root path.</item>
        ///     </list>
        /// </returns>
        public static String NormalizeDefaultFolderPath(String value)
        {
            // Blank input becomes null, which ValidateDefaultFolderPath then rejects.
            if (String.IsNullOrWhiteSpace(value)) return null;
            // GetDirectoryName returns null for a root such as "C:\", so a root keeps its
            // separator. Any other path loses trailing separators of both kinds. For example,
            // "C:\Downloads\/" becomes "C:\Downloads".
            if (Path.GetDirectoryName(value) != null)
                value = value.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return value;
        }

        /// <overloads>Normalizes this instance.</overloads>
        /// <summary>Normalizes this instance.</summary>
        /// <remarks>
        ///     This instance normalizes value of the <see cref="DefaultFolderPath" /> property
        ///     by calling <see cref="NormalizeDefaultFolderPath" />.
        /// </remarks>
        /// <seealso cref="NormalizeDefaultFolderPath" />
        public override void Normalize()
        {
            base.Normalize();
            // The base class is normalized before DefaultFolderPath.
            DefaultFolderPath = NormalizeDefaultFolderPath(DefaultFolderPath);
        }

        /// <overloads>Overwrites this instance by copying properties of another instance.</overloads>
        /// <summary>Overwrites this instance by copying properties of another instance.</summary>
        /// <param name="objectToImport">An existing instance to copy.</param>
        public void Import(DownloadConfig objectToImport)
        {
            if (objectToImport == null) throw new ArgumentNullException("objectToImport");

            // Copying properties of the base class
            base.Import(objectToImport);

            // Copying own properties
            IsCompletedDownloadNotified = objectToImport.IsCompletedDownloadNotified;
            DefaultFolderPath = objectToImport.DefaultFolderPath;
        }

        /// <summary>Returns the hash code for this instance.</summary>
        /// <returns>Returns the hash code by calculating XOR of hash codes of all properties.</returns>
        public override Int32 GetHashCode()
        {
            // The flag maps to 1 or -1 and a null path to -1. For example, true with a null path
            // gives 1 ^ -1 = -2.
            return (IsCompletedDownloadNotified ? 1 : -1) ^
                   (DefaultFolderPath != null ? DefaultFolderPath.GetHashCode() : -1);
        }

        /// <overloads>Determines whether two objects are equal.</overloads>
        /// <summary>
        ///     Determines whether the specified System.Object is equal to the current System.Object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        ///     Returns true if this object and the specified object are both null
        ///     or refer to equal objects. Otherwise returns false.
        /// </returns>
        /// <seealso cref="IsEqual(DownloadConfig, DownloadConfig)" />
        public override Boolean Equals(Object obj)
        {
            return Equals(obj as DownloadConfig);
        }

        /// <summary>Determines whether two objects are equal.</summary>
        /// <param name="other">The other object to compare.</param>
        /// <returns>Returns true if the two specified objects are equal. Otherwise returns false.</returns>
        /// <remarks>
        ///     Two objects are equal if their data properties are equal.
        /// </remarks>
        public Boolean Equals(DownloadConfig other)
        {
            if (other == null) return false;
            // The path is compared ordinally, so paths that differ only in letter case are
            // unequal.
            return base.Equals(other) &&
                   IsCompletedDownloadNotified == other.IsCompletedDownloadNotified &&
                   DefaultFolderPath == other.DefaultFolderPath;
        }

        /// <summary>Validates a value.</summary>
        /// <param name="defaultFolderPath">The candidate value to validate.</param>
        /// <exception cref="System.ArgumentException">The specified default folder path is not valid.</exception>
        public static void ValidateDefaultFolderPath(String defaultFolderPath)
        {
            // Null, empty and whitespace-only paths are rejected first, so the later checks always
            // see at least one character.
            if (String.IsNullOrWhiteSpace(defaultFolderPath))
                throw new ArgumentException(String.Format(Resources.S_TheNameCanNotBeNullOrEmpty, Resources.N_DefaultDownloadFolderPath));
            // Relative paths are rejected. IsPathRooted also accepts a path such as "\Downloads"
            // that has no drive.
            if (!Path.IsPathRooted(defaultFolderPath))
                throw new ArgumentException(String.Format(Resources.S_TheNameMustBeAbsolutePath, Resources.N_DefaultDownloadFolderPath));
            // A root such as "C:\" must end with exactly one directory separator. "C:" fails the
            // first check.
            if (Path.GetDirectoryName(defaultFolderPath) == null)
            {
                // Only the primary separator is accepted at the end of a root.
                if (defaultFolderPath.Last() != Path.DirectorySeparatorChar)
                    throw new ArgumentException(Resources.S_RootFolderPathMustBeEndWithOneDirectorySeparator);
                if (defaultFolderPath[defaultFolderPath.Length - 2] == Path.DirectorySeparatorChar)
                    throw new ArgumentException(Resources.S_RootFolderPathMustBeEndWithOneDirectorySeparator);
            }
            else if (defaultFolderPath.Last() == Path.DirectorySeparatorChar)
                throw new ArgumentException(Resources.S_FolderPathMustBeNotEndWithDirectorySeparator);
        }

        /// <overloads>Validates this instance.</overloads>
        /// <summary>Validates this instance.</summary>
        /// <exception cref="System.ArgumentException">
        ///     The value of one or more properties is not in an appropriate format.
        /// </exception>
        public void ValidateDefaultFolderPath()
        {
            // Validates the current DefaultFolderPath with the static rules.
            ValidateDefaultFolderPath(DefaultFolderPath);
        }

        /// <summary>Validates this instance.</summary>
        /// <remarks>
        ///     This instance is validated by calling the <see cref="ValidateDefaultFolderPath()" />
        ///     methods.
        /// </remarks>
        /// <exception cref="System.ArgumentException">
        ///     The value of one or more properties is not in an appropriate format.
        /// </exception>
        public override void Validate()
        {
            base.Validate();
            // Base validation runs first. A failure there stops validation before the folder path
            // is checked.
            ValidateDefaultFolderPath();
        }
    }
}
