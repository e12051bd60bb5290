/*
 * Builds WCF bindings and endpoint addresses from one service URI, and gives each proxy
 * constructors that take only that URI or its string form. Each helper rejects null and passes the
 * URI to Address.ValidateValue. An https scheme then selects transport security, and any other
 * scheme selects none. The host kind and that scheme select the path that is appended to the
 * address. The core clients share one small buffered binding, while the file storage client gets a
 * streamed binding with much larger limits and a much longer timeout.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.Coolendar2Api.WcfProxies.Coolendar2FileStorage;

namespace Weldefen.Coolendar2Api.WcfProxies {
    internal static class ClientExHelper {
        public static Binding CreateCoreBinding(Uri serviceUri) {
            if (serviceUri == null)
                throw new ArgumentNullException("serviceUri");

            Address.ValidateValue(serviceUri);

            // Transfer mode stays at the buffered default, in which WCF requires MaxBufferSize to
            // equal MaxReceivedMessageSize, so the two 4M values must change together.
            var binding = new BasicHttpBinding(serviceUri.Scheme == Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None) {
                SendTimeout        = TimeSpan.FromMinutes(2),
                UseDefaultWebProxy = false,
                AllowCookies       = true,
                MaxReceivedMessageSize = 4194304, // 4M
                MaxBufferPoolSize      = 4194304 * 2,
                MaxBufferSize = 4194304,
                ReaderQuotas = new System.Xml.XmlDictionaryReaderQuotas() {
                    MaxStringContentLength = 1048576 // 1M
                },
            };
            // With https only the transport is protected, and no client credential is sent at the
            // HTTP level.
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;

            return binding;
        }

        public static Binding CreateFileStorageBinding(Uri serviceUri) {
            if (serviceUri == null)
                throw new ArgumentNullException("serviceUri");

            Address.ValidateValue(serviceUri);

            // Streamed transfer buffers only the message headers, so MaxBufferSize can stay at 4M
            // while a body reaches 2G. The seven-day send timeout leaves time for transfers that
            // large.
            var binding = new BasicHttpBinding(serviceUri.Scheme == Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None) {
                SendTimeout            = TimeSpan.FromDays(7),
                UseDefaultWebProxy     = false,
                AllowCookies           = true,
                // Mono's WCF can not read MTOM, so there the server's FileStorage endpoint (005) takes text.
                MessageEncoding        = Type.GetType("Mono.Runtime") != null ? WSMessageEncoding.Text : WSMessageEncoding.Mtom,
                TransferMode           = TransferMode.Streamed,
                MaxReceivedMessageSize = 2147483648L, // 2G
                MaxBufferPoolSize      = 4194304 * 2,
                MaxBufferSize          = 4194304, // 4M
                ReaderQuotas = new System.Xml.XmlDictionaryReaderQuotas() {
                    MaxStringContentLength = 1048576 // 1M
                },
            };
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;

            return binding;
        }

        public static Uri ValidateNNormalizeServiceUri(Uri serviceUri, KnownWcfServiceHost serviceHost) {
            if (serviceUri == null)
                throw new ArgumentNullException("serviceUri");

            Address.ValidateValue(serviceUri);

            // The suffix depends on both the host kind and whether the scheme is https, so one
            // host kind may map to different paths for each scheme.
            string suffix = KnownWcfServiceHostHelper.ConvertToRelativePath(serviceHost, serviceUri.Scheme == Uri.UriSchemeHttps);
            string str    = serviceUri.ToString();
            // The check ignores case, and an address that already ends in the suffix comes back
            // unchanged, so normalizing twice does no harm. Otherwise an address ending in "app"
            // becomes "app/" plus the suffix, and one ending in "app/" only gains the suffix.
            if (!str.EndsWith(suffix, StringComparison.OrdinalIgnoreCase)) {
                if (!str.EndsWith("/"))
                    str += "/";
                str += suffix;
                serviceUri = new Uri(str);
            }

            return serviceUri;
        }

        public static EndpointAddress CreateEndpointAddress(Uri serviceUri, KnownWcfServiceHost serviceHost) {
            return new EndpointAddress(ValidateNNormalizeServiceUri(serviceUri, serviceHost));
        }
    }

    internal class FileStorageClientEx : FileStorageClient {
        /// <summary>
        /// The URI is validated twice, once by each helper, before the base proxy is built.
        /// </summary>
        public FileStorageClientEx(Uri serviceUri)
            : base(ClientExHelper.CreateFileStorageBinding(serviceUri), ClientExHelper.CreateEndpointAddress(serviceUri, KnownWcfServiceHost.FileStorage)) {
        }

        /// <summary>
        /// The string goes through new Uri, so a null or malformed address fails before any binding
        /// is made.
        /// </summary>
        public FileStorageClientEx(string serviceAddress) 
            : this(new Uri(serviceAddress)) {
        }
    }

    internal class NoticeCoreClientEx : CoolendarNotice.CoreClient {
        public NoticeCoreClientEx(Uri serviceUri)
            : base(ClientExHelper.CreateCoreBinding(serviceUri), ClientExHelper.CreateEndpointAddress(serviceUri, KnownWcfServiceHost.Core)) {
        }

        public NoticeCoreClientEx(string serviceAddress) 
            : this(new Uri(serviceAddress)) {
        }
    }

    internal class PublicCoreClientEx : CoolendarPublic.CoreClient {
        public PublicCoreClientEx(Uri serviceUri)
            : base(ClientExHelper.CreateCoreBinding(serviceUri), ClientExHelper.CreateEndpointAddress(serviceUri, KnownWcfServiceHost.Core)) {
        }

        public PublicCoreClientEx(string serviceAddress) 
            : this(new Uri(serviceAddress)) {
        }
    }

    internal class CoreClientEx : Coolendar2.CoreClient {
        public CoreClientEx(Uri serviceUri)
            : base(ClientExHelper.CreateCoreBinding(serviceUri), ClientExHelper.CreateEndpointAddress(serviceUri, KnownWcfServiceHost.Core)) {
        }

        public CoreClientEx(string serviceAddress)
            : this(new Uri(serviceAddress)) {
        }
    }
}
