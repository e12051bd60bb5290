using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
    /// <summary>
    ///     Represents a canonical address.
    /// </summary>
    [DataContract, SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "CanonicalAddress.Value")]
    public class CanonicalAddress : DataContractBase, IEquatable<CanonicalAddress>
    {
        /// <summary>
        /// Backing field for Value. It is written only through SetProperty.
        /// </summary>
        String value;

        /// <summary>Creates an instance.</summary>
        public CanonicalAddress()
        {
        }

        /// <summary>
        ///     Creates an instance with the option for creating default values.
        /// </summary>
        /// <param name="createDefault">
        ///     True to create an instance with default values,
        ///     otherwise create an empty instance.
        /// </param>
        public CanonicalAddress(Boolean createDefault) : base(createDefault)
        {
        }

        /// <summary>
        ///     Creates an instance to import from an existing instance.
        /// </summary>
        /// <param name="objectToImport">An existing instance to copy.</param>
        public CanonicalAddress(CanonicalAddress objectToImport)
        {
            Import(objectToImport);
        }

        /// <overloads>Reset this instance to defaults.</overloads>
        /// <summary>Resets this instance to defaults.</summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            // The placeholder contains a space and has no host form, so ValidateValue is not
            // expected to accept a defaulted instance.
            Value = "Invalid CanonicalAddress";
        }

        /// <summary>Represents the value of the canonical address.</summary>
        [DataMember]
        public String Value
        {
            get { return value; }
            set { SetProperty(ref this.value, value); }
        }

        /// <summary>Normalizes the specified value.</summary>
        /// <param name="value">The source value.</param>
        /// <returns>
        ///     The canonical address normalized by:
        ///     <list type="bullet">
        ///         <item>Trimming the leading and trailing whitespace.</item>
        ///         <item>
        ///             Excluding a scheme, if present, in the URI-like address.
        ///         </item>
        ///         <item>Excluding the trailing slash.</item>
        ///         <item>Excluding known suffixes.</item>
        ///         <item>Excluding the traling path of the application root path.</item>
        ///     </list>
        /// </returns>
        public static String NormalizeValue(String value)
        {
            // Null and blank input returns null at once, so none of the later steps sees a null or
            // untrimmed string.
            if (String.IsNullOrWhiteSpace(value)) return null;
            value = value.Trim();

            // Does not compare by ignoring case for schemes, hostnames, domains, and parent paths,
            // so that the server administrator can specify case for handling properly
            var schemeDelimiterIndex = value.IndexOf(Uri.SchemeDelimiter);
            if (schemeDelimiterIndex != -1)
                value = value.Substring(schemeDelimiterIndex + Uri.SchemeDelimiter.Length);

            // Only one trailing slash is removed. For example, "host/app//" becomes "host/app/".
            if (value.EndsWith("/")) value = value.Substring(0, value.Length - 1);

            // The suffix is removed inside the predicate, and Any stops at the first match, so at
            // most one known suffix is removed. The match is case-insensitive and needs a
            // preceding slash. For example, "host/app/p" becomes "host/app" when p is listed, but
            // "host/appp" is left unchanged.
            var anyMatch = KnownWcfServiceHostHelper.RelativePaths.Any(p =>
                                                                       {
                                                                           if (value.EndsWith("/" + p, StringComparison.OrdinalIgnoreCase))
                                                                           {
                                                                               value = value.Substring(0, value.Length - p.Length - 1);
                                                                               return true;
                                                                           }
                                                                           return false;
                                                                       });

            // "/coolendar2" is removed only when it is the whole path: the first slash must start
            // the last occurrence, and that occurrence must end the string. For example,
            // "host/Coolendar2" becomes "host", but "host/a/coolendar2" is kept.
            var parentPathIndex = value.IndexOf('/');
            if (parentPathIndex != -1 && parentPathIndex == value.LastIndexOf("/coolendar2", StringComparison.OrdinalIgnoreCase) &&
                parentPathIndex + "/coolendar2".Length == value.Length)
                value = value.Substring(0, value.Length - "/coolendar2".Length);

            // The result never carries a scheme or a single trailing slash. The host and the
            // remaining path keep their original case.
            return value;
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
            // The base class is normalized before Value.
            Value = NormalizeValue(Value);
        }

        /// <overloads>Overwrites this instance by copying properties of another instance.</overloads>
        /// <summary>Overwrites this instance by copying properties of another instance.</summary>
        /// <param name="objectToImport">An existing instance to copy.</param>
        public void Import(CanonicalAddress objectToImport)
        {
            if (objectToImport == null) throw new ArgumentNullException("objectToImport");

            base.Import(objectToImport);
            Value = objectToImport.Value;
        }

        /// <summary>Returns the hash code for this instance.</summary>
        /// <returns>Returns the hash code by calculating XOR of hash codes of all properties.</returns>
        public override Int32 GetHashCode()
        {
            // A null Value hashes to -1. Otherwise the ordinal string hash is used, which matches
            // the case-sensitive Equals.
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
        /// <seealso cref="IsEqual(CanonicalAddress, CanonicalAddress)" />
        public override Boolean Equals(Object obj)
        {
            return Equals(obj as CanonicalAddress);
        }

        /// <summary>Determines whether two objects are equal.</summary>
        /// <param name="other">The other object to compare.</param>
        /// <returns>Returns true if the two specified objects are equal. Otherwise returns false.</returns>
        /// <remarks>
        ///     Two objects are equal if their value properties are equal.
        /// </remarks>
        public Boolean Equals(CanonicalAddress other)
        {
            if (other == null) return false;
            // Value is compared ordinally, so differences in host case make two canonical
            // addresses unequal.
            return base.Equals(other) &&
                   Value == other.Value;
        }

        /// <summary>Validates a value.</summary>
        /// <param name="value">The value to validate.</param>
        /// <exception cref="System.ArgumentException">The specified address is not valid.</exception>
        public static void ValidateValue(String value)
        {
            // The value is validated in its normalized form. Surrounding whitespace, a scheme or a
            // trailing slash therefore does not cause rejection by itself.
            value = NormalizeValue(value);
            // The value is resolved for the Core service host, with isSecure left null.
            var resolvedAddresses = Resolve(value, KnownWcfServiceHost.Core, null);
            // If resolution yields no addresses at all, the value is invalid.
            if (!resolvedAddresses.Any())
                throw new ArgumentException(Resources.S_AddressIsNotValid);

            // Every resolved address must pass Address.ValidateValue. Any failure, whether length,
            // format or scheme, is replaced by one generic ArgumentException, and the original
            // exception is not kept.
            try
            {
                foreach (var address in resolvedAddresses) Address.ValidateValue(address);
            }
            catch
            {
                throw new ArgumentException(Resources.S_AddressIsNotValid);
            }
        }

        /// <overloads>Validates this instance.</overloads>
        /// <summary>Validates this instance.</summary>
        /// <exception cref="System.ArgumentException">
        ///     The value of one or more properties is not in an appropriate format.
        /// </exception>
        public void ValidateValue()
        {
            // Validates the current Value with the static rules, including resolution.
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
            ValidateValue();
        }

        /// <summary>
        ///     Resolves a canonical address.
        /// </summary>
        /// <param name="address">The canonical address to resolve.</param>
        /// <param name="serviceHost">The requested service host.</param>
        /// <param name="isSecure">A flag indicating whether the resolution is for SSL.</param>
        /// <returns>
        ///     A collection of resolved addresses.
        /// </returns>
        /// <remarks>
        ///     If a specified address contains the scheme, it is resolved not considering the specified requested service host.
        /// </remarks>
        public static IList<String> Resolve(String address, KnownWcfServiceHost serviceHost, Boolean? isSecure)
        {
            // Resolution is delegated entirely. This type adds no checks of its own.
            return CanonicalAddressResolveMethod.Resolve(address, serviceHost, isSecure);
        }

        /// <overloads>Resolves this instance.</overloads>
        /// <summary>
        ///     Resolves this instance.
        /// </summary>
        /// <param name="serviceHost">The requested service host.</param>
        /// <param name="isSecure">A flag indicating whether the resolution is for SSL.</param>
        /// <returns>
        ///     A collection of resolved addresses.
        /// </returns>
        /// <remarks>
        ///     If the <see cref="Value" /> property contains the scheme, it is resolved not considering the specified requested service host.
        /// </remarks>
        public IList<String> Resolve(KnownWcfServiceHost serviceHost, Boolean? isSecure)
        {
            // Resolves the current Value. A null Value is passed through as is.
            return Resolve(Value, serviceHost, isSecure);
        }
    }
}
