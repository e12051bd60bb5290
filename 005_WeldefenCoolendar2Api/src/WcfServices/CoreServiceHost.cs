/*
 * Hosts the Core service on the base addresses from GetBaseAddresses and gives it a plain HTTP
 * endpoint at the base address and a metadata exchange endpoint at "mex". When GetHttpsAddress
 * returns a non-blank value, it also adds transport-secured twins at the relative addresses "s"
 * and "mexs".
 */
namespace Weldefen.Coolendar2Api.WcfServices {
    using Weldefen.Coolendar2Api.DataContracts;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Description;
    using System.ServiceModel.Channels;
    using System.Web;

    public class CoreServiceHost : ServiceHostBase {

        /// <summary>
        /// ホストコンストラクタ
        /// </summary>
        public CoreServiceHost()
            : base(typeof(Core), GetBaseAddresses(KnownWcfServiceHost.Core).ToArray()) {

            // The HTTPS check runs once, so the secure endpoint and the secure metadata endpoint
            // are either both added or both left out.
            var isHttpsSupported = !string.IsNullOrWhiteSpace(GetHttpsAddress());
            AddServiceEndpoint(typeof(ICore), CreateBasicHttpBinding(false), "");
            if (isHttpsSupported) {
                AddServiceEndpoint(typeof(ICore), CreateBasicHttpBinding(true), "s");
            }
            AddServiceEndpoint(typeof(IMetadataExchange), MetadataExchangeBindings.CreateMexHttpBinding(), "mex");
            if (isHttpsSupported) {
                AddServiceEndpoint(typeof(IMetadataExchange), MetadataExchangeBindings.CreateMexHttpsBinding(), "mexs");
            }
        }//New

        /// <summary>
        /// BasicHttpBindingを生成する
        /// </summary>
        private static BasicHttpBinding CreateBasicHttpBinding(bool isSecure) {
            // 2097152 bytes is 2 MiB per message, the buffer pool gets 4 MiB and string content is
            // capped at 1 MiB. In buffered transfer mode WCF requires MaxBufferSize to equal
            // MaxReceivedMessageSize, so change the two together.
            var bind = new BasicHttpBinding() {
                MaxReceivedMessageSize = 2097152,
                MaxBufferPoolSize = 4194304,
                MaxBufferSize = 2097152,
                ReaderQuotas = new System.Xml.XmlDictionaryReaderQuotas {
                    MaxStringContentLength = 1048576,
                }
            };
            // Transport mode with no client credential means TLS protects the channel but the
            // transport does not authenticate the client.
            if (isSecure) {
                bind.Security.Mode = BasicHttpSecurityMode.Transport;
                bind.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            }
            return bind;
        }//CreateBasicHttpBinding
    }
}
