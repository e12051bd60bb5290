/*
 * Turns off the compiler warning for public members that have no XML documentation comment, up to
 * the matching restore at the end of the document.
 */
#pragma warning disable 1591

namespace Weldefen.Coolendar2Api.Client {

    /// <summary>
    /// Each member has an explicit int value, running without gaps from Ready = 0 to DownloadFile =
    /// 88. Reordering members therefore keeps their numbers. A new member needs an unused number,
    /// or two names will share one value.
    /// </summary>
    public enum ActionState : int {
        Ready = 0,
        Connect = 1,
        ConnectToFileStorage = 2,
        ConnectToPublic = 3,
        ConnectToNotice = 4,
        GetMetadata = 5,
        SignIn = 6,
        SignOut = 7,
        RecoverConnection = 8,
        GetInitializationConfig = 9,
        SetInitializationConfig = 10,
        GetRemindConfig = 11,
        SetRemindConfig = 12,
        GetSyncConfig = 13,
        SetSyncConfig = 14,
        GetDataDisplayConfig = 15,
        SetDataDisplayConfig = 16,
        GetDefaultColorConfig = 17,
        SetDefaultColorConfig = 18,
        GetPublicScheduleConfig = 19,
        SetPublicScheduleConfig = 20,
        GetScheduleEditorConfig = 21,
        SetScheduleEditorConfig = 22,
        GetGroupCount = 23,
        GetGroup = 24,
        GetGroupPath = 25,
        GetRankCount = 26,
        GetRank = 27,
        GetRankPath = 28,
        GetUserCount = 29,
        GetUser = 30,
        GetUserStanding = 31,
        GetRealTopic = 32,
        GetCalendarCountEx = 33,
        GetCalendarEx = 34,
        GetCalendarCount = 35,
        GetCalendar = 36,
        AddCalendar = 37,
        EditCalendar = 38,
        DeleteCalendar = 39,
        GetCalendarUserSetting = 40,
        SetCalendarUserSetting = 41,
        GetScheduleCountEx = 42,
        GetScheduleEx = 43,
        GetScheduleCount = 44,
        GetSchedule = 45,
        AddSchedule = 46,
        EditSchedule = 47,
        DeleteSchedule = 48,
        GetScheduleUserSetting = 49,
        SetScheduleUserSetting = 50,
        GetRealScheduleEx = 51,
        GetRealSchedule = 52,
        GetTaskCountEx = 53,
        GetTaskEx = 54,
        GetTaskCount = 55,
        GetTask = 56,
        AddTask = 57,
        EditTask = 58,
        DeleteTask = 59,
        GetFolderCountEx = 60,
        GetFolderEx = 61,
        GetFolderCount = 62,
        GetFolder = 63,
        AddFolder = 64,
        EditFolder = 65,
        DeleteFolder = 66,
        GetFileInfoCountEx = 67,
        GetFileInfoEx = 68,
        GetFileInfoCount = 69,
        GetFileInfo = 70,
        AddFileInfo = 71,
        GetFileLink = 72,
        AddFileLink = 73,
        DeleteFileLink = 74,
        GetCultureCount = 75,
        GetCulture = 76,
        GetPublicCalendarCount = 77,
        GetPublicCalendar = 78,
        GetPublicScheduleCount = 79,
        GetPublicSchedule = 80,
        GetRealPublicSchedule = 81,
        GetNoticeCount = 82,
        GetNotice = 83,
        GetThenNoticeKey = 84,
        UploadStream = 85,
        UploadFile = 86,
        DownloadStream = 87,
        DownloadFile = 88
    }

    /// <summary>
    /// Connected is 0, so default(ConnectionState) and any unset field of this type read as
    /// Connected, not Disconnected. The other three values are distinct disconnected states.
    /// </summary>
    public enum ConnectionState : int {
        Connected = 0,
        Disconnected = 1,
        DisconnectedByNoLicense = 2,
        DisconnectedByFatalError = 3
    }

    /// <summary>
    /// Callback is 0, so a default ErrorType value is Callback, not Normal.
    /// </summary>
    public enum ErrorType : int {
        Callback = 0,
        Normal = 1
    }

