namespace Weldefen.Coolendar2Api.WcfProxies.CoolendarPublic {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://weldefen.com/WCF/CoolendarPublic", ConfigurationName="WcfProxies.CoolendarPublic.ICore")]
    internal interface ICore {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/CoolendarPublic/ICore/SetPreferredCulture", ReplyAction="http://weldefen.com/WCF/CoolendarPublic/ICore/SetPreferredCultureResponse")]
        void SetPreferredCulture(string culture);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/CoolendarPublic/ICore/GetCultureCount", ReplyAction="http://weldefen.com/WCF/CoolendarPublic/ICore/GetCultureCountResponse")]
        int GetCultureCount(Weldefen.CoolendarPublicApi.DataContracts.CultureFilter filter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/CoolendarPublic/ICore/GetCulture", ReplyAction="http://weldefen.com/WCF/CoolendarPublic/ICore/GetCultureResponse")]
        Weldefen.CoolendarPublicApi.DataContracts.Culture[] GetCulture(Weldefen.CoolendarPublicApi.DataContracts.CultureFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.CoolendarPublicApi.DataContracts.CultureSortTarget> sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/CoolendarPublic/ICore/GetCultureByKey", ReplyAction="http://weldefen.com/WCF/CoolendarPublic/ICore/GetCultureByKeyResponse")]
        Weldefen.CoolendarPublicApi.DataContracts.Culture[] GetCultureByKey(string[] cultureCodes);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/CoolendarPublic/ICore/GetPublicCalendarCount", ReplyAction="http://weldefen.com/WCF/CoolendarPublic/ICore/GetPublicCalendarCountResponse")]
        int GetPublicCalendarCount(Weldefen.CoolendarPublicApi.DataContracts.PublicCalendarFilter filter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/CoolendarPublic/ICore/GetPublicCalendar", ReplyAction="http://weldefen.com/WCF/CoolendarPublic/ICore/GetPublicCalendarResponse")]
        Weldefen.CoolendarPublicApi.DataContracts.PublicCalendar[] GetPublicCalendar(Weldefen.CoolendarPublicApi.DataContracts.PublicCalendarFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.CoolendarPublicApi.DataContracts.PublicCalendarSortTarget> sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/CoolendarPublic/ICore/GetPublicCalendarByKey", ReplyAction="http://weldefen.com/WCF/CoolendarPublic/ICore/GetPublicCalendarByKeyResponse")]
        Weldefen.CoolendarPublicApi.DataContracts.PublicCalendar[] GetPublicCalendarByKey(int[] publicCalendarKeys);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/CoolendarPublic/ICore/GetPublicScheduleCount", ReplyAction="http://weldefen.com/WCF/CoolendarPublic/ICore/GetPublicScheduleCountResponse")]
        int GetPublicScheduleCount(Weldefen.CoolendarPublicApi.DataContracts.PublicScheduleFilter filter);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/CoolendarPublic/ICore/GetPublicSchedule", ReplyAction="http://weldefen.com/WCF/CoolendarPublic/ICore/GetPublicScheduleResponse")]
        Weldefen.CoolendarPublicApi.DataContracts.PublicSchedule[] GetPublicSchedule(Weldefen.CoolendarPublicApi.DataContracts.PublicScheduleFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.CoolendarPublicApi.DataContracts.PublicScheduleSortTarget> sort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/CoolendarPublic/ICore/GetPublicScheduleByKey", ReplyAction="http://weldefen.com/WCF/CoolendarPublic/ICore/GetPublicScheduleByKeyResponse")]
        Weldefen.CoolendarPublicApi.DataContracts.PublicSchedule[] GetPublicScheduleByKey(int[] publicScheduleKeys);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/CoolendarPublic/ICore/GetRealPublicSchedule", ReplyAction="http://weldefen.com/WCF/CoolendarPublic/ICore/GetRealPublicScheduleResponse")]
        Weldefen.CoolendarPublicApi.DataContracts.RealPublicSchedule[] GetRealPublicSchedule(Weldefen.CoolendarPublicApi.DataContracts.RealPublicScheduleFilter filter);
    }
}
