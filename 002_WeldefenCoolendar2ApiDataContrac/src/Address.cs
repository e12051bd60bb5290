using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>
    ///     Represents an address.
    /// </summary>
    [DataContract, SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Address.Value")]
    public class Address : DataContractBase, IEquatable<Address>
    {
        /// <summary>
        /// Backing field for Value. It is written only through SetProperty in the setter, so every
        /// change passes through the base class.
        /// </summary>
        String value;

        /// <summary>Creates an instance.</summary>
        public Address()
        {
        }

        /// <summary>
        ///     Creates an instance with the option for creating default values.
        /// </summary>
        /// <param name="createDefault">
        ///     True to create an instance with default values,
        ///     otherwise create an empty instance.
        /// </param>
        public Address(Boolean createDefault) : base(createDefault)
        {
        }

        /// <summary>
        ///     Creates an instance to import from an existing instance.
        /// </summary>
        /// <param name="objectToImport">An existing instance to copy.</param>
        public Address(Address objectToImport)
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
            // The placeholder is not an absolute URI, so ValidateValue rejects a defaulted
            // instance until a real address is assigned.
            Value = "Invalid Address";
        }

        /// <summary>Represents the value of the address.</summary>
        [DataMember]
        public String Value
        {
            get { return value; }
            set { SetProperty(ref this.value, value); }
        }

        /// <summary>Normalizes the specified value.</summary>
        /// <param name="value">The source value.</param>
        /// <returns>
        ///     The address normalized by:
        ///     <list type="bullet">
        ///         <item>Trimming the leading and trailing whitespace.</item>
        ///     </list>
        /// </returns>
        public static String NormalizeValue(String value)
        {
            if (String.IsNullOrWhiteSpace(value)) return null;
            return value.Trim();
        }

        /// <overloads>Normalizes this instance.</overloads>
        /// <summary>Normalizes this instance.</summary>
        /// <remarks>
        ///     This instance normalizes value of the <see cref="Value" /> property
        ///     by calling <see cref="NormalizeValue" />.
        /// </remarks>
        /// <seealso cref="NormalizeValue" />
        public override void Normalize()
        {
            base.Normalize();
            // The base class is normalized before this class's own property.
            Value = NormalizeValue(Value);
        }

        /// <overloads>Overwrites this instance by copying properties of another instance.</overloads>
        /// <summary>Overwrites this instance by copying properties of another instance.</summary>
        /// <param name="objectToImport">An existing instance to copy.</param>
        public void Import(Address objectToImport)
        {
            // The argument is checked before anything is copied, so a null argument leaves this
            // instance unchanged.
            if (objectToImport == null) throw new ArgumentNullException("objectToImport");

            base.Import(objectToImport);
            Value = objectToImport.Value;
        }

        /// <summary>Returns the hash code for this instance.</summary>
        /// <returns>Returns the hash code by calculating XOR of hash codes of all properties.</returns>
        public override Int32 GetHashCode()
        {
            // All instances with a null Value share the hash -1. This agrees with Equals, where
            // null equals null.
            if (Value == null) return -1;
            return Value.GetHashCode();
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
        /// <seealso cref="IsEqual(Address, Address)" />
        public override Boolean Equals(Object obj)
        {
            // The as cast yields null for any other type, and Equals(Address) returns false for
            // null, so non-Address objects never compare equal.
            return Equals(obj as Address);
        }

        /// <summary>Determines whether two objects are equal.</summary>
        /// <param name="other">The other object to compare.</param>
        /// <returns>Returns true if the two specified objects are equal. Otherwise returns false.</returns>
        /// <remarks>
        ///     Two objects are equal if their value properties are equal.
        /// </remarks>
        public Boolean Equals(Address other)
        {
            if (other == null) return false;
            return base.Equals(other) &&
                   Value == other.Value;
        }

        /// <summary>
        /// One constraint is shared by every instance. It is assigned once by the static
        /// constructor.
        /// </summary>
        static DataConstraint ValueConstraint { get; set; }

        /// <summary>
        /// Value must be non-null and at most 2048 characters. ValidateValue(String) checks this
        /// before it tries to parse the URI.
        /// </summary>
        static Address()
        {
            // http://support.microsoft.com/kb/208427/EN-US
            // http://en.wikipedia.org/wiki/Uniform_Resource_Locator
            // http://www.faqs.org/rfcs/rfc2396.html
            // http://stackoverflow.com/questions/2050129/maximum-length-of-the-http-header-values
            ValueConstraint = new DataConstraint {Nullable = false, MaximumLength = 2048};
        }

        /// <summary>Validates a value.</summary>
        /// <param name="address">The value to validate.</param>
        /// <exception cref="System.ArgumentException">The specified address is not valid.</exception>
        public static void ValidateValue(Uri address)
        {
            // A null Uri raises ArgumentException rather than ArgumentNullException, so callers
            // only need to catch the documented exception type.
            if (address == null)
                throw new ArgumentException(String.Format(Resources.S_TheNameCanNotBeNull, "Address"));

            // Only http and https are accepted. The scheme is upper-cased before the comparison,
            // and any other scheme, such as ftp or file, is rejected.
            if (!(address.Scheme.ToUpper() == "HTTP" || address.Scheme.ToUpper() == "HTTPS"))
                throw new ArgumentException(String.Format(Resources.S_UnsupportedAddressScheme, address.Scheme.ToUpper()));
        }

        /// <summary>Validates a value.</summary>
        /// <param name="value">The value to validate.</param>
        /// <exception cref="System.ArgumentException">The specified address is not valid.</exception>
        /// <exception cref="System.FormatException">The specified address is not a valid URI form.</exception>
        public static void ValidateValue(String value)
        {
            // The constraint check must run first. A null or overlong string then fails with the
            // constraint's message, and new Uri, which throws UriFormatException for relative or
            // malformed text, runs only on strings that pass.
            ValueConstraint.Validate(Resources.N_AddressValue, value);
            ValidateValue(new Uri(value));
        }

        /// <overloads>Validates this instance.</overloads>
        /// <summary>Validates this instance.</summary>
        /// <exception cref="System.ArgumentException">
        ///     The value of one or more properties is not in an appropriate format.
        /// </exception>
        public void ValidateValue()
        {
            // Validates the current Value using the same rules as the static overload.
            ValidateValue(Value);
        }

        /// <summary>Validates this instance.</summary>
        /// <remarks>
        ///     This instance is validated by calling <see cref="ValidateValue()" />.
        /// </remarks>
        /// <exception cref="System.ArgumentException">
        ///     The value of one or more properties is not in an appropriate format.
        /// </exception>
        public override void Validate()
        {
            base.Validate();
            // Base validation runs first. A failure there stops validation before Value is
            // checked.
            ValidateValue();
        }
    }
}
