/*
 * Holds the extra keys a security filter uses for schedule data: lists of calendar keys and group
 * keys, and one optional user key. All three are null after reset. Normalize removes duplicate
 * keys and replaces an empty list with the shared NoDataReturnedButNotEmptyKeyArray. Import copies
 * another filter's lists into new arrays, so the two instances never share a list. Equality adds
 * both lists and the user key to the base comparison.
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
    /// <summary>
    /// a filter object for security to use when we are filtering for a common calendar.
    /// </summary>
    [DataContract]
    public class ScheduleSecurityFilter : SecurityFilter, IEquatable<ScheduleSecurityFilter>
    {
        #region Fields

        /// <summary>
        /// Normalize and Import both leave a null list as null. A non-null list is either reduced
        /// to distinct keys or, if empty, replaced.
        /// </summary>
        private IList<int> calendarKeys;
        private IList<int> groupKeys;
        private int? userKey;

        #endregion

        #region Constructors

        public ScheduleSecurityFilter()
        {
        }

        public ScheduleSecurityFilter(bool createDefault)
            : base(createDefault)
        {
        }

        public ScheduleSecurityFilter(ScheduleSecurityFilter objectToImport)
        {
            // Import throws ArgumentNullException for a null objectToImport, so this constructor
            // throws it too.
            this.Import(objectToImport);
        }

        #endregion

        #region Initialization

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            this.CalendarKeys = null;
            this.GroupKeys = null;
            this.UserKey = null;
        }

        #endregion

        #region General

        [DataMember]
        public IList<int> CalendarKeys
        {
            get { return this.calendarKeys; }
            set { this.SetProperty(ref calendarKeys, value); }
        }

        [DataMember]
        public IList<int> GroupKeys
        {
            get { return this.groupKeys; }
            set { this.SetProperty(ref groupKeys, value); }
        }

        [DataMember]
        public int? UserKey
        {
            get { return this.userKey; }
            set { this.SetProperty(ref userKey, value); }
        }

        #endregion

        #region Normalization

        public override void Normalize()
        {
            base.Normalize();

            // There are three cases. A null list stays null. A list with entries is reduced to
            // distinct keys, so {3, 3, 5} becomes an array holding 3 and 5. An empty list is
            // replaced by SecurityFilter.NoDataReturnedButNotEmptyKeyArray, so no empty list
            // survives normalization.
            if (this.CalendarKeys != null)
            {
                if (this.CalendarKeys.Any())
                {
                    this.CalendarKeys = this.CalendarKeys.Distinct().ToArray();
                }
                else
                {
                    this.CalendarKeys = SecurityFilter.NoDataReturnedButNotEmptyKeyArray;
                }
            }

            // GroupKeys goes through the same three cases as CalendarKeys.
            if (this.GroupKeys != null)
            {
                if (this.GroupKeys.Any())
                {
                    this.GroupKeys = this.GroupKeys.Distinct().ToArray();
                }
                else
                {
                    this.GroupKeys = SecurityFilter.NoDataReturnedButNotEmptyKeyArray;
                }
            }
        }

        #endregion

        #region Import

        public void Import(ScheduleSecurityFilter objectToImport)
        {
            if (objectToImport == null)
            {
                throw new ArgumentNullException("objectToImport");
            }

            base.Import(objectToImport);

            if (objectToImport.CalendarKeys != null)
            {
                // ToArray gives this instance its own array, so later changes to the source list
                // do not appear here.
                this.CalendarKeys = objectToImport.CalendarKeys.ToArray();
            }
            else
            {
                this.CalendarKeys = null;
            }

            if (objectToImport.GroupKeys != null)
            {
                this.GroupKeys = objectToImport.GroupKeys.ToArray();
            }
            else
            {
                this.GroupKeys = null;
            }

            this.UserKey = objectToImport.UserKey;
        }

        #endregion

        #region Equality

        public override int GetHashCode()
        {
            // The hash mixes only the two list counts and the user key, never the list contents.
            // For example, two calendar keys, null groups and user key 7 give 2 ^ 0 ^ 7 = 5.
            return (this.CalendarKeys == null ? 0 : this.CalendarKeys.Count)
                ^ (this.GroupKeys == null ? 0 : this.GroupKeys.Count)
                ^ (this.UserKey == null ? 0 : this.UserKey.Value);
        }

        public override bool Equals(object obj)
        {
            // The as cast yields null for any other type, and the typed overload treats null as
            // unequal.
            return this.Equals(obj as ScheduleSecurityFilter);
        }

        public bool Equals(ScheduleSecurityFilter other)
        {
            if (ReferenceEquals(other, null)) return false;
            return base.Equals(other)
                && DataContractBase.Equals(this.CalendarKeys, other.CalendarKeys)
                && DataContractBase.Equals(this.GroupKeys, other.GroupKeys)
                && this.UserKey == other.UserKey;
        }

        #endregion
    }
}
