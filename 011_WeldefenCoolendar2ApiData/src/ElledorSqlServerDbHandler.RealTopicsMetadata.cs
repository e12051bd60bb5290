/*
 * Builds calendar topics for the handler's server from SQL Server tables and looks up name/value
 * metadata. GetRealTopic reads the filter's type flags, calls each topic reader whose flag is set
 * (all of them when no flags are given) and appends their results in a fixed order. Each reader
 * builds its SQL text step by step in a StringBuilder, adding a parameter beside each optional
 * clause. Each reader also fills a member-ID list that stays index-aligned with its topic list, so
 * CreateOrGetUserKey's callback can later write the missing user keys into the right topics.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Weldefen.CoolendarCommonApi.Data;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.WcfServices;


namespace Weldefen.Coolendar2Api.Data
{
    public abstract partial class ElledorSqlServerDbHandler : Weldefen.CoolendarCommonApi.Data.SqlServerDbHandler, ICommunityDbHandler, ICoolendarDbHandler
    {
        /// <summary>
        /// Returns topics for EL_Paper rows of KindPosition 3 (Leave) and 6 (BusinessTrip),
        /// optionally narrowed by types and by overlap with the date range. A null types value
        /// means both kinds. A types value with neither flag throws ArgumentException. Rows whose
        /// FromDate or ToDate text is not exactly yyyy-MM-dd are skipped without error.
        /// </summary>
        private IList<Topic> GetLeaveNBusinessTripTopic(DateTimeOffset? startDate, DateTimeOffset? endDate, TopicTypes? types)
        {
            var command = this.CreateCommand();

            var commandBuilders = new StringBuilder();

            // The INNER JOIN on KM_ServerKeys keeps only papers of this handler's ServerKey. The
            // LEFT OUTER JOIN keeps papers whose member has no KM_UserKeys row, leaving UserKey
            // null for the later fill. FromDate and ToDate are text columns, which is why both
            // null and empty strings are excluded.
            commandBuilders.Append(@"
    SELECT p.K_MemberID, k.UserKey, p.Title, p.KindPosition, p.FromDate, p.ToDate, p.SubmitDate
	    FROM EL_Paper p
		    LEFT OUTER JOIN KM_UserKeys k
			    ON k.K_MemberID = p.K_MemberID
		    INNER JOIN KM_ServerKeys s
			    ON s.ServerKey = @ServerKey AND s.K_ServerID = p.K_ServerID
    WHERE p.Status = 7
        AND p.bUse = 1
		AND p.FromDate IS NOT NULL AND p.FromDate <> N''
		AND p.ToDate IS NOT NULL AND p.ToDate <> N''
");
            command.Parameters.Add(DbHandler.CreateParameter(command, "@ServerKey", DbType.Int32, this.ServerKey));

            // HasFlag with the combined value is true only when both flags are set, so a value
            // holding just one of them falls through to the single-kind branches below.
            if (!types.HasValue || types.Value.HasFlag(TopicTypes.Leave | TopicTypes.BusinessTrip))
            {
                // 휴가신청서(3)와 출장보고서(6)
                commandBuilders.Append(@"
		AND p.KindPosition IN (3, 6)
");
            }
            else if (types.Value.HasFlag(TopicTypes.BusinessTrip))
            {
                // 출장보고서만(6)
                commandBuilders.Append(@"
		AND p.KindPosition = 6
");
            }
            else if (types.Value.HasFlag(TopicTypes.Leave))
            {
                // 휴가신청서만(3)
                commandBuilders.Append(@"
		AND p.KindPosition = 3
");
            }
            else
            {
                // GetRealTopic never reaches this, because it calls this method only when at least
                // one of the two flags is set.
                throw new ArgumentException("The types parameter does not contain TopicTypes.Leave or TopicTypes.BusinessTrip flag.");
            }

            if (startDate.HasValue)
            {
                // Keeps papers that start on or after the start, or that start before it but whose
                // ToDate plus one day (the exclusive end) is still after it. REPLACE strips the
                // dashes so the text becomes yyyyMMdd, which SQL Server reads as a date regardless
                // of language settings.
                commandBuilders.Append(@"
        AND
        (
            CONVERT(DATETIME, REPLACE(p.FromDate, N'-', N'')) >= @StartDate
            OR
            (
                CONVERT(DATETIME, REPLACE(p.FromDate, N'-', N'')) < @StartDate
                AND
                DATEADD(DAY, 1, CONVERT(DATETIME, REPLACE(p.ToDate, N'-', N''))) > @StartDate
            )
        )
");
                // DateTimeOffset.DateTime is the clock reading with the offset dropped; it is not
                // converted to UTC or to the server's local time.
                command.Parameters.Add(
                    DbHandler.CreateParameter(
                        command, "@StartDate", DbType.DateTime, startDate.Value.DateTime));
            }

            if (endDate.HasValue)
            {
                // Keeps papers whose exclusive end falls before @EndDate, or that start before it
                // and end at or after it. Together with the start clause, this selects papers
                // overlapping the requested range.
                commandBuilders.Append(@"
        AND
        (
            DATEADD(DAY, 1, CONVERT(DATETIME, REPLACE(p.ToDate, N'-', N''))) < @EndDate
            OR
            (
                CONVERT(DATETIME, REPLACE(p.FromDate, N'-', N'')) < @EndDate
                AND
                DATEADD(DAY, 1, CONVERT(DATETIME, REPLACE(p.ToDate, N'-', N''))) >= @EndDate
            )
        )
");
                command.Parameters.Add(
                    DbHandler.CreateParameter(command, "@EndDate", DbType.DateTime, endDate.Value.DateTime));
            }

            // The text is assigned only now, after every optional clause has been appended, so
            // clause order in the builder is the order in the SQL.
            command.CommandText = commandBuilders.ToString();

            var topics = new List<Topic>();
            // Holds one entry per added topic at the same index. The entry is a Guid when the row
            // had no UserKey and null when the key is already set. The fill callback indexes
            // topics by this position.
            var k_MemberIDs = new List<Guid?>();

            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    Topic topic = null; // 일단 초기화.

                    DateTime fromDateValue;
                    DateTime toDateValue;

                    try
                    {
                        // ToDate gets one day added so EndDate is exclusive. For example, a paper
                        // whose FromDate equals ToDate yields an EndDate exactly one day after
                        // StartDate.
                        fromDateValue = DateTime.ParseExact(reader.GetString(4), "yyyy-MM-dd", null);
                        toDateValue = DateTime.ParseExact(reader.GetString(5), "yyyy-MM-dd", null).AddDays(1);
                    }
                    catch
                    {
                        // Skipping here, before anything is added to either list, keeps topics and
                        // k_MemberIDs aligned.
                        continue;
                    }

                    // A KindPosition of 3 maps to Leave and any other value to BusinessTrip; the
                    // query only returns 3 or 6. SubmitDate converts implicitly from DateTime to
                    // DateTimeOffset.
                    topic = new Topic(true)
                    {
                        Type = reader.GetInt32(3) == 3 ?
                            TopicType.Leave : TopicType.BusinessTrip,
                        StartDate = fromDateValue,
                        EndDate = toDateValue,
                        Name = reader.IsDBNull(2) ? null : reader.GetString(2),
                        IsAllDay = true,
                        CreateDate = reader.IsDBNull(6) ? default(DateTimeOffset?) : reader.GetDateTime(6)
                    };

                    // K_MemberID인 reader.GetGuid(0)와 UserKey인 reader.GetInt32(1) 중 하나는 항상 값이 존재한다.
                    // 둘 중 하나만 있으면 나머지 하나를 만들어 낼 수 있는 구조이다.
                    // UserKey는 참조를 해야만 만들어 낼 수 있으므로 K_MemberID가 있으면 참조를 적게할 수 있다.
                    if (reader.IsDBNull(1))
                    {
                        k_MemberIDs.Add(reader.GetGuid(0));
                    }
                    else
                    {
                        // The null placeholder keeps this topic's position in k_MemberIDs, so
                        // later indexes still match topics.
                        k_MemberIDs.Add(null);
                        topic.UserKeys = new[] { reader.GetInt32(1) };
                    }

                    topics.Add(topic);
                }
            }

            // UserKey의 빈 칸을 메꾼다.
            this.CreateOrGetUserKey(new SortedList<Guid, int>(), k_MemberIDs,
                (index, key) => { topics[index].UserKeys = new[] { key }; });

            // 중복 되는 사원의 Topic 을 제거한다.
            MergeDuplicatedTopics(topics,
                (left, right) =>
                    left.Type == right.Type && left.StartDate == right.StartDate && left.EndDate == right.EndDate &&
                    left.Name == right.Name);

            // This list has already passed through the key fill and the duplicate merge. The merge
            // predicate treats topics as equal when Type, StartDate, EndDate and Name all match;
            // it ignores UserKeys and CreateDate.
            return topics;
        }

        /// <summary>
        /// Collects the user's direct groups from CD_Relation, then every descendant through
        /// K_GroupID_P, depth-first and pre-order with an explicit stack. It issues one query per
        /// visited group and returns an empty list when the user has no relation rows. For example,
        /// with a user in group A whose children B and C are read in that order, the result is A,
        /// C, B, because C is popped first and its subtree comes before B's.
        /// </summary>
        private List<Guid> GetUserGroupNAllChildGroupGuids(Guid serverGuid, Guid userGuid)
        {
            // 개인으로 속한 그룹부터.
            var groupGuids = new List<Guid>();

            // 사용자가 직접 속한 그룹
            var stack = new Stack<Guid>();

            using (var command = this.CreateCommand())
            {
                command.CommandText = @"
    SELECT K_GroupID FROM CD_Relation
        WHERE K_ServerID = @K_ServerID AND K_MemberID = @K_MemberID
";
                command.Parameters.Add(DbHandler.CreateParameter(command, "@K_ServerID", DbType.Guid, serverGuid));
                command.Parameters.Add(DbHandler.CreateParameter(command, "@K_MemberID", DbType.Guid, userGuid));

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        stack.Push(reader.GetGuid(0));
                    }
                }
            }

            // 트리 전위 순회로...
            while (stack.Any())
            {
                // A group is recorded before its children are queried, which gives the pre-order.
                var group = stack.Pop();
                groupGuids.Add(group);

                // 자식 그룹 조회.
                using (var command = this.CreateCommand())
                {
                    command.CommandText = @"
    SELECT K_GroupID FROM CD_Group
        WHERE K_ServerID = @K_ServerID AND K_GroupID_P = @K_GroupID
";
                    command.Parameters.Add(DbHandler.CreateParameter(command, "@K_ServerID", DbType.Guid, serverGuid));
                    command.Parameters.Add(DbHandler.CreateParameter(command, "@K_GroupID", DbType.Guid, group));

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            stack.Push(reader.GetGuid(0));
                        }
                    }
                }
            }

            return groupGuids;
        }

        /// <summary>
        /// Returns ElledorSchedule topics from CL_Contents visible to the given user on this
        /// server. Visible means owned by the user, bType 1, bType 3 with a CLr_UserEntry row for
        /// the user, or bType 2 linked to one of the user's groups or their descendants. Throws
        /// ArgumentException when the server key or the user key does not resolve to a GUID.
        /// </summary>
        private IList<Topic> GetCustomTopic(DateTimeOffset? startDate, DateTimeOffset? endDate, int userKey)
        {
            // server guid
            var serverGuid = this.GetServerGuid(this.ServerKey);
            if (!serverGuid.HasValue)
            {
                throw new ArgumentException(
                    string.Format(
                        Properties.Resources.S_TheServerKeyIsNotValid,
                        this.ServerKey));
            }

            // user guid
            var userGuid = this.GetUserGuid(userKey);
            if (!userGuid.HasValue)
            {
                throw new ArgumentException(
                    string.Format(
                        Properties.Resources.S_TheUserKeyIsNotValid,
                        userKey));
            }

            // 사용자가 그룹으로 속한 모든 그룹의 ID
            var k_GroupIDsOfUser = this.GetUserGroupNAllChildGroupGuids(serverGuid.Value, userGuid.Value);

            var command = this.CreateCommand();

            var commandBuilders = new StringBuilder();
            commandBuilders.Append(@"
    SELECT c.K_MemberID, k.UserKey, c.SelectItem, c.Title, c.Content,
                c.StartTime, c.EndTime, c.bAllDay, c.bRepeat, c.RepeatDate, c.RepeatPeriod,
                c.bType, c.WriteDate
	    FROM CL_Contents c
		    LEFT OUTER JOIN KM_UserKeys k
			    ON k.K_MemberID = c.K_MemberID
    WHERE
        c.K_ServerID = @K_ServerID
");
            command.Parameters.Add(DbHandler.CreateParameter(command, "@K_ServerID", DbType.Guid,
                serverGuid.Value));

            // 공유 여부 조건
            commandBuilders.AppendFormat(@"
        AND
        (
            c.K_MemberID = @K_MemberID
            OR
            c.bType = 1
            OR
            (
                c.bType = 3
                AND
                EXISTS
			    (
                    SELECT {0} K_MemberID FROM CLr_UserEntry
					    WHERE K_ServerID = c.K_ServerID AND ContentsID = c.ContentsID
                            AND K_MemberID = @K_MemberID
			    )
            )
", ToTopExpression(1));
            // The sharing clause above opens a parenthesis and leaves it open, so the optional
            // group clause can join the same OR list. The closing Append below must come after it.
            // The {0} slot is filled by ToTopExpression(1). @K_MemberID serves both the ownership
            // test and the EXISTS subquery.
            command.Parameters.Add(DbHandler.CreateParameter(command, "@K_MemberID", DbType.Guid,
                userGuid.Value));

            // The group clause is added only when groups exist, because an empty IN () list is
            // invalid SQL.
            if (k_GroupIDsOfUser.Any())
            {
                // 사용자가 속한 그룹에 해당하는 그룹의 ID 문자열.
                // 예:
                //   '00000000-0000-0000-0000-00000e100001', '00000000-0000-0000-0000-00000e100021', '00000000-0000-0000-0000-00000e100022'
                var userGroupsString = new StringBuilder();
                foreach (var groupGuid in k_GroupIDsOfUser)
                {
                    if (userGroupsString.Length != 0)
                    {
                        userGroupsString.Append(", ");
                    }

                    userGroupsString.Append("'");
                    // Each GUID is written as a quoted literal in its default hyphenated form,
                    // inlined into the SQL text rather than passed as a parameter.
                    userGroupsString.Append(groupGuid.ToString());
                    userGroupsString.Append("'");
                }

                commandBuilders.AppendFormat(@"
            OR
            (
                c.bType = 2
                AND
                EXISTS
			    (
                    SELECT {0} GroupID FROM CLr_GroupMember
					    WHERE K_ServerID = @K_ServerID
                            AND ContentsID = c.ContentsID
                            AND GroupID IN ({1})
			    )
            )
", ToTopExpression(1), userGroupsString.ToString());
            }

            // Closes the parenthesis opened by the sharing clause. It must stay after the optional
            // group clause.
            commandBuilders.Append(@"
            )
");

            if (startDate.HasValue)
            {
                // Timed one-off schedules compare full times against @StartLocalDate. All-day
                // items and anniversaries compare day-truncated values against @StartDate:
                // DATEADD(dd, 0, DATEDIFF(dd, 0, x)) gives midnight of x, and the variant with 1
                // gives the next midnight, an exclusive end. For repeating items, RepeatDate takes
                // the place of EndTime as the end. Rows that are neither timed schedules nor
                // all-day or anniversary items match no branch and are dropped whenever a start
                // date is given.
                commandBuilders.Append(@"
        AND
        (
            (
                c.bRepeat = 0
                AND
                (
                    (
                        (c.bAllDay = 0 AND c.SelectItem = 'schedule')
                        AND
                        (c.StartTime >= @StartLocalDate OR (c.StartTime < @StartLocalDate AND c.EndTime > @StartLocalDate))
                    )
                    OR
                    (
                        (c.bAllDay = 1 OR c.SelectItem = 'anniversary')
                        AND
                        (
                            DATEADD(dd, 0, DATEDIFF(dd, 0, c.StartTime)) >= @StartDate
                            OR
                            (
                                DATEADD(dd, 0, DATEDIFF(dd, 0, c.StartTime)) < @StartDate
                                AND
                                DATEADD(dd, 1, DATEDIFF(dd, 0, c.EndTime)) > @StartDate
                            )
                        )
                    )
                )
            )
            OR
            (
                c.bRepeat = 1
                AND
                (
                    (
                        (c.bAllDay = 0 AND c.SelectItem = 'schedule')
                        AND
                        (
                            c.StartTime >= @StartLocalDate
                            OR
                            (
                                c.StartTime < @StartLocalDate
                                AND
                                DATEADD(dd, 1, DATEDIFF(dd, 0, c.RepeatDate)) > @StartLocalDate
                            )
                        )
                    )
                    OR
                    (
                        (c.bAllDay = 1 OR c.SelectItem = 'anniversary')
                        AND
                        (
                            DATEADD(dd, 0, DATEDIFF(dd, 0, c.StartTime)) >= @StartDate
                            OR
                            (
                                DATEADD(dd, 0, DATEDIFF(dd, 0, c.StartTime)) < @StartDate
                                AND
                                DATEADD(dd, 1, DATEDIFF(dd, 0, c.RepeatDate)) > @StartDate
                            )
                        )
                    )
                )
            )
        )
");
                // LocalDateTime converts the instant into the server process's local zone, while
                // DateTime keeps the caller's clock reading. For example, 00:00 at +09:00 on a
                // server running at UTC gives @StartLocalDate 15:00 of the previous day and
                // @StartDate 00:00. Timed items are therefore matched as instants, and all-day
                // items by the caller's calendar day.
                command.Parameters.Add(
                    DbHandler.CreateParameter(command, "@StartLocalDate", DbType.DateTime,
                        startDate.Value.LocalDateTime));
                command.Parameters.Add(
                    DbHandler.CreateParameter(command, "@StartDate", DbType.DateTime, startDate.Value.DateTime));
            }

            if (endDate.HasValue)
            {
                // Mirrors the start clause for the range end. Items whose end, or repeat end,
                // falls before the end pass, as do items that start before the end and end at or
                // after it.
                commandBuilders.Append(@"
        AND
        (
            (
                c.bRepeat = 0
                AND
                (
                    (
                        (c.bAllDay = 0 AND c.SelectItem = 'schedule')
                        AND
                        (c.EndTime < @EndLocalDate OR (c.StartTime < @EndLocalDate AND c.EndTime >= @EndLocalDate))
                    )
                    OR
                    (
                        (c.bAllDay = 1 OR c.SelectItem = 'anniversary')
                        AND
                        (
                            DATEADD(dd, 1, DATEDIFF(dd, 0, c.EndTime)) < @EndDate
                            OR
                            (
                                DATEADD(dd, 0, DATEDIFF(dd, 0, c.StartTime)) < @EndDate
                                AND
                                DATEADD(dd, 1, DATEDIFF(dd, 0, c.EndTime)) >= @EndDate
                            )
                        )
                    )
                )
            )
            OR
            (
                c.bRepeat = 1
                AND
                (
                    (
                        (c.bAllDay = 0 AND c.SelectItem = 'schedule')
                        AND
                        (
                            DATEADD(dd, 1, DATEDIFF(dd, 0, c.RepeatDate)) < @EndLocalDate
                            OR
                            (
                                c.StartTime < @EndLocalDate
                                AND
                                DATEADD(dd, 1, DATEDIFF(dd, 0, c.RepeatDate)) >= @EndLocalDate
                            )
                        )
                    )
                    OR
                    (
                        (c.bAllDay = 1 OR c.SelectItem = 'anniversary')
                        AND
                        (
                            DATEADD(dd, 1, DATEDIFF(dd, 0, c.RepeatDate)) < @EndDate
                            OR
                            (
                                DATEADD(dd, 0, DATEDIFF(dd, 0, c.StartTime)) < @EndDate
                                AND
                                DATEADD(dd, 1, DATEDIFF(dd, 0, c.RepeatDate)) >= @EndDate
                            )
                        )
                    )
                )
            )
        )
");
                // Same split as for the start: converted local time for timed items, the
                // unconverted clock reading for day-based ones.
                command.Parameters.Add(
                    DbHandler.CreateParameter(command, "@EndLocalDate", DbType.DateTime,
                        endDate.Value.LocalDateTime));
                command.Parameters.Add(
                    DbHandler.CreateParameter(command, "@EndDate", DbType.DateTime, endDate.Value.DateTime));
            }

            command.CommandText = commandBuilders.ToString();

            var topics = new List<Topic>();
            var k_MemberIDs = new List<Guid?>();

            // Column indexes used below: 0 K_MemberID, 1 UserKey, 2 SelectItem, 3 Title, 4
            // Content, 5 StartTime, 6 EndTime, 7 bAllDay, 8 bRepeat, 9 RepeatDate, 10
            // RepeatPeriod, 12 WriteDate.
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var topic = new Topic(true)
                    {
                        Type = TopicType.ElledorSchedule,
                        // K_MemberID인 reader.GetGuid(0)와 UserKey인 reader.GetInt32(1) 중 하나는 항상 값이 존재한다.
                        // 둘 중 하나만 있으면 나머지 하나를 만들어 낼 수 있는 구조이다.
                        // UserKey는 참조를 해야만 만들어 낼 수 있으므로 K_MemberID가 있으면 참조를 적게할 수 있다.
                    };

                    // Same index-aligned bookkeeping as in the leave and business-trip reader: a
                    // Guid when UserKey is null, otherwise a null placeholder plus the key.
                    if (reader.IsDBNull(1))
                    {
                        k_MemberIDs.Add(reader.GetGuid(0));
                    }
                    else
                    {
                        k_MemberIDs.Add(null);
                        topic.UserKeys = new[] { reader.GetInt32(1) };
                    }

                    // The comparison is case-sensitive. An anniversary is forced to all-day
                    // whatever bAllDay says.
                    topic.IsAnniversary = reader.GetString(2) == "anniversary";
                    topic.IsAllDay = topic.IsAnniversary || reader.GetBoolean(7);

                    if (topic.IsAllDay)
                    {
                        // All day 일 경우 23시간 퍼센트를 제거한다.
                        topic.StartDate = reader.GetDateTime(5).Date;
                        // All-day items span from the start's midnight to the midnight after the
                        // end day. For example, StartTime 09:30 and EndTime 18:00 on the same day
                        // become one full day from midnight to the next midnight.
                        topic.EndDate = reader.GetDateTime(6).Date.AddDays(1);
                    }
                    else
                    {
                        // Timed items keep their stored times unchanged.
                        topic.StartDate = reader.GetDateTime(5);
                        topic.EndDate = reader.GetDateTime(6);
                    }

                    topic.Name = reader.IsDBNull(3) ? null : reader.GetString(3);
                    topic.Description = reader.IsDBNull(4) ? null : reader.GetString(4);

                    // 반복 여부가 체크 되었을 경우...
                    if (reader.GetBoolean(8))
                    {
                        // RepeatDate is read only when bRepeat is set.
                        var repeatDate = reader.GetDateTime(9);

                        // 24시간 퍼센트를 제거해(with 보정). 이게 있어야 반복 일정의 종료일이 제대로 보여진다.
                        DateTime repeatEndDate = repeatDate.Date.AddDays(1);
                        // 보정한 반복 종료일이 종료일보다 이후거나 같을 때만 진행.
                        if (repeatEndDate >= topic.EndDate)
                        {
                            // A Repeat is created only when the repeat end (RepeatDate's day plus
                            // one) is at or after EndDate. For example, a one-day item on day D
                            // with RepeatDate on D gets a repeat end equal to EndDate and keeps
                            // its Repeat. If RepeatDate falls before D, the topic stays a single
                            // occurrence.
                            topic.Repeat = new Repeat(generatedWithInitManually: true);

                            // 반복 종료일. 
                            topic.Repeat.EndDate = repeatEndDate;

                            // 반복 조건.
                            switch (reader.GetString(10).ToLower())
                            {
                                // RepeatPeriod is lowercased before matching, and every recognised
                                // period uses Interval 1.
                                case "date":
                                    topic.Repeat.IntervalType = RepeatIntervalType.Date;
                                    topic.Repeat.Interval = 1; // 기본적으로 1부터 셈.
                                    break;

                                case "week":
                                    topic.Repeat.IntervalType = RepeatIntervalType.Week;
                                    topic.Repeat.Interval = 1; // 기본적으로 1부터 셈.

                                    // A weekly repeat falls only on the weekday of the topic's
                                    // StartDate.
                                    topic.Repeat.IntervalDayOfWeeks =
                                        Repeat.GetIntervalDayOfWeeks(topic.StartDate.DayOfWeek);
                                    break;

                                case "month":
                                    topic.Repeat.IntervalType = RepeatIntervalType.Month;
                                    topic.Repeat.Interval = 1; // 기본적으로 1부터 셈.
                                    topic.Repeat.IntervalSubtype = RepeatIntervalSubtype.DayOfWeeks;
                                    break;

                                case "year":
                                    topic.Repeat.IntervalType = RepeatIntervalType.Year;
                                    topic.Repeat.Interval = 1; // 기본적으로 1부터 셈.
                                    topic.Repeat.IntervalSubtype = RepeatIntervalSubtype.Dates;
                                    break;

                                default:
                                    // Throwing inside the reader loop aborts the whole call; the
                                    // caller gets no partial list.
                                    throw new InvalidOperationException(
                                        string.Format(
                                            Properties.Resources.S_TheRepeatPeriodIsNotValid,
                                            reader.GetString(10).ToLower()));
                            }
                        }
                    }

                    // The creation date comes from WriteDate through the implicit DateTime to
                    // DateTimeOffset conversion.
                    topic.CreateDate = reader.IsDBNull(12) ? default(DateTimeOffset?) : reader.GetDateTime(12);

                    topics.Add(topic);
                }
            }

            // UserKey의 빈 칸을 메꾼다.
            this.CreateOrGetUserKey(new SortedList<Guid, int>(), k_MemberIDs,
                (index, key) => { topics[index].UserKeys = new[] { key }; });

            return topics;
        }

        /// <summary>
        /// Gathers topics from each category the filter selects, passing the filter's date range
        /// through. The result is simply the concatenation in the order birthday, long service,
        /// leave and business trip, then custom schedules.
        /// </summary>
        public IList<Topic> GetRealTopic(RealTopicFilter filter)
        {
            var realTopics = new List<Topic>();

            // nullable 에 대해 bitwhise 연산 처리를 통해 nullable 을 처리해야 한다.
            if (!filter.Types.HasValue || filter.Types.Value.HasFlag(TopicTypes.Birthday))
            {
                // A null Types selects every category; otherwise each HasFlag test chooses one
                // category.
                foreach (var item in this.GetBirthdayTopic(filter.StartDate, filter.EndDate))
                {
                    realTopics.Add(item);
                }
            }

            if (!filter.Types.HasValue || filter.Types.Value.HasFlag(TopicTypes.LongService))
            {
                foreach (var item in this.GetLongServiceTopic(filter.StartDate, filter.EndDate))
                {
                    realTopics.Add(item);
                }
            }

            if (!filter.Types.HasValue ||
                (filter.Types.Value.HasFlag(TopicTypes.BusinessTrip) || filter.Types.Value.HasFlag(TopicTypes.Leave)))
            {
                // filter.Types is passed on so the callee narrows to the single kind requested.
                // The surrounding condition guarantees at least one of the two flags is set.
                foreach (var item in this.GetLeaveNBusinessTripTopic(filter.StartDate, filter.EndDate, filter.Types))
                {
                    realTopics.Add(item);
                }
            }

            if (!filter.Types.HasValue || filter.Types.Value.HasFlag(TopicTypes.ElledorSchedule))
            {
                // Cool Schedule 은 로그인한 사용자에 대해서만 조회한다.
                var sessionContext = SessionContext.Current;
                // Without a current session, or when it is not authenticated, custom schedules are
                // left out silently instead of raising an error.
                if (sessionContext != null && sessionContext.IsAuthenticated)
                {
                    // The user whose visibility applies comes from the session, not from the
                    // filter.
                    foreach (var item in this.GetCustomTopic(filter.StartDate, filter.EndDate, sessionContext.UserKey))
                    {
                        realTopics.Add(item);
                    }
                }
            }


            return realTopics;
        }

        /// <summary>
        /// Reads column 0 as Name and column 1 as Value. The whole list is built before returning,
        /// so the reader is disposed only after every row is read.
        /// </summary>
        private IList<NameValue> ReadCommandOfGetMetadata(IDbCommand command)
        {
            using (var reader = command.ExecuteReader())
            {
                var result = new List<NameValue>();

                while (reader.Read())
                {
                    result.Add(new NameValue(true)
                    {
                        Name = reader.GetString(0),
                        Value = reader.GetString(1)
                    });
                }

                return result;
            }
        }

        /// <summary>
        /// Returns the CL2_Metadatas rows whose Name is in names. An empty list returns no rows,
        /// and a null list throws NullReferenceException at names.Count.
        /// </summary>
        public IList<NameValue> GetMetadata(IList<string> names)
        {
            var command = this.CreateCommand();

            var commandBuilders = new StringBuilder();
            // 1 <> 1 is always false, so it seeds the WHERE and each name only adds an OR
            // alternative. With no names the query matches nothing.
            commandBuilders.Append(@"
    SELECT Name, Value
        FROM CL2_Metadatas
    WHERE 1 <> 1
");
            for (int i = 0; i < names.Count; ++i)
            {
                // Each name gets its own parameter (@Name0, @Name1, ...). A repeated name adds a
                // redundant OR alternative but does not duplicate rows.
                var parameterName = "@Name" + i;

                commandBuilders.AppendFormat(@"
        OR
        Name = {0}
", parameterName);
                command.Parameters.Add(DbHandler.CreateParameter(command, parameterName, DbType.String, names[i]));
            }

            command.CommandText = commandBuilders.ToString();

            // The helper runs the command and maps each returned row to a NameValue.
            return this.ReadCommandOfGetMetadata(command);
        }
    }
}
