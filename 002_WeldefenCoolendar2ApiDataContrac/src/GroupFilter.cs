using System;
using System.Runtime.Serialization;

using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>
    /// Represents GroupFilter.
    /// </summary>
    [DataContract]
    public class GroupFilter
        : Filter
        , IEquatable<GroupFilter>
    {
        /// <summary>Value of a root parent key.</summary>
        public const int RootParentKey = -1;

        /// <summary>Value of a deprecated root parent key. Int.MaxValue.</summary>
        public const int DeprecatedRootParentKey = Int32.MaxValue;

        private int? parentKey;
        private string searchWords;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the GroupFilter class.
        /// </summary>
        public GroupFilter()
        {
        }

        /// <summary>
        /// Initializes a new instance of the GroupFilter class.
        /// </summary>
        /// <param name="createDefault">Whether or not the defaults should be set.</param>
        public GroupFilter(bool createDefault)
            : base(createDefault)
        {
        }

        /// <summary>
        /// Initializes a new instance of the GroupFilter class.
        /// </summary>
        /// <param name="objectToImport">The object to import.</param>
        public GroupFilter(GroupFilter objectToImport)
        {
            Import(objectToImport);
        }

        #endregion // Constructors

        #region DataContractBase implementation

        /// <summary>
        /// Resets all properties to their default values.
        /// </summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            // Null ParentKey and null SearchWords mean no parent filter and no text filter.
            ParentKey = null;
            SearchWords = null;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the unique identifier of the parent.
        /// Supplying a null value means that there is no parent filter, therefore showing all groups.
        /// Specifying a negative number, in this case constant RootParentKey (-1), will indicate to the service that only root groups should be fetched.
        /// </summary>
        [DataMember]
        public int? ParentKey
        {
            get { return parentKey; }
            set { SetProperty(ref parentKey, value); }
        }

        /// <summary>
        /// Gets whether the ParentKey is a root parent key.
        /// </summary>
        public bool IsRootParentKey
        {
            get
            {
                // Both -1 and Int32.MaxValue count as root. A null ParentKey gives false, since
                // lifted == with null is false. Other negatives such as -2 are not reported as
                // root by this property.
                return ParentKey == RootParentKey
                    || ParentKey == DeprecatedRootParentKey;
            }
        }

        /// <summary>
        /// Gets or sets the words of the search.
        /// </summary>
        [DataMember]
        public string SearchWords
        {
            get { return searchWords; }
            set { SetProperty(ref searchWords, value); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Normalize the contents of the container.
        /// </summary>
        public override void Normalize()
        {
            base.Normalize();
            // Search words are normalized after the base state. Equals compares the stored text,
            // so normalize both filters before comparing them.
            SearchWords = NormalizeSearchWords(SearchWords);
        }

        /// <summary>
        /// Imports the properties from the specified object to this object.
        /// </summary>
        /// <param name="objectToImport">The object to import.</param>
        public void Import(GroupFilter objectToImport)
        {
            if (objectToImport == null)
                throw new ArgumentNullException("objectToImport");

            base.Import(objectToImport);
            ParentKey = objectToImport.ParentKey;
            SearchWords = objectToImport.SearchWords;
        }

        #endregion

        #region Overrideden Methods

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        public override int GetHashCode()
        {
            if (ParentKey.HasValue)
            {
                // Null and a ParentKey of 0 both hash to 0. The root key -1 hashes to -1.
                return ParentKey.Value;
            }
            return 0;
        }

        /// <summary>
        /// Determines whether this instance and another specified object have the same value.
        /// </summary>
        /// <param name="obj">The object to compare.</param>
        public override bool Equals(object obj)
        {
            return Equals(obj as GroupFilter);
        }

        /// <summary>
        /// Determines whether this instance and another specified GroupFilter object have the same value.
        /// </summary>
        /// <param name="other">The GroupFilter object to compare.</param>
        public bool Equals(GroupFilter other)
        {
            // String == is ordinal and case-sensitive, so search words that differ only in letter
            // case or spacing compare unequal. A null ParentKey (all groups) never equals -1 (root
            // only).
            return other != null
                && base.Equals(other)
                && ParentKey == other.ParentKey
                && SearchWords == other.SearchWords;
        }

        #endregion

        #region Validations

        /// <summary>
        /// Tests that searchWords has correct values.
        /// </summary>
        public void ValidateSearchWords()
        {
            ValidateSearchWords(this.SearchWords);
        }

        /// <summary>
        /// Tests that each property has valid values.
        /// </summary>
        /// <exception cref="System.ArgumentException">At least one value was not valid.</exception>
        public override void Validate()
        {
            base.Validate();
            // Only the base state and SearchWords are checked. ParentKey passes whatever its
            // value.
            ValidateSearchWords();
        }

        #endregion
    }
}
