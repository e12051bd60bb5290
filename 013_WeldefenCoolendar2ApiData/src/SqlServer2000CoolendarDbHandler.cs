/*
 * Serves calendar, schedule, schedule-repeat, task, folder and file-info reads through the
 * inherited SQL Server handler, picking query helpers meant for the SqlServer2000 variant. The
 * factory class has no body of its own and only binds the handler type to a registration key
 * through its attribute. The handler adds two constructors and six overrides. Each override passes
 * its filter, security filter, range and sort unchanged to one inherited helper and returns that
 * helper's list, so filtering, paging and ordering are all decided there.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using Weldefen.CoolendarCommonApi;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api;
using Weldefen.Coolendar2Api.DataContracts;
using System.Transactions;

namespace Weldefen.Coolendar2Api.Data
{
    /// <summary>
    /// The name "SqlServer2000" is the key under which this factory is registered. Changing it
    /// breaks any lookup that uses the old name.
    /// </summary>
    [CoolendarDbHandlerFactory("SqlServer2000")]
    public class SqlServer2000CoolendarDbHandlerFactory
        : CoolendarDbHandlerFactory<SqlServer2000CoolendarDbHandler>
    {
    }
    /// <summary>
    /// <see cref="SqlServer2000CoolendarDbHandler"/>는 Microsoft SQL Server 2000 Database에 접근하는 역할을 한다.
    /// </summary>
    public class SqlServer2000CoolendarDbHandler : SqlServerCoolendarDbHandler
    {
        /// <summary>
        /// Hands the given connection string to the base handler without checking it.
        /// </summary>
        public SqlServer2000CoolendarDbHandler(string connectionString) : base(connectionString) { }
        /// <summary>
        /// A handler built with no arguments gets the default connection string through the chained
        /// string constructor.
        /// </summary>
        public SqlServer2000CoolendarDbHandler() : this(DefaultConnectionString) { }

        /// <summary>
        /// Read from the factory generic closed over this handler type, once per parameterless
        /// construction.
        /// </summary>
        private static String DefaultConnectionString
        {
            get { return CoolendarDbHandlerFactory<SqlServer2000CoolendarDbHandler>.DefaultCoolendarDbConnectionString; }
        }

        /// <summary>
        /// Optional arguments left out reach the helper as null; the helper's name ties it to both
        /// SqlServer2000 and SqlCe3p5.
        /// </summary>
        public override IList<RawCalendar> GetCalendar(CalendarFilter filter, CalendarSecurityFilter securityFilter = null, Range range = null, Sort<CalendarSortTarget> sort = null)
        {
            return GetCalendarForSqlServer2000NSqlCe3p5(filter, securityFilter, range, sort);
        }
        public override IList<RawSchedule> GetSchedule(ScheduleFilter filter, ScheduleSecurityFilter securityFilter = null, Range range = null, Sort<ScheduleSortTarget> sort = null)
        {
            return GetScheduleForSqlServer2000NSqlCe3p5(filter, securityFilter, range, sort);
        }
        public override IList<RawScheduleRepeat> GetScheduleRepeat(ScheduleRepeatFilter filter, ScheduleSecurityFilter securityFilter = null, Range range = null, Sort<ScheduleRepeatSortTarget> sort = null)
        {
            return GetScheduleRepeatForSqlServer2000NSqlCe3p5(filter, securityFilter, range, sort);
        }
        public override IList<RawTask> GetTask(TaskFilter filter, TaskSecurityFilter securityFilter = null, Range range = null, Sort<TaskSortTarget> sort = null)
        {
            return GetTaskForSqlServer2000NSqlCe3p5(filter, securityFilter, range, sort);
        }
        /// <summary>
        /// Folders are the one read routed to a helper named for SqlServer2000 alone; the other
        /// five use the shared SqlServer2000NSqlCe3p5 helpers.
        /// </summary>
        public override IList<RawFolder> GetFolder(FolderFilter filter, FolderSecurityFilter securityFilter = null, Range range = null, Sort<FolderSortTarget> sort = null)
        {
            return GetFolderForSqlServer2000(filter, securityFilter, range, sort);
        }
        /// <summary>
        /// FileInfo is not System.IO.FileInfo, since System.IO is not imported here.
        /// </summary>
        public override IList<FileInfo> GetFileInfo(FileInfoFilter filter, FileInfoSecurityFilter securityFilter = null, Range range = null, Sort<FileInfoSortTarget> sort = null)
        {
            return GetFileInfoForSqlServer2000NSqlCe3p5(filter, securityFilter, range, sort);
        }
    }
}
