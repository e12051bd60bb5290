using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.CoolendarCommonApi.DataContracts
{
    /// <summary>
    /// Base of every data contract. A derived class sets its defaults in ResetToDefaults, brings
    /// values into the stored form in Normalize and rejects what is still out of range in
    /// Validate. Once frozen, an instance refuses every change, so it can serve as a cache key.
    /// </summary>
    [DataContract]
    public abstract class DataContractBase : IEquatable<DataContractBase>
    {
        /// <summary>
        /// Not a data member: a deserialized copy is never frozen.
        /// </summary>
        bool isFrozen;

        protected DataContractBase() { }

        /// <summary>
        /// With createDefault true every property gets its default value through ResetToDefaults.
        /// </summary>
        protected DataContractBase(bool createDefault)
        {
            if (createDefault) { ResetToDefaults(); }
        }

        public virtual void ResetToDefaults() { }

        /// <exception cref="NotSupportedException">This instance is read-only.</exception>
        public virtual void Normalize()
        {
            if (isFrozen) { throw new NotSupportedException(Resources.S_CanNotModifyFrozenData); }
        }

        public virtual void Validate() { }

        public void NormalizeNValidate()
        {
            Normalize();
            Validate();
        }

        /// <exception cref="InvalidOperationException">This instance is already read-only.</exception>
        public virtual void Freeze()
        {
            if (isFrozen) { throw new InvalidOperationException(Resources.S_CanNotModifyFrozenData); }
            isFrozen = true;
        }

        /// <exception cref="NotSupportedException">This instance is read-only.</exception>
        protected void SetProperty<T>(ref T field, T value)
        {
            if (isFrozen) { throw new NotSupportedException(Resources.S_CanNotModifyFrozenData); }
            field = value;
        }

        /// <summary>
        /// The base holds no data, so there is nothing to copy; the frozen state is not copied.
        /// </summary>
        protected void Import(DataContractBase objectToImport)
        {
            if (objectToImport == null) { throw new ArgumentNullException("objectToImport"); }
        }

        /// <summary>
        /// The base part of value equality: the other object is of the same type. The frozen state
        /// does not count.
        /// </summary>
        public bool Equals(DataContractBase other)
        {
            return (object)other != null && GetType() == other.GetType();
        }

        /// <summary>
        /// Null-safe value equality. Sequences (lists, arrays) are equal when their elements are
        /// equal in order, so a copied list equals its source.
        /// </summary>
        public static bool Equals<T>(T a, T b)
        {
            if ((object)a == null || (object)b == null) { return (object)a == null && (object)b == null; }
            if (!(a is string) && a is IEnumerable && b is IEnumerable)
            {
                var left = ((IEnumerable)a).Cast<object>().ToArray();
                var right = ((IEnumerable)b).Cast<object>().ToArray();
                return left.Length == right.Length && left.Zip(right, (x, y) => Equals<object>(x, y)).All(e => e);
            }
            return a.Equals(b);
        }

        /// <summary>
        /// Writes this instance as XML through DataContractSerializer.
        /// </summary>
        public string Serialize()
        {
            var serializer = new DataContractSerializer(GetType());
            using (var writer = new StringWriter())
            {
                using (var xmlWriter = XmlWriter.Create(writer, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    serializer.WriteObject(xmlWriter, this);
                }
                return writer.ToString();
            }
        }

        /// <summary>
        /// Reads an instance written by Serialize. Members missing from the text keep the defaults
        /// that ResetToDefaults sets.
        /// </summary>
        public static T Parse<T>(string s)
        {
            if (s == null) { throw new ArgumentNullException("s"); }
            var serializer = new DataContractSerializer(typeof(T));
            using (var reader = XmlReader.Create(new StringReader(s)))
            {
                return (T)serializer.ReadObject(reader);
            }
        }

        /// <summary>
        /// DataContractSerializer runs no constructor, so the defaults are set here before the
        /// members are read.
        /// </summary>
        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            ResetToDefaults();
        }
    }
}
