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
    /// Represents a group path.
    /// </summary>
    [DataContract]
    public class GroupPath
        : DataContractBase
        , IEquatable<GroupPath>
    {
        private int groupKey;
        private IList<Group> groups;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the GroupPath class.
        /// </summary>
        public GroupPath()
        {
        }

        /// <summary>
        /// Initializes a new instance of the GroupPath class.
        /// </summary>
        /// <param name="createDefault">Whether or not the defaults should be set.</param>
        public GroupPath(bool createDefault)
            : base(createDefault)
        {
        }

        /// <summary>
        /// Initializes a new instance of the GroupPath class.
        /// </summary>
        /// <param name="objectToImport">The object to import.</param>
        public GroupPath(GroupPath objectToImport)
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
            GroupKey = -1;
            // Reset uses an empty list rather than null, so a freshly reset path passes
            // ValidateGroups.
            Groups = EmptyArray<Group>.Value;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the unique identifier of the current group.
        /// </summary>
        [DataMember]
        public int GroupKey
        {
            get { return groupKey; }
            set { SetProperty(ref groupKey, value); }
        }

        /// <summary>
        /// Gets or sets the list of all Groups in the path.
        /// </summary>
        [DataMember]
        public IList<Group> Groups
        {
            get { return groups; }
            set { SetProperty(ref groups, value); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Normalize the contents of the container.
        /// </summary>
        public override void Normalize()
        {
            base.Normalize();

            // Only a null list is replaced. An existing list, including null entries inside it, is
            // left as it is.
            if (Groups == null)
                Groups = EmptyArray<Group>.Value;
        }

        /// <summary>
        /// Imports the properties from the specified object to this object.
        /// </summary>
        /// <param name="objectToImport">The object to import.</param>
        public void Import(GroupPath objectToImport)
        {
            if (objectToImport == null)
                throw new ArgumentNullException("objectToImport");

            base.Import(objectToImport);
            GroupKey = objectToImport.GroupKey;
            // ToArray gives this path its own list, but the Group objects inside are shared with
            // the source. The copy is a fixed-size array, so Add or Remove through IList throws
            // NotSupportedException. A null source list stays null here; Normalize turns it into
            // an empty array.
            if (objectToImport.Groups != null)
                Groups = objectToImport.Groups.ToArray();
            else
                Groups = null;
        }

        #endregion

        #region Overrideden Methods

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        public override int GetHashCode()
        {
            // The key is XORed with the group count, and a null list counts as -1. Key 5 with 2
            // groups gives 7, the same as key 7 with an empty list; key 5 with null gives 5 ^ -1 =
            // -6.
            return GroupKey ^ (Groups == null ? -1 : Groups.Count);
        }

        /// <summary>
        /// Determines whether this instance and another specified object have the same value.
        /// </summary>
        /// <param name="obj">The object to compare.</param>
        public override bool Equals(object obj)
        {
            return Equals(obj as GroupPath);
        }

        /// <summary>
        /// Determines whether this instance and another specified GroupPath object have the same value.
        /// </summary>
        /// <param name="other">The GroupPath object to compare.</param>
        public bool Equals(GroupPath other)
        {
            return other != null
                && base.Equals(other)
                && GroupKey == other.GroupKey
                && Equals(Groups, other.Groups);
        }

        #endregion

        #region Validations

        /// <summary>
        /// Tests that the specified groups is not null, and it has correct values. The list can be empty.
        /// </summary>
        /// <param name="groups">The Groups to test.</param>
        /// <exception cref="ArgumentException">The value was a not valid.</exception>
        public static void ValidateGroups(IList<Group> groups)
        {
            // A null list throws ArgumentException. An empty list passes, since the loop body
            // never runs.
            if (groups == null)
                throw new ArgumentException(String.Format(Resources.S_TheNameCanNotBeNull, "Groups"));

            foreach (var group in groups)
            {
                // ArgumentNullException derives from ArgumentException, so callers catching
                // ArgumentException see both failures.
                if (group == null)
                    throw new ArgumentNullException(String.Format(Resources.S_TheNameCanNotContainNull, "Groups"));

                // Each group runs its own full Validate, and the first invalid group stops the
                // loop.
                group.Validate();
            }
        }

        /// <summary>
        /// Tests that the Groups is not null, and it has correct values. The list can be empty.
        /// </summary>
        /// <exception cref="ArgumentException">The value was a not valid.</exception>
        public void ValidateGroups()
        {
            ValidateGroups(this.Groups);
        }

        /// <summary>
        /// Tests that each property has valid values.
        /// </summary>
        /// <exception cref="ArgumentException">At least one value was not valid.</exception>
        public override void Validate()
        {
            base.Validate();
            ValidateGroups();
        }

        #endregion
    }
}
