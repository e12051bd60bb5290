/*
 * Reads and writes SQL Server Compact tables for per-user calendar settings, calendar sharing with
 * groups and users, and schedule queries. Every method gets a command from CreateCommand and then
 * either binds named parameters or formats integer key lists straight into the SQL text before
 * running it. The group-share and user-share methods mirror each other: add, edit, delete by
 * pairs, delete by calendar, and a read that goes through a private reader helper. The schedule
 * WHERE builder appends SQL to a caller's StringBuilder and adds parameters to the caller's
 * command, so that same command must be the one later given the finished text and executed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Text;
using System.Windows.Media;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.Data;

namespace Weldefen.Coolendar2Api.Data
{
	public abstract partial class SqlCeCoolendarDbHandler : SqlCeDbHandler, ICoolendarDbHandler
	{
		#region 달력 사용자 설정
		/// <summary>
		/// Inserts one settings row for a calendar and user pair. A null importance or colour is
		/// stored as a database NULL, and a colour is stored as the string that
		/// ColorHelper.ConvertToString produces.
		/// </summary>
		public void AddCalendarUserSetting(int calendarKey, int userKey, bool? isImportant, Color? color, bool isInUse)
		{
			IDbCommand command = CreateCommand();
			command.CommandText = @"
    INSERT INTO CL2_CalendarUserSettings(CalendarKey, UserKey, IsImportant, Color, IsInUse)
        VALUES(@CalendarKey, @UserKey, @IsImportant, @Color, @IsInUse)
";
			command.Parameters.Add(CreateParameter(command, "@CalendarKey", DbType.Int32, calendarKey));
			command.Parameters.Add(CreateParameter(command, "@UserKey", DbType.Int32, userKey));
			// The cast to object gives both branches of the conditional the same type, so
			// DBNull.Value and the bool can share one expression.
			command.Parameters.Add(CreateParameter(command, "@IsImportant", DbType.Boolean, isImportant == null ? (object)DBNull.Value : isImportant.Value));
			command.Parameters.Add(CreateParameter(command, "@Color", DbType.String, color == null ? (object)DBNull.Value : ColorHelper.ConvertToString(color.Value)));
			command.Parameters.Add(CreateParameter(command, "@IsInUse", DbType.Boolean, isInUse));

			command.ExecuteNonQuery();
		}

		/// <summary>
		/// Changes all three setting columns for an existing calendar and user pair. It returns
		/// true when at least one row matched, and false when no row exists for that pair, in which
		/// case nothing is written.
		/// </summary>
		public bool EditCalendarUserSetting(int calendarKey, int userKey, bool? isImportant, Color? color, bool isInUse)
		{
			IDbCommand command = CreateCommand();
			command.CommandText = @"
    UPDATE CL2_CalendarUserSettings
        SET IsImportant = @IsImportant,
            Color = @Color,
            IsInUse = @IsInUse
    WHERE CalendarKey = @CalendarKey
        AND UserKey = @UserKey
";
			command.Parameters.Add(CreateParameter(command, "@IsImportant", DbType.Boolean, isImportant == null ? (object)DBNull.Value : isImportant.Value));
			command.Parameters.Add(CreateParameter(command, "@Color", DbType.String, color == null ? (object)DBNull.Value : ColorHelper.ConvertToString(color.Value)));
			command.Parameters.Add(CreateParameter(command, "@IsInUse", DbType.Boolean, isInUse));
			command.Parameters.Add(CreateParameter(command, "@CalendarKey", DbType.Int32, calendarKey));
			command.Parameters.Add(CreateParameter(command, "@UserKey", DbType.Int32, userKey));

			return command.ExecuteNonQuery() > 0;
		}

		/// <summary>
		/// Deletes specific pairs with a single statement. The WHERE starts from the always-false 1
		/// &lt;&gt; 1 and ORs in one pair per index, so an empty list deletes nothing. For example,
		/// calendarKeys [3,4] and userKeys [7,8] produce "1 &lt;&gt; 1 OR (CalendarKey = 3 AND
		/// UserKey = 7) OR (CalendarKey = 4 AND UserKey = 8)". The method returns the number of
		/// rows removed.
		/// </summary>
		public int DeleteCalendarUserSetting(IList<int> calendarKeys, IList<int> userKeys)
		{
			IDbCommand command = CreateCommand();
			StringBuilder builder = new StringBuilder();
			builder.Append(@"
    DELETE FROM CL2_CalendarUserSettings
        WHERE 1 <> 1
");
			// The loop runs for userKeys.Count and reads calendarKeys at the same index, so
			// calendarKeys needs at least that many entries.
			for (int i = 0; i < userKeys.Count; i++) {
				builder.AppendFormat(@"
        OR
        (CalendarKey = {0} AND UserKey = {1})
", calendarKeys[i], userKeys[i]);
			}

			command.CommandText = builder.ToString();
			return command.ExecuteNonQuery();
		}

		/// <summary>
		/// Removes every user's settings for the listed calendars, using the IN list that
		/// ToInExpression builds from the keys.
		/// </summary>
		public int DeleteCalendarUserSetting(IList<int> calendarKeys)
		{
			IDbCommand command = CreateCommand();
			command.CommandText = string.Format(@"
    DELETE FROM CL2_CalendarUserSettings
        WHERE CalendarKey IN ({0})
", ToInExpression(calendarKeys));

			return command.ExecuteNonQuery();
		}
		#endregion

		#region 달력 공유 그룹
		/// <summary>
		/// Reads columns by position, so the SELECT that feeds this helper must return CalendarKey,
		/// GroupKey and Authority in that order. Authority is parsed from its stored string by
		/// CalendarAuthorityHelper.ConvertFrom and then unwrapped with .Value.
		/// </summary>
		private IList<RawCalendarSharedGroup> ReadCommandOfGetCalendarSharedGroup(IDbCommand command)
		{
			// The using block closes the reader once every row has been copied into the list, so
			// the caller gets a fully filled list and not a live cursor.
			using (IDataReader reader = command.ExecuteReader()) {
				List<RawCalendarSharedGroup> items = new List<RawCalendarSharedGroup>();
				while (reader.Read()) {
					items.Add(new RawCalendarSharedGroup(true) {
						CalendarKey = reader.GetInt32(0),
						GroupKey = reader.GetInt32(1),
						Authority = CalendarAuthorityHelper.ConvertFrom(reader.GetString(2)).Value,
					});
				}
				return items;
			}
		}

		/// <summary>
		/// Returns every group share for the listed calendars; a calendar with no shares adds no
		/// rows.
		/// </summary>
		public IList<RawCalendarSharedGroup> GetCalendarSharedGroup(IList<int> calendarKeys)
		{
			IDbCommand command = CreateCommand();
			command.CommandText = string.Format(@"
    SELECT CalendarKey, GroupKey, Authority
        FROM CL2_CalendarSharedGroups
    WHERE CalendarKey IN ({0})
", ToInExpression(calendarKeys));

			return ReadCommandOfGetCalendarSharedGroup(command);
		}

		/// <summary>
		/// Stores the authority as the character form from ConvertToChar, which is the form that
		/// ReadCommandOfGetCalendarSharedGroup parses back with ConvertFrom.
		/// </summary>
		public void AddCalendarSharedGroup(int calendarKey, int groupKey, CalendarAuthority authority)
		{
			IDbCommand command = CreateCommand();
			command.CommandText = @"
    INSERT INTO CL2_CalendarSharedGroups(CalendarKey, GroupKey, Authority)
        VALUES(@CalendarKey, @GroupKey, @Authority)
";
			command.Parameters.Add(CreateParameter(command, "@CalendarKey", DbType.Int32, calendarKey));
			command.Parameters.Add(CreateParameter(command, "@GroupKey", DbType.Int32, groupKey));
			command.Parameters.Add(CreateParameter(command, "@Authority", DbType.String, CalendarAuthorityHelper.ConvertToChar(authority)));

			command.ExecuteNonQuery();
		}

		/// <summary>
		/// Changes only the authority of an existing calendar and group share. It returns false
		/// when that pair has no row.
		/// </summary>
		public bool EditCalendarSharedGroup(int calendarKey, int groupKey, CalendarAuthority authority)
		{
			IDbCommand command = CreateCommand();
			command.CommandText = @"
    UPDATE CL2_CalendarSharedGroups
        SET Authority = @Authority
    WHERE CalendarKey = @CalendarKey
        AND GroupKey = @GroupKey
";
			command.Parameters.Add(CreateParameter(command, "@Authority", DbType.String, CalendarAuthorityHelper.ConvertToChar(authority)));
			command.Parameters.Add(CreateParameter(command, "@CalendarKey", DbType.Int32, calendarKey));
			command.Parameters.Add(CreateParameter(command, "@GroupKey", DbType.Int32, groupKey));

			return command.ExecuteNonQuery() > 0;
		}

		/// <summary>
		/// Works like the pairwise user-setting delete, starting from 1 &lt;&gt; 1 and adding one
		/// OR term per pair, but here the loop runs for calendarKeys.Count and reads groupKeys at
		/// each index.
		/// </summary>
		public int DeleteCalendarSharedGroup(IList<int> calendarKeys, IList<int> groupKeys)
		{
			IDbCommand command = CreateCommand();
			StringBuilder builder = new StringBuilder();
			builder.Append(@"
    DELETE FROM CL2_CalendarSharedGroups
        WHERE 1 <> 1
");
			for (int i = 0; i < calendarKeys.Count; i++) {
				builder.AppendFormat(@"
        OR
        (CalendarKey = {0} AND GroupKey = {1})
", calendarKeys[i], groupKeys[i]);
			}

			command.CommandText = builder.ToString();
			return command.ExecuteNonQuery();
		}

		/// <summary>
		/// Removes every group share of the listed calendars and returns the count of rows deleted.
		/// </summary>
		public int DeleteCalendarSharedGroup(IList<int> calendarKeys)
		{
			IDbCommand command = CreateCommand();
			command.CommandText = string.Format(@"
    DELETE FROM CL2_CalendarSharedGroups
        WHERE CalendarKey IN ({0})
", ToInExpression(calendarKeys));

			return command.ExecuteNonQuery();
		}
		#endregion

		#region 달력 공유 사용자
		/// <summary>
		/// Has the same positional layout as the group reader, with UserKey in column 1 in place of
		/// GroupKey.
		/// </summary>
		private IList<RawCalendarSharedUser> ReadCommandOfGetCalendarSharedUser(IDbCommand command)
		{
			using (IDataReader reader = command.ExecuteReader()) {
				List<RawCalendarSharedUser> items = new List<RawCalendarSharedUser>();
				while (reader.Read()) {
					items.Add(new RawCalendarSharedUser(true) {
						CalendarKey = reader.GetInt32(0),
						UserKey = reader.GetInt32(1),
						Authority = CalendarAuthorityHelper.ConvertFrom(reader.GetString(2)).Value,
					});
				}
				return items;
			}
		}

		/// <summary>
		/// Returns every user share for the listed calendars.
		/// </summary>
		public IList<RawCalendarSharedUser> GetCalendarSharedUser(IList<int> calendarKeys)
		{
			IDbCommand command = CreateCommand();
			command.CommandText = string.Format(@"
    SELECT CalendarKey, UserKey, Authority
        FROM CL2_CalendarSharedUsers
    WHERE CalendarKey IN ({0})
", ToInExpression(calendarKeys));

			return ReadCommandOfGetCalendarSharedUser(command);
		}

		/// <summary>
		/// Inserts one user share, with the authority written as its character form.
		/// </summary>
		public void AddCalendarSharedUser(int calendarKey, int userKey, CalendarAuthority authority)
		{
			IDbCommand command = CreateCommand();
			command.CommandText = @"
    INSERT INTO CL2_CalendarSharedUsers(CalendarKey, UserKey, Authority)
        VALUES(@CalendarKey, @UserKey, @Authority)
";
			command.Parameters.Add(CreateParameter(command, "@CalendarKey", DbType.Int32, calendarKey));
			command.Parameters.Add(CreateParameter(command, "@UserKey", DbType.Int32, userKey));
			command.Parameters.Add(CreateParameter(command, "@Authority", DbType.String, CalendarAuthorityHelper.ConvertToChar(authority)));

			command.ExecuteNonQuery();
		}

		/// <summary>
		/// Updates the authority of one calendar and user share and reports whether that row
		/// existed.
		/// </summary>
		public bool EditCalendarSharedUser(int calendarKey, int userKey, CalendarAuthority authority)
		{
			IDbCommand command = CreateCommand();
			command.CommandText = @"
    UPDATE CL2_CalendarSharedUsers
        SET Authority = @Authority
    WHERE CalendarKey = @CalendarKey
        AND UserKey = @UserKey
";
			command.Parameters.Add(CreateParameter(command, "@Authority", DbType.String, CalendarAuthorityHelper.ConvertToChar(authority)));
			command.Parameters.Add(CreateParameter(command, "@CalendarKey", DbType.Int32, calendarKey));
			command.Parameters.Add(CreateParameter(command, "@UserKey", DbType.Int32, userKey));

			return command.ExecuteNonQuery() > 0;
		}

		/// <summary>
		/// Pairwise delete over calendarKeys.Count. An empty list matches nothing because of the
		/// leading 1 &lt;&gt; 1.
		/// </summary>
		public int DeleteCalendarSharedUser(IList<int> calendarKeys, IList<int> userKeys)
		{
			IDbCommand command = CreateCommand();
			StringBuilder builder = new StringBuilder();
			builder.Append(@"
    DELETE FROM CL2_CalendarSharedUsers
        WHERE 1 <> 1
");
			for (int i = 0; i < calendarKeys.Count; i++) {
				builder.AppendFormat(@"
        OR
        (CalendarKey = {0} AND UserKey = {1})
", calendarKeys[i], userKeys[i]);
			}

			command.CommandText = builder.ToString();
			return command.ExecuteNonQuery();
		}

		/// <summary>
		/// Removes every user share of the listed calendars.
		/// </summary>
		public int DeleteCalendarSharedUser(IList<int> calendarKeys)
		{
			IDbCommand command = CreateCommand();
			command.CommandText = string.Format(@"
    DELETE FROM CL2_CalendarSharedUsers
        WHERE CalendarKey IN ({0})
", ToInExpression(calendarKeys));

			return command.ExecuteNonQuery();
		}
		#endregion

		#region 일정
		/// <summary>
		/// Builds the WHERE clause shared by the schedule count and the schedule list, against the
		/// alias s for CL2_Schedules. It opens with 1 = 1 so that every later condition can begin
		/// with AND no matter which filters are set. A null isShort leaves out the length
		/// condition, and a null securityFilter leaves out the visibility condition.
		/// </summary>
		private void AppendGetScheduleGetScheduleCountWhere(IDbCommand command, StringBuilder sqlBuilder, bool? isShort, ScheduleFilter filter, ScheduleSecurityFilter securityFilter = null)
		{
			sqlBuilder.Append(@"
        WHERE 1 = 1
");
			// 달력
			if (filter.CalendarFilter != null) {
				// With only included calendars given, a schedule is kept when it is linked to at
				// least one of them. When CalendarFilter has neither key list, none of the three
				// branches adds anything.
				if (filter.CalendarFilter.IncludedKeys != null && filter.CalendarFilter.ExcludedKeys == null) {
					// 포함된 달력만 필터링
					sqlBuilder.Append(string.Format(@"
            AND
			EXISTS
			(
                SELECT {0} ScheduleKey FROM CL2_ScheduleCalendars
					WHERE ScheduleKey = s.ScheduleKey AND CalendarKey IN ({1})
			)
", ToTopExpression(1), ToInExpression(filter.CalendarFilter.IncludedKeys)));
				}
				// With both lists given, a schedule is kept if it is in an included calendar, or
				// if it is in none of the excluded calendars. A schedule in both an included and
				// an excluded calendar therefore stays.
				if (filter.CalendarFilter.IncludedKeys != null && filter.CalendarFilter.ExcludedKeys != null) {
					// 포함된 달력 중 제외된 달력 필터링
					sqlBuilder.Append(string.Format(@"
            AND
            (
			    EXISTS
			    (
                    SELECT {0} ScheduleKey FROM CL2_ScheduleCalendars
					    WHERE ScheduleKey = s.ScheduleKey AND CalendarKey IN ({1})
			    )
                OR
			    NOT EXISTS
			    (
                    SELECT {0} ScheduleKey FROM CL2_ScheduleCalendars
					    WHERE ScheduleKey = s.ScheduleKey AND CalendarKey IN ({2})
			    )
            )
", ToTopExpression(1), ToInExpression(filter.CalendarFilter.IncludedKeys), ToInExpression(filter.CalendarFilter.ExcludedKeys)));
				}
				// With only excluded calendars given, a schedule is dropped when it is linked to
				// any of them. A schedule with no calendar links is kept.
				if (filter.CalendarFilter.IncludedKeys == null && filter.CalendarFilter.ExcludedKeys != null) {
					// 제외된 달력만 필터링
					sqlBuilder.Append(string.Format(@"
            AND
			NOT EXISTS
			(
                SELECT {0} ScheduleKey FROM CL2_ScheduleCalendars
					WHERE ScheduleKey = s.ScheduleKey AND CalendarKey IN ({1})
			)
", ToTopExpression(1), ToInExpression(filter.CalendarFilter.ExcludedKeys)));
				}
			}
			// The extra lower bound keeps only short schedules that start after the filter start
			// minus (MaximumShortScheduleDays + 1) days. If short schedules last no longer than
			// MaximumShortScheduleDays, this still includes every short schedule that could reach
			// the filter start.
			if (isShort != null && isShort.Value) {
				// 10일 이내의 일정만 검색
				sqlBuilder.Append(@"
            AND
            s.IsShort = 1
");
				if (filter.StartDate != null) {
					sqlBuilder.Append(@"
            AND
            s.StartDate > @MinStartDate
");
					// The bound is computed from the local clock time of the filter start, not
					// from its offset-free DateTime.
					command.Parameters.Add(CreateParameter(command, "@MinStartDate", DbType.DateTime, filter.StartDate.Value.LocalDateTime.AddDays(-(MaximumShortScheduleDays + 1))));
				}
			}
			// isShort false keeps only long schedules.
			if (isShort != null && !isShort.Value) {
				// 긴 일정만 검색
				sqlBuilder.Append(@"
            AND
            s.IsShort = 0
");
			}


			if (securityFilter != null) {
				// The security condition is added only when at least one of its three parts is
				// set. It opens with 1 <> 1, so a schedule is visible when any of the set branches
				// matches.
				if (securityFilter.CalendarKeys != null || securityFilter.GroupKeys != null || securityFilter.UserKey != null) {
					// 보안 필터링 구현
					sqlBuilder.Append(@"
            AND
            (
                1 <> 1
");
					// The schedule is visible through membership in any of the allowed calendars.
					if (securityFilter.CalendarKeys != null) {
						// 보안 필터 - 달력 키 포함
						sqlBuilder.Append(string.Format(@"
                OR
				EXISTS
				(
                    SELECT {0} ScheduleKey FROM CL2_ScheduleCalendars
						WHERE ScheduleKey = s.ScheduleKey AND CalendarKey IN ({1})
				)
", ToTopExpression(1), ToInExpression(securityFilter.CalendarKeys)));
					}
					// The schedule is visible when it is shared with any of the allowed groups.
					if (securityFilter.GroupKeys != null) {
						// 보안 필터 - 공유 그룹 키 포함
						sqlBuilder.Append(string.Format(@"
                OR
				EXISTS
				(
                    SELECT {0} ScheduleKey FROM CL2_ScheduleSharedGroups
						WHERE ScheduleKey = s.ScheduleKey AND GroupKey IN ({1})
				)
", ToTopExpression(1), ToInExpression(securityFilter.GroupKeys)));
					}
					// The schedule is visible when it is shared directly with the user or is owned
					// by the user. The SQL uses @SecurityUserKey twice, but the parameter is bound
					// once.
					if (securityFilter.UserKey != null) {
						// 보안 필터 - 사용자 키 포함
						// 공유된 일정
						sqlBuilder.Append(@"
                OR
				EXISTS
				(
					SELECT ScheduleKey FROM CL2_ScheduleSharedUsers
						WHERE ScheduleKey = s.ScheduleKey AND UserKey = @SecurityUserKey
			    )
                OR
                s.OwnerKey = @SecurityUserKey
");
						command.Parameters.Add(CreateParameter(command, "@SecurityUserKey", DbType.Int32, securityFilter.UserKey.Value));
					}

					sqlBuilder.Append(@"
            )
");
				}
			}

			// 기간
			if (filter.StartDate != null) {
				// Keeps schedules that start at or after the filter start, or that start before it
				// and end after it. Timed schedules are compared with the local time of the filter
				// start, and all-day schedules are compared with the DateTime part as given,
				// ignoring its offset.
				sqlBuilder.Append(string.Format(@"
            AND
            (
                (
                    s.IsAllDay = 0
                    AND
                    (s.StartDate >= @StartLocalDate OR (s.StartDate < @StartLocalDate AND s.EndDate > @StartLocalDate))
                )
                OR
                (
                    s.IsAllDay = 1
                    AND
                    (s.StartDate >= @StartDate OR (s.StartDate < @StartDate AND s.EndDate > @StartDate))
                )
            )
"));
				// The filter start is bound in two forms, local time and unconverted DateTime,
				// because timed and all-day schedules use different comparison values.
				command.Parameters.Add(CreateParameter(command, "@StartLocalDate", DbType.DateTime, filter.StartDate.Value.LocalDateTime));
				command.Parameters.Add(CreateParameter(command, "@StartDate", DbType.DateTime, filter.StartDate.Value.DateTime));
			}
			if (filter.EndDate != null) {
				// Keeps schedules that end before the filter end, or that start before it and end
				// at or after it, using the same split between local time and unconverted time as
				// the start condition.
				sqlBuilder.Append(string.Format(@"
            AND
            (
                (
                    s.IsAllDay = 0
                    AND
                    (s.EndDate < @EndLocalDate OR (s.StartDate < @EndLocalDate AND s.EndDate >= @EndLocalDate))
                )
                OR
                (
                    s.IsAllDay = 1
                    AND
                    (s.EndDate < @EndDate OR (s.StartDate < @EndDate AND s.EndDate >= @EndDate))
                )
            )
"));
				command.Parameters.Add(CreateParameter(command, "@EndLocalDate", DbType.DateTime, filter.EndDate.Value.LocalDateTime));
				command.Parameters.Add(CreateParameter(command, "@EndDate", DbType.DateTime, filter.EndDate.Value.DateTime));
			}
			// 소유자를 지정한 경우
			if (filter.OwnerKeys != null) {
				// Owner keys are formatted straight into the text as an IN list.
				sqlBuilder.AppendFormat(@"
            AND s.OwnerKey IN ({0})
", ToInExpression(filter.OwnerKeys));
			}
			// 종일 여부를 지정한 경우
			if (filter.IsAllDay != null) {
				sqlBuilder.Append(@"
            AND s.IsAllDay = @IsAllDay
");
				command.Parameters.Add(CreateParameter(command, "@IsAllDay", DbType.Boolean, filter.IsAllDay.Value));
			}
			// 기념일 여부를 지정한 경우
			if (filter.IsAnniversary != null) {
				// Any anniversary filter, true or false, also requires all-day schedules.
				sqlBuilder.Append(@"
            AND s.IsAllDay = 1 AND s.IsAnniversary = @IsAnniversary
");
				command.Parameters.Add(CreateParameter(command, "@IsAnniversary", DbType.Boolean, filter.IsAnniversary.Value));
			}
			// 휴일 여부를 지정한 경우
			if (filter.IsHoliday != null) {
				// The holiday filter also requires all-day anniversaries, so IsHoliday = false
				// matches only non-holiday anniversaries.
				sqlBuilder.Append(@"
            AND s.IsAllDay = 1 AND s.IsAnniversary = 1 AND s.IsHoliday = @IsHoliday
");
				command.Parameters.Add(CreateParameter(command, "@IsHoliday", DbType.Boolean, filter.IsHoliday.Value));
			}
			// 중요 여부를 지정한 경우
			if (filter.DefaultIsImportant != null) {
				sqlBuilder.Append(@"
            AND s.DefaultIsImportant = @DefaultIsImportant
");
				command.Parameters.Add(CreateParameter(command, "@DefaultIsImportant", DbType.Boolean, filter.DefaultIsImportant.Value));
			}

			// 검색어에 대한 검색 조건을 추가한다.
			IList<string> searchWords = DbHandler.ParseSearchWords(filter.SearchWords);
			// When there are search words, Begin, one Add per chosen target and End must run in
			// this order to keep the appended condition well formed. Name is searched when the
			// Name flag is set and Description when the Description flag is set.
			if (searchWords != null) {
				BeginSearchConditionsForQuery(sqlBuilder, command, searchWords);
				// 이름
				if (filter.SearchTargets.HasFlag(ScheduleSearchTargets.Name)) {
					AddSearchConditionsForQuery(sqlBuilder, searchWords, "s.Name");
				}
				// 내용
				if (filter.SearchTargets.HasFlag(ScheduleSearchTargets.Description)) {
					AddSearchConditionsForQuery(sqlBuilder, searchWords, "s.Description");
				}

				EndSearchConditionsForQuery(sqlBuilder);
			}
		}

		/// <summary>
		/// Counts matching schedules of any length, since it passes null for isShort. The scalar
		/// from COUNT is converted to int.
		/// </summary>
		public int GetScheduleCount(ScheduleFilter filter, ScheduleSecurityFilter securityFilter = null)
		{
			IDbCommand command = CreateCommand();
			StringBuilder builder = new StringBuilder();
			builder.Append(@"
    SELECT COUNT(s.ScheduleKey)
        FROM CL2_Schedules s
");
			// This call adds parameters to the same command that is executed below.
			AppendGetScheduleGetScheduleCountWhere(command, builder, null, filter, securityFilter);
			command.CommandText = builder.ToString();
			return Convert.ToInt32(command.ExecuteScalar());
		}

		/// <summary>
		/// Reads a page of schedules: it skips the first index records with DbHandler.SkipRecord
		/// and then returns at most count rows. For example, index 20 and count 10 skip 20 rows,
		/// and when the eleventh read row sets i to 11 the loop stops, so 10 schedules are
		/// returned. Columns are read by position 0 to 10, so the SELECT must list them in this
		/// order.
		/// </summary>
		private IList<RawSchedule> ReadCommandOfGetSchedule(IDbCommand command, int? index = null, int? count = null)
		{
			using (IDataReader reader = command.ExecuteReader()) {

				if (index != null) {
					// 인덱스를 지정했으면 해당 레코드로 이동
					DbHandler.SkipRecord(reader, index.Value);
				}

				List<RawSchedule> items = new List<RawSchedule>();
				int i = 0;
				while (reader.Read()) {
					// i is incremented before the test, so it equals the number of rows read,
					// including the one just read.
					i++;
					// 수량을 지정헀는데 해당 레코드를 넘어서면 루프 종료
					if (count != null && i > count.Value) {
						break;
					}

					// Each stored DateTime is wrapped with new DateTimeOffset(DateTime), which
					// takes its offset from the value's Kind; a NULL description becomes null.
					items.Add(new RawSchedule(true) {
						StartDate = new DateTimeOffset(reader.GetDateTime(0)),
						EndDate = new DateTimeOffset(reader.GetDateTime(1)),
						Key = reader.GetInt32(2),
						Name = reader.GetString(3),
						Description = reader.IsDBNull(4) ? null : reader.GetString(4),
						OwnerKey = reader.GetInt32(5),
						IsAllDay = reader.GetBoolean(6),
						IsAnniversary = reader.GetBoolean(7),
						IsHoliday = reader.GetBoolean(8),
						DefaultIsImportant = reader.GetBoolean(9),
						CreateDate = new DateTimeOffset(reader.GetDateTime(10)),
					});
				}
				return items;
			}
		}
		#endregion
	}
}
