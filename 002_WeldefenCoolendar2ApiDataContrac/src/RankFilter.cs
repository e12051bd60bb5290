using System;
using System.Runtime.Serialization;

using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>
    /// Represents RankFilter.
    /// </summary>
    [DataContract]
    public class RankFilter
        : Filter
        , IEquatable<RankFilter>
    {
        /// <summary>Value of a root parent key.</summary>
        public const int RootParentKey = -1;

        /// <summary>Value of a deprecated root parent key. Int.MaxValue.</summary>
        private const int DeprecatedRootParentKey = Int32.MaxValue;

        private int? parentKey;
        private string searchWords;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the RankFilter class.
        /// </summary>
        public RankFilter()
        {
        }

        /// <summary>
        /// Initializes a new instance of the RankFilter class.
        /// </summary>
        /// <param name="createDefault">Whether or not the defaults should be set.</param>
        public RankFilter(bool createDefault)
            : base(createDefault)
        {
        }

        /// <summary>
        /// Initializes a new instance of the RankFilter class.
        /// </summary>
        /// <param name="objectToImport">The object to import.</param>
        public RankFilter(RankFilter objectToImport)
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
        /// Supplying a null value means that there is no parent filter, therefore showing all ranks.
        /// Specifying a negative number, in this case constant RootParentKey (-1), will indicate to the service that only root ranks should be fetched.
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
                // Both -1 and Int32.MaxValue count as root. Here the deprecated value is a private
                // constant, so outside code can only name -1. A null ParentKey gives false.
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
        public void Import(RankFilter objectToImport)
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
            return Equals(obj as RankFilter);
        }

        /// <summary>
        /// Determines whether this instance and another specified RankFilter object have the same value.
        /// </summary>
        /// <param name="other">The RankFilter object to compare.</param>
        public bool Equals(RankFilter other)
        {
            // String == is ordinal and case-sensitive. A null ParentKey (all ranks) never equals
            // -1 (root only).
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
        /// <exception cref="ArgumentException">At least one value was not valid.</exception>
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
