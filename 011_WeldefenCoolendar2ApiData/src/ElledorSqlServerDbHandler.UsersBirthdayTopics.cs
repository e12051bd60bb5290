/*
 * Reads members, their group and rank standings, and birthday and long-service calendar topics
 * from SQL Server member tables, restricted to the current ServerKey wherever a query joins
 * KM_ServerKeys. Members are matched through KM_UserKeys, which maps a member GUID to an integer
 * user key. When a row has no key yet, its GUID goes into a list kept parallel to the results.
 * After the reader is closed, that list is passed to CreateOrGetUserKey or its group and rank
 * counterparts, whose callback writes each key back by index. Topic readers build one-day all-day
 * topics and then fold matching ones together with MergeDuplicatedTopics.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Text;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.Collections;
using Weldefen.CoolendarCommonApi.Data;
using Weldefen.CoolendarCommonApi.DataContracts;
using LunisolarDate;

namespace Weldefen.Coolendar2Api.Data
{
    public abstract partial class ElledorSqlServerDbHandler : SqlServerDbHandler, ICommunityDbHandler
    {
        #region Public Methods

        /// <summary>
        /// Filter, paging and ordering are left to the concrete subclass; the overloads below cover
        /// lookups by known keys and by credentials.
        /// </summary>
        public abstract IList<User> GetUser(UserFilter filter, Range range = null, Sort<UserSortTarget> sort = null);

        /// <summary>
        /// Returns only users whose key already exists in KM_UserKeys, with no status or server
        /// condition, so inactive members come back with IsAvailable false. The result order
        /// follows the database, not userKeys, and keys with no match are simply absent.
        /// </summary>
        public IList<User> GetUser(IList<int> userKeys)
        {
            var cmd = CreateCommand();
            {
                cmd.CommandText = string.Format(@"
    SELECT k.UserKey, m.MemberID, m.MemberName, m.Description, m.bAdmin, m.Status, m.Gender
        FROM KM_UserKeys k
            INNER JOIN CD_Member m
                ON m.K_MemberID = k.K_MemberID
    WHERE k.UserKey IN ({0})
", ToInExpression(userKeys));
            }
            using (var reader = cmd.ExecuteReader())
            {
                var results = new List<User>();
                while (reader.Read())
                {
                    // Status 1 is the only value read as available, and IsMan is the negation of
                    // the Gender bit, so a stored false means male.
                    results.Add(
                        new User(true)
                        {
                            Key = reader.GetInt32(0),
                            Id = reader.GetString(1),
                            Name = reader.GetString(2),
                            Description = reader.IsDBNull(3) ? null : reader.GetString(3),
                            IsAdmin = reader.GetBoolean(4),
                            IsAvailable = reader.GetInt32(5) == 1,
                            IsMan = !reader.GetBoolean(6),
                        });
                }
                return results;
            }
        }

        /// <summary>
        /// Authenticates by user key: the join ties the key to its member, and the WHERE clause
        /// also requires Status 1 and an exact password match.
        /// </summary>
        public User GetUser(int userKey, string password)
        {
            var cmd = CreateCommand();
            {
                cmd.CommandText = @"
    SELECT m.MemberID, m.MemberName, m.Description, m.bAdmin, m.Status, m.Gender
        FROM CD_Member m
            INNER JOIN KM_UserKeys k
                ON k.UserKey = @UserKey AND k.K_MemberID = m.K_MemberID
    WHERE m.Status = 1 AND m.Passwd = @Password
";
                cmd.Parameters.Add(CreateParameter(cmd, "@UserKey", DbType.Int32, userKey));
                cmd.Parameters.Add(CreateParameter(cmd, "@Password", DbType.String, password));
            }
            using (var reader = cmd.ExecuteReader())
            {
                if (!reader.Read())
                {
                    // A null result covers an unknown key, an inactive member and a wrong password
                    // alike; callers cannot tell these apart.
                    return null;
                }

                // Key is copied from the argument rather than read, which is why the column list
                // starts at MemberID.
                return new User(true)
                {
                    Key = userKey,
                    Id = reader.GetString(0),
                    Name = reader.GetString(1),
                    Description = reader.IsDBNull(2) ? null : reader.GetString(2),
                    IsAdmin = reader.GetBoolean(3),
                    IsAvailable = reader.GetInt32(4) == 1,
                    IsMan = !reader.GetBoolean(5),
                };
            }
        }

        /// <summary>
        /// Authenticates by member ID and password on the current server, and creates a user key
        /// when the member has none yet.
        /// </summary>
        public User GetUser(string userId, string password)
        {
            var cmd = CreateCommand();
            {
                // The LEFT OUTER JOIN on KM_UserKeys lets a valid member with no key row still log
                // in; k.UserKey is then NULL and is handled after the read.
                cmd.CommandText = @"
    SELECT k.UserKey, m.K_MemberId, m.MemberID, m.MemberName, m.Description, m.bAdmin, m.Status, m.Gender
        FROM CD_Member m
            LEFT OUTER JOIN KM_UserKeys k
                ON k.K_MemberID = m.K_MemberID
            INNER JOIN KM_ServerKeys s
                ON s.ServerKey = @ServerKey AND s.K_ServerID = m.K_ServerID
    WHERE m.Status = 1 AND m.MemberID = @UserId AND m.Passwd = @Password
";
                cmd.Parameters.Add(CreateParameter(cmd, "@ServerKey", DbType.Int32, ServerKey));
                cmd.Parameters.Add(CreateParameter(cmd, "@UserId", DbType.String, userId));
                cmd.Parameters.Add(CreateParameter(cmd, "@Password", DbType.String, password));
            }
            int userKey;
            User user;
            Guid memberId;
            using (var reader = cmd.ExecuteReader())
            {
                if (!reader.Read())
                {
                    return null;
                }

                // -1 marks a missing user key; the member GUID in column 1 is kept so a key can be
                // obtained once the reader is closed.
                user = new User(true)
                {
                    Key = reader.IsDBNull(0) ? -1 : reader.GetInt32(0),
                    Id = reader.GetString(2),
                    Name = reader.GetString(3),
                    Description = reader.IsDBNull(4) ? null : reader.GetString(4),
                    IsAdmin = reader.GetBoolean(5),
                    IsAvailable = reader.GetInt32(6) == 1,
                    IsMan = !reader.GetBoolean(7),
                };
                memberId = reader.GetGuid(1);
            }

            // CreateOrGetUserKey runs only after the using block has disposed the reader, so the
            // extra database call does not overlap an open reader.
            if (user.Key == -1)
            {
                user.Key = CreateOrGetUserKey(memberId);
            }
            return user;
        }

        /// <summary>
        /// Returns one entry per CD_Relation row for the given users, that is, each group and rank
        /// a user holds, with Priority 1 for the row flagged bDefault and 0 otherwise.
        /// </summary>
        public IList<RawUserStanding> GetUserStanding(IList<int> userKeys)
        {
            var cmd = CreateCommand();
            {
                cmd.CommandText = string.Format(@"
SELECT g.GroupKey, r.K_GroupID, a.RankKey, r.K_RankID, k.UserKey, r.K_MemberID, r.Position, r.bDefault
	FROM CD_Relation r
		INNER JOIN KM_UserKeys k
			ON k.UserKey IN ({0})
                AND k.K_MemberID = r.K_MemberID
		LEFT OUTER JOIN KM_GroupKeys g
			ON g.K_GroupID = r.K_GroupID
		LEFT OUTER JOIN KM_RankKeys a
			ON a.K_RankID = r.K_RankID
", ToInExpression(userKeys));
            }

            // groupIds and rankIds run parallel to keys: entry i belongs to keys[i]. A GUID means
            // that group or rank still needs an integer key, and null means the key was already
            // read from the join.
            var keys = new List<RawUserStanding>();
            var groupIds = new List<Guid?>();
            var rankIds = new List<Guid?>();
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var key = new RawUserStanding(true)
                    {
                        UserKey = reader.GetInt32(4),
                        Priority = reader.GetBoolean(7) ? 1 : 0,
                    };
                    keys.Add(key);

                    // A NULL GroupKey from the left join means the group has no KM_GroupKeys row
                    // yet, so its raw K_GroupID is queued instead.
                    if (reader.IsDBNull(0))
                    {
                        groupIds.Add(reader.GetGuid(1));
                    }
                    else
                    {
                        key.GroupKey = reader.GetInt32(0);
                        groupIds.Add(null);
                    }

                    if (reader.IsDBNull(2))
                    {
                        rankIds.Add(reader.GetGuid(3));
                    }
                    else
                    {
                        key.RankKey = reader.GetInt32(2);
                        rankIds.Add(null);
                    }
                }
            }

            // The callback's index addresses keys, which is why each list received exactly one
            // entry per row. A fresh SortedList is passed as the GUID-to-key cache for this call.
            CreateOrGetGroupKey(
                new SortedList<Guid, int>(),
                groupIds,
                (index, key) => keys[index].GroupKey = key);

            CreateOrGetRankKey(
                new SortedList<Guid, int>(),
                rankIds,
                (index, key) => keys[index].RankKey = key);

            return keys;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Folds each later topic into the first earlier one that compareFunc matches, appending
        /// its user keys and keeping the later CreateDate, then removes it. Example: [A day1 {1}, B
        /// day2 {2}, C day1 {3}] gives [A day1 {1,3}, B day2 {2}]. User keys are appended without
        /// removing repeats, and the quadratic scan keeps the first-seen order.
        /// </summary>
        private static void MergeDuplicatedTopics(
            List<Topic> topics,
            Func<Topic, Topic, bool> compareFunc)
        {
            if (topics == null)
            {
                throw new ArgumentNullException("topics");
            }
            if (compareFunc == null)
            {
                throw new ArgumentNullException("compareFunc");
            }

            // Starting at 1 means each topic is only checked against the ones before it.
            for (var index = 1; index < topics.Count; index++)
            {
                var left = topics[index];
                for (var search = 0; search < index; search++)
                {
                    var right = topics[search];
                    if (compareFunc(left, right) == false)
                    {
                        continue;
                    }

                    // UserKeys is often built as an int array, and Add on an array through IList
                    // throws, so it is first copied into a List<int>.
                    if ((right.UserKeys is List<int>) == false)
                    {
                        var list = new List<int>();
                        foreach (var userKey in right.UserKeys)
                        {
                            list.Add(userKey);
                        }
                        right.UserKeys = list;
                    }
                    foreach (var userKey in left.UserKeys)
                    {
                        right.UserKeys.Add(userKey);
                    }

                    // If only left has a CreateDate it is taken; if both have one the later wins;
                    // if neither does it stays null.
                    if (right.CreateDate.HasValue == false)
                    {
                        right.CreateDate = left.CreateDate;
                    }
                    else
                    {
                        if (left.CreateDate.HasValue)
                        {
                            right.CreateDate = right.CreateDate > left.CreateDate ? right.CreateDate : left.CreateDate;
                        }
                    }
                    // Removing shifts the next topic into the current slot, so the index is
                    // decremented to revisit it, and break stops after the first match.
                    topics.Remove(left);
                    index--;
                    break;
                }
            }
        }

        /// <summary>
        /// Builds one birthday topic for each member and each day in the range whose solar or
        /// lunisolar month and day match the stored birthday.
        /// </summary>
        private IList<Topic> GetBirthdayTopic(DateTimeOffset? startDate, DateTimeOffset? endDate)
        {
            // Both bounds are required because the loop below walks the range day by day.
            if (startDate.HasValue == false || endDate.HasValue == false)
            {
                return EmptyArray<Topic>.Value;
            }

            var builder = new StringBuilder();
            var cmd = CreateCommand();
            {
                builder.Append(@"
    SELECT m.K_MemberID, k.UserKey, m.bSolar, m.BirthDay
        FROM CD_Member m
            LEFT OUTER JOIN KM_UserKeys k
                ON k.K_MemberID = m.K_MemberID
            INNER JOIN KM_ServerKeys s
                ON s.ServerKey = @ServerKey AND s.K_ServerID = m.K_ServerID
    WHERE m.Status = 1 AND m.BirthDay IS NOT NULL
");
                cmd.Parameters.Add(CreateParameter(cmd, "@ServerKey", DbType.Int32, ServerKey));

                DateTimeOffset? queryStartDate = null;
                // A bound with a time part is moved up to the next midnight. endDate is exclusive,
                // so a range ending at 10:00 on the 5th still includes the 5th.
                if (startDate.Value != startDate.Value.Date)
                {
                    startDate = new DateTimeOffset(startDate.Value.Date.AddDays(1), startDate.Value.Offset);
                }
                // Only the SQL bound moves two months back; the loop still starts at startDate.
                // The wider window just lets more rows reach the in-memory check, such as
                // lunisolar birthdays whose stored month and day differ from the matching solar
                // date.
                queryStartDate = startDate.Value.AddMonths(-2);

                if (endDate.Value != endDate.Value.Date)
                {
                    endDate = new DateTimeOffset(endDate.Value.Date.AddDays(1), endDate.Value.Offset);
                }

                // A window of a full year or more, meaning 365 days landing on the same month and
                // day, or 366 or more, covers every month-day, so no birthday filter is added.
                var queryYearEnd =
                    (endDate.Value - queryStartDate.Value).Days == 365 &&
                    endDate.Value.Month == queryStartDate.Value.Month &&
                    endDate.Value.Day == queryStartDate.Value.Day ||
                    (endDate.Value - queryStartDate.Value).Days >= 366;

                // If the window crosses New Year, the MMdd range wraps. For example, start
                // 2024-01-01 gives a query start of 2023-11-01, and with end 2024-02-01 the filter
                // is MMdd >= 1101 OR MMdd < 0201.
                var surroundingYear =
                    !queryYearEnd &&
                    endDate.Value.Year != queryStartDate.Value.Year;

                if (queryYearEnd == false)
                {
                    if (surroundingYear)
                    {
                        // CONVERT style 12 yields yymmdd, so the right four characters are MMdd
                        // and compare as strings against the MMdd-formatted bounds.
                        builder.Append(@"
        AND
        (
            RIGHT(CONVERT(VARCHAR, m.BirthDay, 12), 4) >= @StartDate
            OR
            RIGHT(CONVERT(VARCHAR, m.BirthDay, 12), 4) < @EndDate
        )
");
                        cmd.Parameters.Add(CreateParameter(cmd, "@StartDate", DbType.String, queryStartDate.Value.ToString("MMdd")));
                        cmd.Parameters.Add(CreateParameter(cmd, "@EndDate", DbType.String, endDate.Value.ToString("MMdd")));
                    }
                    else
                    {
                        // Within one calendar year both bounds must hold, for example 0301 <= MMdd
                        // < 0601.
                        builder.Append(@"
        AND RIGHT(CONVERT(VARCHAR, m.BirthDay, 12), 4) >= @StartDate
");
                        cmd.Parameters.Add(CreateParameter(cmd, "@StartDate", DbType.String, queryStartDate.Value.ToString("MMdd")));

                        builder.Append(@"
        AND RIGHT(CONVERT(VARCHAR, m.BirthDay, 12), 4) < @EndDate
");
                        cmd.Parameters.Add(CreateParameter(cmd, "@EndDate", DbType.String, endDate.Value.ToString("MMdd")));
                    }
                }

                cmd.CommandText = builder.ToString();
            }

            var results = new List<Topic>();
            var memberIds = new List<Guid?>();
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var memberId = reader.GetGuid(0);
                    var userKey = reader.IsDBNull(1) ? (int?)null : reader.GetInt32(1);
                    // A NULL bSolar counts as a solar birthday; only an explicit false uses the
                    // lunisolar calendar.
                    var isSolar = reader.IsDBNull(2) || reader.GetBoolean(2);
                    var birthday = reader.GetDateTime(3).Date;
                    
                    // The description includes the full birth date in the current culture's short
                    // format, with lunisolar birthdays prefixed by "(-) ". Because of this, the
                    // later merge only joins members born on the same date with the same calendar
                    // type.
                    string description = null;
                    if (isSolar)
                    {
                        description = birthday.ToString("d");
                    }
                    else
                    {
                        description = "(-) " + birthday.ToString("d");
                    }

                    // Each day in [startDate, endDate) is tested separately. A solar February 29
                    // birthday therefore only produces a topic in leap years.
                    for (var date = startDate.Value; date < endDate.Value; date = date.AddDays(1))
                    {
                        if (isSolar)
                        {
                            if (birthday.Month != date.Month)
                            {
                                continue;
                            }
                            if (birthday.Day != date.Day)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // For lunisolar birthdays, the candidate solar day is converted and
                            // its lunisolar month and day are compared with the stored ones.
                            var lunisolar = LunisolarDate.LunisolarDate.ConvertFromSolarDate(date.Date);
                            if (birthday.Month != lunisolar.Month || birthday.Day != lunisolar.Day)
                            {
                                continue;
                            }
                        }

                        var currentStartDate = date.Date;
                        var topic = new Topic(true)
                        {
                            Type = TopicType.Birthday,
                            StartDate = currentStartDate,
                            EndDate = currentStartDate.AddDays(1),
                            Description = description,
                            IsAllDay = true,
                        };
                        // memberIds gets one entry per topic, not per row, so its index lines up
                        // with results for the key callback below.
                        if (userKey.HasValue == false)
                        {
                            memberIds.Add(reader.GetGuid(0));
                        }
                        else
                        {
                            memberIds.Add(null);
                            topic.UserKeys = new[] { userKey.Value };
                        }
                        results.Add(topic);
                    }

                }
            }

            // Members that had no user key get one here, and the callback replaces the UserKeys of
            // the topic at that index.
            CreateOrGetUserKey(
                new SortedList<Guid, int>(),
                memberIds,
                (index, key) => results[index].UserKeys = new[] { key });

            // Topics for the same day and the same description become one topic listing every
            // matching user key.
            MergeDuplicatedTopics(results, (left, right) => left.StartDate == right.StartDate && left.EndDate == right.EndDate && left.Description == right.Description);

            return results;
        }

        /// <summary>
        /// Unlike the birthday reader, either bound may be missing. Each PM_Info row yields one
        /// topic dated on its stored start date, year included, with no per-day expansion.
        /// </summary>
        private IList<Topic> GetLongServiceTopic(DateTimeOffset? startDate, DateTimeOffset? endDate)
        {
            var cmd = CreateCommand();
            {
                var builder = new StringBuilder();
                builder.Append(@"
    SELECT p.K_MemberID, k.UserKey, p.StartDate
	    FROM PM_Info p
		    INNER JOIN CD_Member m
			    ON m.K_MemberID = p.K_MemberID AND m.Status = 1
		    LEFT OUTER JOIN KM_UserKeys k
			    ON k.K_MemberID = p.K_MemberID
		    INNER JOIN KM_ServerKeys s
			    ON s.ServerKey = @ServerKey AND s.K_ServerID = p.K_ServerID
    WHERE p.StartDate IS NOT NULL
");
                cmd.Parameters.Add(CreateParameter(cmd, "@ServerKey", DbType.Int32, ServerKey));
                // As in GetBirthdayTopic, bounds with a time part are rounded up to the next
                // midnight, but a missing bound stays missing.
                if (startDate.HasValue && startDate.Value != startDate.Value.Date)
                {
                    startDate = new DateTimeOffset(startDate.Value.Date.AddDays(1), startDate.Value.Offset);
                }
                if (endDate.HasValue && endDate.Value != endDate.Value.Date)
                {
                    endDate = new DateTimeOffset(endDate.Value.Date.AddDays(1), endDate.Value.Offset);
                }
                // No filter is needed when both bounds are missing or the span covers a full year,
                // using the same 365/366-day rule as the birthday query.
                var yearEnd = !startDate.HasValue && !endDate.HasValue ||
                    startDate.HasValue && endDate.HasValue && (
                    (endDate.Value - startDate.Value).Days == 365 &&
                    endDate.Value.Month == startDate.Value.Month &&
                    endDate.Value.Day == startDate.Value.Day ||
                    (endDate.Value - startDate.Value).Days >= 366);
                var surroundingYear = 
                    !yearEnd &&
                    startDate.HasValue && endDate.HasValue && 
                    endDate.Value.Year != startDate.Value.Year;
                if (yearEnd == false)
                {
                    if (surroundingYear)
                    {
                        // p.StartDate is compared as text: the right five characters of a
                        // yyyy-MM-dd string are MM-dd, matching the MM-dd-formatted parameters.
                        builder.Append(@"
        AND
        (
            RIGHT(p.StartDate, 5) >= @StartDate
            OR
            RIGHT(p.StartDate, 5) < @EndDate
        )
");
                        cmd.Parameters.Add(CreateParameter(cmd, "@StartDate", DbType.String, startDate.Value.ToString("MM-dd")));
                        cmd.Parameters.Add(CreateParameter(cmd, "@EndDate", DbType.String, endDate.Value.ToString("MM-dd")));
                    }
                    else
                    {
                        // With only one bound present, only that side of the month-day filter is
                        // added.
                        if (startDate.HasValue)
                        {
                            builder.Append(@"
        AND RIGHT(p.StartDate, 5) >= @StartDate
");
                            cmd.Parameters.Add(CreateParameter(cmd, "@StartDate", DbType.String, startDate.Value.ToString("MM-dd")));
                        }

                        if (endDate.HasValue)
                        {
                            builder.Append(@"
        AND RIGHT(p.StartDate, 5) < @EndDate
");
                            cmd.Parameters.Add(CreateParameter(cmd, "@EndDate", DbType.String, endDate.Value.ToString("MM-dd")));
                        }
                    }
                }
                cmd.CommandText = builder.ToString();
            }

            var results = new List<Topic>();
            var memberIds = new List<Guid?>();
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    DateTime date;
                    try
                    {
                        // Any row whose StartDate text does not parse exactly as yyyy-MM-dd is
                        // silently skipped.
                        date = DateTime.ParseExact(reader.GetString(2), "yyyy-MM-dd", null);
                    }
                    catch
                    {
                        continue;
                    }

                    var topic = new Topic(true)
                    {
                        Type = TopicType.LongService,
                        StartDate = date,
                        EndDate = date.AddDays(1),
                        IsAllDay = true,
                    };
                    // A NULL user key queues the member GUID, and null keeps the memberIds index
                    // aligned with results.
                    if (reader.IsDBNull(1))
                    {
                        memberIds.Add(reader.GetGuid(0));
                    }
                    else
                    {
                        memberIds.Add(null);
                        topic.UserKeys = new[] { reader.GetInt32(1) };
                    }
                    results.Add(topic);
                }
            }

            CreateOrGetUserKey(
                new SortedList<Guid, int>(),
                memberIds,
                (index, key) => results[index].UserKeys = new[] { key });

            // Long-service topics carry no description, so all topics on the same date merge into
            // one with every user key.
            MergeDuplicatedTopics(results, (left, right) => left.StartDate == right.StartDate && left.EndDate == right.EndDate);

            return results;
        }
        
        #endregion
    }
}
