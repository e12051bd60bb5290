/*
 * Manages the server's HTTPS setup. It finds, creates or deletes self-signed certificates by
 * subject name in the machine's personal store, and it adds or removes the HTTP.sys SSL binding
 * for an address and port. New certificates come from CryptContext, with a fresh machine key
 * container for each one. Both binding calls go through CallHttpApi, which turns host and port
 * into a native socket address and wraps one configuration call in HTTP Server API initialize and
 * terminate. The binding names store "MY", where new certificates are placed, so a stored
 * certificate's hash can be bound.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Pluralsight.Crypto;

namespace Weldefen.Coolendar2InstallerApi
{
    /// <summary>
    /// Keeps the server's self-signed certificate in LocalMachine\My and binds it to the HTTPS
    /// port in HTTP.sys.
    /// </summary>
    public static class CertificateManager
    {
        public static void RemoveCertificate(string distinguishedName)
        {
            if (null == distinguishedName) throw new ArgumentNullException("distinguishedName");

            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            try
            {
                // With validOnly false, expired or untrusted certificates also match. Every
                // certificate with that exact subject is removed, not only the first.
                foreach (var certificate in store.Certificates.Find(
                    X509FindType.FindBySubjectDistinguishedName, distinguishedName, false))
                    store.Remove(certificate);
            }
            finally
            {
                // Closed in finally so the store is released even if a removal throws.
                store.Close();
            }
        }

        /// <summary>
        /// Returns the stored certificate with this subject, or makes one (2048-bit RSA key in a
        /// new machine key container, valid for ten years) and stores it.
        /// </summary>
        public static X509Certificate2 AddSelfSignedCertificateIfNotExist(string distinguishedName)
        {
            if (null == distinguishedName) throw new ArgumentNullException("distinguishedName");

            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            try
            {
                // validOnly is false here too, so an expired certificate with this subject is
                // returned rather than replaced.
                var existing = store.Certificates.Find(
                    X509FindType.FindBySubjectDistinguishedName, distinguishedName, false);
                // When several certificates match, the first one in the collection is returned.
                if (existing.Count > 0) return existing[0];

                X509Certificate2 certificate;
                // A new GUID per call gives each certificate its own container. CRYPT_NEWKEYSET
                // creates that container, and CRYPT_MACHINE_KEYSET puts it in the machine key set,
                // matching the LocalMachine store.
                using (var context = new CryptContext
                {
                    ContainerName = Guid.NewGuid().ToString(),
                    Flags = CryptContext.CRYPT_NEWKEYSET | CryptContext.CRYPT_MACHINE_KEYSET,
                })
                {
                    context.Open();
                    // The key has to exist before signing, because CreateSelfSignedCertificate
                    // signs with the container's exchange key. Disposing the key afterwards drops
                    // only its handle.
                    using (context.NewKeyExchangeKey(2048))
                    {
                        // DateTime.Today is local midnight, and stepping back a day keeps the
                        // start before now once it is converted to UTC. If today is the 10th,
                        // validity runs from the 9th at 00:00 to the 9th ten years later.
                        var validFrom = DateTime.Today.AddDays(-1);
                        certificate = context.CreateSelfSignedCertificate(
                            distinguishedName, validFrom, validFrom.AddYears(10));
                    }
                }

                // The store is written only on this path; an existing certificate returns early
                // without a write.
                store.Add(certificate);
                return certificate;
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Binds the certificate to host:port (a host that is not an IP address binds 0.0.0.0).
        /// Returns false when HTTP.sys refuses, for example because a binding already exists.
        /// </summary>
        public static bool SetPortCertificateBinding(string host, int port, byte[] certificateHash, Guid applicationId)
        {
            if (null == certificateHash) throw new ArgumentNullException("certificateHash");

            return CallHttpApi(host, port, (ipPort) =>
            {
                // Pinned so that pSslHash stays valid during the native call.
                var hashHandle = GCHandle.Alloc(certificateHash, GCHandleType.Pinned);
                try
                {
                    // The store name "MY" is the personal store that
                    // AddSelfSignedCertificateIfNotExist writes to. Fields left unset stay zero or
                    // null.
                    var set = new HTTP_SERVICE_CONFIG_SSL_SET
                    {
                        pIpPort = ipPort,
                        SslHashLength = certificateHash.Length,
                        pSslHash = hashHandle.AddrOfPinnedObject(),
                        AppId = applicationId,
                        pSslCertStoreName = "MY",
                    };
                    // The call returns its error code directly. Any nonzero code, such as the one
                    // for an existing binding, becomes false through the comparison below.
                    return HttpSetServiceConfiguration(IntPtr.Zero, HttpServiceConfigSSLCertInfo,
                        ref set, Marshal.SizeOf(set), IntPtr.Zero);
                }
                finally
                {
                    hashHandle.Free();
                }
            }) == 0;
        }

        public static void RemovePortCertificateBinding(string host, int port)
        {
            int result = CallHttpApi(host, port, (ipPort) =>
            {
                // Deletion needs only the address key, so the other fields stay zero.
                var set = new HTTP_SERVICE_CONFIG_SSL_SET { pIpPort = ipPort };
                return HttpDeleteServiceConfiguration(IntPtr.Zero, HttpServiceConfigSSLCertInfo,
                    ref set, Marshal.SizeOf(set), IntPtr.Zero);
            });
            // Unlike setting a binding, a failed removal throws with the returned code.
            if (result != 0) throw new Win32Exception(result);
        }

        private static int CallHttpApi(string host, int port, Func<IntPtr, int> call)
        {
            IPAddress address;
            if (!IPAddress.TryParse(host, out address)) address = IPAddress.Any;
            // Serialize yields the native sockaddr bytes: the family, the port and the address.
            // For IPv4 that is 16 bytes.
            var socketAddress = new IPEndPoint(address, port).Serialize();

            // Requests version 1.0 with the config flag. On failure this throws before any memory
            // is allocated, so there is nothing to terminate.
            int result = HttpInitialize(new HTTPAPI_VERSION { Major = 1 }, HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
            if (result != 0) throw new Win32Exception(result);

            IntPtr ipPort = Marshal.AllocHGlobal(socketAddress.Size);
            try
            {
                // Copied byte by byte because SocketAddress exposes its bytes only through an
                // indexer.
                for (int i = 0; i < socketAddress.Size; i++)
                    Marshal.WriteByte(ipPort, i, socketAddress[i]);
                return call(ipPort);
            }
            finally
            {
                Marshal.FreeHGlobal(ipPort);
                // Pairs with the successful HttpInitialize and runs after the call, even when the
                // call throws.
                HttpTerminate(HTTP_INITIALIZE_CONFIG, IntPtr.Zero);
            }
        }

        #region HTTP Server API

        private const int HTTP_INITIALIZE_CONFIG = 2;
        private const int HttpServiceConfigSSLCertInfo = 1;

        [StructLayout(LayoutKind.Sequential)]
        private struct HTTPAPI_VERSION
        {
            public ushort Major;
            public ushort Minor;
        }

        /// <summary>
        /// HTTP_SERVICE_CONFIG_SSL_KEY followed by HTTP_SERVICE_CONFIG_SSL_PARAM.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct HTTP_SERVICE_CONFIG_SSL_SET
        {
            /// <summary>
            /// Field order must match the native key followed by the param block. Marshal.SizeOf of
            /// the whole struct is passed as the length.
            /// </summary>
            public IntPtr pIpPort;
            public int SslHashLength;
            public IntPtr pSslHash;
            public Guid AppId;
            public string pSslCertStoreName;
            public int DefaultCertCheckMode;
            public int DefaultRevocationFreshnessTime;
            public int DefaultRevocationUrlRetrievalTimeout;
            public string pDefaultSslCtlIdentifier;
            public string pDefaultSslCtlStoreName;
            public int DefaultFlags;
        }

        /// <summary>
        /// These imports return Win32 error codes directly, with 0 meaning success.
        /// </summary>
        [DllImport("httpapi.dll")]
        private static extern int HttpInitialize(HTTPAPI_VERSION version, int flags, IntPtr reserved);

        [DllImport("httpapi.dll")]
        private static extern int HttpTerminate(int flags, IntPtr reserved);

        [DllImport("httpapi.dll")]
        private static extern int HttpSetServiceConfiguration(IntPtr serviceHandle, int configId,
            ref HTTP_SERVICE_CONFIG_SSL_SET configInformation, int configInformationLength, IntPtr overlapped);

        [DllImport("httpapi.dll")]
        private static extern int HttpDeleteServiceConfiguration(IntPtr serviceHandle, int configId,
            ref HTTP_SERVICE_CONFIG_SSL_SET configInformation, int configInformationLength, IntPtr overlapped);

        #endregion
    }
}
