/*
 * Wraps one CryptoAPI key container handle so a caller can open or create the container, generate
 * an RSA exchange key pair in it and sign a self-signed certificate with that pair. ContainerName
 * and Flags must be set before Open, which fills the handle that NewKeyExchangeKey,
 * CreateSelfSignedCertificate and Dispose all use. Keys keep a back reference to this context. The
 * certificate's provider info names this same container, so the calls run in the order Open,
 * NewKeyExchangeKey, CreateSelfSignedCertificate, Dispose.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;

namespace Pluralsight.Crypto
{
    /// <summary>
    /// A CryptoAPI key container (RSA full provider) that can make keys and self-signed
    /// certificates over them.
    /// </summary>
    internal class CryptContext : IDisposable
    {
        internal const int CRYPT_NEWKEYSET = 0x8;
        internal const int CRYPT_MACHINE_KEYSET = 0x20;
        private const int PROV_RSA_FULL = 1;
        private const int AT_KEYEXCHANGE = 1;
        private const int X509_ASN_ENCODING = 0x1;
        private const int PKCS_7_ASN_ENCODING = 0x10000;
        private const int CERT_X500_NAME_STR = 3;

        private IntPtr handle;

        public string ContainerName { get; set; }
        public int Flags { get; set; }

        public void Open()
        {
            // On failure the thread's last Win32 error becomes an exception, and SetLastError on
            // the import keeps that code available. With CRYPT_NEWKEYSET in Flags the container is
            // created; without it an existing one is opened.
            if (!CryptAcquireContext(out handle, ContainerName, null, PROV_RSA_FULL, Flags))
                Win32ErrorHelper.ThrowExceptionIfGetLastErrorIsNotZero();
        }

        /// <summary>
        /// Generates an exchange key pair in the container.
        /// </summary>
        public KeyExchangeKey NewKeyExchangeKey(int keyBitLength)
        {
            IntPtr keyHandle;
            // CryptGenKey reads the key length from the upper 16 bits of its flags. For 2048 that
            // is 2048 << 16 = 0x08000000, with the lower bits left zero.
            if (!CryptGenKey(handle, AT_KEYEXCHANGE, keyBitLength << 16, out keyHandle))
                Win32ErrorHelper.ThrowExceptionIfGetLastErrorIsNotZero();
            // The key wraps the native key handle and refers back to this context.
            return new KeyExchangeKey(this, keyHandle);
        }

        /// <summary>
        /// Signs a certificate for the name with the container's exchange key. The certificate
        /// refers to the container, so its private key is found once it is in a store.
        /// </summary>
        public X509Certificate2 CreateSelfSignedCertificate(string distinguishedName, DateTime validFrom, DateTime validTo)
        {
            int encodedLength = 0;
            // The first call passes no buffer and only writes the size the encoded name needs into
            // encodedLength.
            if (!CertStrToName(X509_ASN_ENCODING | PKCS_7_ASN_ENCODING, distinguishedName, CERT_X500_NAME_STR,
                IntPtr.Zero, null, ref encodedLength, IntPtr.Zero))
                Win32ErrorHelper.ThrowExceptionIfGetLastErrorIsNotZero();
            var encodedName = new byte[encodedLength];
            // The second call fills the buffer sized by the first and leaves the final length in
            // encodedLength, which the blob then uses.
            if (!CertStrToName(X509_ASN_ENCODING | PKCS_7_ASN_ENCODING, distinguishedName, CERT_X500_NAME_STR,
                IntPtr.Zero, encodedName, ref encodedLength, IntPtr.Zero))
                Win32ErrorHelper.ThrowExceptionIfGetLastErrorIsNotZero();

            // Pinned so the address placed in the blob stays valid while native code reads it. The
            // outer finally frees it on every path.
            var nameHandle = GCHandle.Alloc(encodedName, GCHandleType.Pinned);
            try
            {
                var nameBlob = new CRYPTOAPI_BLOB { cbData = encodedLength, pbData = nameHandle.AddrOfPinnedObject() };
                // Only the machine-keyset bit is carried over, because CRYPT_NEWKEYSET applies
                // only when acquiring. With Flags 0x8 | 0x20 = 0x28 this yields 0x20, so the
                // certificate points at the machine container.
                var keyProvInfo = new CRYPT_KEY_PROV_INFO
                {
                    pwszContainerName = ContainerName,
                    dwProvType = PROV_RSA_FULL,
                    dwFlags = Flags & CRYPT_MACHINE_KEYSET,
                    dwKeySpec = AT_KEYEXCHANGE,
                };
                // The validity times are passed as UTC SYSTEMTIME values.
                var startTime = new SYSTEMTIME(validFrom.ToUniversalTime());
                var endTime = new SYSTEMTIME(validTo.ToUniversalTime());

                // Signs with the key in the acquired context. A zero return means failure and goes
                // to the error helper.
                IntPtr certContext = CertCreateSelfSignCertificate(handle, ref nameBlob, 0, ref keyProvInfo,
                    IntPtr.Zero, ref startTime, ref endTime, IntPtr.Zero);
                if (certContext == IntPtr.Zero)
                    Win32ErrorHelper.ThrowExceptionIfGetLastErrorIsNotZero();
                try
                {
                    // The managed certificate is built before the finally below releases the
                    // native context, which happens whether construction succeeds or throws.
                    return new X509Certificate2(certContext);
                }
                finally
                {
                    CertFreeCertificateContext(certContext);
                }
            }
            finally
            {
                nameHandle.Free();
            }
        }

        public void Dispose()
        {
            // Zeroing the handle makes a second Dispose do nothing.
            if (handle != IntPtr.Zero)
            {
                CryptReleaseContext(handle, 0);
                handle = IntPtr.Zero;
            }
        }

        #region Win32

        /// <summary>
        /// The layout must match the native blob: the byte count, then the data pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct CRYPTOAPI_BLOB
        {
            public int cbData;
            public IntPtr pbData;
        }

        /// <summary>
        /// Field order matches the native structure. Fields left unset stay null or zero, and
        /// strings marshal as UTF-16.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CRYPT_KEY_PROV_INFO
        {
            public string pwszContainerName;
            public string pwszProvName;
            public int dwProvType;
            public int dwFlags;
            public int cProvParam;
            public IntPtr rgProvParam;
            public int dwKeySpec;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEMTIME
        {
            /// <summary>
            /// Eight 16-bit fields in native order. The DayOfWeek cast maps Sunday to 0.
            /// </summary>
            public short wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;

            public SYSTEMTIME(DateTime time)
            {
                wYear = (short)time.Year;
                wMonth = (short)time.Month;
                wDayOfWeek = (short)time.DayOfWeek;
                wDay = (short)time.Day;
                wHour = (short)time.Hour;
                wMinute = (short)time.Minute;
                wSecond = (short)time.Second;
                wMilliseconds = (short)time.Millisecond;
            }
        }

        /// <summary>
        /// The W entry point matches CharSet.Unicode, so the container name is passed as UTF-16.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "CryptAcquireContextW")]
        private static extern bool CryptAcquireContext(out IntPtr phProv, string pszContainer, string pszProvider,
            int dwProvType, int dwFlags);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool CryptReleaseContext(IntPtr hProv, int dwFlags);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool CryptGenKey(IntPtr hProv, int algid, int dwFlags, out IntPtr phKey);

        /// <summary>
        /// Internal so that CryptKey.Dispose can release key handles.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern bool CryptDestroyKey(IntPtr hKey);

        [DllImport("crypt32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "CertStrToNameW")]
        private static extern bool CertStrToName(int dwCertEncodingType, string pszX500, int dwStrType,
            IntPtr pvReserved, byte[] pbEncoded, ref int pcbEncoded, IntPtr ppszError);

        /// <summary>
        /// Returns a certificate context pointer, or zero on failure.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true)]
        private static extern IntPtr CertCreateSelfSignCertificate(IntPtr hCryptProvOrNCryptKey,
            ref CRYPTOAPI_BLOB pSubjectIssuerBlob, int dwFlags, ref CRYPT_KEY_PROV_INFO pKeyProvInfo,
            IntPtr pSignatureAlgorithm, ref SYSTEMTIME pStartTime, ref SYSTEMTIME pEndTime, IntPtr pExtensions);

        [DllImport("crypt32.dll", SetLastError = true)]
        private static extern bool CertFreeCertificateContext(IntPtr pCertContext);

        #endregion
    }
}