    /// <summary>
    /// Values are explicit and contiguous from 0 to 15. Code that treats a StateType as an int, for
    /// example as an index, depends on these numbers staying as they are.
    /// </summary>
    public enum StateType : int {
        Connection = 0,
        ConnectionRecovery = 1,
        Action = 2,
        BackgroundAction = 3,
        Globalization = 4,
        Metadata = 5,
        Identity = 6,
        ServerUserConfig = 7,
        Calendar = 8,
        Schedule = 9,
        Task = 10,
        Folder = 11,
        File = 12,
        Topic = 13,
        Remind = 14,
        UploadDownload = 15
    }

    /// <summary>
    /// Null is 0, so an uninitialized TagType equals Null. The other values run from 1 to 36 with
    /// no gaps.
    /// </summary>
    public enum TagType : int {
        Null = 0,
        PreferredCultureChanged = 1,
        MetadataChanged = 2,
        SignedIn = 3,
        SignedOut = 4,
        ConnectionRecovering = 5,
        ConnectionRecoveryEnded = 6,
        Reminding = 7,
        RemindConfigChanged = 8,
        SyncConfigChanged = 9,
        DataDisplayConfigChanged = 10,
        DefaultColorConfigChanged = 11,
        PublicScheduleConfigChanged = 12,
        TopicAdded = 13,
        TopicDeleted = 14,
        CalendarAdded = 15,
        CalendarChanged = 16,
        CalendarDeleted = 17,
        CalendarUserSettingChanged = 18,
        ScheduleAdded = 19,
        ScheduleChanged = 20,
        ScheduleDeleted = 21,
        ScheduleUserSettingChanged = 22,
        TaskAdded = 23,
        TaskChanged = 24,
        TaskDeleted = 25,
        FolderAdded = 26,
        FolderChanged = 27,
        FolderDeleted = 28,
        FileInfoAdded = 29,
        FileLinkAdded = 30,
        FileLinkChanged = 31,
        FileLinkDeleted = 32,
        FileLinkDeletedByTarget = 33,
        FileLinkDeletedByFileInfoKey = 34,
        Uploaded = 35,
        Downloaded = 36
    }
}

namespace Weldefen.Coolendar2Api.Client.Works {

    using System;

    /// <summary>
    /// Stands apart from IWork, so a work type opts into ForceRefresh by implementing this
    /// interface as well.
    /// </summary>
    internal interface IRefreshableWork {
        bool ForceRefresh { get; }
    }

    /// <summary>
    /// Adds two requirement flags to IWork; the interface itself declares only the flags.
    /// </summary>
    internal interface ISessionWork : IWork {
        bool IsConnectionRequired { get; }
        bool IsAuthenticationRequired { get; }
    }

    /// <summary>
    /// A session work that the Session hands on to its StreamingSession (uploads and downloads).
    /// </summary>
    internal interface IStreamingSessionWork : ISessionWork {
    }

    /// <summary>
    /// The counterpart to ISessionWork. It declares two separate flags for the public connection
    /// and the notice connection, so one work can require either, both or neither.
    /// </summary>
    internal interface ISessionlessWork : IWork {
        bool IsPublicConnectionRequired { get; }
        bool IsNoticeConnectionRequired { get; }
    }

    /// <summary>
    /// The base contract shared by ISessionWork and ISessionlessWork. ErrorRaiser and Tag are
    /// settable, so code holding only an IWork can attach them after the work is created.
    /// </summary>
    internal interface IWork {
        IErrorRaiser ErrorRaiser { get; set; }
        object Tag { get; set; }
        bool IsBackground { get; }

        /// <summary>
        /// Takes the Exception to report to the callback; how the argument is interpreted is up to
        /// each implementation.
        /// </summary>
        void InvokeCallback(Exception exception);
        void ClearCallback();
    }
}

namespace Weldefen.Coolendar2Api.Client {

    /// <summary>
    /// A single-method sink through which a work reports an ErrorEventArgs, reached via
    /// IWork.ErrorRaiser.
    /// </summary>
    internal interface IErrorRaiser {
        void Raise(ErrorEventArgs e);
    }

    /// <summary>
    /// Exposes two culture strings, PreferredCulture and ActualPreferredCulture, as separate
    /// read-only properties.
    /// </summary>
    internal interface IPreferredCultureProvider {
        string PreferredCulture { get; }
        string ActualPreferredCulture { get; }
    }
}

    #pragma warning restore 1591
