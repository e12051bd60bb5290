namespace Weldefen.Coolendar2Api.WcfProxies.Coolendar2 {
    
    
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
        
        public string CreateTicket(string encryptionKey, string encryptionIv, int userKey, string address, bool isLong) {
            return base.Channel.CreateTicket(encryptionKey, encryptionIv, userKey, address, isLong);
        }
        
        public string CreateTicketById(string encryptionKey, string encryptionIv, string userId, string address, bool isLong) {
            return base.Channel.CreateTicketById(encryptionKey, encryptionIv, userId, address, isLong);
        }
        
        public string GetPublicKey() {
            return base.Channel.GetPublicKey();
        }
        
        public Weldefen.Coolendar2Api.DataContracts.SignInResult SignIn(string userId, string password, bool isLong) {
            return base.Channel.SignIn(userId, password, isLong);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.SignInResult SignInByPki(string userId, string encryptedPassword, bool isLong) {
            return base.Channel.SignInByPki(userId, encryptedPassword, isLong);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.SignInResult SignInByTicket(string ticket, bool isLong) {
            return base.Channel.SignInByTicket(ticket, isLong);
        }
        
        public void SignOut() {
            base.Channel.SignOut();
        }
        
        public int GetCryptType() {
            return base.Channel.GetCryptType();
        }
        
        public Weldefen.Coolendar2Api.DataContracts.FileInfo[] GetFileInfoByKey(int[] fileInfoKeys) {
            return base.Channel.GetFileInfoByKey(fileInfoKeys);
        }
        
        public int[] AddFileInfo(Weldefen.Coolendar2Api.DataContracts.FileInfo[] fileInfos) {
            return base.Channel.AddFileInfo(fileInfos);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.FileLink[] GetFileLink(Weldefen.Coolendar2Api.DataContracts.FileLinkKey[] fileLinkKeys) {
            return base.Channel.GetFileLink(fileLinkKeys);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.FileLink[] GetFileLinkByTarget(Weldefen.Coolendar2Api.DataContracts.FileLinkTarget[] fileLinkTargets) {
            return base.Channel.GetFileLinkByTarget(fileLinkTargets);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.FileLink[] GetFileLinkByFileInfoKey(int[] fileInfoKeys) {
            return base.Channel.GetFileLinkByFileInfoKey(fileInfoKeys);
        }
        
        public void AddFileLink(Weldefen.Coolendar2Api.DataContracts.FileLink[] fileLinks) {
            base.Channel.AddFileLink(fileLinks);
        }
        
        public int DeleteFileLink(Weldefen.Coolendar2Api.DataContracts.FileLinkKey[] fileLinkKeys) {
            return base.Channel.DeleteFileLink(fileLinkKeys);
        }
        
        public int DeleteFileLinkByTarget(Weldefen.Coolendar2Api.DataContracts.FileLinkTarget[] fileLinkTargets) {
            return base.Channel.DeleteFileLinkByTarget(fileLinkTargets);
        }
        
        public int DeleteFileLinkByFileInfoKey(int[] fileInfoKeys) {
            return base.Channel.DeleteFileLinkByFileInfoKey(fileInfoKeys);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.NameValue[] GetServerUserConfig() {
            return base.Channel.GetServerUserConfig();
        }
        
        public Weldefen.Coolendar2Api.DataContracts.NameValue[] GetServerUserConfigByKey(string[] names) {
            return base.Channel.GetServerUserConfigByKey(names);
        }
        
        public void SetServerUserConfig(Weldefen.Coolendar2Api.DataContracts.NameValue[] serverUserConfigs) {
            base.Channel.SetServerUserConfig(serverUserConfigs);
        }
        
        public int DeleteServerUserConfig(string[] names) {
            return base.Channel.DeleteServerUserConfig(names);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.Schedule[] GetScheduleByKey(int[] scheduleKeys) {
            return base.Channel.GetScheduleByKey(scheduleKeys);
        }
        
        public int[] AddSchedule(Weldefen.Coolendar2Api.DataContracts.Schedule[] schedules) {
            return base.Channel.AddSchedule(schedules);
        }
        
        public int[] EditSchedule(Weldefen.Coolendar2Api.DataContracts.Schedule[] schedules) {
            return base.Channel.EditSchedule(schedules);
        }
        
        public int DeleteSchedule(int[] scheduleKeys) {
            return base.Channel.DeleteSchedule(scheduleKeys);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.ScheduleUserSetting[] GetScheduleUserSetting(int[] scheduleKeys) {
            return base.Channel.GetScheduleUserSetting(scheduleKeys);
        }
        
        public void SetScheduleUserSetting(Weldefen.Coolendar2Api.DataContracts.ScheduleUserSetting[] scheduleUserSettings) {
            base.Channel.SetScheduleUserSetting(scheduleUserSettings);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.RealSchedule[] GetRealScheduleEx(Weldefen.Coolendar2Api.DataContracts.RealScheduleFilter filter, Weldefen.Coolendar2Api.DataContracts.ScheduleSecurityFilter securityFilter) {
            return base.Channel.GetRealScheduleEx(filter, securityFilter);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.RealSchedule[] GetRealSchedule(Weldefen.Coolendar2Api.DataContracts.RealScheduleFilter filter) {
            return base.Channel.GetRealSchedule(filter);
        }
        
        public int GetTaskCountEx(Weldefen.Coolendar2Api.DataContracts.TaskFilter filter, Weldefen.Coolendar2Api.DataContracts.TaskSecurityFilter securityFilter) {
            return base.Channel.GetTaskCountEx(filter, securityFilter);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.Task[] GetTaskEx(Weldefen.Coolendar2Api.DataContracts.TaskFilter filter, Weldefen.Coolendar2Api.DataContracts.TaskSecurityFilter securityFilter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.TaskSortTarget> sort) {
            return base.Channel.GetTaskEx(filter, securityFilter, range, sort);
        }
        
        public int GetTaskCount(Weldefen.Coolendar2Api.DataContracts.TaskFilter filter) {
            return base.Channel.GetTaskCount(filter);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.Task[] GetTask(Weldefen.Coolendar2Api.DataContracts.TaskFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.TaskSortTarget> sort) {
            return base.Channel.GetTask(filter, range, sort);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.Task[] GetTaskByKey(int[] taskKeys) {
            return base.Channel.GetTaskByKey(taskKeys);
        }
        
        public int[] AddTask(Weldefen.Coolendar2Api.DataContracts.Task[] tasks) {
            return base.Channel.AddTask(tasks);
        }
        
        public int[] EditTask(Weldefen.Coolendar2Api.DataContracts.Task[] tasks) {
            return base.Channel.EditTask(tasks);
        }
        
        public int DeleteTask(int[] taskKeys) {
            return base.Channel.DeleteTask(taskKeys);
        }
        
        public int GetFolderCountEx(Weldefen.Coolendar2Api.DataContracts.FolderFilter filter, Weldefen.Coolendar2Api.DataContracts.FolderSecurityFilter securityFilter) {
            return base.Channel.GetFolderCountEx(filter, securityFilter);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.Folder[] GetFolderEx(Weldefen.Coolendar2Api.DataContracts.FolderFilter filter, Weldefen.Coolendar2Api.DataContracts.FolderSecurityFilter securityFilter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.FolderSortTarget> sort) {
            return base.Channel.GetFolderEx(filter, securityFilter, range, sort);
        }
        
        public int GetFolderCount(Weldefen.Coolendar2Api.DataContracts.FolderFilter filter) {
            return base.Channel.GetFolderCount(filter);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.Folder[] GetFolder(Weldefen.Coolendar2Api.DataContracts.FolderFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.FolderSortTarget> sort) {
            return base.Channel.GetFolder(filter, range, sort);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.Folder[] GetFolderByKey(int[] folderKeys) {
            return base.Channel.GetFolderByKey(folderKeys);
        }
        
        public int[] AddFolder(Weldefen.Coolendar2Api.DataContracts.Folder[] folders) {
            return base.Channel.AddFolder(folders);
        }
        
        public int[] EditFolder(Weldefen.Coolendar2Api.DataContracts.Folder[] folders) {
            return base.Channel.EditFolder(folders);
        }
        
        public int DeleteFolder(int[] folderKeys) {
            return base.Channel.DeleteFolder(folderKeys);
        }
        
        public int GetFileInfoCountEx(Weldefen.Coolendar2Api.DataContracts.FileInfoFilter filter, Weldefen.Coolendar2Api.DataContracts.FileInfoSecurityFilter securityFilter) {
            return base.Channel.GetFileInfoCountEx(filter, securityFilter);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.FileInfo[] GetFileInfoEx(Weldefen.Coolendar2Api.DataContracts.FileInfoFilter filter, Weldefen.Coolendar2Api.DataContracts.FileInfoSecurityFilter securityFilter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.FileInfoSortTarget> sort) {
            return base.Channel.GetFileInfoEx(filter, securityFilter, range, sort);
        }
        
        public int GetFileInfoCount(Weldefen.Coolendar2Api.DataContracts.FileInfoFilter filter) {
            return base.Channel.GetFileInfoCount(filter);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.FileInfo[] GetFileInfo(Weldefen.Coolendar2Api.DataContracts.FileInfoFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.FileInfoSortTarget> sort) {
            return base.Channel.GetFileInfo(filter, range, sort);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.CoreMetadata GetMetadata() {
            return base.Channel.GetMetadata();
        }
        
        public int GetGroupCount(Weldefen.Coolendar2Api.DataContracts.GroupFilter filter) {
            return base.Channel.GetGroupCount(filter);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.Group[] GetGroup(Weldefen.Coolendar2Api.DataContracts.GroupFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.GroupSortTarget> sort) {
            return base.Channel.GetGroup(filter, range, sort);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.Group[] GetGroupByKey(int[] groupKeys) {
            return base.Channel.GetGroupByKey(groupKeys);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.GroupPath[] GetGroupPath(int[] groupKeys) {
            return base.Channel.GetGroupPath(groupKeys);
        }
        
        public int GetRankCount(Weldefen.Coolendar2Api.DataContracts.RankFilter filter) {
            return base.Channel.GetRankCount(filter);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.Rank[] GetRank(Weldefen.Coolendar2Api.DataContracts.RankFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.RankSortTarget> sort) {
            return base.Channel.GetRank(filter, range, sort);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.Rank[] GetRankByKey(int[] rankKeys) {
            return base.Channel.GetRankByKey(rankKeys);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.RankPath[] GetRankPath(int[] rankKeys) {
            return base.Channel.GetRankPath(rankKeys);
        }
        
        public int GetUserCount(Weldefen.Coolendar2Api.DataContracts.UserFilter filter) {
            return base.Channel.GetUserCount(filter);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.User[] GetUser(Weldefen.Coolendar2Api.DataContracts.UserFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.UserSortTarget> sort) {
            return base.Channel.GetUser(filter, range, sort);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.User[] GetUserByKey(int[] userKeys) {
            return base.Channel.GetUserByKey(userKeys);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.UserStanding[] GetUserStanding(int[] userKeys) {
            return base.Channel.GetUserStanding(userKeys);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.RealTopic[] GetRealTopic(Weldefen.Coolendar2Api.DataContracts.RealTopicFilter filter) {
            return base.Channel.GetRealTopic(filter);
        }
        
        public int GetCalendarCountEx(Weldefen.Coolendar2Api.DataContracts.CalendarFilter filter, Weldefen.Coolendar2Api.DataContracts.CalendarSecurityFilter securityFilter) {
            return base.Channel.GetCalendarCountEx(filter, securityFilter);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.Calendar[] GetCalendarEx(Weldefen.Coolendar2Api.DataContracts.CalendarFilter filter, Weldefen.Coolendar2Api.DataContracts.CalendarSecurityFilter securityFilter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.CalendarSortTarget> sort) {
            return base.Channel.GetCalendarEx(filter, securityFilter, range, sort);
        }
        
        public int GetCalendarCount(Weldefen.Coolendar2Api.DataContracts.CalendarFilter filter) {
            return base.Channel.GetCalendarCount(filter);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.Calendar[] GetCalendar(Weldefen.Coolendar2Api.DataContracts.CalendarFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.CalendarSortTarget> sort) {
            return base.Channel.GetCalendar(filter, range, sort);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.Calendar[] GetCalendarByKey(int[] calendarKeys) {
            return base.Channel.GetCalendarByKey(calendarKeys);
        }
        
        public int[] AddCalendar(Weldefen.Coolendar2Api.DataContracts.Calendar[] calendars) {
            return base.Channel.AddCalendar(calendars);
        }
        
        public int[] EditCalendar(Weldefen.Coolendar2Api.DataContracts.Calendar[] calendars) {
            return base.Channel.EditCalendar(calendars);
        }
        
        public int DeleteCalendar(int[] calendarKeys) {
            return base.Channel.DeleteCalendar(calendarKeys);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.CalendarUserSetting[] GetCalendarUserSetting(int[] calendarKeys) {
            return base.Channel.GetCalendarUserSetting(calendarKeys);
        }
        
        public void SetCalendarUserSetting(Weldefen.Coolendar2Api.DataContracts.CalendarUserSetting[] calendarUserSettings) {
            base.Channel.SetCalendarUserSetting(calendarUserSettings);
        }
        
        public int GetScheduleCountEx(Weldefen.Coolendar2Api.DataContracts.ScheduleFilter filter, Weldefen.Coolendar2Api.DataContracts.ScheduleSecurityFilter securityFilter) {
            return base.Channel.GetScheduleCountEx(filter, securityFilter);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.Schedule[] GetScheduleEx(Weldefen.Coolendar2Api.DataContracts.ScheduleFilter filter, Weldefen.Coolendar2Api.DataContracts.ScheduleSecurityFilter securityFilter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.ScheduleSortTarget> sort) {
            return base.Channel.GetScheduleEx(filter, securityFilter, range, sort);
        }
        
        public int GetScheduleCount(Weldefen.Coolendar2Api.DataContracts.ScheduleFilter filter) {
            return base.Channel.GetScheduleCount(filter);
        }
        
        public Weldefen.Coolendar2Api.DataContracts.Schedule[] GetSchedule(Weldefen.Coolendar2Api.DataContracts.ScheduleFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.ScheduleSortTarget> sort) {
            return base.Channel.GetSchedule(filter, range, sort);
        }
    }
}
