namespace Weldefen.Coolendar2Api.DataContracts
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Resolve address that confirms to conventions we adopted.
    /// </summary>
    internal class CanonicalAddressResolveMethod
    {
        private static readonly string HttpsPrefix = Uri.UriSchemeHttps + Uri.SchemeDelimiter;
        private static readonly string HttpPrefix = Uri.UriSchemeHttp + Uri.SchemeDelimiter;
        private static readonly string[] EmptyStringArray = new string[0];

        private const int WinServiceHttpPort = 22900;
        private const int WinServiceHttpsPort = 22901;
        private const int WinServiceForCoolMessengerHttpPort = 22910;
        private const int WinServiceForCoolMessengerHttpsPort = 22911;

        internal const string DefaultServicePath = "/coolendar2";

        /// <summary>
        /// Resolve a given address into an ordered list of connection options.
        /// </summary>
        /// <param name="address">The address, internal or external, that may or may not have a protocol and an extension.</param>
        /// <param name="serviceHost">The connection target, coolfeatures or coolmessenger.</param>
        /// <param name="isSecure">A flag indicating HTTPS or not.</param>
        /// <returns>Returns a list of potential HTTP endpoints.</returns>
        public static IList<string> Resolve(string address, KnownWcfServiceHost serviceHost, bool? isSecure)
        {
            // Blank or whitespace input yields no candidates rather than an exception.
            if (string.IsNullOrWhiteSpace(address))
            {
                return EmptyStringArray;
            }

            // Secure candidates always end in the path from true, plain ones in the path from
            // false.
            var featureName = KnownWcfServiceHostHelper.ConvertToRelativePath(serviceHost, true);
            var messengerName = KnownWcfServiceHostHelper.ConvertToRelativePath(serviceHost, false);

            // An address that already carries a protocol has it removed before the prefixes below are added.
            if (address.StartsWith(HttpsPrefix, StringComparison.OrdinalIgnoreCase))
            {
                address = address.Substring(HttpsPrefix.Length);
            }
            else if (address.StartsWith(HttpPrefix, StringComparison.OrdinalIgnoreCase))
            {
                address = address.Substring(HttpPrefix.Length);
            }

            string[] addresses;
            // A '/' means the address already carries its service path, so DefaultServicePath is
            // not added; this test runs before the ':' test, so "host:8080/x" lands here.
            if (address.Contains('/'))
            {
                // we do not want to add the extension at the end if it already includes one in the $address$ configuration;
                addresses = new[]
                    {
                        HttpsPrefix + address + "/" + featureName, HttpPrefix + address + "/" + messengerName
                    };
            }
            else if (address.Contains(':'))
            {
                // this design assume that the endpoint address is a public one, in which we cannot use the default internal ports;
                addresses = new[]
                    {
                        HttpsPrefix + address + DefaultServicePath + "/" + featureName,
                        HttpPrefix + address + DefaultServicePath + "/" + messengerName
                    };
            }
            else
            {
                addresses = new[]
                    {
                        // URL resolve rule: https://[aliases]/coolendar2/
                        HttpsPrefix + address + DefaultServicePath + "/" + featureName,

                        // URL resolve rule: https://[staging env full name]:[port]/coolendar2/
                        HttpsPrefix + address + ":" + WinServiceHttpsPort + DefaultServicePath + "/" + featureName,

                        // URL resolve rule: https://[staging env full name]:[port]/coolendar2/
                        HttpsPrefix + address + ":" + WinServiceForCoolMessengerHttpsPort + DefaultServicePath + "/" + featureName,

                        // URL resolve rule: http://[aliases]/coolendar2/
                        HttpPrefix + address + DefaultServicePath + "/" + messengerName,

                        // URL resolve rule: http://[staging env full name]:[port]/coolendar2/
                        HttpPrefix + address + ":" + WinServiceHttpPort + DefaultServicePath + "/" + messengerName,
                        
                        // URL resolve rule: http://[staging env full name]:[port]/coolendar2/
                        HttpPrefix + address + ":" + WinServiceForCoolMessengerHttpPort + DefaultServicePath + "/" + messengerName,
                    };
            }

            if (isSecure == null)
            {
                return addresses;
            }

            // Secure and plain entries each fill exactly half of every list, secure first, so
            // halving by length splits them: 6 gives 3 and 3, 2 gives 1 and 1. Any new entry needs
            // a matching one in the other half.
            return isSecure.Value
                ? addresses.Take(addresses.Length / 2).ToArray()
                : addresses.Skip(addresses.Length / 2).ToArray();
        }
    }
}
