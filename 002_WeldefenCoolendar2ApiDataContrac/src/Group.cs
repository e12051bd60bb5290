using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>
    /// Represents a Group.
    /// </summary>
    [DataContract]
    public class Group
        : CommunityItem
        , IEquatable<Group>
    {
        private int? parentKey;
        private int priority;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Group class.
        /// </summary>
        public Group()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Group class.
        /// </summary>
        /// <param name="createDefault">Whether or not the defaults should be set.</param>
        public Group(bool createDefault)
            : base(createDefault)
        {
        }

        /// <summary>
        /// Initializes a new instance of the Group class.
        /// </summary>
        /// <param name="objectToImport">The object to import.</param>
        public Group(Group objectToImport)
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
            // Reset leaves a root group with priority 0.
            ParentKey = null;
            Priority = 0;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the unique identifier of the parent.
        /// A null value means it is a root group.
        /// -1 also means it is a root group. Values under -1 is not valid.
        /// </summary>
        [DataMember]
        public int? ParentKey
        {
            get { return parentKey; }
            set { SetProperty(ref parentKey, value); }
        }

        /// <summary>
        /// Gets or sets the priority index of the group in the collection.
        /// </summary>
        [DataMember]
        public int Priority
        {
            get { return priority; }
            set { SetProperty(ref priority, value); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Imports the properties from the specified object to this object.
        /// </summary>
        /// <param name="objectToImport">The object to import.</param>
        public void Import(Group objectToImport)
        {
            if (objectToImport == null)
                throw new ArgumentNullException("objectToImport");

            base.Import(objectToImport);
            ParentKey = objectToImport.ParentKey;
            Priority = objectToImport.Priority;
        }

        #endregion

        #region Overrideden Methods

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        public override int GetHashCode()
        {
            // Only Key feeds the hash. Groups that share Key but differ in ParentKey or Priority
            // hash alike.
            return Key;
        }

        /// <summary>
        /// Determines whether this instance and another specified object have the same value.
        /// </summary>
        /// <param name="obj">The object to compare.</param>
        public override bool Equals(object obj)
        {
            return Equals(obj as Group);
        }

        /// <summary>
        /// Determines whether this instance and another specified Group object have the same value.
        /// </summary>
        /// <param name="other">The Group object to compare.</param>
        public bool Equals(Group other)
        {
            // ParentKey uses lifted nullable equality: null equals only null. A group with
            // ParentKey null is not equal to one with -1, although both are described as root.
            return other != null
                && base.Equals(other)
                && ParentKey == other.ParentKey
                && Priority == other.Priority;
        }

        #endregion

        #region Validations

        private static DataConstraint NameConstraint { get; set; }
        private static DataConstraint DescriptionConstraint { get; set; }

        static Group()
        {
            // The name is required and limited to 256 characters.
            NameConstraint = new DataConstraint
            {
                Nullable = false,
                MaximumLength = 256,
            };

            // The description limit is 1,048,576 characters (2^20). Unlike Name, Nullable is not
            // set here.
            DescriptionConstraint = new DataConstraint
            {
                MaximumLength = 1048576,
            };
        }

        /// <summary>
        /// Tests that the specified name has correct values.
        /// </summary>
        /// <param name="name">The name to test.</param>
        /// <exception cref="ArgumentException">The value was a not valid.</exception>
        public static void ValidateName(string name)
        {
            // Resources.N_GroupName is the label passed to the constraint for this field.
            NameConstraint.Validate(Resources.N_GroupName, name);
        }

        /// <summary>
        /// Tests that the Name has correct values.
        /// </summary>
        /// <exception cref="ArgumentException">The value was a not valid.</exception>
        public void ValidateName()
        {
            ValidateName(this.Name);
        }

        /// <summary>
        /// Tests that the specified description has correct values.
        /// </summary>
        /// <param name="description">The description to test.</param>
        /// <exception cref="ArgumentException">The value was a not valid.</exception>
        public static void ValidateDescription(string description)
        {
            DescriptionConstraint.Validate(Resources.N_Description, description);
        }

        /// <summary>
        /// Tests that the Description has correct values.
        /// </summary>
        /// <exception cref="ArgumentException">The value was a not valid.</exception>
        public void ValidateDescription()
        {
            ValidateDescription(this.Description);
        }

        /// <summary>
        /// Tests that each property has valid values.
        /// </summary>
        /// <exception cref="ArgumentException">At least one value was not valid.</exception>
        public override void Validate()
        {
            base.Validate();
            // Name is checked before Description, so a bad name hides a bad description until it
            // is corrected.
            ValidateName();
            ValidateDescription();
        }

        #endregion
    }
}
