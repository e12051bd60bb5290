/*
 * Describes a user account on top of CommunityItem: a text Id, admin and availability flags, and
 * an optional IsMan value. The static constructor builds three shared DataConstraint instances
 * once. ValidateId, ValidateName and ValidateDescription apply those constraints, the last two to
 * the inherited Name and Description. Import copies every member after the base and Equals
 * compares them all, while GetHashCode uses only the inherited Key.
 */
using System;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
    [DataContract]
    public class User : CommunityItem, IEquatable<User>
    {
        #region Fields

        private string id;
        private bool isAdmin;
        private bool isAvailable;
        private bool? isMan;

        /// <summary>
        /// These constraints are shared by all instances and set once by the static constructor
        /// before any User is used.
        /// </summary>
        private static DataConstraint IdConstraint { get; set; }
        private static DataConstraint NameConstraint { get; set; }
        private static DataConstraint DescriptionConstraint { get; set; }

        static User()
        {
            // Id and name are not nullable and have a maximum length of 256. The description has a
            // maximum length of 1024 * 1024 = 1,048,576 and sets no Nullable rule.
            IdConstraint = new DataConstraint { Nullable = false, MaximumLength = 256 };
            NameConstraint = new DataConstraint { Nullable = false, MaximumLength = 256 };
            DescriptionConstraint = new DataConstraint { MaximumLength = 1024 * 1024 };
        }

        #endregion

        #region Constructors

        public User()
        {
        }

        public User(bool createDefault)
            : base(createDefault)
        {
        }

        public User(User objectToImport)
        {
            this.Import(objectToImport);
        }

        #endregion

        #region Initialization

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            // A non-null text, so a reset user is not rejected by IdConstraint's non-null rule.
            this.Id = "Unkown";
            this.IsAdmin = false;
            this.IsAvailable = false;
            this.IsMan = null;
        }

        #endregion

        #region General

        #region Id

        #region Declaration

        [DataMember]
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Id")]
        public string Id
        {
            get { return this.id; }
            set { this.SetProperty(ref this.id, value); }
        }

        #endregion

        #region Helpers

        /// <exception cref="ArgumentException">the name is not valid.</exception>
        public static void ValidateId(string id)
        {
            // Failures are reported under the N_UserId resource name.
            IdConstraint.Validate(Resources.N_UserId, id);
        }

        /// <exception cref="ArgumentException">id is not valid.</exception>
        public void ValidateId()
        {
            ValidateId(this.Id);
        }

        #endregion

        #endregion

        #region IsAdmin

        #region Declaration

        [DataMember]
        public bool IsAdmin
        {
            get { return this.isAdmin; }
            set { this.SetProperty(ref this.isAdmin, value); }
        }

        #endregion

        #region Helpers
        #endregion

        #endregion

        #region IsAvailable

        #region Declaration

        [DataMember]
        public bool IsAvailable
        {
            get { return this.isAvailable; }
            set { this.SetProperty(ref this.isAvailable, value); }
        }

        #endregion

        #region Helpers
        #endregion

        #endregion

        #region IsMan

        #region Declaration

        /// <summary>
        /// value for noting current state of user.
        /// if true, the user is man
        /// if false, the user is woman.
        /// if null, nothing to told.
        /// </summary>
        [DataMember]
        public bool? IsMan
        {
            get { return this.isMan; }
            set { this.SetProperty(ref isMan, value); }
        }

        #endregion

        #endregion

        #region Helpers

        /// <exception cref="ArgumentException">the name is not valid.</exception>
        public static void ValidateName(string name)
        {
            // Failures are reported under N_UserName. The instance overload passes the inherited
            // Name.
            NameConstraint.Validate(Resources.N_UserName, name);
        }

        /// <exception cref="ArgumentException">Name is not valid.</exception>
        public void ValidateName()
        {
            ValidateName(this.Name);
        }

        /// <exception cref="ArgumentException">the description is not valid.</exception>
        public static void ValidateDescription(string description)
        {
            // Failures are reported under N_Description against the 1,048,576 limit. The instance
            // overload passes the inherited Description.
            DescriptionConstraint.Validate(Resources.N_Description, description);
        }

        /// <exception cref="ArgumentException">Description is not valid.</exception>
        public void ValidateDescription()
        {
            ValidateDescription(this.Description);
        }

        #endregion

        #endregion

        #region Import

        public void Import(User objectToImport)
        {
            if (objectToImport == null)
            {
                throw new ArgumentNullException("objectToImport");
            }

            base.Import(objectToImport);
            this.Id = objectToImport.Id;
            this.IsAdmin = objectToImport.IsAdmin;
            this.IsAvailable = objectToImport.IsAvailable;
            this.IsMan = objectToImport.IsMan;
        }

        #endregion

        #region Equality

        public override int GetHashCode()
        {
            // The hash uses the inherited Key alone. Id and the flags affect only Equals.
            return this.Key;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as User);
        }

        public bool Equals(User other)
        {
            if (ReferenceEquals(other, null)) return false;
            // Every member that Import copies is compared here, after the base comparison.
            return base.Equals(other)
                && this.Id == other.Id
                && this.IsAdmin == other.IsAdmin
                && this.IsAvailable == other.IsAvailable
                && this.IsMan == other.IsMan;
        }

        #endregion

        #region Validation

        public override void Validate()
        {
            // Checks run in this order: base, Id, Name, Description. The first failing check
            // throws.
            base.Validate();
            this.ValidateId();
            this.ValidateName();
            this.ValidateDescription();
        }

        #endregion
    }
}
