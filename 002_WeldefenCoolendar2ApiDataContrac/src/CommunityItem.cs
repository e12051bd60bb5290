using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>Serves as the base class for items in the community.</summary>
    [DataContract, KnownType(typeof(User)), KnownType(typeof(Group))]
    public abstract class CommunityItem : DataContractBase, IEquatable<CommunityItem>
    {
        private Int32 key;
        private String name;
        private String description;

        /// <summary>Creates an instance.</summary>
        public CommunityItem()
        {
        }

        /// <summary>
        ///     Creates an instance with the option for creating default values.
        /// </summary>
        /// <param name="createDefault">
        ///     True to create an instance with default values,
        ///     otherwise create an empty instance.
        /// </param>
        public CommunityItem(Boolean createDefault) : base(createDefault)
        {
        }

        /// <summary>
        ///     Creates an instance to import from an existing instance.
        /// </summary>
        /// <param name="objectToImport">An existing instance to copy.</param>
        public CommunityItem(CommunityItem objectToImport)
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
            // Key and Name get placeholder values. Description is left null, which is the same
            // state Normalize produces for a blank description.
            Key = -1;
            Name = "Unnamed item";
            Description = null;
        }

        /// <summary>In implementation of a derived class, keeps a unique key assigned for the user.</summary>
        [DataMember]
        public Int32 Key
        {
            get { return key; }
            set { SetProperty(ref key, value); }
        }

        /// <summary>Keeps a name of the item.</summary>
        [DataMember]
        public String Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        /// <summary>Keeps a description of the item.</summary>
        [DataMember]
        public String Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        /// <overloads>Normalizes this instance.</overloads>
        /// <summary>Normalizes this instance.</summary>
        /// <remarks>
        ///     This instance normalizes all of its data properties and collections.
        /// </remarks>
        public override void Normalize()
        {
            base.Normalize();

            // Empty and whitespace-only descriptions become null, so they compare equal to a
            // missing description after Normalize. Name is not normalized.
            if (String.IsNullOrWhiteSpace(Description))
                Description = null;
        }

        /// <overloads>Overwrites this instance by copying properties of another instance.</overloads>
        /// <summary>Overwrites this instance by copying properties of another instance.</summary>
        /// <param name="objectToImport">An existing instance to copy.</param>
        public void Import(CommunityItem objectToImport)
        {
            // The argument is checked before anything is copied, so a null argument leaves this
            // instance unchanged.
            if (objectToImport == null) throw new ArgumentNullException("objectToImport");

            // Copying properties of the base class
            base.Import(objectToImport);

            // Copying own properties
            Key = objectToImport.Key;
            Name = objectToImport.Name;
            Description = objectToImport.Description;
        }

        /// <summary>Returns the hash code for this instance.</summary>
        /// <returns>Returns the key as the hash code.</returns>
        public override Int32 GetHashCode()
        {
            // Only Key is hashed. Items with equal keys but different names share a hash. This
            // stays consistent with Equals, because equal items always have equal keys.
            return Key;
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
        /// <seealso cref="IsEqual(CommunityItem, CommunityItem)" />
        public override Boolean Equals(Object obj)
        {
            return Equals(obj as CommunityItem);
        }

        /// <summary>Determines whether two objects are equal.</summary>
        /// <param name="other">The other object to compare.</param>
        /// <returns>Returns true if the two specified objects are equal. Otherwise returns false.</returns>
        /// <remarks>
        ///     Two objects are equal if their data properties are equal.
        /// </remarks>
        public Boolean Equals(CommunityItem other)
        {
            if (other == null) return false;
            // Name and Description are compared ordinally. An empty Description and a null
            // Description differ unless Normalize has run first.
            return base.Equals(other) &&
                   Key == other.Key &&
                   Name == other.Name &&
                   Description == other.Description;
        }
    }
}
