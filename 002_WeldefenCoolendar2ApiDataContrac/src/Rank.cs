using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>
    /// Represents a Rank.
    /// </summary>
    [DataContract]
    public class Rank
        : DataContractBase
        , IEquatable<Rank>
    {
        private int key;
        private int? parentKey;
        private string name;
        private string description;
        private int priority;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the Rank class.
        /// </summary>
        public Rank()
        {
        }

        /// <summary>
        /// Initializes a new instance of the Rank class.
        /// </summary>
        /// <param name="createDefault">Whether or not the defaults should be set.</param>
        public Rank(bool createDefault)
            : base(createDefault)
        {
        }

        /// <summary>
        /// Initializes a new instance of the Rank class.
        /// </summary>
        /// <param name="objectToImport">The object to import.</param>
        public Rank(Rank objectToImport)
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
            // Reset gives key -1, no parent and no description.
            Key = -1;
            ParentKey = null;
            // String.Format with no arguments returns the text unchanged. This default name is
            // non-null and under 256 characters, so a reset rank passes ValidateName.
            Name = String.Format("Unnamed rank");
            Description = null;
            Priority = 0;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the unique identifier of the rank.
        /// </summary>
        [DataMember]
        public int Key
        {
            get { return key; }
            set { SetProperty(ref key, value); }
        }

        /// <summary>
        /// Gets or sets the unique identifier of the parent.
        /// A null value means it is a root group/rank.
        /// -1 also means it is a root group/rank. Values under -1 is not valid.
        /// </summary>
        [DataMember]
        public int? ParentKey
        {
            get { return parentKey; }
            set { SetProperty(ref parentKey, value); }
        }

        /// <summary>
        /// Gets or sets the name of the rank.
        /// </summary>
        [DataMember]
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        /// <summary>
        /// Gets or sets the description of the rank.
        /// </summary>
        [DataMember]
        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        /// <summary>
        /// Gets or sets the priority index of the rank in the collection.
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
        /// Normalize the contents of the container.
        /// </summary>
        public override void Normalize()
        {
            base.Normalize();
            // Empty or whitespace-only descriptions, such as "   ", become null. Name is not
            // trimmed or changed.
            if (String.IsNullOrWhiteSpace(Description))
                Description = null;
        }

        /// <summary>
        /// Imports the properties from the specified object to this object.
        /// </summary>
        /// <param name="objectToImport">The object to import.</param>
        public void Import(Rank objectToImport)
        {
            if (objectToImport == null)
                throw new ArgumentNullException("objectToImport");

            // The null check runs before the base import, so no field is overwritten from a null
            // source.
            base.Import(objectToImport);
            Key = objectToImport.Key;
            ParentKey = objectToImport.ParentKey;
            Name = objectToImport.Name;
            Description = objectToImport.Description;
            Priority = objectToImport.Priority;
        }

        #endregion

        #region Overrideden Methods

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        public override int GetHashCode()
        {
            // Only Key feeds the hash, which stays consistent because Equals also requires equal
            // Key.
            return Key;
        }

        /// <summary>
        /// Determines whether this instance and another specified object have the same value.
        /// </summary>
        /// <param name="obj">The object to compare.</param>
        public override bool Equals(object obj)
        {
            return Equals(obj as Rank);
        }

        /// <summary>
        /// Determines whether this instance and another specified Rank object have the same value.
        /// </summary>
        /// <param name="other">The Rank object to compare.</param>
        public bool Equals(Rank other)
        {
            // Description is compared as stored, so "" and null compare unequal until Normalize
            // has run on both. ParentKey null and -1 also compare unequal.
            return other != null
                && base.Equals(other)
                && Key == other.Key
                && ParentKey == other.ParentKey
                && Name == other.Name
                && Description == other.Description
                && Priority == other.Priority;
        }

        #endregion

        #region Validations

        private static DataConstraint NameConstraint { get; set; }
        private static DataConstraint DescriptionConstraint { get; set; }

        static Rank()
        {
            // These limits match Group: a required name of at most 256 characters and a
            // description of at most 1,048,576.
            NameConstraint = new DataConstraint
            {
                Nullable = false,
                MaximumLength = 256,
            };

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
            // Resources.N_RankName is the label passed to the constraint for this field.
            NameConstraint.Validate(Resources.N_RankName, name);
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
            // Name is checked before Description. ParentKey and Priority have no check here.
            base.Validate();
            ValidateName();
            ValidateDescription();
        }

        #endregion
    }
}
