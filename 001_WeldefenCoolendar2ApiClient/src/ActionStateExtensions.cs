/*
 * Classifies ActionState values by transfer direction and turns them into display text.
 * IsUploadAction and IsDownloadAction are two separate switches whose true lists share no member,
 * so at most one of them is true for a given value. States in neither list make both return false,
 * such as Ready, Connect, SignIn, SignOut, RecoverConnection and the notice states.
 * ToLocalizedString maps each named state to a Resources string and falls back to the enum name.
 * The three switches are kept by hand, so a new ActionState member needs a case in each switch it
 * belongs to.
 */
using Weldefen.Coolendar2Api.Properties;

namespace Weldefen.Coolendar2Api.Client
{
    /// <summary>
    /// Provides a set of extension methods for values of the
    /// <see cref="ActionState"/> enumeration.
    /// </summary>
    public static class ActionStateExtensions
    {
        /// <summary>
        /// Gets a value that indicates whether this action is an upload.
        /// </summary>
        /// <param name="actionState">
        /// A value of the <see cref="ActionState"/> enumeration stating the
        /// action to check.
        /// </param>
        /// <returns>
        /// A value indicating whether this action is an upload.
        /// </returns>
        public static bool IsUploadAction(this ActionState actionState)
        {
            // Labels are stacked with no code between them, so every label down to the shared
            // return true falls through to it; the group comments are only headings. Example:
            // DeleteFolder matches here and yields true, while GetFolder matches nothing and
            // reaches the default.
            switch (actionState)
            {
                // Configuration
                case ActionState.SetInitializationConfig:
                // Each Set configuration state here has a Get twin in IsDownloadAction, so each
                // pair splits by direction: SetRemindConfig gives true here, while GetRemindConfig
                // gives true there and false here.
                case ActionState.SetRemindConfig:
                case ActionState.SetSyncConfig:
                case ActionState.SetDataDisplayConfig:
                case ActionState.SetDefaultColorConfig:
                case ActionState.SetPublicScheduleConfig:
                case ActionState.SetScheduleEditorConfig:

                // Schedule
                case ActionState.AddCalendar:
                // Edit and Delete states return true just like Add states, so a true result does
                // not by itself mean that file content is sent.
                case ActionState.EditCalendar:
                case ActionState.DeleteCalendar:
                // User-setting states follow the same split: SetCalendarUserSetting is listed
                // here, and GetCalendarUserSetting is in the download list.
                case ActionState.SetCalendarUserSetting:
                case ActionState.AddSchedule:
                case ActionState.EditSchedule:
                case ActionState.DeleteSchedule:
                case ActionState.SetScheduleUserSetting:

                // Task
                case ActionState.AddTask:
                // Task states follow the same rule: AddTask, EditTask and DeleteTask are uploads,
                // while the four task Get states are downloads.
                case ActionState.EditTask:
                case ActionState.DeleteTask:

                // File Storage
                case ActionState.AddFolder:
                case ActionState.EditFolder:
                case ActionState.DeleteFolder:
                // File info and file link states sit with the folder states; GetFileInfo and
                // GetFileLink are handled in IsDownloadAction instead.
                case ActionState.AddFileInfo:
                case ActionState.AddFileLink:
                case ActionState.DeleteFileLink:
                // UploadStream and UploadFile fall under the File Storage heading here but under
                // Stream in ToLocalizedString; the headings do not change any result.
                case ActionState.UploadStream:
                case ActionState.UploadFile:
                    // This one return serves every label above it, so adding an upload state means
                    // adding its case label before this line.
                    return true;

                // Every other value returns false. That includes Ready, Connect, the ConnectTo
                // states, SignIn, SignOut, RecoverConnection, GetNoticeCount, GetNotice,
                // GetThenNoticeKey and any integer cast to ActionState that names no member.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Gets a value that indicates whether this action is a download.
        /// </summary>
        /// <param name="actionState">
        /// A value of the <see cref="ActionState"/> enumeration stating the
        /// action to check.
        /// </param>
        /// <returns>
        /// A value indicating whether this action is a download.
        /// </returns>
        public static bool IsDownloadAction(this ActionState actionState)
        {
            // This switch uses the same fall-through layout as IsUploadAction: all labels share
            // the single return true, and none of them is a state that IsUploadAction also
            // accepts.
            switch (actionState)
            {
                // Metadata
                case ActionState.GetMetadata:

                // Configuration
                case ActionState.GetInitializationConfig:
                // GetInitializationConfig above and these six Get states match the seven Set
                // states in IsUploadAction one for one.
                case ActionState.GetRemindConfig:
                case ActionState.GetSyncConfig:
                case ActionState.GetDataDisplayConfig:
                case ActionState.GetDefaultColorConfig:
                case ActionState.GetPublicScheduleConfig:
                case ActionState.GetScheduleEditorConfig:

                // Organization
                case ActionState.GetGroupCount:
                // All nine Organization states return true here and false in IsUploadAction, which
                // has no Organization cases.
                case ActionState.GetGroup:
                case ActionState.GetGroupPath:
                case ActionState.GetRankCount:
                case ActionState.GetRank:
                case ActionState.GetRankPath:
                case ActionState.GetUserCount:
                case ActionState.GetUser:
                case ActionState.GetUserStanding:

                // RealTime
                case ActionState.GetRealTopic:

                // Schedule
                case ActionState.GetCalendarCountEx:
                // Count states and Ex variants are treated alike: GetCalendarCountEx,
                // GetCalendarEx, GetCalendarCount and GetCalendar all return true.
                case ActionState.GetCalendarEx:
                case ActionState.GetCalendarCount:
                case ActionState.GetCalendar:
                // GetCalendarUserSetting is a download here, while SetCalendarUserSetting counts
                // as an upload in IsUploadAction.
                case ActionState.GetCalendarUserSetting:
                case ActionState.GetScheduleCountEx:
                case ActionState.GetScheduleEx:
                case ActionState.GetScheduleCount:
                case ActionState.GetSchedule:
                case ActionState.GetScheduleUserSetting:
                // GetRealScheduleEx and GetRealSchedule are downloads too, alongside GetRealTopic
                // above.
                case ActionState.GetRealScheduleEx:
                case ActionState.GetRealSchedule:

                // Task
                case ActionState.GetTaskCountEx:
                case ActionState.GetTaskEx:
                case ActionState.GetTaskCount:
                case ActionState.GetTask:

                // File Storage
                case ActionState.GetFolderCountEx:
                // Folder and file info states give true for every Count, Ex and plain Get form,
                // eight in all, plus GetFileLink.
                case ActionState.GetFolderEx:
                case ActionState.GetFolderCount:
                case ActionState.GetFolder:
                case ActionState.GetFileInfoCountEx:
                case ActionState.GetFileInfoEx:
                case ActionState.GetFileInfoCount:
                case ActionState.GetFileInfo:
                case ActionState.GetFileLink:

                // Public
                case ActionState.GetCultureCount:
                // The Public states are all Get forms and appear only in this list;
                // GetRealPublicSchedule ends the group.
                case ActionState.GetCulture:
                case ActionState.GetPublicCalendarCount:
                case ActionState.GetPublicCalendar:
                case ActionState.GetPublicScheduleCount:
                case ActionState.GetPublicSchedule:
                case ActionState.GetRealPublicSchedule:

                // Stream
                case ActionState.DownloadStream:
                // DownloadStream and DownloadFile close the list; the matching UploadStream and
                // UploadFile return true only in IsUploadAction.
                case ActionState.DownloadFile:
                    return true;

                // Unlisted values return false, so a state found in neither switch, such as SignIn
                // or GetNotice, counts as neither upload nor download.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Converts the action state described by the <paramref name="actionState"/>
        /// parameter to its localized string representation.
        /// </summary>
        /// <param name="actionState">
        /// A value of the <see cref="ActionState"/> enumeration to convert.
        /// </param>
        /// <returns>
        /// The localized string representation of the action state described by the
        /// current <paramref name="actionState"/> parameter.
        /// </returns>
        public static string ToLocalizedString(this ActionState actionState)
        {
            // Unlike the two classifiers, this switch also names the Basic and Notice states, so
            // Ready, SignIn and GetThenNoticeKey get Resources text. Each case reads its Resources
            // property on every call; nothing is cached here.
            switch (actionState)
            {
                // Basic
                case ActionState.Ready: return Resources.ActionState_Ready;
                // Each connection step has its own resource property: Connect,
                // ConnectToFileStorage, ConnectToPublic and ConnectToNotice map to four separate
                // entries.
                case ActionState.Connect: return Resources.ActionState_Connect;
                case ActionState.ConnectToFileStorage: return Resources.ActionState_ConnectToFileStorage;
                case ActionState.ConnectToPublic: return Resources.ActionState_ConnectToPublic;
                case ActionState.ConnectToNotice: return Resources.ActionState_ConnectToNotice;
                case ActionState.GetMetadata: return Resources.ActionState_GetMetadata;
                case ActionState.SignIn: return Resources.ActionState_SignIn;
                case ActionState.SignOut: return Resources.ActionState_SignOut;
                // RecoverConnection ends the Basic group; the Configuration cases below list the
                // Get state and then the Set state for each setting.
                case ActionState.RecoverConnection: return Resources.ActionState_RecoverConnection;

                // Configuration
                case ActionState.GetInitializationConfig: return Resources.ActionState_GetInitializationConfig;
                // The Get and Set states of each setting map to separate resource properties, so
                // their texts can be changed independently.
                case ActionState.SetInitializationConfig: return Resources.ActionState_SetInitializationConfig;
                case ActionState.GetRemindConfig: return Resources.ActionState_GetRemindConfig;
                case ActionState.SetRemindConfig: return Resources.ActionState_SetRemindConfig;
                case ActionState.GetSyncConfig: return Resources.ActionState_GetSyncConfig;
                case ActionState.SetSyncConfig: return Resources.ActionState_SetSyncConfig;
                case ActionState.GetDataDisplayConfig: return Resources.ActionState_GetDataDisplayConfig;
                case ActionState.SetDataDisplayConfig: return Resources.ActionState_SetDataDisplayConfig;
                case ActionState.GetDefaultColorConfig: return Resources.ActionState_GetDefaultColorConfig;
                case ActionState.SetDefaultColorConfig: return Resources.ActionState_SetDefaultColorConfig;
                case ActionState.GetPublicScheduleConfig: return Resources.ActionState_GetPublicScheduleConfig;
                case ActionState.SetPublicScheduleConfig: return Resources.ActionState_SetPublicScheduleConfig;
                case ActionState.GetScheduleEditorConfig: return Resources.ActionState_GetScheduleEditorConfig;
                case ActionState.SetScheduleEditorConfig: return Resources.ActionState_SetScheduleEditorConfig;

                // Organization
                case ActionState.GetGroupCount: return Resources.ActionState_GetGroupCount;
                case ActionState.GetGroup: return Resources.ActionState_GetGroup;
                case ActionState.GetGroupPath: return Resources.ActionState_GetGroupPath;
                case ActionState.GetRankCount: return Resources.ActionState_GetRankCount;
                case ActionState.GetRank: return Resources.ActionState_GetRank;
                case ActionState.GetRankPath: return Resources.ActionState_GetRankPath;
                case ActionState.GetUserCount: return Resources.ActionState_GetUserCount;
                case ActionState.GetUser: return Resources.ActionState_GetUser;
                case ActionState.GetUserStanding: return Resources.ActionState_GetUserStanding;

                // RealTime
                case ActionState.GetRealTopic: return Resources.ActionState_GetRealTopic;

                // Schedule
                case ActionState.GetCalendarCountEx: return Resources.ActionState_GetCalendarCountEx;
                // The Ex, Count and plain forms of each Get state map to distinct properties; for
                // example, GetCalendarEx maps to ActionState_GetCalendarEx.
                case ActionState.GetCalendarEx: return Resources.ActionState_GetCalendarEx;
                case ActionState.GetCalendarCount: return Resources.ActionState_GetCalendarCount;
                case ActionState.GetCalendar: return Resources.ActionState_GetCalendar;
                case ActionState.AddCalendar: return Resources.ActionState_AddCalendar;
                case ActionState.EditCalendar: return Resources.ActionState_EditCalendar;
                case ActionState.DeleteCalendar: return Resources.ActionState_DeleteCalendar;
                case ActionState.GetCalendarUserSetting: return Resources.ActionState_GetCalendarUserSetting;
                case ActionState.SetCalendarUserSetting: return Resources.ActionState_SetCalendarUserSetting;
                case ActionState.GetScheduleCountEx: return Resources.ActionState_GetScheduleCountEx;
                case ActionState.GetScheduleEx: return Resources.ActionState_GetScheduleEx;
                case ActionState.GetScheduleCount: return Resources.ActionState_GetScheduleCount;
                case ActionState.GetSchedule: return Resources.ActionState_GetSchedule;
                case ActionState.AddSchedule: return Resources.ActionState_AddSchedule;
                case ActionState.EditSchedule: return Resources.ActionState_EditSchedule;
                case ActionState.DeleteSchedule: return Resources.ActionState_DeleteSchedule;
                case ActionState.GetScheduleUserSetting: return Resources.ActionState_GetScheduleUserSetting;
                case ActionState.SetScheduleUserSetting: return Resources.ActionState_SetScheduleUserSetting;
                case ActionState.GetRealScheduleEx: return Resources.ActionState_GetRealScheduleEx;
                case ActionState.GetRealSchedule: return Resources.ActionState_GetRealSchedule;

                // Task
                case ActionState.GetTaskCountEx: return Resources.ActionState_GetTaskCountEx;
                case ActionState.GetTaskEx: return Resources.ActionState_GetTaskEx;
                case ActionState.GetTaskCount: return Resources.ActionState_GetTaskCount;
                case ActionState.GetTask: return Resources.ActionState_GetTask;
                case ActionState.AddTask: return Resources.ActionState_AddTask;
                case ActionState.EditTask: return Resources.ActionState_EditTask;
                case ActionState.DeleteTask: return Resources.ActionState_DeleteTask;

                // File Storage
                case ActionState.GetFolderCountEx: return Resources.ActionState_GetFolderCountEx;
                case ActionState.GetFolderEx: return Resources.ActionState_GetFolderEx;
                case ActionState.GetFolderCount: return Resources.ActionState_GetFolderCount;
                case ActionState.GetFolder: return Resources.ActionState_GetFolder;
                case ActionState.AddFolder: return Resources.ActionState_AddFolder;
                case ActionState.EditFolder: return Resources.ActionState_EditFolder;
                case ActionState.DeleteFolder: return Resources.ActionState_DeleteFolder;
                case ActionState.GetFileInfoCountEx: return Resources.ActionState_GetFileInfoCountEx;
                case ActionState.GetFileInfoEx: return Resources.ActionState_GetFileInfoEx;
                case ActionState.GetFileInfoCount: return Resources.ActionState_GetFileInfoCount;
                case ActionState.GetFileInfo: return Resources.ActionState_GetFileInfo;
                case ActionState.AddFileInfo: return Resources.ActionState_AddFileInfo;
                // The file link states map one to one: GetFileLink, AddFileLink and DeleteFileLink
                // each map to the property named after it.
                case ActionState.GetFileLink: return Resources.ActionState_GetFileLink;
                case ActionState.AddFileLink: return Resources.ActionState_AddFileLink;
                case ActionState.DeleteFileLink: return Resources.ActionState_DeleteFileLink;

                // Public
                case ActionState.GetCultureCount: return Resources.ActionState_GetCultureCount;
                case ActionState.GetCulture: return Resources.ActionState_GetCulture;
                case ActionState.GetPublicCalendarCount: return Resources.ActionState_GetPublicCalendarCount;
                case ActionState.GetPublicCalendar: return Resources.ActionState_GetPublicCalendar;
                case ActionState.GetPublicScheduleCount: return Resources.ActionState_GetPublicScheduleCount;
                case ActionState.GetPublicSchedule: return Resources.ActionState_GetPublicSchedule;
                case ActionState.GetRealPublicSchedule: return Resources.ActionState_GetRealPublicSchedule;

                // Notice
                case ActionState.GetNoticeCount: return Resources.ActionState_GetNoticeCount;
                case ActionState.GetNotice: return Resources.ActionState_GetNotice;
                // The Notice states appear only in this method; both classifiers return false for
                // them.
                case ActionState.GetThenNoticeKey: return Resources.ActionState_GetThenNoticeKey;

                // Stream
                case ActionState.UploadStream: return Resources.ActionState_UploadStream;
                case ActionState.UploadFile: return Resources.ActionState_UploadFile;
                case ActionState.DownloadStream: return Resources.ActionState_DownloadStream;
                // A value with no case falls to the default, which returns actionState.ToString().
                // That gives the member name for a defined member, and the digits for an integer
                // that names no member; for example, (ActionState)999 gives "999" when no member
                // has that value.
                case ActionState.DownloadFile: return Resources.ActionState_DownloadFile;

                // Default
                default: return actionState.ToString();
            }
        }
    }
}
