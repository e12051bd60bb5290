/*
 * Pairs a user key with a list of Standing entries. Reset sets the key to -1 and the list to a
 * shared empty array. Normalize normalizes each entry, removes duplicates and turns a null list
 * into that empty array. Import deep-copies each entry through the Standing copy constructor.
 * Validate refuses a null list, a null entry or any entry whose own Validate fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
    [DataContract]
    public class UserStanding : DataContractBase, IEquatable<UserStanding>
    {
        #region Constants
        #endregion

        #region Fields

        private int userKey;
        private IList<Standing> standings;

        #endregion

        #region Constructors

        public UserStanding()
        {
        }

        public UserStanding(bool createDefault)
            : base(createDefault)
        {
        }

        public UserStanding(UserStanding objectToImport)
        {
            this.Import(objectToImport);
        }

        #endregion

        #region Initialization

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            this.UserKey = -1;
            // A shared empty array, the same value that Normalize puts in place of a null list.
            this.Standings = EmptyArray<Standing>.Value;
        }

        #endregion

        #region UserKey

        #region Declaration

        [DataMember]
        public int UserKey
        {
            get { return this.userKey; }
            set { this.SetProperty(ref this.userKey, value); }
        }

        #endregion

        #region Helpers
        #endregion

        #endregion

        #region Standings

        #region Declaration

        [DataMember]
        public IList<Standing> Standings
        {
            get { return this.standings; }
            set { this.SetProperty(ref this.standings, value); }
        }

        #endregion

        #region Helpers

        /// <exception cref="ArgumentException">standings is null.</exception>
        /// <exception cref="ArgumentException">an element of standings is null.</exception>
        /// <exception cref="ArgumentException">an element of standings is not valid.</exception>
        public static void ValidateStandings(IList<Standing> standings)
        {
            if (standings == null)
            {
                // Both null cases throw ArgumentNullException, a subtype of ArgumentException. The
                // formatted resource message is passed in the parameter-name argument.
                throw new ArgumentNullException(string.Format(Resources.S_TheNameCanNotBeNull, "Standings"));
            }

            foreach (Standing standing in standings)
            {
                if (standing == null)
                {
                    throw new ArgumentNullException(string.Format(Resources.S_TheNameCanNotContainNull, "Standings"));
                }

                // Entries are checked in list order, so the first bad entry ends the loop by
                // throwing.
                standing.Validate();
            }
        }

        /// <exception cref="ArgumentException">standings is null.</exception>
        /// <exception cref="ArgumentException">an element of standings is null.</exception>
        /// <exception cref="ArgumentException">an element of standings is not valid.</exception>
        public void ValidateStandings()
        {
            ValidateStandings(this.Standings);
        }

        #endregion

        #endregion

        #region Normalization

        public override void Normalize()
        {
            base.Normalize();

            if (this.Standings != null)
            {
                // Entries are normalized first so that Distinct compares them in normalized form.
                // Null entries are skipped here, and Distinct keeps them as a single null.
                foreach (Standing standing in this.Standings)
                {
                    if (standing != null)
                    {
                        standing.Normalize();
                    }
                }

                // Distinct uses Standing's own Equals and GetHashCode. For example, three entries
                // of which two are equal after normalization leave an array of two.
                this.Standings = this.Standings.Distinct().ToArray();
            }
            else
            {
                // A null list becomes empty, so Standings holds an array after Normalize.
                this.Standings = EmptyArray<Standing>.Value;
            }
        }

        #endregion

        #region Import

        public void Import(UserStanding objectToImport)
        {
            if (objectToImport == null)
            {
                throw new ArgumentNullException("objectToImport");
            }

            base.Import(objectToImport);
            this.UserKey = objectToImport.UserKey;

            if (objectToImport.Standings != null)
            {
                // A new array of the source length. The loop reads Count back through the property
                // and writes each entry into the array just assigned.
                this.Standings = new Standing[objectToImport.Standings.Count];
                for (int standingIndex = 0; standingIndex < this.Standings.Count; standingIndex++)
                {
                    // Each entry is copied with the Standing copy constructor, so the two lists do
                    // not share Standing instances.
                    this.Standings[standingIndex] = new Standing(objectToImport.Standings[standingIndex]);
                }
            }
            else
            {
                this.Standings = null;
            }
        }

        #endregion

        #region Equality

        public override int GetHashCode()
        {
            // The hash is the key XOR the list count, with -1 for a null list. For example, key 5
            // with two standings gives 5 ^ 2 = 7.
            return this.UserKey
                ^ (this.Standings != null ? this.Standings.Count : -1);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as UserStanding);
        }

        public bool Equals(UserStanding other)
        {
            if (ReferenceEquals(other, null)) return false;
            return base.Equals(other)
                && this.UserKey == other.UserKey
                && DataContractBase.Equals(this.Standings, other.Standings);
        }

        #endregion

        #region Validation

        public override void Validate()
        {
            base.Validate();
            // The base check runs first, then the standings. A null list fails here, which
            // Normalize prevents by replacing it with the empty array.
            this.ValidateStandings();
        }

        #endregion
    }
}
