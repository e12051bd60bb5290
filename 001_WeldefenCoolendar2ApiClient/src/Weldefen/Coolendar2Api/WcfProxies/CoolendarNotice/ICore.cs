namespace Weldefen.Coolendar2Api.WcfProxies.CoolendarNotice {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://weldefen.com/WCF/CoolendarNotice", ConfigurationName="WcfProxies.CoolendarNotice.ICore")]
    internal interface ICore {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/CoolendarNotice/ICore/SetPreferredCulture", ReplyAction="http://weldefen.com/WCF/CoolendarNotice/ICore/SetPreferredCultureResponse")]
        void SetPreferredCulture(string culture);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/CoolendarNotice/ICore/GetNoticeCount", ReplyAction="http://weldefen.com/WCF/CoolendarNotice/ICore/GetNoticeCountResponse")]
        int GetNoticeCount(Weldefen.CoolendarNoticeApi.DataContracts.NoticeFilter filter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/CoolendarNotice/ICore/GetNotice", ReplyAction="http://weldefen.com/WCF/CoolendarNotice/ICore/GetNoticeResponse")]
        Weldefen.CoolendarNoticeApi.DataContracts.Notice[] GetNotice(Weldefen.CoolendarNoticeApi.DataContracts.NoticeFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.CoolendarNoticeApi.DataContracts.NoticeSortTarget> sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/CoolendarNotice/ICore/GetNoticeByKey", ReplyAction="http://weldefen.com/WCF/CoolendarNotice/ICore/GetNoticeByKeyResponse")]
        Weldefen.CoolendarNoticeApi.DataContracts.Notice[] GetNoticeByKey(int[] noticeKeys);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/CoolendarNotice/ICore/GetThenNoticeKey", ReplyAction="http://weldefen.com/WCF/CoolendarNotice/ICore/GetThenNoticeKeyResponse")]
        Weldefen.CoolendarNoticeApi.DataContracts.ThenNoticeKey[] GetThenNoticeKey(Weldefen.CoolendarNoticeApi.DataContracts.ThenNoticeFilter filter);
    }
}
