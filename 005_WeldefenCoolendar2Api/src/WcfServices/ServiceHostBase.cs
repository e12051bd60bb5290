namespace Weldefen.Coolendar2Api.WcfServices {
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.ServiceModel;
    using System.ServiceModel.Description;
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
                Description.Behaviors.Add(new ServiceMetadataBehavior());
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
