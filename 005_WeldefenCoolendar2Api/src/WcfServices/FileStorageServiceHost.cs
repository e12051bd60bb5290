namespace Weldefen.Coolendar2Api.WcfServices {
    using System;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Description;
    using Weldefen.Coolendar2Api.DataContracts;

    /// <summary>
    /// Hosts the FileStorage service like CoreServiceHost, with the client's streamed MTOM binding.
    /// </summary>
    public class FileStorageServiceHost : ServiceHostBase {

        /// <summary>
        /// ホストコンストラクタ
        /// </summary>
        public FileStorageServiceHost()
            : base(typeof(FileStorage), GetBaseAddresses(KnownWcfServiceHost.FileStorage).ToArray()) {

            var isHttpsSupported = !string.IsNullOrWhiteSpace(GetHttpsAddress());
            AddServiceEndpoint(typeof(IFileStorage), CreateBasicHttpBinding(false), "");
            if (isHttpsSupported) {
                AddServiceEndpoint(typeof(IFileStorage), CreateBasicHttpBinding(true), "s");
            }
            AddServiceEndpoint(typeof(IMetadataExchange), MetadataExchangeBindings.CreateMexHttpBinding(), "mex");
            if (isHttpsSupported) {
                AddServiceEndpoint(typeof(IMetadataExchange), MetadataExchangeBindings.CreateMexHttpsBinding(), "mexs");
            }
        }//New

        /// <summary>
        /// Mono's WCF can not read MTOM messages (the MIME header parse fails on the listener
        /// thread and ends the process), so under Mono the messages are text; streaming is kept.
        /// </summary>
        private static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// BasicHttpBindingを生成する（クライアントと同じ MTOM、ストリーミング）
        /// </summary>
        private static BasicHttpBinding CreateBasicHttpBinding(bool isSecure) {
            var bind = new BasicHttpBinding() {
                MessageEncoding = IsMono ? WSMessageEncoding.Text : WSMessageEncoding.Mtom,
                TransferMode = TransferMode.Streamed,
                SendTimeout = TimeSpan.FromDays(7),
                ReceiveTimeout = TimeSpan.FromDays(7),
                MaxReceivedMessageSize = 2147483648L,
                MaxBufferPoolSize = 4194304 * 2,
                MaxBufferSize = 4194304,
                ReaderQuotas = new System.Xml.XmlDictionaryReaderQuotas {
                    MaxStringContentLength = 1048576,
                }
            };
            if (isSecure) {
                bind.Security.Mode = BasicHttpSecurityMode.Transport;
                bind.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            }
            return bind;
        }//CreateBasicHttpBinding
    }
}
