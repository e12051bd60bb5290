using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>Represents a condition for a file link target.</summary>
    [DataContract]
    public class FileLinkTargetCondition : DataContractBase, IEquatable<FileLinkTargetCondition>
    {
        private FileLinkTargetType type;
        /// <summary>
        /// Unlike FileLinkTarget.Key, this key may be null. ResetToDefaults leaves it null.
        /// </summary>
        private Int32? key;

        /// <summary>Creates an instance.</summary>
        public FileLinkTargetCondition()
        {
        }

        /// <summary>
        ///     Creates an instance with the option for creating default values.
        /// </summary>
        /// <param name="createDefault">
        ///     True to create an instance with default values,
        ///     otherwise create an empty instance.
        /// </param>
        public FileLinkTargetCondition(Boolean createDefault) : base(createDefault)
        {
        }

        /// <summary>
        ///     Creates an instance to import from an existing instance.
        /// </summary>
        /// <param name="objectToImport">An existing instance to copy.</param>
        public FileLinkTargetCondition(FileLinkTargetCondition objectToImport)
        {
            // Import throws ArgumentNullException for a null argument, so this constructor does
            // too.
            Import(objectToImport);
        }

        /// <overloads>Reset this instance to defaults.</overloads>
        /// <summary>Resets this instance to defaults.</summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            Type = FileLinkTargetType.Calendar;
            // The key is cleared to null rather than set to -1.
            Key = default(Int32?);
        }

        /// <summary>Represents the type of the target.</summary>
        [DataMember]
        public FileLinkTargetType Type
        {
            get { return type; }
            set { SetProperty(ref type, value); }
        }

        /// <summary>Represents the key of the target.</summary>
        [DataMember, SuppressMessage("Microsoft.Design", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Not type name")]
        public Int32? Key
        {
            get { return key; }
            set { SetProperty(ref key, value); }
        }

        /// <overloads>Overwrites this instance by copying properties of another instance.</overloads>
        /// <summary>Overwrites this instance by copying properties of another instance.</summary>
        /// <param name="objectToImport">An existing instance to copy.</param>
        public void Import(FileLinkTargetCondition objectToImport)
        {
            // The argument is checked before anything is copied, so a null argument leaves this
            // instance unchanged.
            if (objectToImport == null) throw new ArgumentNullException("objectToImport");

            base.Import(objectToImport);
            Type = objectToImport.Type;
            Key = objectToImport.Key;
        }

        /// <summary>Returns the hash code for this instance.</summary>
        /// <returns>Returns the hash code of the key, or -1 if the key is not set.</returns>
        public override Int32 GetHashCode()
        {
            // Type is not hashed, so conditions that differ only in Type collide. A null key and
            // an explicit -1 both hash to -1.
            return Key ?? -1;
        }

        /// <overloads>Determines whether two objects are equal.</overloads>
        /// <summary>
        ///     Determines whether the specified System.Object is equal to the current System.Object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        ///     Returns true if this object and the specified object are both null
        ///     or refer to equal objects. Otherwise returns false.
        /// </returns>
        /// <seealso cref="IsEqual(FileLinkTargetCondition, FileLinkTargetCondition)" />
        public override Boolean Equals(Object obj)
        {
            return Equals(obj as FileLinkTargetCondition);
        }

        /// <summary>Determines whether two objects are equal.</summary>
        /// <param name="other">The other object to compare.</param>
        /// <returns>Returns true if the two specified objects are equal. Otherwise returns false.</returns>
        /// <remarks>
        ///     Two objects are equal if their data properties are equal.
        /// </remarks>
        public Boolean Equals(FileLinkTargetCondition other)
        {
            if (other == null) return false;
            // The lifted == on Int32? treats two null keys as equal and a null key and a set key
            // as unequal.
            return base.Equals(other) &&
                   Type == other.Type &&
                   Key == other.Key;
        }
    }
}
