/*
 * Task is a RawTask exposed under its own contract type and adds no fields. Reset, import, hashing
 * and equality all defer to RawTask, and the copy constructor and Import only add a null check
 * before handing over to the base.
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
    public class Task : RawTask, IEquatable<Task>
    {
        #region Constructors

        public Task()
        {
        }

        public Task(bool createDefault)
            : base(createDefault)
        {
        }

        public Task(Task objectToImport)
        {
            // Import throws ArgumentNullException when objectToImport is null, so this constructor
            // does too.
            this.Import(objectToImport);
        }

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
        }

        #endregion

        #region Import

        public void Import(Task objectToImport)
        {
            if (objectToImport == null)
            {
                throw new ArgumentNullException("objectToImport");
            }
            base.Import(objectToImport);
        }

        #endregion

        #region Equality

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Only another Task can be equal. A RawTask that is not a Task becomes null through
            // the as cast and compares unequal.
            return this.Equals(obj as Task);
        }

        public bool Equals(Task other)
        {
            if (ReferenceEquals(other, null)) return false;
            return base.Equals(other);
        }
        #endregion
    }
}
