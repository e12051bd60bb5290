namespace Weldefen.Coolendar2Api.WcfProxies.CoolendarPublic {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    internal class CoreClient : System.ServiceModel.ClientBase<ICore>, ICore {
        
        public CoreClient() {
        }
        
        public CoreClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public CoreClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CoreClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public CoreClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void SetPreferredCulture(string culture) {
            base.Channel.SetPreferredCulture(culture);
        }
        
        public int GetCultureCount(Weldefen.CoolendarPublicApi.DataContracts.CultureFilter filter) {
            return base.Channel.GetCultureCount(filter);
        }
        
        public Weldefen.CoolendarPublicApi.DataContracts.Culture[] GetCulture(Weldefen.CoolendarPublicApi.DataContracts.CultureFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.CoolendarPublicApi.DataContracts.CultureSortTarget> sort) {
            return base.Channel.GetCulture(filter, range, sort);
        }
        
        public Weldefen.CoolendarPublicApi.DataContracts.Culture[] GetCultureByKey(string[] cultureCodes) {
            return base.Channel.GetCultureByKey(cultureCodes);
        }
        
        public int GetPublicCalendarCount(Weldefen.CoolendarPublicApi.DataContracts.PublicCalendarFilter filter) {
            return base.Channel.GetPublicCalendarCount(filter);
        }
        
        public Weldefen.CoolendarPublicApi.DataContracts.PublicCalendar[] GetPublicCalendar(Weldefen.CoolendarPublicApi.DataContracts.PublicCalendarFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.CoolendarPublicApi.DataContracts.PublicCalendarSortTarget> sort) {
            return base.Channel.GetPublicCalendar(filter, range, sort);
        }
        
        public Weldefen.CoolendarPublicApi.DataContracts.PublicCalendar[] GetPublicCalendarByKey(int[] publicCalendarKeys) {
            return base.Channel.GetPublicCalendarByKey(publicCalendarKeys);
        }
        
        public int GetPublicScheduleCount(Weldefen.CoolendarPublicApi.DataContracts.PublicScheduleFilter filter) {
            return base.Channel.GetPublicScheduleCount(filter);
        }
        
        public Weldefen.CoolendarPublicApi.DataContracts.PublicSchedule[] GetPublicSchedule(Weldefen.CoolendarPublicApi.DataContracts.PublicScheduleFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.CoolendarPublicApi.DataContracts.PublicScheduleSortTarget> sort) {
            return base.Channel.GetPublicSchedule(filter, range, sort);
        }
        
        public Weldefen.CoolendarPublicApi.DataContracts.PublicSchedule[] GetPublicScheduleByKey(int[] publicScheduleKeys) {
            return base.Channel.GetPublicScheduleByKey(publicScheduleKeys);
        }
        
        public Weldefen.CoolendarPublicApi.DataContracts.RealPublicSchedule[] GetRealPublicSchedule(Weldefen.CoolendarPublicApi.DataContracts.RealPublicScheduleFilter filter) {
            return base.Channel.GetRealPublicSchedule(filter);
        }
    }
}
