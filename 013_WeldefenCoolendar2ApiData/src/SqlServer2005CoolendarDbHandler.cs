/*
 * Serves the same six reads as the SqlServer2000 handler but sends each one to an inherited helper
 * named for SqlServer2005. The factory class has an empty body and only binds the handler type to
 * its registration key. A handler is built either from an explicit connection string or from the
 * factory's default. Each override forwards its filter, security filter, range and sort unchanged
 * and returns the helper's list, so filtering, security checks, paging and sorting all happen in
 * those helpers.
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
    /// The key here differs from the 2000 factory's key, so each of the two handlers can be looked
    /// up by its own name.
    /// </summary>
    [CoolendarDbHandlerFactory("SqlServer2005")]
    public class SqlServer2005CoolendarDbHandlerFactory
        : CoolendarDbHandlerFactory<SqlServer2005CoolendarDbHandler>
    {
    }
    /// <summary>
    /// <see cref="SqlServer2005CoolendarDbHandler"/>는 Microsoft SQL Server Database에 접근하는 역할을 한다.
    /// </summary>
    public class SqlServer2005CoolendarDbHandler : SqlServerCoolendarDbHandler
    {
        public SqlServer2005CoolendarDbHandler(string connectionString) : base(connectionString) { }
        /// <summary>
        /// With no arguments, the default string comes from the factory closed over
        /// SqlServer2005CoolendarDbHandler.
        /// </summary>
        public SqlServer2005CoolendarDbHandler() : this(DefaultConnectionString) { }

        private static String DefaultConnectionString
        {
            get { return CoolendarDbHandlerFactory<SqlServer2005CoolendarDbHandler>.DefaultCoolendarDbConnectionString; }
        }

        public override IList<RawCalendar> GetCalendar(CalendarFilter filter, CalendarSecurityFilter securityFilter = null, Range range = null, Sort<CalendarSortTarget> sort = null)
        {
            return GetCalendarForSqlServer2005(filter, securityFilter, range, sort);
        }
        public override IList<RawSchedule> GetSchedule(ScheduleFilter filter, ScheduleSecurityFilter securityFilter = null, Range range = null, Sort<ScheduleSortTarget> sort = null)
        {
            return GetScheduleForSqlServer2005(filter, securityFilter, range, sort);            
        }
        public override IList<RawScheduleRepeat> GetScheduleRepeat(ScheduleRepeatFilter filter, ScheduleSecurityFilter securityFilter = null, Range range = null, Sort<ScheduleRepeatSortTarget> sort = null)
        {
            return GetScheduleRepeatForSqlServer2005(filter, securityFilter, range, sort);   
        }
        public override IList<RawTask> GetTask(TaskFilter filter, TaskSecurityFilter securityFilter = null, Range range = null, Sort<TaskSortTarget> sort = null)
        {
            return GetTaskForSqlServer2005(filter, securityFilter, range, sort);
        }
        /// <summary>
        /// Unlike the 2000 handler, folders follow the same pattern as the other reads and use a
        /// ForSqlServer2005 helper.
        /// </summary>
        public override IList<RawFolder> GetFolder(FolderFilter filter, FolderSecurityFilter securityFilter = null, Range range = null, Sort<FolderSortTarget> sort = null)
        {
            return GetFolderForSqlServer2005(filter, securityFilter, range, sort);
        }
        public override IList<FileInfo> GetFileInfo(FileInfoFilter filter, FileInfoSecurityFilter securityFilter = null, Range range = null, Sort<FileInfoSortTarget> sort = null)
        {
            return GetFileInfoForSqlServer2005(filter, securityFilter, range, sort);
        }
    }
}
