/*
 * Holds a sort order, made of a target of some value type and a direction, as a serialisable data
 * contract with copying, resetting to defaults and value equality.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Weldefen.CoolendarCommonApi.DataContracts
{
    /// <summary>
    /// The order of a result: the column named by Target, in Direction. Equal sorts make equal
    /// cache keys.
    /// </summary>
    [DataContract]
    public class Sort<T> : DataContractBase, IEquatable<Sort<T>> where T : struct
    {
        T target;
        ListSortDirection direction;

        public Sort() { }
        /// <summary>
        /// Copy constructor that delegates to Import, so a null source throws
        /// ArgumentNullException.
        /// </summary>
        public Sort(Sort<T> objectToImport) { Import(objectToImport); }

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            Target = default(T);
            Direction = ListSortDirection.Ascending;
        }

        [DataMember]
        public T Target
        {
            get { return target; }
            set { SetProperty(ref target, value); }
        }

        [DataMember]
        public ListSortDirection Direction
        {
            get { return direction; }
            set { SetProperty(ref direction, value); }
        }

        public void Import(Sort<T> objectToImport)
        {
            if (objectToImport == null) { throw new ArgumentNullException("objectToImport"); }
            base.Import(objectToImport);
            Target = objectToImport.Target;
            Direction = objectToImport.Direction;
        }

        /// <summary>
        /// Ascending is 0 and Descending is 1, so descending flips the low bit of Target's hash. A
        /// Target hashing to 6 gives 6 when ascending and 7 when descending.
        /// </summary>
        public override int GetHashCode() { return Target.GetHashCode() ^ (int)Direction; }
        public override bool Equals(object obj) { return Equals(obj as Sort<T>); }
        /// <summary>
        /// Also requires the base class's equality. A null argument gives false, and so does any
        /// object passed to the object overload that is not a Sort&lt;T&gt; of the same T.
        /// </summary>
        public bool Equals(Sort<T> other)
        {
            return other != null && base.Equals(other) && Target.Equals(other.Target) && Direction == other.Direction;
        }
    }
}
