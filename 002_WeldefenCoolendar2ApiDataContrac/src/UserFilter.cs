/*
 * Filters users by group key, admin, availability and IsMan flags, by which targets to search and
 * by search words, on top of the common Filter members. ResetToDefaults applies the public default
 * constants, in which IsAvailable is the only flag that is not null. Normalize touches only the
 * search words. Validate rejects a zero SearchTargets and invalid search words. Import copies
 * every member and Equals compares them all, while the hash uses only the group key and the three
 * flags.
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
    public class UserFilter : Filter, IEquatable<UserFilter>
    {
        #region Constants

        /// <summary>
        /// Public defaults that ResetToDefaults applies. All of them are null except
        /// DefaultIsAvailable, which is true.
        /// </summary>
        public static readonly int? DefaultGroupKey = null;
        public static readonly bool? DefaultIsAdmin = null;
        public static readonly bool? DefaultIsAvailable = true;
        public static readonly bool? DefaultIsMan = null;
        /// <summary>
        /// ResetToDefaults assigns UserSearchTargets.All directly, which is this same value.
        /// </summary>
        public const UserSearchTargets DefaultSearchTargets = UserSearchTargets.All;

        #endregion

        #region Fields

        private int? groupKey;
        private bool? isAdmin;
        private bool? isAvailable;
        private bool? isMan;
        /// <summary>
        /// The field holds the enum's zero value until something sets it, and zero fails
        /// ValidateSearchTargets.
        /// </summary>
        private UserSearchTargets searchTargets;
        private string searchWords;

        #endregion

        #region Constructors

        public UserFilter()
        {
        }

        public UserFilter(bool createDefault)
            : base(createDefault)
        {
        }

        public UserFilter(UserFilter objectToImport)
        {
            this.Import(objectToImport);
        }

        #endregion

        #region Initialization

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            this.GroupKey = DefaultGroupKey;
            this.IsAdmin = DefaultIsAdmin;
            this.IsAvailable = DefaultIsAvailable;
            this.IsMan = DefaultIsMan;
            this.SearchTargets = UserSearchTargets.All;
            this.SearchWords = null;
        }

        #endregion

        #region Predicates

        #region GroupKey

        #region Declaration

        [DataMember]
        public int? GroupKey
        {
            get { return this.groupKey; }
            set { this.SetProperty(ref groupKey, value); }
        }

        #endregion

        #region Helpers
        #endregion

        #endregion

        #region IsAdmin

        #region Declaration

        [DataMember]
        public bool? IsAdmin
        {
            get { return this.isAdmin; }
            set { this.SetProperty(ref isAdmin, value); }
        }

        #endregion

        #region Helpers
        #endregion

        #endregion

        #region IsAvailable

        #region Declaration

        [DataMember]
        public bool? IsAvailable
        {
            get { return this.isAvailable; }
            set { this.SetProperty(ref isAvailable, value); }
        }

        #endregion

        #region Helpers
        #endregion

        #endregion

        #region IsMan

        #region Declaration

        [DataMember]
        public bool? IsMan
        {
            get { return this.isMan; }
            set { this.SetProperty(ref isMan, value); }
        }

        #endregion

        #region Helpers
        #endregion

        #endregion

        #region SearchTargets

        #region Declaration

        [DataMember]
        public UserSearchTargets SearchTargets
        {
            get { return this.searchTargets; }
            set { this.SetProperty(ref searchTargets, value); }
        }

        #endregion

        #region Helpers
        #endregion

        #endregion

        #region SearchWords

        #region Declaration

        [DataMember]
        public string SearchWords
        {
            get { return this.searchWords; }
            set { this.SetProperty(ref searchWords, value); }
        }

        #endregion

        #region Helpers
        #endregion

        #endregion

        #endregion

        #region Normalization

        public override void Normalize()
        {
            base.Normalize();
            // Only SearchWords is normalized. The flags, group key and targets are kept exactly as
            // given.
            this.SearchWords = Filter.NormalizeSearchWords(this.SearchWords);
        }

        #endregion

        #region Import

        public void Import(UserFilter objectToImport)
        {
            if (objectToImport == null)
            {
                throw new ArgumentNullException("objectToImport");
            }

            base.Import(objectToImport);
            this.GroupKey = objectToImport.GroupKey;
            this.IsAdmin = objectToImport.IsAdmin;
            this.IsAvailable = objectToImport.IsAvailable;
            this.IsMan = objectToImport.IsMan;
            this.SearchTargets = objectToImport.SearchTargets;
            this.SearchWords = objectToImport.SearchWords;
        }

        #endregion

        #region Equality

        public override int GetHashCode()
        {
            // The hash is GroupKey combined with each flag counted as 1 for true and 0 for false
            // or null. For example, group 4, admin true, available true and IsMan null give 4 ^ 1
            // ^ 1 ^ 0 = 4. SearchTargets and SearchWords do not feed the hash.
            return (this.GroupKey == null ? 0 : this.GroupKey.Value)
                ^ (this.IsAdmin == null ? 0 : Convert.ToInt32(this.IsAdmin.Value))
                ^ (this.IsAvailable == null ? 0 : Convert.ToInt32(this.IsAvailable.Value))
                ^ (this.IsMan == null ? 0 : Convert.ToInt32(this.IsMan.Value));
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as UserFilter);
        }

        public bool Equals(UserFilter other)
        {
            if (ReferenceEquals(other, null)) return false;
            // Every member that Import copies is compared, including SearchTargets and
            // SearchWords, which the hash leaves out.
            return base.Equals(other)
                && this.GroupKey == other.GroupKey
                && this.IsAdmin == other.IsAdmin
                && this.IsAvailable == other.IsAvailable
                && this.IsMan == other.IsMan
                && this.SearchTargets == other.SearchTargets
                && this.SearchWords == other.SearchWords;
        }

        #endregion

        #region Validation

        /// <exception cref="ArgumentException">searchTargets is zero.</exception>
        public static void ValidateSearchTargets(UserSearchTargets searchTargets)
        {
            // Only the zero value is refused. Any other value passes, including values not named
            // in UserSearchTargets.
            if (searchTargets == 0)
            {
                throw new ArgumentException(Resources.S_SearchTargetsCanNotBeZero);
            }
        }

        /// <exception cref="ArgumentException">searchTargets is zero.</exception>
        public void ValidateSearchTargets()
        {
            ValidateSearchTargets(this.SearchTargets);
        }

        /// <exception cref="ArgumentException">searchWords is invalid.</exception>
        public void ValidateSearchWords()
        {
            Filter.ValidateSearchWords(this.SearchWords);
        }

        public override void Validate()
        {
            // Checks run in this order: base, search targets, search words. The first failure
            // throws.
            base.Validate();
            this.ValidateSearchTargets();
            this.ValidateSearchWords();
        }

        #endregion
    }
}
