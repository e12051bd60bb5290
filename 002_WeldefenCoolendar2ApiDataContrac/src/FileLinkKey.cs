using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>
    ///     Represents a key which uniquely identify a file link item.
    /// </summary>
    [DataContract]
    public class FileLinkKey : DataContractBase, IEquatable<FileLinkKey>
    {
        /// <summary>
        /// Target may be null in memory. Normalize, Freeze and GetHashCode handle null, but
        /// ValidateTarget rejects it.
        /// </summary>
        private FileLinkTarget target;
        private Int32 fileInfoKey;

        /// <summary>Creates an instance.</summary>
        public FileLinkKey()
        {
        }

        /// <summary>
        ///     Creates an instance with the option for creating default values.
        /// </summary>
        /// <param name="createDefault">
        ///     True to create an instance with default values,
        ///     otherwise create an empty instance.
        /// </param>
        public FileLinkKey(Boolean createDefault) : base(createDefault)
        {
        }

        /// <summary>
        ///     Creates an instance to import from an existing instance.
        /// </summary>
        /// <param name="objectToImport">An existing instance to copy.</param>
        public FileLinkKey(FileLinkKey objectToImport)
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
            // Each reset creates a new defaulted target, so no two keys share one target instance.
            Target = new FileLinkTarget(true);
            FileInfoKey = -1;
        }

        /// <summary>
        ///     Represents the key of the target that the file link belongs to.
        /// </summary>
        [DataMember]
        public FileLinkTarget Target
        {
            get { return target; }
            set { SetProperty(ref target, value); }
        }

        /// <summary>Represents the key of the associated <see cref="FileInfo" /> instance.</summary>
        [DataMember]
        public Int32 FileInfoKey
        {
            get { return fileInfoKey; }
            set { SetProperty(ref fileInfoKey, value); }
        }

        /// <overloads>
        /// Freezes this instance so that it becomes read-only to prevent from further modifications.
        /// </overloads>
        /// <summary>
        /// Freezes this instance so that it becomes read-only to prevent from further modifications.
        /// </summary>
        /// <remarks>
        ///     Once this instance becomes read-only, all data properties and collections of this instance
        ///     become read-only.
        /// </remarks>
        /// <exception cref="System.InvalidOperationException">This instance is already read-only.</exception>
        public override void Freeze()
        {
            // Base freezing runs first. Target is a separate object, so it must be frozen
            // explicitly or its Type and Key would stay writable.
            base.Freeze();
            if (Target != null) Target.Freeze();
        }

        /// <overloads>Normalizes this instance.</overloads>
        /// <summary>Normalizes this instance.</summary>
        /// <remarks>
        ///     This instance normalizes all of its data properties and collections.
        /// </remarks>
        public override void Normalize()
        {
            base.Normalize();
            // The nested target is normalized after the base class. A null target is skipped.
            if (Target != null) Target.Normalize();
        }

        /// <overloads>Overwrites this instance by copying properties of another instance.</overloads>
        /// <summary>Overwrites this instance by copying properties of another instance.</summary>
        /// <param name="objectToImport">An existing instance to copy.</param>
        public void Import(FileLinkKey objectToImport)
        {
            // The argument is checked before anything is copied, so a null argument leaves this
            // instance unchanged.
            if (objectToImport == null) throw new ArgumentNullException("objectToImport");

            base.Import(objectToImport);
            // Copies the target into a new instance rather than sharing it, so changing or
            // freezing one key does not affect the other. A null target stays null.
            if (objectToImport.Target != null) Target = new FileLinkTarget(objectToImport.Target);
            else Target = null;
            FileInfoKey = objectToImport.FileInfoKey;
        }

        /// <summary>Returns the hash code for this instance.</summary>
        /// <returns>Returns the hash code by calculating XOR of hash codes of all properties.</returns>
        public override Int32 GetHashCode()
        {
            // A null target counts as -1. For example, a null target with FileInfoKey 3 gives -1 ^
            // 3 = -4.
            return (Target != null ? Target.GetHashCode() : -1) ^ FileInfoKey;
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
        /// <seealso cref="IsEqual(FileLinkKey, FileLinkKey)" />
        public override Boolean Equals(Object obj)
        {
            return Equals(obj as FileLinkKey);
        }

        /// <summary>Determines whether two objects are equal.</summary>
        /// <param name="other">The other object to compare.</param>
        /// <returns>Returns true if the two specified objects are equal. Otherwise returns false.</returns>
        /// <remarks>
        ///     Two objects are equal if their data properties are equal.
        /// </remarks>
        public Boolean Equals(FileLinkKey other)
        {
            if (other == null) return false;
            return base.Equals(other) &&
                   DataContractBase.Equals(Target, other.Target) &&
                   FileInfoKey == other.FileInfoKey;
        }

        /// <summary>Validates a value.</summary>
        /// <param name="target">The value to validate.</param>
        /// <exception cref="System.ArgumentException">The specified target is not valid.</exception>
        public static void ValidateTarget(FileLinkTarget target)
        {
            // A null target raises ArgumentException. Any error found by the target's own
            // validation passes through unchanged.
            if (target == null)
                throw new ArgumentException(String.Format(Resources.S_TheNameCanNotBeNull, "Target"));
            target.Validate();
        }

        /// <overloads>Validates this instance.</overloads>
        /// <summary>Validates this instance.</summary>
        /// <exception cref="System.ArgumentException">
        ///     The value of one or more properties is not in an appropriate format.
        /// </exception>
        public void ValidateTarget()
        {
            // Validates the current Target with the static rules.
            ValidateTarget(Target);
        }

        /// <summary>Validates this instance.</summary>
        /// <remarks>
        ///     This instance is validated by calling the <see cref="ValidateTarget()" />.
        /// </remarks>
        /// <exception cref="System.ArgumentException">
        ///     The value of one or more properties is not in an appropriate format.
        /// </exception>
        public override void Validate()
        {
            base.Validate();
            // Base validation runs first. A failure there stops validation before the target is
            // checked.
            ValidateTarget();
        }
    }
}
