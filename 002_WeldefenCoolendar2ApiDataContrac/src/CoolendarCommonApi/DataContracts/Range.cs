using System;
using System.Runtime.Serialization;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.CoolendarCommonApi.DataContracts
{
    /// <summary>
    /// A page of a result: Index is the 0-based offset of the first row and Count the number of
    /// rows. With Index 20 and Count 10, rows 21 to 30 are returned. A null range means every row.
    /// </summary>
    [DataContract]
    public class Range : DataContractBase, IEquatable<Range>
    {
        int index;
        int count;

        public Range() { }
        public Range(Range objectToImport) { Import(objectToImport); }

        [DataMember]
        public int Index
        {
            get { return index; }
            set { SetProperty(ref index, value); }
        }

        [DataMember]
        public int Count
        {
            get { return count; }
            set { SetProperty(ref count, value); }
        }

        public void Import(Range objectToImport)
        {
            if (objectToImport == null) { throw new ArgumentNullException("objectToImport"); }
            base.Import(objectToImport);
            Index = objectToImport.Index;
            Count = objectToImport.Count;
        }

        public override int GetHashCode() { return Index ^ (Count << 16); }
        public override bool Equals(object obj) { return Equals(obj as Range); }
        public bool Equals(Range other)
        {
            return other != null && base.Equals(other) && Index == other.Index && Count == other.Count;
        }

        public override void Validate()
        {
            base.Validate();
            if (Index < 0) { throw new ArgumentException(string.Format(Resources.S_TheNameCanNotBeLessThanZero, "Index", 0)); }
            if (Count < 0) { throw new ArgumentException(string.Format(Resources.S_TheNameCanNotBeLessThanZero, "Count", 0)); }
        }
    }
}
