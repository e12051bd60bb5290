/*
 * Holds a user's per-address window layout: two lists of WindowPersistence entries plus the
 * address, user key and user id that identify them. Load and Save map the address and key to a
 * file name through a SHA-256 hash, and read or write the serialized object through base-class
 * helpers. Both run NormalizeNValidate, so normalization cleans the lists before validation
 * inspects them. On load, any failure after the argument checks yields a default config instead of
 * an exception. Import deep-copies the lists through the WindowPersistence copy constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using Weldefen.Coolendar2Api.DataContracts.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.DataContracts
{
    [DataContract]
    public class WindowPersistenceConfig : ClientUserConfig, IEquatable<WindowPersistenceConfig>
    {
        // To change the def. value: Just change the code in the Reset-method.

        #region Constants

        internal static readonly string AbsoluteFolderPath = Path.DirectorySeparatorChar + "WindowPersistenceConfig";

        #endregion

        #region Fields

        private string address;
        private int userKey;
        private string userId;
        private IList<WindowPersistence> latestClosedWindowPersistences;
        private IList<WindowPersistence> windowPersistences;

        #endregion

        #region Constructors

        public WindowPersistenceConfig()
        {
        }

        public WindowPersistenceConfig(bool createDefault) 
            : base(createDefault)
        {
        }

        public WindowPersistenceConfig(WindowPersistenceConfig objectToImport)
        {
            // NOTE: This constructor can be protected or private, since WCF does not require it, but if it causes problems then simply set it to public like the other constructors.
            Import(objectToImport);
        }

        /// <summary>
        /// Empty arrays rather than null let both list validations pass on a fresh object. The
        /// placeholder address is not whitespace and the placeholder user id is not empty, so they
        /// pass ValidateAddress and ValidateUserId.
        /// </summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();

            Address = "Unknown address";
            UserKey = -1;
            UserId = "Unknown user";
            LatestClosedWindowPersistences = Data.EmptyArray<WindowPersistence>.Value;
            WindowPersistences = Data.EmptyArray<WindowPersistence>.Value;
        }

        #endregion

        #region Properties

        [DataMember] // State that is persisted.
        public string Address
        {
            get
            {
                return address;
            }
            set
            {
                SetProperty(ref address, value);
            }
        }

        [DataMember] // State that is persisted.
        public int UserKey
        {
            get
            {
                return userKey;
            }
            set
            {
                SetProperty(ref userKey, value);
            }
        }

        [DataMember] // State that is persisted.
        public string UserId
        {
            get
            {
                return userId;
            }
            set
            {
                SetProperty(ref userId, value);
            }
        }

        [DataMember]
        public IList<WindowPersistence> LatestClosedWindowPersistences
        {
            get
            {
                return latestClosedWindowPersistences;
            }
            set
            {
                SetProperty(ref latestClosedWindowPersistences, value);
            }
        }

        [DataMember]
        public IList<WindowPersistence> WindowPersistences
        {
            get
            {
                return windowPersistences;
            }
            set
            {
                SetProperty(ref windowPersistences, value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The file name is the upper-case hex SHA-256 of the UTF-8 address, always 64 characters,
        /// followed by the user key in parentheses. For key 5 it ends in "(5).xml", and for key -1
        /// in "(-1).xml". Different users at one address are separated by the key, not by the user
        /// id.
        /// </summary>
        private static string GetAbsoluteFilePath(string address, int userKey)
        {
            var mySHA256 = new SHA256Managed();
            byte[] hash = mySHA256.ComputeHash(Encoding.UTF8.GetBytes(address));
            var hashString = new StringBuilder();
            foreach (byte x in hash)
            {
                hashString.AppendFormat("{0:X2}", x);
            }

            return Path.Combine(AbsoluteFolderPath, hashString + "(" + userKey + ").xml");
        }

        /// <summary>
        /// Invalid address or userId arguments throw before the try block and are not turned into a
        /// default config. After that, the file is resolved, parsed, stamped with the caller's user
        /// id and then normalized and validated.
        /// </summary>
        public static WindowPersistenceConfig Load(string address, int userKey, string userId)
        {
            ValidateAddress(address);
            ValidateUserId(userId);

            bool isBasePathFromAssembly;
            string absoluteFilePath = GetAbsoluteFilePath(address, userKey);
            string filePath = GetFilePathForRead(absoluteFilePath, out isBasePathFromAssembly);
            try
            {
                var objectLoaded = Parse<WindowPersistenceConfig>(ReadFromFile(filePath));

                objectLoaded.IsBasePathFromAssembly = isBasePathFromAssembly;

                // The caller's userId replaces whatever was stored. This happens before
                // NormalizeNValidate, so the id check sees the argument. Address and UserKey are
                // kept as read from the file.
                objectLoaded.UserId = userId;

                objectLoaded.NormalizeNValidate();

                return objectLoaded;
            }
            catch (Exception)
            { // NOTE: Should handle file not found.
                // Any exception from reading, parsing, normalizing or validating lands here. The
                // caller gets a reset config carrying the requested identity and the base-path
                // flag that was already computed, and the stored layout is discarded.
                return new WindowPersistenceConfig(true)
                {
                    IsBasePathFromAssembly = isBasePathFromAssembly,
                    Address = address,
                    UserKey = userKey,
                    UserId = userId,
                };
            }
        }

        /// <summary>
        /// Normalizes and validates first, so an invalid object throws and nothing is written. The
        /// target file comes from the current Address and UserKey, so changing either one saves to
        /// a different file.
        /// </summary>
        public void Save()
        {
            NormalizeNValidate();

            WriteToFile(GetFilePathForWrite(GetAbsoluteFilePath(Address, UserKey)), Serialize());
        }

        /// <summary>
        /// A null list becomes an empty array. Each non-null entry is normalized in place, so the
        /// objects inside the caller's list change too. The result is always a new array.
        /// </summary>
        private static IList<WindowPersistence> NormalizeWindowPersistences(IList<WindowPersistence> windowPersistences)
        {
            if (windowPersistences == null)
            {
                return Data.EmptyArray<WindowPersistence>.Value;
            }

            foreach (var item in windowPersistences)
            {
                if (item != null)
                {
                    item.Normalize();
                }
            }

            // Distinct runs after normalization, so entries that only differed before repair
            // collapse into one, using WindowPersistence.Equals and GetHashCode. Null entries
            // survive as at most one null, which ValidateWindowPersistencesRaw then rejects.
            windowPersistences = windowPersistences.Distinct().ToArray();
            return windowPersistences;
        }

        /// <summary>
        /// A whitespace-only address and an empty user id are set to null, so Validate reports them
        /// as invalid. A user id of spaces is not empty and is kept.
        /// </summary>
        public override void Normalize()
        {
            base.Normalize();

            if (String.IsNullOrWhiteSpace(Address))
            {
                Address = null;
            }

            if (String.IsNullOrEmpty(UserId))
            {
                UserId = null;
            }

            LatestClosedWindowPersistences = NormalizeWindowPersistences(LatestClosedWindowPersistences);
            WindowPersistences = NormalizeWindowPersistences(WindowPersistences);
        }

        /// <summary>
        /// Makes a deep copy so the imported config shares no WindowPersistence instances with the
        /// source. Unlike normalization, a null list stays null. A null entry throws
        /// ArgumentNullException through the copy constructor's Import.
        /// </summary>
        private static IList<WindowPersistence> ImportWindowPersistences(IList<WindowPersistence> windowPersistences)
        {
            if (windowPersistences == null)
            {
                return null;
            }
            else
            {
                IList<WindowPersistence> returnWindowPersistences = new WindowPersistence[windowPersistences.Count];
                for (int i = 0; i < returnWindowPersistences.Count; i++)
                {
                    returnWindowPersistences[i] = new WindowPersistence(windowPersistences[i]);
                }
                return returnWindowPersistences;
            }
        }

        public void Import(WindowPersistenceConfig objectToImport)
        {
            if (objectToImport == null)
            {
                throw new ArgumentNullException("objectToImport");
            }

            base.Import(objectToImport);

            Address = objectToImport.Address;
            UserKey = objectToImport.UserKey;
            UserId = objectToImport.UserId;
            LatestClosedWindowPersistences = ImportWindowPersistences(objectToImport.LatestClosedWindowPersistences);
            WindowPersistences = ImportWindowPersistences(objectToImport.WindowPersistences);
        }

        /// <summary>
        /// Mixes the base hash with the two list counts, using -1 for a null list. For example,
        /// lists of 2 and 3 entries contribute 2 ^ 3 = 1, so the same counts in either order give
        /// the same value.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode() ^
                   (LatestClosedWindowPersistences != null ? LatestClosedWindowPersistences.Count : -1) ^
                   (WindowPersistences != null ? WindowPersistences.Count : -1);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as WindowPersistenceConfig);
        }

        public bool Equals(WindowPersistenceConfig other)
        {
            if (other == null)
            {
                return false;
            }

            return base.Equals(other) &&
                   Address == other.Address &&
                   UserKey == other.UserKey &&
                   UserId == other.UserId &&
                   DataContractBase.Equals(LatestClosedWindowPersistences, other.LatestClosedWindowPersistences) &&
                   DataContractBase.Equals(WindowPersistences, other.WindowPersistences);
        }

        #endregion

        #region Validation

        /// <summary>
        /// Requires a non-null list with no null entries, and validates every entry. The first
        /// failing entry's exception propagates unchanged.
        /// </summary>
        private static void ValidateWindowPersistencesRaw(IList<WindowPersistence> windowPersistences, string propertyName)
        {
            if (windowPersistences == null)
            {
                throw new ArgumentNullException(String.Format(Resources.S_TheNameCanNotBeNull, propertyName));
            }

            foreach (var item in windowPersistences)
            {
                if (item == null)
                {
                    throw new ArgumentNullException(String.Format(Resources.S_TheNameCanNotContainNull, propertyName));
                }
                item.Validate();
            }
        }

        public static void ValidateAddress(string address)
        {
            if (String.IsNullOrWhiteSpace(address))
            {
                throw new ArgumentException(String.Format(Resources.S_TheNameCanNotBeNullOrWhitespace, "Address"));
            }
        }

        public void ValidateAddress()
        {
            ValidateAddress(Address);
        }

        /// <summary>
        /// Only null and the empty string are rejected here. This matches Normalize, which clears
        /// only an empty user id, whereas the address also rejects whitespace.
        /// </summary>
        public static void ValidateUserId(string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                throw new ArgumentException(String.Format(Resources.S_TheNameCanNotBeNullOrEmpty, "UserId"));
            }
        }

        public void ValidateUserId()
        {
            ValidateUserId(UserId);
        }

        public static void ValidateLatestClosedWindowPersistences(IList<WindowPersistence> latestClosedWindowPersistences)
        {
            ValidateWindowPersistencesRaw(latestClosedWindowPersistences, "LatestClosedWindowPersistences");
        }

        public static void ValidateWindowPersistences(IList<WindowPersistence> windowPersistences)
        {
            ValidateWindowPersistencesRaw(windowPersistences, "WindowPersistences");
        }
        
        public void ValidateLatestClosedWindowPersistences()
        {
            ValidateLatestClosedWindowPersistences(LatestClosedWindowPersistences);
        }

        public void ValidateWindowPersistences()
        {
            ValidateWindowPersistences(WindowPersistences);
        }
        #endregion

        /// <summary>
        /// Runs the base checks and then each property check in order, throwing at the first
        /// failure. Normalize must run first for repaired values and null lists to pass, which is
        /// why Load and Save call NormalizeNValidate.
        /// </summary>
        public override void Validate()
        {
            base.Validate();
            ValidateAddress();
            ValidateUserId();
            ValidateLatestClosedWindowPersistences();
            ValidateWindowPersistences();
        }
    }
}
