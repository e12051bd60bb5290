/*
 * Implements the service operations as thin wrappers that run each request through Run. Run
 * creates a fresh DbManager and does all the work inside one TransactionScope, which is completed
 * only when the delegate returns normally. Reads come in two styles. The plain methods build a
 * security filter from the caller's related groups, readable calendars and user key, and pass it
 * to the handler. The Ex methods take the filter from the caller and pass the results through
 * Authorizer. Writes normalize and validate the contracts, let Authorizer check them, then hand
 * them to DbManager. Per-user settings and configs are stored by trying an edit first and adding a
 * row when it reports no change.
 */
namespace Weldefen.Coolendar2Api.WcfServices {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.ServiceModel;
    using System.ServiceModel.Activation;
    using System.Transactions;
    using Weldefen.Coolendar2Api.Data;
    using Weldefen.Coolendar2Api.DataContracts;
    using Weldefen.Coolendar2Api.Properties;
    using Weldefen.CoolendarCommonApi.Collections;
    using Weldefen.CoolendarCommonApi.DataContracts;
    using FileInfo = Weldefen.Coolendar2Api.DataContracts.FileInfo;
    using Task = Weldefen.Coolendar2Api.DataContracts.Task;

    /// <summary>
    /// The Core service. One instance per call like FileStorage; every operation but the metadata
    /// needs a signed-in caller, and reads and writes pass Authorizer's rules.
    /// </summary>
    [ServiceBehavior(Namespace = "http://weldefen.com/WCF/Coolendar2", InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Single)]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class Core : ServiceBase, ICore {

        /// <summary>
        /// サインインを確認してデータベースマネージャで実行
        /// </summary>
        private T Run<T>(Func<DbManager, T> func) {
            return RunInContext(delegate() {
                // The sign-in check runs before the DbManager is created, so an unauthenticated
                // call fails without building any handler.
                ValidateIsAuthenticated();
                // The handlers open their connections inside the scope, so the calendar database
                // (enlist=true) commits an operation's writes together or not at all.
                using (DbManager dbMgr = CreateDbManager())
                using (var scope = new TransactionScope()) {
                    // func must return fully built results, as the callers do with ToArray,
                    // because the manager and its connections are disposed as soon as this block
                    // ends.
                    var result = func(dbMgr);
                    // Reached only when func returned without throwing. If, say, the second of
                    // three inserts throws, the scope is disposed uncompleted and the first insert
                    // is rolled back too.
                    scope.Complete();
                    return result;
                }
            });
        }

        private void Run(Action<DbManager> action) {
            // Wraps a void action so it gets the same sign-in check, manager and transaction as
            // the value-returning overload.
            Run<object>(delegate(DbManager dbMgr) {
                action(dbMgr);
                return null;
            });
        }

        private int UserKey { get { return Context.UserKey; } }
        private bool IsAdmin { get { return Context.IsAdmin; } }

        /// <summary>
        /// Items are normalized in place and the same list is returned, so the call can be nested
        /// directly in an Authorizer call.
        /// </summary>
        private static IList<T> NormalizeNValidate<T>(IList<T> items) where T : DataContractBase {
            foreach (T item in items) {
                item.NormalizeNValidate();
            }
            return items;
        }

        #region SecurityFilter
        /// <summary>
        /// A security filter ORs its key sets; an empty set is left out (null), as the handlers can
        /// not write an empty IN (...).
        /// </summary>
        private static IList<int> NullIfEmpty(IList<int> keys) {
            return keys.Any() ? keys : null;
        }

        private IList<int> GetRelatedGroupKeys(DbManager dbMgr) {
            // Uses the caller's groups plus all their ancestors. A user in no group gives null, so
            // that part of the filter is dropped.
            return NullIfEmpty(dbMgr.GetRelatedGroup(UserKey).Select(p => p.Key).ToArray());
        }

        /// <summary>
        /// 読める予定表のキー
        /// </summary>
        private IList<int> GetReadableCalendarKeys(DbManager dbMgr, CalendarSecurityFilter securityFilter) {
            // Goes through GetCalendarEx with an empty CalendarFilter and no range or sort. The
            // keys are therefore the calendars that pass both the database filter and Authorizer's
            // Read check.
            return NullIfEmpty(GetCalendarEx(dbMgr, new CalendarFilter(), securityFilter, null, null).Select(p => p.Key).ToArray());
        }

        private CalendarSecurityFilter CreateCalendarSecurityFilter(DbManager dbMgr) {
            // Returns null for administrators; everyone else is limited to their related groups
            // and their own key.
            return IsAdmin ? null : new CalendarSecurityFilter { GroupKeys = GetRelatedGroupKeys(dbMgr), UserKey = UserKey };
        }

        private ScheduleSecurityFilter CreateScheduleSecurityFilter(DbManager dbMgr) {
            var filter = CreateCalendarSecurityFilter(dbMgr);
            // Built on the calendar filter. An administrator's null passes straight through;
            // others also get the keys of calendars they can read, which costs an extra calendar
            // query.
            return filter == null ? null : new ScheduleSecurityFilter { CalendarKeys = GetReadableCalendarKeys(dbMgr, filter), GroupKeys = filter.GroupKeys, UserKey = UserKey };
        }

        private TaskSecurityFilter CreateTaskSecurityFilter() {
            // Tasks are limited to the caller's own user key, so no database lookup is needed to
            // build this filter.
            return IsAdmin ? null : new TaskSecurityFilter { UserKeys = new[] { UserKey } };
        }

        private FolderSecurityFilter CreateFolderSecurityFilter(DbManager dbMgr) {
            return IsAdmin ? null : new FolderSecurityFilter { GroupKeys = GetRelatedGroupKeys(dbMgr), UserKey = UserKey };
        }

        private FileInfoSecurityFilter CreateFileInfoSecurityFilter(DbManager dbMgr) {
            var filter = CreateCalendarSecurityFilter(dbMgr);
            // Same shape as the schedule filter: readable calendars, related groups and the
            // caller's key.
            return filter == null ? null : new FileInfoSecurityFilter { CalendarKeys = GetReadableCalendarKeys(dbMgr, filter), GroupKeys = filter.GroupKeys, UserKey = UserKey };
        }
        #endregion

        #region Metadata
        public CoreMetadata GetMetadata() {
            // Does not go through Run, so there is no sign-in check and no transaction. The
            // manager is disposed right after the version is read.
            return RunInContext(delegate() {
                NameValue version;
                using (DbManager dbMgr = CreateDbManager()) {
                    version = dbMgr.Coolendar.GetMetadata(new[] { @"Version" }).FirstOrDefault();
                }
                // The stored "Version" metadata wins; when that row is missing, the running
                // assembly's version number is reported.
                return new CoreMetadata {
                    Version = version != null ? version.Value : Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                    ServerName = ExecutionContext.ServerName,
                    ServerDescription = ExecutionContext.ServerDescription,
                    IsTopicSupported = ExecutionContext.IsTopicSupported,
                    IsBirthdayTopicSupported = ExecutionContext.IsBirthdayTopicSupported,
                    IsLongServiceTopicSupported = ExecutionContext.IsLongServiceTopicSupported,
                    IsLeaveTopicSupported = ExecutionContext.IsLeaveTopicSupported,
                    IsBusinessTripTopicSupported = ExecutionContext.IsBusinessTripTopicSupported,
                    IsResourceTopicSupported = ExecutionContext.IsResourceTopicSupported,
                    IsCustomTopicSupported = ExecutionContext.IsCustomTopicSupported,
                    MaxReceivedFileSize = ExecutionContext.MaxReceivedFileSize,
                    MaxItemAttachedFileCount = ExecutionContext.MaxItemAttachedFileCount,
                    IsFileReceiveSupported = ExecutionContext.IsFileReceiveSupported,
                    IsCalendarAttachedFileSupported = ExecutionContext.IsCalendarAttachedFileSupported,
                    IsScheduleAttachedFileSupported = ExecutionContext.IsScheduleAttachedFileSupported,
                    IsTaskAttachedFileSupported = ExecutionContext.IsTaskAttachedFileSupported,
                    IsFolderSupported = ExecutionContext.IsFolderSupported,
                };
            });
        }
        #endregion

        #region Group, Rank, User
        public int GetGroupCount(GroupFilter filter) {
            return Run(dbMgr => dbMgr.Community.GetGroupCount(filter));
        }

        public IList<Group> GetGroup(GroupFilter filter, Range range = null, Sort<GroupSortTarget> sort = null) {
            return Run(dbMgr => dbMgr.Community.GetGroup(filter, range, sort));
        }

        public IList<Group> GetGroupByKey(IList<int> groupKeys) {
            // An empty key list returns an empty result without querying.
            return Run(dbMgr => DbManager.GetByKeys(groupKeys, dbMgr.Community.GetGroup));
        }

        /// <summary>
        /// 親をたどったパス（ルートから順、見つからないキーは空）
        /// </summary>
        private static IList<T> GetPath<T>(int key, Func<IList<int>, IList<T>> getItems, Func<T, int> getKey, Func<T, int?> getParentKey) {
            var path = new List<T>();
            int? nextKey = key;
            // The walk also stops when a key is already in the path. Example: group 4 whose parent
            // is 9, and 9 whose parent is 4, gives [9, 4] instead of looping.
            while (nextKey != null && !path.Any(p => getKey(p) == nextKey.Value)) {
                // One query per level, so a path of depth n costs n queries.
                T item = getItems(new[] { nextKey.Value }).FirstOrDefault();
                if (item == null) {
                    break;
                }
                // Inserting at the front turns the child-to-parent walk into root-first order.
                // Example: key 7 with parent 3, and 3 with no parent, gives [3, 7].
                path.Insert(0, item);
                nextKey = getParentKey(item);
            }
            return path;
        }

        public IList<GroupPath> GetGroupPath(IList<int> groupKeys) {
            // One entry per requested key, in request order; a key requested twice is walked and
            // returned twice.
            return Run(dbMgr => groupKeys.Select(key => new GroupPath {
                GroupKey = key,
                Groups = GetPath(key, dbMgr.Community.GetGroup, p => p.Key, p => p.ParentKey),
            }).ToArray());
        }

        public int GetRankCount(RankFilter filter) {
            return Run(dbMgr => dbMgr.Community.GetRankCount(filter));
        }

        public IList<Rank> GetRank(RankFilter filter, Range range = null, Sort<RankSortTarget> sort = null) {
            return Run(dbMgr => dbMgr.Community.GetRank(filter, range, sort));
        }

        public IList<Rank> GetRankByKey(IList<int> rankKeys) {
            return Run(dbMgr => DbManager.GetByKeys(rankKeys, dbMgr.Community.GetRank));
        }

        public IList<RankPath> GetRankPath(IList<int> rankKeys) {
            return Run(dbMgr => rankKeys.Select(key => new RankPath {
                RankKey = key,
                Ranks = GetPath(key, dbMgr.Community.GetRank, p => p.Key, p => p.ParentKey),
            }).ToArray());
        }

        public int GetUserCount(UserFilter filter) {
            return Run(dbMgr => dbMgr.Community.GetUserCount(filter));
        }

        public IList<User> GetUser(UserFilter filter, Range range = null, Sort<UserSortTarget> sort = null) {
            return Run(dbMgr => dbMgr.Community.GetUser(filter, range, sort));
        }

        public IList<User> GetUserByKey(IList<int> userKeys) {
            return Run(dbMgr => DbManager.GetByKeys(userKeys, dbMgr.Community.GetUser));
        }

        public IList<UserStanding> GetUserStanding(IList<int> userKeys) {
            // Rows are grouped by user. A user with no standing rows does not appear in the result
            // at all.
            return Run(dbMgr => DbManager.GetByKeys(userKeys, dbMgr.Community.GetUserStanding).GroupBy(p => p.UserKey).Select(p => new UserStanding {
                UserKey = p.Key,
                Standings = p.Select(q => new Standing { GroupKey = q.GroupKey, RankKey = q.RankKey, Priority = q.Priority }).ToArray(),
            }).ToArray());
        }
        #endregion

        #region RealTopic
        public IList<RealTopic> GetRealTopic(RealTopicFilter filter) {
            return Run<IList<RealTopic>>(delegate(DbManager dbMgr) {
                // When topics are switched off the result is empty and no query is made.
                if (!ExecutionContext.IsTopicSupported) {
                    return EmptyArray<RealTopic>.Value;
                }
                // 対応しているトピックだけ
                TopicTypes supportedTypes =
                    (ExecutionContext.IsBirthdayTopicSupported ? TopicTypes.Birthday : 0) |
                    (ExecutionContext.IsLongServiceTopicSupported ? TopicTypes.LongService : 0) |
                    (ExecutionContext.IsLeaveTopicSupported ? TopicTypes.Leave : 0) |
                    (ExecutionContext.IsBusinessTripTopicSupported ? TopicTypes.BusinessTrip : 0) |
                    (ExecutionContext.IsResourceTopicSupported ? TopicTypes.Resource : 0) |
                    (ExecutionContext.IsCustomTopicSupported ? TopicTypes.Custom : 0);
                // Requested types are cut down to the supported ones, and a null request means all
                // supported ones. Example: the request asks for Birthday and Leave, but only
                // Birthday is supported, so the query uses Birthday. The caller's filter object is
                // changed in place.
                filter.Types = (filter.Types ?? supportedTypes) & supportedTypes;
                var realTopics = new List<RealTopic>();
                foreach (Topic topic in dbMgr.Community.GetRealTopic(filter)) {
                    // DateTimeOffset.LocalDateTime converts the window bounds to the server's
                    // local time before the repeats are expanded.
                    var periods = topic.ExpandRepeat(filter.StartDate.LocalDateTime, filter.EndDate.LocalDateTime);
                    // Topics with no occurrence inside the window are left out.
                    if (periods.Any()) {
                        var realTopic = new RealTopic();
                        realTopic.Import(topic);
                        realTopic.ExpandedPeriods = periods.Select(p => new PeriodOffset { StartDate = p.StartDate, EndDate = p.EndDate }).ToArray();
                        realTopics.Add(realTopic);
                    }
                }
                return realTopics;
            });
        }
        #endregion

        #region Calendar
        public int GetCalendarCountEx(CalendarFilter filter, CalendarSecurityFilter securityFilter = null) {
            // Administrators are counted by the database. For others, every match is loaded and
            // only those passing Authorizer's Read check are counted.
            return Run(dbMgr => IsAdmin ? dbMgr.Coolendar.GetCalendarCount(filter, securityFilter) : GetCalendarEx(dbMgr, filter, securityFilter, null, null).Count);
        }

        public IList<Calendar> GetCalendarEx(CalendarFilter filter, CalendarSecurityFilter securityFilter = null, Range range = null, Sort<CalendarSortTarget> sort = null) {
            return Run(dbMgr => GetCalendarEx(dbMgr, filter, securityFilter, range, sort));
        }

        private IList<Calendar> GetCalendarEx(DbManager dbMgr, CalendarFilter filter, CalendarSecurityFilter securityFilter, Range range, Sort<CalendarSortTarget> sort) {
            // Range and sort are applied by the database before Authorizer removes rows, so a page
            // can come back with fewer items than the range asked for.
            return Authorizer.GetViewableCalendar(dbMgr, UserKey, IsAdmin, dbMgr.GetCalendar(filter, securityFilter, range, sort), CalendarAuthority.Read);
        }

        public int GetCalendarCount(CalendarFilter filter) {
            // Restricted only by the server-built security filter; no Authorizer pass follows.
            return Run(dbMgr => dbMgr.Coolendar.GetCalendarCount(filter, CreateCalendarSecurityFilter(dbMgr)));
        }

        public IList<Calendar> GetCalendar(CalendarFilter filter, Range range = null, Sort<CalendarSortTarget> sort = null) {
            return Run(dbMgr => dbMgr.GetCalendar(filter, CreateCalendarSecurityFilter(dbMgr), range, sort));
        }

        public IList<Calendar> GetCalendarByKey(IList<int> calendarKeys) {
            // Keys the caller cannot read, or that do not exist, are dropped from the result
            // without an error.
            return Run(dbMgr => Authorizer.GetViewableCalendar(dbMgr, UserKey, IsAdmin, dbMgr.GetCalendar(calendarKeys), CalendarAuthority.Read));
        }

        public IList<int> AddCalendar(IList<Calendar> calendars) {
            return Run(delegate(DbManager dbMgr) {
                // Every calendar is validated before any insert, so one invalid item means none is
                // added.
                Authorizer.ValidateAddCalendar(UserKey, IsAdmin, NormalizeNValidate(calendars));
                // One timestamp is taken so all calendars in the request share the same creation
                // date.
                DateTime now = DateTime.Now;
                return calendars.Select(p => dbMgr.AddCalendar(p, now)).ToArray();
            });
        }

        public IList<int> EditCalendar(IList<Calendar> calendars) {
            return Run(delegate(DbManager dbMgr) {
                Authorizer.ValidateEditCalendar(dbMgr, UserKey, IsAdmin, NormalizeNValidate(calendars));
                // Where calls EditCalendar once per item, because ToArray runs it once. Calendars
                // whose row edit reported no change are left out of the returned keys.
                return calendars.Where(dbMgr.EditCalendar).Select(p => p.Key).ToArray();
            });
        }

        public int DeleteCalendar(IList<int> calendarKeys) {
            return Run(delegate(DbManager dbMgr) {
                // The stored calendars are reloaded so the delete check runs on database data, not
                // on client input. Keys not found are dropped, and the return value counts only
                // deleted rows.
                var calendars = dbMgr.GetCalendar(calendarKeys);
                Authorizer.ValidateDeleteCalendar(UserKey, IsAdmin, calendars);
                return dbMgr.DeleteCalendar(calendars.Select(p => p.Key).ToArray());
            });
        }

        /// <summary>
        /// 要求したキーすべてを返す（設定が無いキーは既定値）。ハンドラーはキーと利用者を添字で組にする。
        /// </summary>
        public IList<CalendarUserSetting> GetCalendarUserSetting(IList<int> calendarKeys) {
            return Run(delegate(DbManager dbMgr) {
                // The handler takes parallel arrays: keys [4, 9] are sent with user keys [u, u],
                // where u is the caller.
                var settings = dbMgr.Coolendar.GetCalendarUserSetting(calendarKeys, calendarKeys.Select(p => UserKey).ToArray()).ToDictionary(p => p.CalendarKey);
                return calendarKeys.Select(key => {
                    RawCalendarUserSetting setting;
                    // A calendar with no stored setting gets a default one built with true and the
                    // requested key, so the result has one entry per requested key.
                    return settings.TryGetValue(key, out setting) ? new CalendarUserSetting(setting) : new CalendarUserSetting(true) { CalendarKey = key };
                }).ToArray();
            });
        }

        public void SetCalendarUserSetting(IList<CalendarUserSetting> calendarUserSettings) {
            Run(delegate(DbManager dbMgr) {
                NormalizeNValidate(calendarUserSettings);
                // Keys are de-duplicated so two settings for the same calendar load it once.
                IList<int> keys = calendarUserSettings.Select(p => p.CalendarKey).Distinct().ToArray();
                var calendars = dbMgr.GetCalendar(keys);
                // A shorter result means some calendar does not exist, and the fault is raised
                // before anything is written.
                if (calendars.Count != keys.Count) {
                    throw new FaultException(Resources.Authorizer_S_UnreadableOrUnwritableCalendarFound);
                }
                Authorizer.ValidateViewCalendar(dbMgr, UserKey, IsAdmin, calendars, CalendarAuthority.Read);
                foreach (CalendarUserSetting setting in calendarUserSettings) {
                    // Edits the caller's setting for the calendar and adds a row only when the
                    // edit reports no change.
                    if (!dbMgr.Coolendar.EditCalendarUserSetting(setting.CalendarKey, UserKey, setting.IsImportant, setting.Color, setting.IsInUse)) {
                        dbMgr.Coolendar.AddCalendarUserSetting(setting.CalendarKey, UserKey, setting.IsImportant, setting.Color, setting.IsInUse);
                    }
                }
            });
        }
        #endregion

        #region Schedule
        public int GetScheduleCountEx(ScheduleFilter filter, ScheduleSecurityFilter securityFilter = null) {
            // As with calendars, administrators are counted by the database and others by the rows
            // that Authorizer keeps.
            return Run(dbMgr => IsAdmin ? dbMgr.Coolendar.GetScheduleCount(filter, securityFilter) : GetScheduleEx(dbMgr, filter, securityFilter, null, null).Count);
        }

        public IList<Schedule> GetScheduleEx(ScheduleFilter filter, ScheduleSecurityFilter securityFilter = null, Range range = null, Sort<ScheduleSortTarget> sort = null) {
            return Run(dbMgr => GetScheduleEx(dbMgr, filter, securityFilter, range, sort));
        }

        private IList<Schedule> GetScheduleEx(DbManager dbMgr, ScheduleFilter filter, ScheduleSecurityFilter securityFilter, Range range, Sort<ScheduleSortTarget> sort) {
            // Database range and sort come first and Authorizer filters afterwards, so pages can
            // be short.
            return Authorizer.GetViewableSchedule(dbMgr, UserKey, IsAdmin, dbMgr.GetSchedule(filter, securityFilter, range, sort));
        }

        public int GetScheduleCount(ScheduleFilter filter) {
            // Building this filter for a non-administrator first loads the readable calendars.
            return Run(dbMgr => dbMgr.Coolendar.GetScheduleCount(filter, CreateScheduleSecurityFilter(dbMgr)));
        }

        public IList<Schedule> GetSchedule(ScheduleFilter filter, Range range = null, Sort<ScheduleSortTarget> sort = null) {
            return Run(dbMgr => dbMgr.GetSchedule(filter, CreateScheduleSecurityFilter(dbMgr), range, sort));
        }

        public IList<Schedule> GetScheduleByKey(IList<int> scheduleKeys) {
            // Unreadable or missing keys are dropped silently.
            return Run(dbMgr => Authorizer.GetViewableSchedule(dbMgr, UserKey, IsAdmin, dbMgr.GetSchedule(scheduleKeys)));
        }

        public IList<int> AddSchedule(IList<Schedule> schedules) {
            return Run(delegate(DbManager dbMgr) {
                // All schedules are validated before any insert, and one timestamp is shared by
                // the new rows.
                Authorizer.ValidateAddSchedule(dbMgr, UserKey, IsAdmin, NormalizeNValidate(schedules));
                DateTime now = DateTime.Now;
                return schedules.Select(p => dbMgr.AddSchedule(p, now)).ToArray();
            });
        }

        public IList<int> EditSchedule(IList<Schedule> schedules) {
            return Run(delegate(DbManager dbMgr) {
                Authorizer.ValidateEditSchedule(dbMgr, UserKey, IsAdmin, NormalizeNValidate(schedules));
                // Only keys whose row edit succeeded are returned. Their child rows are rebuilt by
                // DbManager.EditSchedule.
                return schedules.Where(dbMgr.EditSchedule).Select(p => p.Key).ToArray();
            });
        }

        public IList<ScheduleUserSetting> GetScheduleUserSetting(IList<int> scheduleKeys) {
            return Run(delegate(DbManager dbMgr) {
                // Parallel key and user arrays, as for calendar settings. A missing setting
                // becomes a default with the requested key.
                var settings = dbMgr.Coolendar.GetScheduleUserSetting(scheduleKeys, scheduleKeys.Select(p => UserKey).ToArray()).ToDictionary(p => p.ScheduleKey);
                return scheduleKeys.Select(key => {
                    RawScheduleUserSetting setting;
                    return settings.TryGetValue(key, out setting) ? new ScheduleUserSetting(setting) : new ScheduleUserSetting(true) { ScheduleKey = key };
                }).ToArray();
            });
        }

        public int DeleteSchedule(IList<int> scheduleKeys) {
            return Run(delegate(DbManager dbMgr) {
                // Reloaded from the database so the delete check sees stored data. Missing keys
                // are ignored.
                var schedules = dbMgr.GetSchedule(scheduleKeys);
                Authorizer.ValidateDeleteSchedule(UserKey, IsAdmin, schedules);
                return dbMgr.DeleteSchedule(schedules.Select(p => p.Key).ToArray());
            });
        }

        public void SetScheduleUserSetting(IList<ScheduleUserSetting> scheduleUserSettings) {
            Run(delegate(DbManager dbMgr) {
                NormalizeNValidate(scheduleUserSettings);
                IList<int> keys = scheduleUserSettings.Select(p => p.ScheduleKey).Distinct().ToArray();
                var schedules = dbMgr.GetSchedule(keys);
                // A shorter result means some schedule does not exist, and the fault comes before
                // any write.
                if (schedules.Count != keys.Count) {
                    throw new FaultException(Resources.Authorizer_S_UnreadableScheduleFound);
                }
                Authorizer.ValidateViewSchedule(dbMgr, UserKey, IsAdmin, schedules);
                foreach (ScheduleUserSetting setting in scheduleUserSettings) {
                    // An upsert per setting. Unlike the calendar setting, there is no in-use flag
                    // here.
                    if (!dbMgr.Coolendar.EditScheduleUserSetting(setting.ScheduleKey, UserKey, setting.IsImportant, setting.Color)) {
                        dbMgr.Coolendar.AddScheduleUserSetting(setting.ScheduleKey, UserKey, setting.IsImportant, setting.Color);
                    }
                }
            });
        }
        #endregion

        #region RealSchedule
        public IList<RealSchedule> GetRealScheduleEx(RealScheduleFilter filter, ScheduleSecurityFilter securityFilter = null) {
            // The caller's security filter is used as given and may be null.
            return Run(dbMgr => GetRealSchedule(dbMgr, filter, securityFilter));
        }

        public IList<RealSchedule> GetRealSchedule(RealScheduleFilter filter) {
            return Run(dbMgr => GetRealSchedule(dbMgr, filter, CreateScheduleSecurityFilter(dbMgr)));
        }

        /// <summary>
        /// 期間に重なる予定と繰り返し予定を展開（例外の回は除く）
        /// </summary>
        private IList<RealSchedule> GetRealSchedule(DbManager dbMgr, RealScheduleFilter filter, ScheduleSecurityFilter securityFilter) {
            // Two queries find candidates: schedules whose own dates meet the window, and
            // schedules whose repeat rows meet it. Union removes duplicates, so a schedule found
            // by both appears once.
            var scheduleKeys = dbMgr.Coolendar.GetSchedule(new ScheduleFilter { CalendarFilter = filter.CalendarFilter, StartDate = filter.StartDate, EndDate = filter.EndDate }, securityFilter)
                .Select(p => p.Key)
                .Union(dbMgr.Coolendar.GetScheduleRepeat(new ScheduleRepeatFilter { CalendarFilter = filter.CalendarFilter, StartDate = filter.StartDate, EndDate = filter.EndDate }, securityFilter).Select(p => p.ScheduleKey))
                .ToArray();
            var realSchedules = new List<RealSchedule>();
            // Full schedules are loaded, and GetSchedule returns nothing for an empty key list.
            // Authorizer then drops the ones the caller may not see.
            foreach (Schedule schedule in Authorizer.GetViewableSchedule(dbMgr, UserKey, IsAdmin, dbMgr.GetSchedule(scheduleKeys))) {
                var periods = schedule.ExpandRepeat(filter.StartDate.LocalDateTime, filter.EndDate.LocalDateTime);
                // Schedules with no occurrence inside the window are left out of the result.
                if (periods.Any()) {
                    var realSchedule = new RealSchedule();
                    realSchedule.Import(schedule);
                    realSchedule.ExpandedPeriods = periods.Select(p => new PeriodOffset { StartDate = p.StartDate, EndDate = p.EndDate }).ToArray();
                    realSchedules.Add(realSchedule);
                }
            }
            return realSchedules;
        }
        #endregion

        #region Task
        public int GetTaskCountEx(TaskFilter filter, TaskSecurityFilter securityFilter = null) {
            // The admin path counts in the database. Others load every match and count what
            // Authorizer keeps.
            return Run(dbMgr => IsAdmin ? dbMgr.Coolendar.GetTaskCount(filter, securityFilter) : GetTaskEx(dbMgr, filter, securityFilter, null, null).Count);
        }

        public IList<Task> GetTaskEx(TaskFilter filter, TaskSecurityFilter securityFilter = null, Range range = null, Sort<TaskSortTarget> sort = null) {
            return Run(dbMgr => GetTaskEx(dbMgr, filter, securityFilter, range, sort));
        }

        private IList<Task> GetTaskEx(DbManager dbMgr, TaskFilter filter, TaskSecurityFilter securityFilter, Range range, Sort<TaskSortTarget> sort) {
            // Unlike the other Authorizer reads, this check is given no DbManager.
            return Authorizer.GetViewableTask(UserKey, IsAdmin, dbMgr.GetTask(filter, securityFilter, range, sort));
        }

        public int GetTaskCount(TaskFilter filter) {
            // The filter is built without a database lookup.
            return Run(dbMgr => dbMgr.Coolendar.GetTaskCount(filter, CreateTaskSecurityFilter()));
        }

        public IList<Task> GetTask(TaskFilter filter, Range range = null, Sort<TaskSortTarget> sort = null) {
            return Run(dbMgr => dbMgr.GetTask(filter, CreateTaskSecurityFilter(), range, sort));
        }

        public IList<Task> GetTaskByKey(IList<int> taskKeys) {
            // Keys for tasks the caller may not see are dropped silently.
            return Run(dbMgr => Authorizer.GetViewableTask(UserKey, IsAdmin, dbMgr.GetTask(taskKeys)));
        }

        public IList<int> AddTask(IList<Task> tasks) {
            return Run(delegate(DbManager dbMgr) {
                Authorizer.ValidateAddTask(dbMgr, UserKey, IsAdmin, NormalizeNValidate(tasks));
                DateTime now = DateTime.Now;
                // Validated as a whole before any insert, with one shared creation timestamp.
                return tasks.Select(p => dbMgr.AddTask(p, now)).ToArray();
            });
        }

        public IList<int> EditTask(IList<Task> tasks) {
            return Run(delegate(DbManager dbMgr) {
                Authorizer.ValidateEditTask(dbMgr, UserKey, IsAdmin, NormalizeNValidate(tasks));
                // Returns only the keys whose row edit succeeded.
                return tasks.Where(dbMgr.EditTask).Select(p => p.Key).ToArray();
            });
        }

        public int DeleteTask(IList<int> taskKeys) {
            return Run(delegate(DbManager dbMgr) {
                // Reloaded so the delete check runs on stored tasks. Missing keys are ignored.
                var tasks = dbMgr.GetTask(taskKeys);
                Authorizer.ValidateDeleteTask(UserKey, IsAdmin, tasks);
                return dbMgr.DeleteTask(tasks.Select(p => p.Key).ToArray());
            });
        }
        #endregion

        #region Folder
        public int GetFolderCountEx(FolderFilter filter, FolderSecurityFilter securityFilter = null) {
            // Administrators are counted by the database; others by the folders that pass
            // Authorizer's Read check.
            return Run(dbMgr => IsAdmin ? dbMgr.Coolendar.GetFolderCount(filter, securityFilter) : GetFolderEx(dbMgr, filter, securityFilter, null, null).Count);
        }

        public IList<Folder> GetFolderEx(FolderFilter filter, FolderSecurityFilter securityFilter = null, Range range = null, Sort<FolderSortTarget> sort = null) {
            return Run(dbMgr => GetFolderEx(dbMgr, filter, securityFilter, range, sort));
        }

        private IList<Folder> GetFolderEx(DbManager dbMgr, FolderFilter filter, FolderSecurityFilter securityFilter, Range range, Sort<FolderSortTarget> sort) {
            // Database range and sort are applied before Authorizer filtering, so a page may be
            // short.
            return Authorizer.GetViewableFolder(dbMgr, UserKey, IsAdmin, dbMgr.GetFolder(filter, securityFilter, range, sort), FolderAuthority.Read);
        }

        public int GetFolderCount(FolderFilter filter) {
            return Run(dbMgr => dbMgr.Coolendar.GetFolderCount(filter, CreateFolderSecurityFilter(dbMgr)));
        }

        public IList<Folder> GetFolder(FolderFilter filter, Range range = null, Sort<FolderSortTarget> sort = null) {
            // Restricted only by the server-built folder filter.
            return Run(dbMgr => dbMgr.GetFolder(filter, CreateFolderSecurityFilter(dbMgr), range, sort));
        }

        public IList<Folder> GetFolderByKey(IList<int> folderKeys) {
            return Run(dbMgr => Authorizer.GetViewableFolder(dbMgr, UserKey, IsAdmin, dbMgr.GetFolder(folderKeys), FolderAuthority.Read));
        }

        public IList<int> AddFolder(IList<Folder> folders) {
            return Run(delegate(DbManager dbMgr) {
                Authorizer.ValidateAddFolder(dbMgr, UserKey, IsAdmin, NormalizeNValidate(folders));
                DateTime now = DateTime.Now;
                // One creation timestamp is shared by all new folders.
                return folders.Select(p => dbMgr.AddFolder(p, now)).ToArray();
            });
        }

        public IList<int> EditFolder(IList<Folder> folders) {
            return Run(delegate(DbManager dbMgr) {
                Authorizer.ValidateEditFolder(dbMgr, UserKey, IsAdmin, NormalizeNValidate(folders));
                // Returns the keys whose row edit succeeded. Their shares are replaced by
                // DbManager.EditFolder.
                return folders.Where(dbMgr.EditFolder).Select(p => p.Key).ToArray();
            });
        }

        public int DeleteFolder(IList<int> folderKeys) {
            return Run(delegate(DbManager dbMgr) {
                var folders = dbMgr.GetFolder(folderKeys);
                Authorizer.ValidateDeleteFolder(UserKey, IsAdmin, folders);
                // Reloaded so the check sees stored folders. Missing keys drop out of the count.
                return dbMgr.DeleteFolder(folders.Select(p => p.Key).ToArray());
            });
        }
        #endregion

        #region FileInfo
        public int GetFileInfoCountEx(FileInfoFilter filter, FileInfoSecurityFilter securityFilter = null) {
            // Admin counts come from the database. Others get the count of records that pass
            // Authorizer.
            return Run(dbMgr => IsAdmin ? dbMgr.Coolendar.GetFileInfoCount(filter, securityFilter) : GetFileInfoEx(dbMgr, filter, securityFilter, null, null).Count);
        }

        public IList<FileInfo> GetFileInfoEx(FileInfoFilter filter, FileInfoSecurityFilter securityFilter = null, Range range = null, Sort<FileInfoSortTarget> sort = null) {
            return Run(dbMgr => GetFileInfoEx(dbMgr, filter, securityFilter, range, sort));
        }

        private IList<FileInfo> GetFileInfoEx(DbManager dbMgr, FileInfoFilter filter, FileInfoSecurityFilter securityFilter, Range range, Sort<FileInfoSortTarget> sort) {
            // File records come straight from the handler as contracts, so no DbManager conversion
            // step is needed.
            return Authorizer.GetViewableFileInfo(dbMgr, UserKey, IsAdmin, dbMgr.Coolendar.GetFileInfo(filter, securityFilter, range, sort));
        }

        public int GetFileInfoCount(FileInfoFilter filter) {
            return Run(dbMgr => dbMgr.Coolendar.GetFileInfoCount(filter, CreateFileInfoSecurityFilter(dbMgr)));
        }

        public IList<FileInfo> GetFileInfo(FileInfoFilter filter, Range range = null, Sort<FileInfoSortTarget> sort = null) {
            // Unlike the plain calendar, schedule, task and folder reads, this plain read also
            // goes through Authorizer, on top of the server-built filter.
            return Run(dbMgr => GetFileInfoEx(dbMgr, filter, CreateFileInfoSecurityFilter(dbMgr), range, sort));
        }

        public IList<FileInfo> GetFileInfoByKey(IList<int> fileInfoKeys) {
            return Run(dbMgr => Authorizer.GetViewableFileInfo(dbMgr, UserKey, IsAdmin, dbMgr.GetFileInfo(fileInfoKeys)));
        }

        public IList<int> AddFileInfo(IList<FileInfo> fileInfos) {
            return Run(delegate(DbManager dbMgr) {
                // The feature switch is checked first, so nothing is validated or written when
                // receiving files is off.
                ValidateIsFileReceiveSupported();
                Authorizer.ValidateAddFileInfo(UserKey, IsAdmin, NormalizeNValidate(fileInfos));
                // The limit is inclusive. Example: with a limit of 1000, a size of 1000 passes and
                // 1001 fails, and then the whole request is rejected.
                if (fileInfos.Any(p => p.Size > ExecutionContext.MaxReceivedFileSize)) {
                    throw new FaultException(Resources.S_FileSizeExceedsMaxFileSize);
                }
                DateTime now = DateTime.Now;
                // Each record is stored with false in the place that EditFileInfo gives to
                // IsUploaded, and all records share one timestamp.
                return fileInfos.Select(p => dbMgr.Coolendar.AddFileInfo(p.OwnerKey, p.Name, p.Size, false, now)).ToArray();
            });
        }
        #endregion

        #region FileLink
        private static IList<FileLink> GetFileLink(DbManager dbMgr, IList<FileLinkKey> fileLinkKeys) {
            // The handler matches the three arrays by index. Example: keys (Task 5, file 2) and
            // (Folder 8, file 3) send types [Task, Folder], targets [5, 8] and files [2, 3].
            return dbMgr.Coolendar.GetFileLink(fileLinkKeys.Select(p => p.Target.Type).ToArray(), fileLinkKeys.Select(p => p.Target.Key).ToArray(), fileLinkKeys.Select(p => p.FileInfoKey).ToArray());
        }

        private static IList<FileLink> GetFileLinkByTarget(DbManager dbMgr, IList<FileLinkTarget> fileLinkTargets) {
            // Two parallel arrays: type and key of each target, matched by index.
            return dbMgr.Coolendar.GetFileLink(fileLinkTargets.Select(p => p.Type).ToArray(), fileLinkTargets.Select(p => p.Key).ToArray());
        }

        public IList<FileLink> GetFileLink(IList<FileLinkKey> fileLinkKeys) {
            return Run(dbMgr => GetFileLink(dbMgr, fileLinkKeys));
        }

        public IList<FileLink> GetFileLinkByTarget(IList<FileLinkTarget> fileLinkTargets) {
            return Run(dbMgr => GetFileLinkByTarget(dbMgr, fileLinkTargets));
        }

        public IList<FileLink> GetFileLinkByFileInfoKey(IList<int> fileInfoKeys) {
            return Run(dbMgr => dbMgr.GetFileLink(fileInfoKeys));
        }

        /// <summary>
        /// ファイルリンクを追加（既にあるリンクは飛ばす）
        /// </summary>
        public void AddFileLink(IList<FileLink> fileLinks) {
            Run(delegate(DbManager dbMgr) {
                Authorizer.ValidateAddFileLink(dbMgr, UserKey, IsAdmin, NormalizeNValidate(fileLinks));
                // Loads the links that already exist for the requested keys, so re-adding them is
                // skipped instead of inserted again.
                var existingKeys = GetFileLink(dbMgr, fileLinks.Select(p => p.Key).ToArray()).Select(p => p.Key).ToList();
                DateTime now = DateTime.Now;
                foreach (FileLink fileLink in fileLinks) {
                    // Each key added is put on the list, so a key repeated in the same request is
                    // inserted only once. The check relies on FileLinkKey equality.
                    if (!existingKeys.Contains(fileLink.Key)) {
                        dbMgr.Coolendar.AddFileLink(fileLink.Key.Target.Type, fileLink.Key.Target.Key, fileLink.Key.FileInfoKey, fileLink.OwnerKey, now);
                        existingKeys.Add(fileLink.Key);
                    }
                }
            });
        }

        private int DeleteFileLink(DbManager dbMgr, IList<FileLink> fileLinks) {
            // The check runs on the links passed in. The public delete methods pass in links
            // loaded from the database, not client data.
            Authorizer.ValidateDeleteFileLink(dbMgr, UserKey, IsAdmin, fileLinks);
            return dbMgr.Coolendar.DeleteFileLink(fileLinks.Select(p => p.Key.Target.Type).ToArray(), fileLinks.Select(p => p.Key.Target.Key).ToArray(), fileLinks.Select(p => p.Key.FileInfoKey).ToArray());
        }

        public int DeleteFileLink(IList<FileLinkKey> fileLinkKeys) {
            // Looks up the stored links first, so keys with no link are ignored and the count
            // covers only real deletions.
            return Run(dbMgr => DeleteFileLink(dbMgr, GetFileLink(dbMgr, fileLinkKeys)));
        }

        public int DeleteFileLinkByTarget(IList<FileLinkTarget> fileLinkTargets) {
            return Run(dbMgr => DeleteFileLink(dbMgr, GetFileLinkByTarget(dbMgr, fileLinkTargets)));
        }

        public int DeleteFileLinkByFileInfoKey(IList<int> fileInfoKeys) {
            return Run(dbMgr => DeleteFileLink(dbMgr, dbMgr.GetFileLink(fileInfoKeys)));
        }
        #endregion

        #region ServerUserConfig
        public IList<NameValue> GetServerUserConfig() {
            // Returns every config stored for the caller.
            return Run(dbMgr => dbMgr.Coolendar.GetServerUserConfig(new[] { UserKey }).Select(p => new NameValue(p)).ToArray());
        }

        /// <summary>
        /// 指定した名前のうち値のあるものを返す（無い名前は返さない：クライアントは空の結果を既定値とする）
        /// </summary>
        public IList<NameValue> GetServerUserConfigByKey(IList<string> names) {
            return Run(delegate(DbManager dbMgr) {
                // A null name is rejected before any query runs.
                if (names.Contains(null)) {
                    throw new FaultException(Resources.S_TheNameContainsNull);
                }
                // The caller's key is repeated once per name, and the handler pairs the two arrays
                // by index.
                return dbMgr.Coolendar.GetServerUserConfig(names.Select(p => UserKey).ToArray(), names).Select(p => new NameValue(p)).ToArray();
            });
        }

        public void SetServerUserConfig(IList<NameValue> serverUserConfigs) {
            Run(delegate(DbManager dbMgr) {
                foreach (NameValue config in NormalizeNValidate(serverUserConfigs)) {
                    // Edits the caller's value for the name and adds a row only when the edit
                    // reports no change.
                    if (!dbMgr.Coolendar.EditServerUserConfig(UserKey, config.Name, config.Value)) {
                        dbMgr.Coolendar.AddServerUserConfig(UserKey, config.Name, config.Value);
                    }
                }
            });
        }

        public int DeleteServerUserConfig(IList<string> names) {
            // Pairs the caller's key with each name and returns the handler's count of removed
            // rows.
            return Run(dbMgr => dbMgr.Coolendar.DeleteServerUserConfig(names.Select(p => UserKey).ToArray(), names));
        }
        #endregion
    }
}
