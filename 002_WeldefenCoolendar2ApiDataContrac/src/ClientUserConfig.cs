using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>Serves as the base class for types storing user configuration information.</summary>
    [DataContract, KnownType(typeof(SignInConfig))]
    [KnownType(typeof(WindowPersistence))]
    [KnownType(typeof(WindowPersistenceConfig))]
    [KnownType(typeof(WindowConfig))]
    public abstract class ClientUserConfig : DataContractBase, IEquatable<ClientUserConfig>
    {
        // See MSDN documentation: http://msdn.microsoft.com/en-us/library/system.environment.specialfolder.aspx
        const String CompanyName = "Melmemex";
        /// <summary>
        /// Used as a folder name under the application data folder. Changing it moves where
        /// settings are read and written, and existing files are left behind.
        /// </summary>
        const String ShortProductName = "Coolendar 2";

        /// <summary>
        /// Evaluated once at type initialization from the entry assembly's location, so an entry
        /// assembly must exist by then.
        /// </summary>
        internal static readonly String BasePathFromAssembly = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Config");
        /// <summary>
        /// Per-user roaming application data folder. This is the fallback when no Config folder
        /// sits beside the executable.
        /// </summary>
        internal static readonly String BasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), CompanyName, ShortProductName, "Config");

        // See MSDN documentation: http://msdn.microsoft.com/en-us/library/system.security.cryptography.protecteddata.aspx
        // Placeholder entropy; supply the application's own 14 bytes.
        static readonly Byte[] Entropy = new Byte[] {0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0};

        /// <summary>Creates an instance.</summary>
        public ClientUserConfig()
        {
        }

        /// <summary>
        ///     Creates an instance with the option for creating default values.
        /// </summary>
        /// <param name="createDefault">
        ///     True to create an instance with default values,
        ///     otherwise create an empty instance.
        /// </param>
        public ClientUserConfig(Boolean createDefault) : base(createDefault)
        {
        }

        /// <summary>
        ///     Creates an instance to import from an existing instance.
        /// </summary>
        /// <param name="objectToImport">An existing instance to copy.</param>
        public ClientUserConfig(ClientUserConfig objectToImport)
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
            // A defaulted instance writes to the per-user folder rather than the folder beside the
            // executable.
            IsBasePathFromAssembly = false;
        }

        /// <summary>
        /// This field has no DataMember, so it is never serialized. The loader sets it after
        /// parsing, from where the file was looked for.
        /// </summary>
        Boolean isBasePathFromAssembly;

        /// <summary>
        /// Records which base path was chosen for reading, so that GetFilePathForWrite saves to the
        /// same place.
        /// </summary>
        protected Boolean IsBasePathFromAssembly
        {
            get { return isBasePathFromAssembly; }
            set { SetProperty(ref isBasePathFromAssembly, value); }
        }

        /// <summary>
        ///     Determines the absolute file path of the XML file where the configuration information is
        ///     stored, for reading.
        /// </summary>
        /// <param name="absoluteFilePath">The file name.</param>
        /// <param name="isBasePathFromAssembly">
        ///     Returns a flag indicating whether the base path is derived
        ///     from the assembly base.
        /// </param>
        /// <returns>The absolute file path determined.</returns>
        /// <remarks>
        /// It is used for determining the appropriate base path of the absolute file path
        /// for reading the configuration information stored as an XML file.
        /// </remarks>
        protected static String GetFilePathForRead(String absoluteFilePath, out Boolean isBasePathFromAssembly)
        {
            // The name is appended by string concatenation, not Path.Combine, so it must start
            // with a separator. For example, "\DownloadConfig.xml" gives "<exe
            // folder>\Config\DownloadConfig.xml".
            if (absoluteFilePath == null) throw new ArgumentNullException("absoluteFilePath");

            // "Config" directory beside the executable if present (portable), otherwise "%appData%\Melmemex\Coolendar 2\Config" directory.
            var absoluteFilePathFromAssembly = BasePathFromAssembly + absoluteFilePath;
            isBasePathFromAssembly = true;

            // Only the existence of the folder decides this, not whether the file is in it. An
            // empty Config folder beside the executable still switches reads and writes there.
            if (Directory.Exists(BasePathFromAssembly)) return absoluteFilePathFromAssembly;

            isBasePathFromAssembly = false;
            return BasePath + absoluteFilePath;
        }

        /// <summary>
        ///     Determines the absolute file path of the XML file where the configuration information is
        ///     stored, for writing.
        /// </summary>
        /// <param name="absoluteFilePath">The file name.</param>
        /// <returns>The absolute file path determined.</returns>
        /// <remarks>
        /// It is used for determining the appropriate base path of the absolute file path
        /// for writing the configuration information stored as an XML file.
        /// In Windows, the configuration information of the application is stored separately
        /// based on the current user's roaming profile.
        /// </remarks>
        protected String GetFilePathForWrite(String absoluteFilePath)
        {
            if (absoluteFilePath == null) throw new ArgumentNullException("absoluteFilePath");

            // Mirrors the choice made in GetFilePathForRead through the IsBasePathFromAssembly
            // flag.
            if (!IsBasePathFromAssembly) return BasePath + absoluteFilePath;
            return BasePathFromAssembly + absoluteFilePath;
        }

        /// <summary>Reads configuration information from the XML file.</summary>
        /// <param name="filePath">The absolute file path to read.</param>
        /// <returns>A string containing the serialized configuration information.</returns>
        protected static String ReadFromFile(String filePath)
        {
            if (filePath == null) throw new ArgumentNullException("filePath");

            // Byte order mark detection is on. A file with a UTF-8 or UTF-16 BOM is decoded
            // accordingly, and a file without a BOM is read as UTF-16 little-endian.
            using (var stream = new StreamReader(filePath, Encoding.Unicode, true)) return stream.ReadToEnd();
        }

        /// <summary>Writes configuration information to the XML file.</summary>
        /// <param name="filePath">The absolute file path to write.</param>
        /// <param name="value">The serialized configuration information.</param>
        protected static void WriteToFile(String filePath, String value)
        {
            if (filePath == null) throw new ArgumentNullException("filePath");

            // Creates any missing folders, for example on the first save under application data.
            // Nothing happens if the folders already exist.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));

            // false means an existing file is overwritten, not appended to. UTF-16 with a BOM
            // matches what ReadFromFile expects.
            using (var stream = new StreamWriter(filePath, false, Encoding.Unicode)) stream.Write(value);
        }

        /// <summary>Encrypts a specified value.</summary>
        /// <param name="value">The value to encrypt.</param>
        /// <param name="scope">The scope to encrypt.</param>
        /// <returns>The encrypted string of the specified value.</returns>
        /// <remarks>
        /// See MSDN documentation:
        /// http://msdn.microsoft.com/en-us/library/system.security.cryptography.protecteddata.aspx
        /// </remarks>
        protected static String Protect(String value, DataProtectionScope scope = DataProtectionScope.CurrentUser)
        {
            if (value == null) throw new ArgumentNullException("value");
            // The UTF-8 bytes are encrypted with the Windows data protection API and then
            // Base64-encoded, so the result can be stored as XML text. Unprotect must use the same
            // entropy and scope.
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), Entropy, scope));
        }

        /// <summary>Decrypts a specified value.</summary>
        /// <param name="value">The value to decrypt.</param>
        /// <param name="scope">The scope to decrypt.</param>
        /// <returns>The decrypted string of the specified value.</returns>
        protected static String Unprotect(String value, DataProtectionScope scope = DataProtectionScope.CurrentUser)
        {
            if (value == null) throw new ArgumentNullException("value");
            // Reverses Protect. Text that is not Base64 throws FormatException, and data protected
            // by another user or with other entropy or scope throws CryptographicException.
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), Entropy, scope));
        }

        /// <overloads>Overwrites this instance by copying properties of another instance.</overloads>
        /// <summary>Overwrites this instance by copying properties of another instance.</summary>
        /// <param name="objectToImport">An existing instance to copy.</param>
        public void Import(ClientUserConfig objectToImport)
        {
            // The argument is checked before the base copy, so a null argument leaves this
            // instance unchanged.
            if (objectToImport == null) throw new ArgumentNullException("objectToImport");

            // Copying properties of the base class
            base.Import(objectToImport);

            // Copying own properties
            IsBasePathFromAssembly = objectToImport.IsBasePathFromAssembly;
        }

        /// <summary>Returns the hash code for this instance.</summary>
        /// <returns>Returns the hash code by calculating XOR of hash codes of all properties.</returns>
        public override Int32 GetHashCode()
        {
            // Only the flag is hashed: 0 for the assembly-relative base path and 1 for the
            // per-user path.
            return IsBasePathFromAssembly ? 0 : 1;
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
        /// <seealso cref="IsEqual(ClientUserConfig, ClientUserConfig)" />
        public override Boolean Equals(Object obj)
        {
            return Equals(obj as ClientUserConfig);
        }

        /// <summary>Determines whether two objects are equal.</summary>
        /// <param name="other">The other object to compare.</param>
        /// <returns>Returns true if the two specified objects are equal. Otherwise returns false.</returns>
        /// <remarks>
        ///     Two objects are equal if their data properties are equal.
        /// </remarks>
        public Boolean Equals(ClientUserConfig other)
        {
            // Two configurations loaded from different base paths are unequal even when their
            // serialized data is identical.
            if (other == null) return false;
            return base.Equals(other) &&
                   IsBasePathFromAssembly == other.IsBasePathFromAssembly;
        }
    }
}
