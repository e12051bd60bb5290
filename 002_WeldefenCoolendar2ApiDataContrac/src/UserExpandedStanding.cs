/*
 * Groups a list of ExpandedStanding entries under one user key as a serializable data contract.
 * Normalize and Validate walk the list and delegate to each entry's own Normalize and Validate,
 * Import copies each entry into a new array, and equality compares the key and the list through
 * DataContractBase.Equals.
 */
using Weldefen.Coolendar2Api.DataContracts.Properties;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.CoolendarCommonApi.DataContracts;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Weldefen.Coolendar2Api.DataContracts
{
    [DataContract]
    public class UserExpandedStanding : DataContractBase, IEquatable<UserExpandedStanding>
    {
        int userKey;
        IList<ExpandedStanding> standings;

        public UserExpandedStanding() : base() { }
        public UserExpandedStanding(bool createDefault) : base(createDefault) { }
        public UserExpandedStanding(UserExpandedStanding objectToImport) { Import(objectToImport); }

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            // The reset state is a key of -1 and an empty, non-null list.
            UserKey = -1;
            Standings = EmptyArray<ExpandedStanding>.Value;
        }

        #region DataMembers
        [DataMember]
        public int UserKey
        {
            get { return userKey; }
            set { SetProperty(ref userKey, value); }
        }

        [DataMember]
        public IList<ExpandedStanding> Standings
        {
            get { return standings; }
            set { SetProperty(ref standings, value); }
        }
        #endregion DataMembers

        public override void Normalize()
        {
            base.Normalize();
            if (Standings != null)
            {
                // Entries are normalized before Distinct, so duplicates are compared in their
                // normalized form; null entries are skipped here and are not removed.
                foreach (var standing in Standings)
                {
                    if (standing != null) { standing.Normalize(); }
                }
                Standings = Standings.Distinct().ToArray();
            }
            else
            {
                Standings = EmptyArray<ExpandedStanding>.Value;
            }
        }

        public void Import(UserExpandedStanding objectToImport)
        {
            if (objectToImport == null) { throw new ArgumentNullException("objectToImport"); }
            base.Import(objectToImport);
            UserKey = objectToImport.UserKey;
            if (objectToImport.Standings != null)
            {
                // The new array is assigned first and then filled through the Standings getter, so
                // each slot receives a copy built by ExpandedStanding's copy constructor.
                Standings = new ExpandedStanding[objectToImport.Standings.Count];
                for (int i = 0; i < Standings.Count; i++) { Standings[i] = new ExpandedStanding(objectToImport.Standings[i]); }
            }
            else { Standings = null; }
        }

        /// <summary>
        /// XORs the key with the entry count, or with -1 for a null list: key 5 with 3 entries
        /// gives 6, and key 5 with a null list gives -6.
        /// </summary>
        public override int GetHashCode() { return UserKey ^ (Standings == null ? -1 : Standings.Count); }
        public override bool Equals(object obj) { return Equals(obj as UserExpandedStanding); }
        public bool Equals(UserExpandedStanding other)
        {
            return other != null
                && base.Equals(other as DataContractBase)
                && UserKey == other.UserKey
                && DataContractBase.Equals(Standings, other.Standings);
        }

        #region Validations
        /// <summary>
        /// Fails on a null list or on any null entry, then validates each entry in order and stops
        /// at the first error; Normalize does not remove null entries, so such a list still fails
        /// here.
        /// </summary>
        public static void ValidateStandings(IList<ExpandedStanding> standings)
        {
            if (standings == null) { throw new ArgumentNullException(string.Format(Resources.S_TheNameCanNotBeNull, "Standings")); }
            foreach (var standing in standings)
            {
                if (standing == null) { throw new ArgumentNullException(string.Format(Resources.S_TheNameCanNotContainNull, "Standings")); }
                standing.Validate();
            }
        }
        public void ValidateStandings() { ValidateStandings(Standings); }

        public override void Validate()
        {
            base.Validate();
            this.ValidateStandings();
        }
        #endregion Validations
    }
}
