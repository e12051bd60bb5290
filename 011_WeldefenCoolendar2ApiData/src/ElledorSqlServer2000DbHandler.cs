/*
 * Pins the Elledor handler to SQL Server 2000 by overriding nine reads: groups, ranks, users,
 * calendars, schedules, schedule repeats, tasks, folders and file infos. Each read forwards its
 * arguments unchanged to the matching ForSqlServer2000 method of the base classes. The optional
 * security filter, range and sort default to null and are passed on as given. The handler takes no
 * constructor arguments, because its connection string and its domain-or-IP source are fixed in
 * the constructor.
 */
using System.Collections.Generic;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Data
{
    /// <summary>
    /// The Elledor handler for SQL Server 2000, exported by both factories in
    /// ElledorSqlServer2000DbHandlerFactories.cs. Community and Coolendar data live in the one Elledor
    /// database, so both read the Coolendar connection string; the server key comes from the domain or
    /// IP the request was sent to.
    /// </summary>
    public class ElledorSqlServer2000DbHandler : ElledorSqlServerDbHandler
    {
        /// <summary>
        /// The base receives a delegate rather than a value, so LocalDomainOrIp is read each time
        /// the base calls it, not once when the handler is built.
        /// </summary>
        public ElledorSqlServer2000DbHandler()
            : base(CoolendarDbHandlerFactory<ElledorSqlServer2000DbHandler>.DefaultCoolendarDbConnectionString, () => LocalDomainOrIp)
        {
        }

        /// <summary>
        /// The three community reads, this one and the next two, take no security filter, unlike
        /// the Coolendar reads from GetCalendar on.
        /// </summary>
        public override IList<Group> GetGroup(GroupFilter filter, Range range = null, Sort<GroupSortTarget> sort = null)
        {
            return GetGroupForSqlServer2000(filter, range, sort);
        }
        public override IList<Rank> GetRank(RankFilter filter, Range range = null, Sort<RankSortTarget> sort = null)
        {
            return GetRankForSqlServer2000(filter, range, sort);
        }
        public override IList<User> GetUser(UserFilter filter, Range range = null, Sort<UserSortTarget> sort = null)
        {
            return GetUserForSqlServer2000(filter, range, sort);
        }
        /// <summary>
        /// The Coolendar reads take a security filter ahead of range and sort, and each forwards it
        /// in the same position to the SQL Server 2000 method.
        /// </summary>
        public override IList<RawCalendar> GetCalendar(CalendarFilter filter, CalendarSecurityFilter securityFilter = null, Range range = null, Sort<CalendarSortTarget> sort = null)
        {
            return GetCalendarForSqlServer2000(filter, securityFilter, range, sort);
        }
        public override IList<RawSchedule> GetSchedule(ScheduleFilter filter, ScheduleSecurityFilter securityFilter = null, Range range = null, Sort<ScheduleSortTarget> sort = null)
        {
            return GetScheduleForSqlServer2000(filter, securityFilter, range, sort);
        }
        public override IList<RawScheduleRepeat> GetScheduleRepeat(ScheduleRepeatFilter filter, ScheduleSecurityFilter securityFilter = null, Range range = null, Sort<ScheduleRepeatSortTarget> sort = null)
        {
            return GetScheduleRepeatForSqlServer2000(filter, securityFilter, range, sort);
        }
        public override IList<RawTask> GetTask(TaskFilter filter, TaskSecurityFilter securityFilter = null, Range range = null, Sort<TaskSortTarget> sort = null)
        {
            return GetTaskForSqlServer2000(filter, securityFilter, range, sort);
        }
        public override IList<RawFolder> GetFolder(FolderFilter filter, FolderSecurityFilter securityFilter = null, Range range = null, Sort<FolderSortTarget> sort = null)
        {
            return GetFolderForSqlServer2000(filter, securityFilter, range, sort);
        }
        /// <summary>
        /// FileInfo here is a data contract type from the imported namespaces, not
        /// System.IO.FileInfo, which this file does not import.
        /// </summary>
        public override IList<FileInfo> GetFileInfo(FileInfoFilter filter, FileInfoSecurityFilter securityFilter = null, Range range = null, Sort<FileInfoSortTarget> sort = null)
        {
            return GetFileInfoForSqlServer2000(filter, securityFilter, range, sort);
        }
    }
}
