/*
 * Extends the security filter with an optional list of user keys for tasks. Normalize only removes
 * duplicate keys, and Import copies the list into a new array. Equality adds the list to the base
 * comparison, while the hash uses only the list's count.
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
    public class TaskSecurityFilter : SecurityFilter, IEquatable<TaskSecurityFilter>
    {
        #region Fields

        private IList<int> userKeys;

        #endregion

        #region Constructors

        public TaskSecurityFilter()
        {
        }

        public TaskSecurityFilter(bool createDefault)
            : base(createDefault)
        {
        }

        public TaskSecurityFilter(TaskSecurityFilter objectToImport)
        {
            this.Import(objectToImport);
        }

        #endregion

        #region Initialization

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            this.UserKeys = null;
        }

        #endregion

        #region General

        [DataMember]
        public IList<int> UserKeys
        {
            get { return this.userKeys; }
            set { this.SetProperty(ref userKeys, value); }
        }

        #endregion

        #region Normalization

        public override void Normalize()
        {
            base.Normalize();

            // Unlike the schedule filter, an empty list stays an empty array here. A list such as
            // {4, 4} becomes an array holding 4, and a null list stays null.
            if (this.UserKeys != null)
            {
                this.UserKeys = this.UserKeys.Distinct().ToArray();
            }
        }

        #endregion

        #region Import

        public void Import(TaskSecurityFilter objectToImport)
        {
            if (objectToImport == null)
            {
                throw new ArgumentNullException("objectToImport");
            }

            base.Import(objectToImport);

            if (objectToImport.UserKeys != null)
            {
                // ToArray gives this instance its own copy of the keys, so changes to the source
                // list do not reach it.
                this.UserKeys = objectToImport.UserKeys.ToArray();
            }
            else
            {
                this.UserKeys = null;
            }
        }

        #endregion

        #region Equality

        public override int GetHashCode()
        {
            // The hash is the count only, so any three keys give 3 whatever their values. Null and
            // an empty list both give 0.
            return this.UserKeys != null ? this.UserKeys.Count : 0;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as TaskSecurityFilter);
        }

        public bool Equals(TaskSecurityFilter other)
        {
            if (ReferenceEquals(other, null)) return false;
            return base.Equals(other)
                && DataContractBase.Equals(this.UserKeys, other.UserKeys);
        }

        #endregion
    }
}
