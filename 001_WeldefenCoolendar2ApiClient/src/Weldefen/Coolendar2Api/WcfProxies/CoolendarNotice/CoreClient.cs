namespace Weldefen.Coolendar2Api.WcfProxies.CoolendarNotice {
    
    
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
        
        public int GetNoticeCount(Weldefen.CoolendarNoticeApi.DataContracts.NoticeFilter filter) {
            return base.Channel.GetNoticeCount(filter);
        }
        
        public Weldefen.CoolendarNoticeApi.DataContracts.Notice[] GetNotice(Weldefen.CoolendarNoticeApi.DataContracts.NoticeFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.CoolendarNoticeApi.DataContracts.NoticeSortTarget> sort) {
            return base.Channel.GetNotice(filter, range, sort);
        }
        
        public Weldefen.CoolendarNoticeApi.DataContracts.Notice[] GetNoticeByKey(int[] noticeKeys) {
            return base.Channel.GetNoticeByKey(noticeKeys);
        }
        
        public Weldefen.CoolendarNoticeApi.DataContracts.ThenNoticeKey[] GetThenNoticeKey(Weldefen.CoolendarNoticeApi.DataContracts.ThenNoticeFilter filter) {
            return base.Channel.GetThenNoticeKey(filter);
        }
    }
}
