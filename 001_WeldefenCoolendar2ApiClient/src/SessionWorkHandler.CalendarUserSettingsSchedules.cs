/*
 * Serves session work items that read or write calendar user settings and schedules, checking
 * local caches before calling the web service. Each DoWork checks its work argument and then runs
 * the rest inside DoWorkAction. There it records an action state, looks in a cacheManager cache
 * unless ForceRefresh is set, asks the server for whatever the cache could not supply, freezes and
 * caches the results, and hands them to the work's callback. Writes and sync reads also raise
 * CalendarUserSettingChanged tags through the session. Objects are frozen before they go into a
 * cache, so cached entries are shared in a frozen state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldefen.Coolendar2Api.Client.Caches;
using Weldefen.Coolendar2Api.Client.Tags;
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.Collections;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client
{
    internal partial class SessionWorkHandler : WorkHandler
    {
        #region Handling

        /// <summary>
        /// Returns settings for the requested calendar keys. Cached entries come first and
        /// server-fetched ones after them, so the result order can differ from the order of
        /// CalendarKeys.
        /// </summary>
        public void DoWork(GetCalendarUserSettingWork work)
        {
            // This check runs before DoWorkAction, so a null work throws directly to the caller;
            // the checks inside the lambda run within the work action.
            if (work == null) throw new ArgumentNullException("work");
            DoWorkAction(work, () =>
            {
                #region Pre-validation

                if (work.CalendarKeys == null) throw new ArgumentNullException("GetCalendarUserSettingWork.CalendarKeys");

                // An empty key list completes at once with an empty array, before the action state
                // is set and without any cache or server access.
                if (!work.CalendarKeys.Any())
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<CalendarUserSetting>>(null, EmptyArray<CalendarUserSetting>.Value));
                    return;
                }

                #endregion

                SetWorkActionState(work.IsBackground, ActionState.GetCalendarUserSetting);

                #region From cache

                // These start empty so the Concat below is valid even when ForceRefresh skips
                // GetFromCache.
                IEnumerable<CalendarUserSetting> calendarUserSettings = EmptyArray<CalendarUserSetting>.Value;
                int[] uncachedCalendarKeys = EmptyArray<int>.Value;
                // ForceRefresh treats every key as uncached, so all of them go to the server and
                // their cache entries are re-added.
                if (!work.ForceRefresh)
                    GetFromCache(work.CalendarKeys, this.cacheManager.GetCalendarUserSettingCache, out calendarUserSettings, out uncachedCalendarKeys);
                else
                    uncachedCalendarKeys = work.CalendarKeys.ToArray();

                // GetCalendarUserSetting runs its server call as soon as it is invoked; only the
                // final Concat in it is lazy.
                if (uncachedCalendarKeys.Length > 0)
                    calendarUserSettings = calendarUserSettings.Concat(this.GetCalendarUserSetting(work, uncachedCalendarKeys));

                #endregion

                // ToArray materializes the chained Concat into the IList the callback expects.
                work.InvokeCallback(new AsyncEndedEventArgs<IList<CalendarUserSetting>>(null, calendarUserSettings.ToArray()));
            });
        }

        /// <summary>
        /// Fetches settings for calendarKeys, freezes them, and adds a frozen default setting for
        /// each key the server did not return. Every requested key is then cached. Example: for
        /// keys {1,2,3}, if the server returns settings for 1 and 3, a default is built for 2 and
        /// the result order is 1, 3, 2. Both the plain and the sync read use this helper.
        /// </summary>
        IEnumerable<CalendarUserSetting> GetCalendarUserSetting(ISessionWork work, int[] calendarKeys)
        {
            // With no keys, the server is not called at all.
            if (calendarKeys.Length == 0)
                return EmptyArray<CalendarUserSetting>.Value;

            // calendarUserSettings is the server's list; the lookups below search it for each
            // requested key.
            IList<CalendarUserSetting> calendarUserSettings = DoWebServiceFunc(() => GetCoreClientEx(work).GetCalendarUserSetting(calendarKeys));

            //Freeze the returned values
            foreach (CalendarUserSetting cUs in calendarUserSettings)
                cUs.Freeze();

            //Fill the returned values with the missing values
            //Missing entries mean that the user did not define
            //his preferences for the calendar.
            //So, filling the missing entries with default creation.
            var missingValueList = new List<CalendarUserSetting>();
            // If a key appears twice in calendarKeys and the server has no entry for it, each
            // occurrence gets its own default, and the cache Add runs twice for that key.
            foreach (var calendarKey in calendarKeys)
            {
                // This is a linear search per key, so the cost grows with keys times returned
                // entries.
                var calendarUserSetting = calendarUserSettings.FirstOrDefault(p => p.CalendarKey == calendarKey);
                if (calendarUserSetting == null)
                {
                    calendarUserSetting = new CalendarUserSetting(true);
                    calendarUserSetting.CalendarKey = calendarKey;
                    // Defaults are frozen like the server entries, so every object this helper
                    // caches or returns is frozen.
                    calendarUserSetting.Freeze();
                    missingValueList.Add(calendarUserSetting);
                }

                // Defaults are cached too, so a later read of a key with no server-side entry is
                // answered from the cache.
                this.cacheManager.GetCalendarUserSettingCache.Add(calendarKey, calendarUserSetting);
            }

            // Server entries come first and defaults after them.
            return calendarUserSettings.Concat(missingValueList);
        }

        /// <summary>
        /// Reads settings for every sync calendar. It first runs GetSyncCalendarWork to get those
        /// calendars, then uses the cached list or rebuilds it from the server. On a rebuild it
        /// raises change tags for differences from the previous list.
        /// </summary>
        public void DoWork(GetSyncCalendarUserSettingWork work)
        {
            if (work == null) throw new ArgumentNullException("work");
            DoWorkAction(work, () =>
            {
                #region Pre-validation

                Exception exception = null;
                IList<Calendar> syncCalendars = null;
                // exception and syncCalendars are read right after this nested DoWork returns, so
                // the code relies on the callback having run by then.
                this.DoWork
                (
                    new GetSyncCalendarWork
                    (
                        e =>
                        {
                            if (!e.IsSuccess)
                            {
                                exception = e.Error;
                                return;
                            }
                            syncCalendars = e.Result;
                        },
                        work.IsBackground,
                        false
                    )
                );

                // An error from the nested work is rethrown here, so this work fails before any
                // settings are read.
                if(exception != null)
                    throw exception;

                #endregion

                SetWorkActionState(work.IsBackground, ActionState.GetCalendarUserSetting);

                IList<CalendarUserSetting> retCalendarUserSettings = null;

                #region From cache
                //If possible, use the cache.
                if (!work.ForceRefresh)
                {
                    // SyncCalendarUserSettingCache holds one whole list rather than per-key
                    // entries; null means nothing is stored yet.
                    retCalendarUserSettings = this.cacheManager.SyncCalendarUserSettingCache.Value;
                    if (retCalendarUserSettings != null)
                        retCalendarUserSettings = WorkHandler.ReplaceWithCache(retCalendarUserSettings.Select(p => p.CalendarKey), retCalendarUserSettings, this.cacheManager.GetCalendarUserSettingCache);
                }

                #endregion

                // This is reached on ForceRefresh or when no list is cached. syncCalendars is only
                // read on this path.
                if (retCalendarUserSettings == null)
                {
                    #region From the server
                    //If not possible, get the data from the server.

                    retCalendarUserSettings = this.GetCalendarUserSetting(work
                        , syncCalendars.Select(p => p.Key).ToArray()
                        ).ToArray();
    
                    #endregion
    
                    // The old list is captured before it is overwritten so FindDifference can
                    // compare the two; it is null the first time. Items are matched by CalendarKey
                    // and compared with Equals. Both supplied callbacks raise the same
                    // CalendarUserSettingChangedTag with true, and the last argument is null.
                    var oldCalendarUserSettings = this.cacheManager.SyncCalendarUserSettingCache.Value;
    
                    #region Put into the cache
    
                    //Putting into the cache.
                    this.cacheManager.SyncCalendarUserSettingCache.Value = retCalendarUserSettings;
    
                    #endregion
    
                    #region Find out differences and raise tags
    
                    //If there are old contents, finding out the differences and
                    //raising change tags.
                    FindDifference
                    (
                        retCalendarUserSettings,
                        oldCalendarUserSettings,
                        (x, y) => x.CalendarKey == y.CalendarKey,
                        (x, y) => x.Equals(y),
                        item => this.session.Raise(new StateChangedEventArgs(StateType.Calendar, TagType.CalendarUserSettingChanged,
                            new CalendarUserSettingChangedTag(item /*a new one*/, true))),
                        item => this.session.Raise(new StateChangedEventArgs(StateType.Calendar, TagType.CalendarUserSettingChanged,
                            new CalendarUserSettingChangedTag(item /*a new one*/, true))),
                        null
                    );
    
                    #endregion
                }

                // A cached list is returned without re-fetching sync calendars from the server,
                // but GetSyncCalendarWork has already run above.
                work.InvokeCallback(new AsyncEndedEventArgs<IList<CalendarUserSetting>>(null, retCalendarUserSettings));
            });
        }

        /// <summary>
        /// Sends the given settings to the server, then updates the per-key cache and raises one
        /// change tag per setting.
        /// </summary>
        public void DoWork(SetCalendarUserSettingWork work)
        {
            if (work == null) throw new ArgumentNullException("work");
            DoWorkAction(work, () =>
            {
                #region Pre-validation

                if (work.CalendarUserSettings == null) throw new ArgumentNullException("SetCalendarUserSettingWork.CalendarUserSettings");

                // An empty list completes with Success without a server call or tags.
                if (!work.CalendarUserSettings.Any())
                {
                    work.InvokeCallback(AsyncEndedEventArgs.Success);
                    return;
                }

                #endregion

                SetWorkActionState(work.IsBackground, ActionState.SetCalendarUserSetting);

                #region To the server

                // Each setting is copied, normalized, validated and frozen, so the caller's
                // objects are not altered and the frozen copies are what get sent and cached.
                var calendarUserSettings = new CalendarUserSetting[work.CalendarUserSettings.Count];
                for (int i = 0; i < calendarUserSettings.Length; i++)
                    calendarUserSettings[i] = CopyNNormalizeNValidateNFreeze(work.CalendarUserSettings[i]);
                DoWebServiceAction(() => GetCoreClientEx(work).SetCalendarUserSetting(calendarUserSettings));

                #endregion

                // Cache updates and tags happen only after the server call returns; if it throws,
                // these lines do not run. The cache is filled before any tag is raised, so tag
                // handlers that read the per-key cache see the new values.
                foreach (CalendarUserSetting cUs in calendarUserSettings)
                    this.cacheManager.GetCalendarUserSettingCache.Add(cUs.CalendarKey, cUs);
                // The tag here carries false, unlike the true used on the sync read path.
                foreach (CalendarUserSetting cUs in calendarUserSettings)
                    this.session.Raise(new StateChangedEventArgs(StateType.Calendar, TagType.CalendarUserSettingChanged, new CalendarUserSettingChangedTag(cUs, false)));

                work.InvokeCallback(AsyncEndedEventArgs.Success);
            });
        }

        /// <summary>
        /// Returns the schedule count for a filter plus security filter, cached under a key built
        /// from both.
        /// </summary>
        public void DoWork(GetScheduleCountExWork work)
        {
            if (work == null) throw new ArgumentNullException("work");
            DoWorkAction(work, () =>
            {
                #region Pre-validation

                // Only Filter is required; SecurityFilter is passed on without a null check here.
                if (work.Filter == null) throw new ArgumentNullException("GetScheduleCountExWork.Filter");

                #endregion

                SetWorkActionState(work.IsBackground, ActionState.GetScheduleCountEx);

                #region Copy, normalization, validation, and freeze
                //Create a deep copy whose content can be normalized,
                //validated, and freezed safely without altering the orignal one.
                var filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                var securityFilter = CopyNNormalizeNValidateNFreeze(work.SecurityFilter);
                #endregion

                // A nullable value separates a cache miss (null) from a cached count of 0, which
                // still counts as a hit.
                int? retVal = null;

                // The key is built from the normalized copies rather than the caller's originals.
                var key = CacheKey.Create(filter, securityFilter);

                #region From cache

                //If possible, use the cache.
                if (!work.ForceRefresh)
                {
                    var valuePair = this.cacheManager.GetScheduleCountExCache.Find(key);
                    if (valuePair != null)
                        retVal = valuePair.Value;
                }

                #endregion

                if (retVal == null)
                {
                    #region From the server
                    //If not possible, get the data from the server.
                    retVal = DoWebServiceFunc(() => GetCoreClientEx(work).GetScheduleCountEx(filter, securityFilter));
                    #endregion

                    #region Put into the cache

                    // A ForceRefresh result is also added, so the next non-forced call can use it.
                    this.cacheManager.GetScheduleCountExCache.Add(key, retVal.Value);

                    #endregion
                }

                work.InvokeCallback(new AsyncEndedEventArgs<int>(null, retVal.Value));
            });
        }

        /// <summary>
        /// Returns schedules for a filter, security filter, range and sort. Whole result lists are
        /// cached only when no range is given.
        /// </summary>
        public void DoWork(GetScheduleExWork work)
        {
            if (work == null) throw new ArgumentNullException("work");
            DoWorkAction(work, () =>
            {
                #region Pre-validation

                if (work.Filter == null) throw new ArgumentNullException("GetScheduleExWork.Filter");

                #endregion

                SetWorkActionState(work.IsBackground, ActionState.GetScheduleEx);

                #region Copy, normalization, validation, and freeze
                //Create a deep copy whose content can be normalized,
                //validated, and freezed safely without altering the orignal one.
                var filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                var securityFilter = CopyNNormalizeNValidateNFreeze(work.SecurityFilter);
                var range = CopyNNormalizeNValidateNFreeze(work.Range);
                var sort = CopyNNormalizeNValidateNFreeze(work.Sort);
                #endregion

                IList<Schedule> retSchedules = null;

                // The key leaves out range, which is why the list cache is consulted only when
                // range is null.
                var key = CacheKey.Create(filter, securityFilter, sort);
                #region From cache

                //If possible, use the cache.
                if (!work.ForceRefresh && range == null)
                {
                    var valuePair = this.cacheManager.GetScheduleExCache.Find(key);
                    if (valuePair != null)
                    {
                        retSchedules = valuePair.Value;

                        //Replace the returned values with cached values if possible.
                        retSchedules = WorkHandler.ReplaceWithCache(retSchedules.Select(p => p.Key), retSchedules, this.cacheManager.GetScheduleByKeyCache);
                    }
                }

                #endregion

                // The server is called on a miss, on ForceRefresh, or whenever a range is given.
                if (retSchedules == null)
                {
                    #region From the server
                    //If not possible, get the data from the server.
                    retSchedules = DoWebServiceFunc(() => GetCoreClientEx(work).GetScheduleEx(filter, securityFilter, range, sort));
                    #endregion

                    #region Put into the cache

                    // Ranged results are not stored as a list, but their schedules still go into
                    // the by-key cache below.
                    if (range == null)
                        this.cacheManager.GetScheduleExCache.Add(key, retSchedules);
                    foreach (Schedule schedule in retSchedules)
                    {
                        // Each schedule is frozen before caching, and the same frozen objects are
                        // returned to the caller.
                        schedule.Freeze();
                        this.cacheManager.GetScheduleByKeyCache.Add(schedule.Key, schedule);
                    }

                    #endregion
                }

                work.InvokeCallback(new AsyncEndedEventArgs<IList<Schedule>>(null, retSchedules));
            });
        }

        /// <summary>
        /// Returns the schedule count for a filter alone, using the normalized filter itself as the
        /// cache key.
        /// </summary>
        public void DoWork(GetScheduleCountWork work)
        {
            if (work == null) throw new ArgumentNullException("work");
            DoWorkAction(work, () =>
            {
                #region Pre-validation

                if (work.Filter == null) throw new ArgumentNullException("GetScheduleCountWork.Filter");

                #endregion

                SetWorkActionState(work.IsBackground, ActionState.GetScheduleCount);

                #region Copy, normalization, validation, and freeze
                //Create a deep copy whose content can be normalized,
                //validated, and freezed safely without altering the orignal one.
                var filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                #endregion

                // As with the Ex count, null marks a miss, so a cached 0 is used.
                int? retVal = null;

                #region From cache

                //If possible, use the cache.
                if (!work.ForceRefresh)
                {
                    var valuePair = this.cacheManager.GetScheduleCountCache.Find(filter);
                    if (valuePair != null)
                        retVal = valuePair.Value;
                }

                #endregion

                if (retVal == null)
                {
                    #region From the server
                    //If not possible, get the data from the server.
                    retVal = DoWebServiceFunc(() => GetCoreClientEx(work).GetScheduleCount(filter));
                    #endregion

                    #region Put into the cache

                    this.cacheManager.GetScheduleCountCache.Add(filter, retVal.Value);

                    #endregion
                }

                work.InvokeCallback(new AsyncEndedEventArgs<int>(null, retVal.Value));
            });
        }

        /// <summary>
        /// Same flow as the Ex schedule read without a security filter, using GetScheduleCache and
        /// a key made from filter and sort.
        /// </summary>
        public void DoWork(GetScheduleWork work)
        {
            if (work == null) throw new ArgumentNullException("work");
            DoWorkAction(work, () =>
            {
                #region Pre-validation

                if (work.Filter == null) throw new ArgumentNullException("GetScheduleWork.Filter");

                #endregion

                SetWorkActionState(work.IsBackground, ActionState.GetSchedule);

                #region Copy, normalization, validation, and freeze
                //Create a deep copy whose content can be normalized,
                //validated, and freezed safely without altering the orignal one.
                var filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                var range = CopyNNormalizeNValidateNFreeze(work.Range);
                var sort = CopyNNormalizeNValidateNFreeze(work.Sort);
                #endregion

                IList<Schedule> retSchedules = null;

                var key = CacheKey.Create(filter, sort);
                #region From cache

                //If possible, use the cache.
                if (!work.ForceRefresh && range == null)
                {
                    // Only unranged results are ever stored in GetScheduleCache, so a hit here is
                    // always a full, unranged list.
                    var valuePair = this.cacheManager.GetScheduleCache.Find(key);
                    if (valuePair != null)
                    {
                        retSchedules = valuePair.Value;

                        //Replace the returned values with cached values if possible.
                        retSchedules = WorkHandler.ReplaceWithCache(retSchedules.Select(p => p.Key), retSchedules, this.cacheManager.GetScheduleByKeyCache);
                    }
                }

                #endregion

                if (retSchedules == null)
                {
                    #region From the server
                    //If not possible, get the data from the server.
                    retSchedules = DoWebServiceFunc(() => GetCoreClientEx(work).GetSchedule(filter, range, sort));
                    #endregion

                    #region Put into the cache

                    if (range == null)
                        this.cacheManager.GetScheduleCache.Add(key, retSchedules);
                    foreach (Schedule schedule in retSchedules)
                    {
                        schedule.Freeze();
                        this.cacheManager.GetScheduleByKeyCache.Add(schedule.Key, schedule);
                    }

                    #endregion
                }

                work.InvokeCallback(new AsyncEndedEventArgs<IList<Schedule>>(null, retSchedules));
            });
        }

        /// <summary>
        /// Returns schedules for the given keys. Cached ones come first, then those fetched for the
        /// keys the cache lacked.
        /// </summary>
        public void DoWork(GetScheduleByKeyWork work)
        {
            if (work == null) throw new ArgumentNullException("work");
            DoWorkAction(work, () =>
            {
                #region Pre-validation

                if (work.ScheduleKeys == null) throw new ArgumentNullException("GetScheduleByKeyWork.ScheduleKeys");

                if (!work.ScheduleKeys.Any())
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<Schedule>>(null, EmptyArray<Schedule>.Value));
                    return;
                }

                #endregion

                SetWorkActionState(work.IsBackground, ActionState.GetSchedule);

                // These start empty so the Concat below works when ForceRefresh skips
                // GetFromCache.
                IEnumerable<Schedule> schedules = EmptyArray<Schedule>.Value;

                #region From cache

                // With ForceRefresh, every key is fetched again from the server.
                int[] uncachedScheduleKeys = EmptyArray<int>.Value;
                if (!work.ForceRefresh)
                    GetFromCache(work.ScheduleKeys, this.cacheManager.GetScheduleByKeyCache, out schedules, out uncachedScheduleKeys);
                else
                    uncachedScheduleKeys = work.ScheduleKeys.ToArray();

                //From the server
                if (uncachedScheduleKeys.Length > 0)
                {
                    //If not possible, get the data from the server.
                    var returnedSchedules = DoWebServiceFunc(() => GetCoreClientEx(work).GetScheduleByKey(uncachedScheduleKeys));

                    //Freeze the returned values.
                    foreach (var schedule in returnedSchedules)
                        schedule.Freeze();

                    //Put the newly returned schedules into the cache
                    foreach (var uncachedScheduleKey in uncachedScheduleKeys)
                        this.cacheManager.GetScheduleByKeyCache.Add(uncachedScheduleKey, returnedSchedules.FirstOrDefault(p => p.Key == uncachedScheduleKey));

                    //Merge the results
                    schedules = schedules.Concat(returnedSchedules);
                }

                #endregion

                // Keys the server did not return are still cached with the null from
                // FirstOrDefault, and the result holds only the schedules that exist. For example,
                // asking for keys 5 and 6 when the server returns only 5 yields one schedule.
                work.InvokeCallback(new AsyncEndedEventArgs<IList<Schedule>>(null, schedules.ToArray()));
            });
        }

        #endregion
    }
}
