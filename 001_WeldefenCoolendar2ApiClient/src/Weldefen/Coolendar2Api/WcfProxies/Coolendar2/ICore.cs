namespace Weldefen.Coolendar2Api.WcfProxies.Coolendar2 {
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://weldefen.com/WCF/Coolendar2", ConfigurationName="WcfProxies.Coolendar2.ICore")]
    internal interface ICore {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/Coolendar2/IServiceBase/SetPreferredCulture", ReplyAction="http://weldefen.com/WCF/Coolendar2/IServiceBase/SetPreferredCultureResponse")]
        void SetPreferredCulture(string culture);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/Coolendar2/IServiceBase/CreateTicket", ReplyAction="http://weldefen.com/WCF/Coolendar2/IServiceBase/CreateTicketResponse")]
        string CreateTicket(string encryptionKey, string encryptionIv, int userKey, string address, bool isLong);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/Coolendar2/IServiceBase/CreateTicketById", ReplyAction="http://weldefen.com/WCF/Coolendar2/IServiceBase/CreateTicketByIdResponse")]
        string CreateTicketById(string encryptionKey, string encryptionIv, string userId, string address, bool isLong);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/Coolendar2/IServiceBase/GetPublicKey", ReplyAction="http://weldefen.com/WCF/Coolendar2/IServiceBase/GetPublicKeyResponse")]
        string GetPublicKey();

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/IServiceBase/SignIn", ReplyAction = "http://weldefen.com/WCF/Coolendar2/IServiceBase/SignInResponse")]
        Weldefen.Coolendar2Api.DataContracts.SignInResult SignIn(string userId, string password, bool isLong);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/IServiceBase/SignInByPki", ReplyAction = "http://weldefen.com/WCF/Coolendar2/IServiceBase/SignInByPkiResponse")]
        Weldefen.Coolendar2Api.DataContracts.SignInResult SignInByPki(string userId, string encryptedPassword, bool isLong);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/IServiceBase/SignInByTicket", ReplyAction = "http://weldefen.com/WCF/Coolendar2/IServiceBase/SignInByTicketResponse")]
        Weldefen.Coolendar2Api.DataContracts.SignInResult SignInByTicket(string ticket, bool isLong);

        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/Coolendar2/IServiceBase/SignOut", ReplyAction="http://weldefen.com/WCF/Coolendar2/IServiceBase/SignOutResponse")]
        void SignOut();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://weldefen.com/WCF/Coolendar2/IServiceBase/GetCryptType", ReplyAction="http://weldefen.com/WCF/Coolendar2/IServiceBase/GetCryptTypeResponse")]
        int GetCryptType();

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetFileInfoByKey", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetFileInfoByKeyResponse")]
        Weldefen.Coolendar2Api.DataContracts.FileInfo[] GetFileInfoByKey(int[] fileInfoKeys);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/AddFileInfo", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/AddFileInfoResponse")]
        int[] AddFileInfo(Weldefen.Coolendar2Api.DataContracts.FileInfo[] fileInfos);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetFileLink", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetFileLinkResponse")]
        Weldefen.Coolendar2Api.DataContracts.FileLink[] GetFileLink(Weldefen.Coolendar2Api.DataContracts.FileLinkKey[] fileLinkKeys);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetFileLinkByTarget", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetFileLinkByTargetResponse")]
        Weldefen.Coolendar2Api.DataContracts.FileLink[] GetFileLinkByTarget(Weldefen.Coolendar2Api.DataContracts.FileLinkTarget[] fileLinkTargets);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetFileLinkByFileInfoKey", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetFileLinkByFileInfoKeyResponse")]
        Weldefen.Coolendar2Api.DataContracts.FileLink[] GetFileLinkByFileInfoKey(int[] fileInfoKeys);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/AddFileLink", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/AddFileLinkResponse")]
        void AddFileLink(Weldefen.Coolendar2Api.DataContracts.FileLink[] fileLinks);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/DeleteFileLink", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/DeleteFileLinkResponse")]
        int DeleteFileLink(Weldefen.Coolendar2Api.DataContracts.FileLinkKey[] fileLinkKeys);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/DeleteFileLinkByTarget", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/DeleteFileLinkByTargetResponse")]
        int DeleteFileLinkByTarget(Weldefen.Coolendar2Api.DataContracts.FileLinkTarget[] fileLinkTargets);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/DeleteFileLinkByFileInfoKey", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/DeleteFileLinkByFileInfoKeyResponse")]
        int DeleteFileLinkByFileInfoKey(int[] fileInfoKeys);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetServerUserConfig", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetServerUserConfigResponse")]
        Weldefen.Coolendar2Api.DataContracts.NameValue[] GetServerUserConfig();

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetServerUserConfigByKey", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetServerUserConfigByKeyResponse")]
        Weldefen.Coolendar2Api.DataContracts.NameValue[] GetServerUserConfigByKey(string[] names);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/SetServerUserConfig", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/SetServerUserConfigResponse")]
        void SetServerUserConfig(Weldefen.Coolendar2Api.DataContracts.NameValue[] serverUserConfigs);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/DeleteServerUserConfig", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/DeleteServerUserConfigResponse")]
        int DeleteServerUserConfig(string[] names);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetScheduleByKey", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetScheduleByKeyResponse")]
        Weldefen.Coolendar2Api.DataContracts.Schedule[] GetScheduleByKey(int[] scheduleKeys);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/AddSchedule", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/AddScheduleResponse")]
        int[] AddSchedule(Weldefen.Coolendar2Api.DataContracts.Schedule[] schedules);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/EditSchedule", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/EditScheduleResponse")]
        int[] EditSchedule(Weldefen.Coolendar2Api.DataContracts.Schedule[] schedules);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/DeleteSchedule", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/DeleteScheduleResponse")]
        int DeleteSchedule(int[] scheduleKeys);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetScheduleUserSetting", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetScheduleUserSettingResponse")]
        Weldefen.Coolendar2Api.DataContracts.ScheduleUserSetting[] GetScheduleUserSetting(int[] scheduleKeys);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/SetScheduleUserSetting", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/SetScheduleUserSettingResponse")]
        void SetScheduleUserSetting(Weldefen.Coolendar2Api.DataContracts.ScheduleUserSetting[] scheduleUserSettings);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetRealScheduleEx", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetRealScheduleExResponse")]
        Weldefen.Coolendar2Api.DataContracts.RealSchedule[] GetRealScheduleEx(Weldefen.Coolendar2Api.DataContracts.RealScheduleFilter filter, Weldefen.Coolendar2Api.DataContracts.ScheduleSecurityFilter securityFilter);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetRealSchedule", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetRealScheduleResponse")]
        Weldefen.Coolendar2Api.DataContracts.RealSchedule[] GetRealSchedule(Weldefen.Coolendar2Api.DataContracts.RealScheduleFilter filter);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetTaskCountEx", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetTaskCountExResponse")]
        int GetTaskCountEx(Weldefen.Coolendar2Api.DataContracts.TaskFilter filter, Weldefen.Coolendar2Api.DataContracts.TaskSecurityFilter securityFilter);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetTaskEx", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetTaskExResponse")]
        Weldefen.Coolendar2Api.DataContracts.Task[] GetTaskEx(Weldefen.Coolendar2Api.DataContracts.TaskFilter filter, Weldefen.Coolendar2Api.DataContracts.TaskSecurityFilter securityFilter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.TaskSortTarget> sort);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetTaskCount", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetTaskCountResponse")]
        int GetTaskCount(Weldefen.Coolendar2Api.DataContracts.TaskFilter filter);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetTask", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetTaskResponse")]
        Weldefen.Coolendar2Api.DataContracts.Task[] GetTask(Weldefen.Coolendar2Api.DataContracts.TaskFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.TaskSortTarget> sort);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetTaskByKey", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetTaskByKeyResponse")]
        Weldefen.Coolendar2Api.DataContracts.Task[] GetTaskByKey(int[] taskKeys);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/AddTask", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/AddTaskResponse")]
        int[] AddTask(Weldefen.Coolendar2Api.DataContracts.Task[] tasks);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/EditTask", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/EditTaskResponse")]
        int[] EditTask(Weldefen.Coolendar2Api.DataContracts.Task[] tasks);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/DeleteTask", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/DeleteTaskResponse")]
        int DeleteTask(int[] taskKeys);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetFolderCountEx", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetFolderCountExResponse")]
        int GetFolderCountEx(Weldefen.Coolendar2Api.DataContracts.FolderFilter filter, Weldefen.Coolendar2Api.DataContracts.FolderSecurityFilter securityFilter);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetFolderEx", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetFolderExResponse")]
        Weldefen.Coolendar2Api.DataContracts.Folder[] GetFolderEx(Weldefen.Coolendar2Api.DataContracts.FolderFilter filter, Weldefen.Coolendar2Api.DataContracts.FolderSecurityFilter securityFilter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.FolderSortTarget> sort);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetFolderCount", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetFolderCountResponse")]
        int GetFolderCount(Weldefen.Coolendar2Api.DataContracts.FolderFilter filter);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetFolder", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetFolderResponse")]
        Weldefen.Coolendar2Api.DataContracts.Folder[] GetFolder(Weldefen.Coolendar2Api.DataContracts.FolderFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.FolderSortTarget> sort);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetFolderByKey", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetFolderByKeyResponse")]
        Weldefen.Coolendar2Api.DataContracts.Folder[] GetFolderByKey(int[] folderKeys);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/AddFolder", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/AddFolderResponse")]
        int[] AddFolder(Weldefen.Coolendar2Api.DataContracts.Folder[] folders);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/EditFolder", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/EditFolderResponse")]
        int[] EditFolder(Weldefen.Coolendar2Api.DataContracts.Folder[] folders);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/DeleteFolder", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/DeleteFolderResponse")]
        int DeleteFolder(int[] folderKeys);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetFileInfoCountEx", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetFileInfoCountExResponse")]
        int GetFileInfoCountEx(Weldefen.Coolendar2Api.DataContracts.FileInfoFilter filter, Weldefen.Coolendar2Api.DataContracts.FileInfoSecurityFilter securityFilter);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetFileInfoEx", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetFileInfoExResponse")]
        Weldefen.Coolendar2Api.DataContracts.FileInfo[] GetFileInfoEx(Weldefen.Coolendar2Api.DataContracts.FileInfoFilter filter, Weldefen.Coolendar2Api.DataContracts.FileInfoSecurityFilter securityFilter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.FileInfoSortTarget> sort);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetFileInfoCount", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetFileInfoCountResponse")]
        int GetFileInfoCount(Weldefen.Coolendar2Api.DataContracts.FileInfoFilter filter);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetFileInfo", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetFileInfoResponse")]
        Weldefen.Coolendar2Api.DataContracts.FileInfo[] GetFileInfo(Weldefen.Coolendar2Api.DataContracts.FileInfoFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.FileInfoSortTarget> sort);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetMetadata", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetMetadataResponse")]
        Weldefen.Coolendar2Api.DataContracts.CoreMetadata GetMetadata();

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetGroupCount", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetGroupCountResponse")]
        int GetGroupCount(Weldefen.Coolendar2Api.DataContracts.GroupFilter filter);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetGroup", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetGroupResponse")]
        Weldefen.Coolendar2Api.DataContracts.Group[] GetGroup(Weldefen.Coolendar2Api.DataContracts.GroupFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.GroupSortTarget> sort);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetGroupByKey", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetGroupByKeyResponse")]
        Weldefen.Coolendar2Api.DataContracts.Group[] GetGroupByKey(int[] groupKeys);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetGroupPath", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetGroupPathResponse")]
        Weldefen.Coolendar2Api.DataContracts.GroupPath[] GetGroupPath(int[] groupKeys);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetRankCount", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetRankCountResponse")]
        int GetRankCount(Weldefen.Coolendar2Api.DataContracts.RankFilter filter);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetRank", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetRankResponse")]
        Weldefen.Coolendar2Api.DataContracts.Rank[] GetRank(Weldefen.Coolendar2Api.DataContracts.RankFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.RankSortTarget> sort);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetRankByKey", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetRankByKeyResponse")]
        Weldefen.Coolendar2Api.DataContracts.Rank[] GetRankByKey(int[] rankKeys);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetRankPath", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetRankPathResponse")]
        Weldefen.Coolendar2Api.DataContracts.RankPath[] GetRankPath(int[] rankKeys);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetUserCount", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetUserCountResponse")]
        int GetUserCount(Weldefen.Coolendar2Api.DataContracts.UserFilter filter);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetUser", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetUserResponse")]
        Weldefen.Coolendar2Api.DataContracts.User[] GetUser(Weldefen.Coolendar2Api.DataContracts.UserFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.UserSortTarget> sort);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetUserByKey", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetUserByKeyResponse")]
        Weldefen.Coolendar2Api.DataContracts.User[] GetUserByKey(int[] userKeys);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetUserStanding", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetUserStandingResponse")]
        Weldefen.Coolendar2Api.DataContracts.UserStanding[] GetUserStanding(int[] userKeys);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetRealTopic", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetRealTopicResponse")]
        Weldefen.Coolendar2Api.DataContracts.RealTopic[] GetRealTopic(Weldefen.Coolendar2Api.DataContracts.RealTopicFilter filter);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetCalendarCountEx", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetCalendarCountExResponse")]
        int GetCalendarCountEx(Weldefen.Coolendar2Api.DataContracts.CalendarFilter filter, Weldefen.Coolendar2Api.DataContracts.CalendarSecurityFilter securityFilter);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetCalendarEx", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetCalendarExResponse")]
        Weldefen.Coolendar2Api.DataContracts.Calendar[] GetCalendarEx(Weldefen.Coolendar2Api.DataContracts.CalendarFilter filter, Weldefen.Coolendar2Api.DataContracts.CalendarSecurityFilter securityFilter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.CalendarSortTarget> sort);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetCalendarCount", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetCalendarCountResponse")]
        int GetCalendarCount(Weldefen.Coolendar2Api.DataContracts.CalendarFilter filter);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetCalendar", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetCalendarResponse")]
        Weldefen.Coolendar2Api.DataContracts.Calendar[] GetCalendar(Weldefen.Coolendar2Api.DataContracts.CalendarFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.CalendarSortTarget> sort);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetCalendarByKey", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetCalendarByKeyResponse")]
        Weldefen.Coolendar2Api.DataContracts.Calendar[] GetCalendarByKey(int[] calendarKeys);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/AddCalendar", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/AddCalendarResponse")]
        int[] AddCalendar(Weldefen.Coolendar2Api.DataContracts.Calendar[] calendars);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/EditCalendar", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/EditCalendarResponse")]
        int[] EditCalendar(Weldefen.Coolendar2Api.DataContracts.Calendar[] calendars);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/DeleteCalendar", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/DeleteCalendarResponse")]
        int DeleteCalendar(int[] calendarKeys);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetCalendarUserSetting", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetCalendarUserSettingResponse")]
        Weldefen.Coolendar2Api.DataContracts.CalendarUserSetting[] GetCalendarUserSetting(int[] calendarKeys);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/SetCalendarUserSetting", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/SetCalendarUserSettingResponse")]
        void SetCalendarUserSetting(Weldefen.Coolendar2Api.DataContracts.CalendarUserSetting[] calendarUserSettings);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetScheduleCountEx", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetScheduleCountExResponse")]
        int GetScheduleCountEx(Weldefen.Coolendar2Api.DataContracts.ScheduleFilter filter, Weldefen.Coolendar2Api.DataContracts.ScheduleSecurityFilter securityFilter);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetScheduleEx", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetScheduleExResponse")]
        Weldefen.Coolendar2Api.DataContracts.Schedule[] GetScheduleEx(Weldefen.Coolendar2Api.DataContracts.ScheduleFilter filter, Weldefen.Coolendar2Api.DataContracts.ScheduleSecurityFilter securityFilter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.ScheduleSortTarget> sort);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetScheduleCount", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetScheduleCountResponse")]
        int GetScheduleCount(Weldefen.Coolendar2Api.DataContracts.ScheduleFilter filter);

        [System.ServiceModel.OperationContractAttribute(Action = "http://weldefen.com/WCF/Coolendar2/ICore/GetSchedule", ReplyAction = "http://weldefen.com/WCF/Coolendar2/ICore/GetScheduleResponse")]
        Weldefen.Coolendar2Api.DataContracts.Schedule[] GetSchedule(Weldefen.Coolendar2Api.DataContracts.ScheduleFilter filter, Weldefen.CoolendarCommonApi.DataContracts.Range range, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.ScheduleSortTarget> sort);
    }
}
