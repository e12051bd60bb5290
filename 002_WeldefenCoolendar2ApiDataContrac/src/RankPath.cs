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
    /// Represents a rank path.
    /// </summary>
    [DataContract]
    public class RankPath
        : DataContractBase
        , IEquatable<RankPath>
    {
        private int rankKey;
        private IList<Rank> ranks;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the RankPath class.
        /// </summary>
        public RankPath()
        {
        }

        /// <summary>
        /// Initializes a new instance of the RankPath class.
        /// </summary>
        /// <param name="createDefault">Whether or not the defaults should be set.</param>
        public RankPath(bool createDefault)
            : base(createDefault)
        {
        }

        /// <summary>
        /// Initializes a new instance of the RankPath class.
        /// </summary>
        /// <param name="objectToImport">The object to import.</param>
        public RankPath(RankPath objectToImport)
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
            RankKey = -1;
            // Reset uses an empty list rather than null, so a freshly reset path passes
            // ValidateRanks.
            Ranks = EmptyArray<Rank>.Value;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the unique identifier of the current rank.
        /// </summary>
        [DataMember]
        public int RankKey
        {
            get { return rankKey; }
            set { SetProperty(ref rankKey, value); }
        }

        /// <summary>
        /// Gets or sets the list of all Ranks in the path.
        /// </summary>
        [DataMember]
        public IList<Rank> Ranks
        {
            get { return ranks; }
            set { SetProperty(ref ranks, value); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Normalize the contents of the container.
        /// </summary>
        public override void Normalize()
        {
            base.Normalize();

            // Only a null list is replaced. Null entries inside an existing list are left for
            // ValidateRanks to reject.
            if (Ranks == null)
                Ranks = EmptyArray<Rank>.Value;
        }

        /// <summary>
        /// Imports the properties from the specified object to this object.
        /// </summary>
        /// <param name="objectToImport">The object to import.</param>
        public void Import(RankPath objectToImport)
        {
            if (objectToImport == null)
                throw new ArgumentNullException("objectToImport");

            base.Import(objectToImport);
            RankKey = objectToImport.RankKey;
            // ToArray gives this path its own fixed-size list, but the Rank objects inside are
            // shared with the source. A null source list stays null; Normalize turns it into an
            // empty array.
            if (objectToImport.Ranks != null)
                Ranks = objectToImport.Ranks.ToArray();
            else
                Ranks = null;
        }

        #endregion

        #region Overrideden Methods

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        public override int GetHashCode()
        {
            // The key is XORed with the rank count, and a null list counts as -1. Key 3 with 1
            // rank gives 2, the same as key 2 with an empty list.
            return RankKey ^ (Ranks == null ? -1 : Ranks.Count);
        }

        /// <summary>
        /// Determines whether this instance and another specified object have the same value.
        /// </summary>
        /// <param name="obj">The object to compare.</param>
        public override bool Equals(object obj)
        {
            return Equals(obj as RankPath);
        }

        /// <summary>
        /// Determines whether this instance and another specified RankPath object have the same value.
        /// </summary>
        /// <param name="other">The RankPath object to compare.</param>
        public bool Equals(RankPath other)
        {
            return other != null
                && base.Equals(other)
                && RankKey == other.RankKey
                && Equals(Ranks, other.Ranks);
        }

        #endregion

        #region Validations

        /// <summary>
        /// Tests that the specified ranks is not null, and it has correct values. The list can be empty.
        /// </summary>
        /// <param name="ranks">The Ranks to test.</param>
        /// <exception cref="ArgumentException">The value was a not valid.</exception>
        public static void ValidateRanks(IList<Rank> ranks)
        {
            // A null list throws ArgumentException. An empty list passes.
            if (ranks == null)
                throw new ArgumentException(String.Format(Resources.S_TheNameCanNotBeNull, "Ranks"));

            foreach (var rank in ranks)
            {
                // ArgumentNullException derives from ArgumentException, so callers catching
                // ArgumentException see both failures.
                if (rank == null)
                    throw new ArgumentNullException(String.Format(Resources.S_TheNameCanNotContainNull, "Ranks"));

                // Each rank runs its full Validate, including the name and description limits, and
                // the first invalid rank stops the loop.
                rank.Validate();
            }
        }

        /// <summary>
        /// Tests that the Ranks is not null, and it has correct values. The list can be empty.
        /// </summary>
        /// <exception cref="ArgumentException">The value was a not valid.</exception>
        public void ValidateRanks()
        {
            ValidateRanks(this.Ranks);
        }

        /// <summary>
        /// Tests that each property has valid values.
        /// </summary>
        /// <exception cref="ArgumentException">At least one value was not valid.</exception>
        public override void Validate()
        {
            base.Validate();
            ValidateRanks();
        }

        #endregion
    }
}
