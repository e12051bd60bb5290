/*
 * Binds the shared SQL CE handler to SQL Server Compact 4. Connections are created as
 * SqlCeConnection objects from the connection string given to the base constructor. Each of the
 * six query overrides forwards its arguments unchanged to an inherited method with the ForSqlCe4
 * suffix. The parameterless constructor takes its connection string from the factory's default for
 * this handler type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Weldefen.Coolendar2Api.Data;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.DataContracts;
using ssce = System.Data.SqlServerCe;

namespace Weldefen.Coolendar2Api.Data
{
    /// <summary>
    /// SQLCE 4.x 데이터베이스 핸들러
    /// </summary>
    public class SqlCe4CoolendarDbHandler : SqlCeCoolendarDbHandler
    {
        /// <summary>
        /// 디비 명령자 생성
        /// </summary>
        /// <param name="connectionString">연결 문자열</param>
        public SqlCe4CoolendarDbHandler(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Chains to the string constructor, so the default connection string gets the same base
        /// setup as one passed in explicitly.
        /// </summary>
        public SqlCe4CoolendarDbHandler()
            : this(DefaultConnectionString)
        {
        }

        private static string DefaultConnectionString
        {
            // Read anew on every parameterless construction; the value is not cached in this
            // class.
            get { return CoolendarDbHandlerFactory<SqlCe4CoolendarDbHandler>.DefaultCoolendarDbConnectionString; }
        }

        protected override IDbConnection CreateConnection()
        {
            // A new SqlCeConnection starts closed, and this method does not open it.
            return new ssce.SqlCeConnection(ConnectionString);
        }

        public override System.Collections.Generic.IList<Weldefen.Coolendar2Api.DataContracts.RawCalendar> GetCalendar(Weldefen.Coolendar2Api.DataContracts.CalendarFilter filter, Weldefen.Coolendar2Api.DataContracts.CalendarSecurityFilter securityFilter = null, Weldefen.CoolendarCommonApi.DataContracts.Range range = null, Weldefen.CoolendarCommonApi.DataContracts.Sort<Weldefen.Coolendar2Api.DataContracts.CalendarSortTarget> sort = null)
        {
            // A null security filter, range or sort is passed through as given; this override adds
            // no defaults of its own.
            return GetCalendarForSqlCe4(filter, securityFilter, range, sort);
        }

        public override IList<RawSchedule> GetSchedule(ScheduleFilter filter, ScheduleSecurityFilter securityFilter = null, Weldefen.CoolendarCommonApi.DataContracts.Range range = null, Weldefen.CoolendarCommonApi.DataContracts.Sort<ScheduleSortTarget> sort = null)
        {
            return GetScheduleForSqlCe4(filter, securityFilter, range, sort);
        }

        public override IList<RawScheduleRepeat> GetScheduleRepeat(ScheduleRepeatFilter filter, ScheduleSecurityFilter securityFilter = null, Weldefen.CoolendarCommonApi.DataContracts.Range range = null, Weldefen.CoolendarCommonApi.DataContracts.Sort<ScheduleRepeatSortTarget> sort = null)
        {
            return GetScheduleRepeatForSqlCe4(filter, securityFilter, range, sort);
        }

        public override IList<RawTask> GetTask(TaskFilter filter, TaskSecurityFilter securityFilter = null, Weldefen.CoolendarCommonApi.DataContracts.Range range = null, Weldefen.CoolendarCommonApi.DataContracts.Sort<TaskSortTarget> sort = null)
        {
            return GetTaskForSqlCe4(filter, securityFilter, range, sort);
        }

        public override IList<RawFolder> GetFolder(FolderFilter filter, FolderSecurityFilter securityFilter = null, Weldefen.CoolendarCommonApi.DataContracts.Range range = null, Weldefen.CoolendarCommonApi.DataContracts.Sort<FolderSortTarget> sort = null)
        {
            return GetFolderForSqlCe4(filter, securityFilter, range, sort);
        }

        public override IList<FileInfo> GetFileInfo(FileInfoFilter filter, FileInfoSecurityFilter securityFilter = null, Weldefen.CoolendarCommonApi.DataContracts.Range range = null, Weldefen.CoolendarCommonApi.DataContracts.Sort<FileInfoSortTarget> sort = null)
        {
            // Like the other overrides, this one only chooses the SQL CE 4 variant of the
            // inherited query.
            return GetFileInfoForSqlCe4(filter, securityFilter, range, sort);
        }

    }
}
