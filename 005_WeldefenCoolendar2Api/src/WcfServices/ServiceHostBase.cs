namespace Weldefen.Coolendar2Api.WcfServices {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Configuration;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;
    using Weldefen.Coolendar2Api.DataContracts;
    using Weldefen.Coolendar2Api.Properties;

    /// <summary>
    /// サービスホストの基底クラス。ベースアドレスはインストーラーが書く appSettings
    /// （Coolendar2Address_Http、Coolendar2Address_Https）から作る。
    /// </summary>
    public class ServiceHostBase : ServiceHost {
        private const string HttpAddressAppSettingName = @"Coolendar2Address_Http";
        private const string HttpsAddressAppSettingName = @"Coolendar2Address_Https";

        /// <summary>
        /// ホストコンストラクタ（mex 用のメタデータ動作を追加）
        /// </summary>
        public ServiceHostBase(Type serviceType, params Uri[] baseAddresses)
            : base(serviceType, baseAddresses) {
            if (Description.Behaviors.Find<ServiceMetadataBehavior>() == null) {
                // A GET on the service address answers 200, as the client's reachability probe expects.
                Description.Behaviors.Add(new ServiceMetadataBehavior { HttpGetEnabled = Array.Exists(baseAddresses, a => a.Scheme == Uri.UriSchemeHttp) });
            }
            Description.Behaviors.Add(new FaultPassingBehavior());
        }

        /// <summary>
        /// FaultException (with its reason and code) reaches the caller as it is. .NET does this by
        /// itself; Mono's dispatcher passes only typed faults and hides the rest behind an internal
        /// error, which would hide the not-licensed and fatal-error codes from the client.
        /// </summary>
        private class FaultPassingBehavior : IServiceBehavior, IErrorHandler {
            public void AddBindingParameters(ServiceDescription serviceDescription, System.ServiceModel.ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters) {
            }

            public void ApplyDispatchBehavior(ServiceDescription serviceDescription, System.ServiceModel.ServiceHostBase serviceHostBase) {
                foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers) {
                    dispatcher.ErrorHandlers.Add(this);
                }
            }

            public void Validate(ServiceDescription serviceDescription, System.ServiceModel.ServiceHostBase serviceHostBase) {
            }

            public bool HandleError(Exception error) {
                return false;
            }

            public void ProvideFault(Exception error, MessageVersion version, ref Message fault) {
                var faultException = error as FaultException;
                if (faultException != null && fault == null) {
                    // A fault made from a reason only gets .NET's default code "Sender" (Mono leaves it blank).
                    var code = string.IsNullOrEmpty(faultException.Code.Name) ? new FaultCode(@"Sender") : faultException.Code;
                    // SOAP 1.1 has no subcodes: like .NET, the subcode (Coolendar2WebServiceNotLicensed...) is the fault code.
                    if (version.Envelope == EnvelopeVersion.Soap11 && code.SubCode != null) {
                        code = code.SubCode;
                    }
                    fault = Message.CreateMessage(version, MessageFault.CreateFault(code, faultException.Reason), string.IsNullOrEmpty(faultException.Action) ? @"http://schemas.microsoft.com/net/2005/12/windowscommunicationfoundation/dispatcher/fault" : faultException.Action);
                }
            }
        }

        /// <summary>
        /// HTTP アドレス（空の場合は HTTP なし）
        /// </summary>
        protected static string GetHttpAddress() {
            return ConfigurationManager.AppSettings[HttpAddressAppSettingName];
        }

        /// <summary>
        /// HTTPS アドレス（空の場合は HTTPS なし）
        /// </summary>
        protected static string GetHttpsAddress() {
            return ConfigurationManager.AppSettings[HttpsAddressAppSettingName];
        }

        /// <summary>
        /// ベースアドレス（{アドレス}/Core.svc など）
        /// </summary>
        protected static IEnumerable<Uri> GetBaseAddresses(KnownWcfServiceHost serviceHost) {
            var addresses = new List<Uri>();
            foreach (string address in new[] { GetHttpAddress(), GetHttpsAddress() }) {
                if (!string.IsNullOrWhiteSpace(address)) {
                    addresses.Add(new Uri(address.Trim().TrimEnd('/') + "/" + serviceHost.ConvertToFileName()));
                }
            }
            if (addresses.Count == 0) {
                throw new InvalidOperationException(Resources.CoreServiceHost_S_NoAddress);
            }
            return addresses;
        }
    }
}
