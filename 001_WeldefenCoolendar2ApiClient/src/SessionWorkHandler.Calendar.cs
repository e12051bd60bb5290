/*
 * Handles the calendar work items of a session. Each DoWork overload checks its work object, runs
 * its body through DoWorkAction, sets an action state and answers through work.InvokeCallback.
 * Read works look in the cacheManager caches unless ForceRefresh is set, fall back to the core web
 * service client, and store what they fetch. Every fetched calendar is frozen and filed in
 * GetCalendarByKeyCache, which list-cache hits are passed through via ReplaceWithCache. Write
 * works call the service first, update or clear caches next, and raise StateChangedEventArgs
 * through the session only after that.
 */
namespace Weldefen.Coolendar2Api.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Collections = Weldefen.CoolendarCommonApi.Collections;
    using Common = Weldefen.CoolendarCommonApi.DataContracts;

    partial class SessionWorkHandler : WorkHandler
    {
        /// <summary>
        /// Answers how many calendars match a filter and a security filter. The count is cached
        /// under a key built from both filters, so the same filter with a different security filter
        /// is a separate entry.
        /// </summary>
        public void DoWork(Works.GetCalendarCountExWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            {
                if (work.Filter == null)
                {
                    throw new ArgumentNullException("GetCalendarCountExWork.Filter");
                }

                this.SetWorkActionState(work.IsBackground, ActionState.GetCalendarCountEx);

                // Both filters pass through CopyNNormalizeNValidateNFreeze before being used as
                // the cache key and as service arguments; only Filter is null-checked above,
                // SecurityFilter is handed to the helper as it comes.
                var filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                var securityFilter = CopyNNormalizeNValidateNFreeze(work.SecurityFilter);

                Nullable<int> calendarCount = null;
                var key = Caches.CacheKey.Create(filter, securityFilter);

                // ForceRefresh skips only the lookup, not the Add below, so a forced call still
                // refreshes the cached count for this key.
                if (!work.ForceRefresh)
                {
                    var cPair = this.cacheManager.GetCalendarCountExCache.Find(key);
                    if (cPair != null)
                    {
                        calendarCount = cPair.Value;
                    }
                }

                if (!calendarCount.HasValue)
                {
                    calendarCount = this.DoWebServiceFunc(() => this.GetCoreClientEx(work).GetCalendarCountEx(filter, securityFilter), -1);

                    this.cacheManager.GetCalendarCountExCache.Add(key, calendarCount.Value);
                }

                work.InvokeCallback(new AsyncEndedEventArgs<int>(null, calendarCount.Value));
            });
        }

        /// <summary>
        /// Returns the calendar list for a filter, security filter, range and sort; the list cache
        /// key holds filter, security filter and sort but not the range.
        /// </summary>
        public void DoWork(Works.GetCalendarExWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            {
                if (work.Filter == null)
                {
                    throw new ArgumentNullException("GetCalendarExWork.Filter");
                }

                this.SetWorkActionState(work.IsBackground, ActionState.GetCalendarEx);

                var filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                var securityFilter = CopyNNormalizeNValidateNFreeze(work.SecurityFilter);
                var range = CopyNNormalizeNValidateNFreeze(work.Range);
                var sort = CopyNNormalizeNValidateNFreeze(work.Sort);

                IList<DataContracts.Calendar> calendars = null;
                var key = Caches.CacheKey.Create(filter, securityFilter, sort);

                // A non-null range bypasses the list cache both here and at the Add below, because
                // the key has no range and a partial page stored under it would stand in for the
                // full list.
                if (!work.ForceRefresh && range == null)
                {
                    var calendarsPair = this.cacheManager.GetCalendarExCache.Find(key);
                    if (calendarsPair != null)
                    {
                        calendars = calendarsPair.Value;
                        // The cached list's keys and items go to ReplaceWithCache together with
                        // the by-key cache, and its result replaces the list; if that result is
                        // null the service call below runs as on a miss.
                        calendars = ReplaceWithCache(
                            calendars.Select<DataContracts.Calendar, int>(p => p.Key), 
                            calendars, 
                            this.cacheManager.GetCalendarByKeyCache);
                    }
                }

                if (calendars == null)
                {
                    calendars = this.DoWebServiceFunc(() => this.GetCoreClientEx(work).GetCalendarEx(filter, securityFilter, range, sort), -1);

                    if (range == null)
                    {
                        this.cacheManager.GetCalendarExCache.Add(key, calendars);
                    }

                    // Even ranged results are frozen and filed one by one in the by-key cache,
                    // where list hits and GetCalendarByKeyWork read them later.
                    foreach (var item in calendars)
                    {
                        item.Freeze();
                        this.cacheManager.GetCalendarByKeyCache.Add(item.Key, item);
                    }
                }

                work.InvokeCallback(new AsyncEndedEventArgs<IList<DataContracts.Calendar>>(null, calendars));
            });
        }

        /// <summary>
        /// Same pattern as the Ex count work without a security filter; the normalized filter
        /// itself is the cache key.
        /// </summary>
        public void DoWork(Works.GetCalendarCountWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            {
                if (work.Filter == null)
                {
                    throw new ArgumentNullException("GetCalendarCountWork.Filter");
                }

                this.SetWorkActionState(work.IsBackground, ActionState.GetCalendarCount);

                var filter = CopyNNormalizeNValidateNFreeze(work.Filter);

                Nullable<int> calendarCount = null;

                if (!work.ForceRefresh)
                {
                    var cPair = this.cacheManager.GetCalendarCountCache.Find(filter);
                    if (cPair != null)
                    {
                        calendarCount = cPair.Value;
                    }
                }

                if (!calendarCount.HasValue)
                {
                    calendarCount = this.DoWebServiceFunc(() => this.GetCoreClientEx(work).GetCalendarCount(filter), -1);

                    this.cacheManager.GetCalendarCountCache.Add(filter, calendarCount.Value);
                }

                work.InvokeCallback(new AsyncEndedEventArgs<int>(null, calendarCount.Value));
            });
        }

        /// <summary>
        /// Mirrors the Ex list work without a security filter, with filter plus sort as the key and
        /// ranged queries kept out of the list cache.
        /// </summary>
        public void DoWork(Works.GetCalendarWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            {
                if (work.Filter == null)
                {
                    throw new ArgumentNullException("GetCalendarWork.Filter");
                }

                this.SetWorkActionState(work.IsBackground, ActionState.GetCalendar);

                var filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                var range = CopyNNormalizeNValidateNFreeze(work.Range);
                var sort = CopyNNormalizeNValidateNFreeze(work.Sort);

                IList<DataContracts.Calendar> calendars = null;
                var key = Caches.CacheKey.Create(filter, sort);

                if (!work.ForceRefresh && range == null)
                {
                    var calendarsPair = this.cacheManager.GetCalendarCache.Find(key);
                    if (calendarsPair != null)
                    {
                        calendars = calendarsPair.Value;
                        calendars = ReplaceWithCache(
                            calendars.Select<DataContracts.Calendar, int>(p => p.Key),
                            calendars, 
                            this.cacheManager.GetCalendarByKeyCache);
                    }
                }

                if (calendars == null)
                {
                    calendars = this.DoWebServiceFunc(() => this.GetCoreClientEx(work).GetCalendar(filter, range, sort), -1);

                    if (range == null)
                    {
                        this.cacheManager.GetCalendarCache.Add(key, calendars);
                    }

                    foreach (var item in calendars)
                    {
                        item.Freeze();
                        this.cacheManager.GetCalendarByKeyCache.Add(item.Key, item);
                    }
                }
                
                work.InvokeCallback(new AsyncEndedEventArgs<IList<DataContracts.Calendar>>(null, calendars));
            });
        }

        /// <summary>
        /// Fetches the full list with new CalendarFilter(true) and no range or sort, kept in the
        /// single-value SyncCalendarCache rather than a keyed cache, and reports what changed since
        /// the previous fetch.
        /// </summary>
        public void DoWork(Works.GetSyncCalendarWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, delegate
            {
                this.SetWorkActionState(work.IsBackground, ActionState.GetCalendar);

                IList<DataContracts.Calendar> calendars = null;

                if (!work.ForceRefresh)
                {
                    calendars = this.cacheManager.SyncCalendarCache.Value;
                    if (calendars != null)
                    {
                        calendars = ReplaceWithCache(
                            calendars.Select<DataContracts.Calendar, int>(p => p.Key),
                            calendars, 
                            this.cacheManager.GetCalendarByKeyCache);
                    }
                }

                // Change events are raised only on this fetch path; a cache hit returns the list
                // without raising anything.
                if (calendars == null)
                {
                    calendars = this.DoWebServiceFunc(() => this.GetCoreClientEx(work).GetCalendar(new DataContracts.CalendarFilter(true), null, null), -1);

                    foreach (var item in calendars)
                    {
                        item.Freeze();
                        this.cacheManager.GetCalendarByKeyCache.Add(item.Key, item);
                    }

                    // The previous list must be read before the assignment below, or the
                    // comparison would run against the new list itself. FindDifference pairs items
                    // by Key and compares paired items with Equals.
                    var oldCalendars = this.cacheManager.SyncCalendarCache.Value;
                    this.cacheManager.SyncCalendarCache.Value = calendars;

                    // The three lambdas raise added, changed and deleted events in that order,
                    // each tag built with true, whereas the add, edit and delete works pass false.
                    FindDifference(calendars, oldCalendars, (x, y) => x.Key == y.Key, (x, y) => x.Equals(y),
                        item => this.session.Raise(new StateChangedEventArgs(StateType.Calendar, TagType.CalendarAdded, new Tags.CalendarAddedTag(item, true))),
                        item => this.session.Raise(new StateChangedEventArgs(StateType.Calendar, TagType.CalendarChanged, new Tags.CalendarChangedTag(item, true))),
                        item => this.session.Raise(new StateChangedEventArgs(StateType.Calendar, TagType.CalendarDeleted, new Tags.CalendarDeletedTag(item.Key, true))));
                }

                work.InvokeCallback(new AsyncEndedEventArgs<IList<DataContracts.Calendar>>(null, calendars));
            });
        }

        /// <summary>
        /// Returns calendars for a set of keys, serving what it can from GetCalendarByKeyCache and
        /// asking the service only for the rest.
        /// </summary>
        public void DoWork(Works.GetCalendarByKeyWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            {
                if (work.CalendarKeys == null)
                {
                    throw new ArgumentNullException("GetCalendarByKeyWork.CalendarKeys");
                }

                // An empty key set is answered with the shared empty array before any action state
                // is set or service call made.
                if (!work.CalendarKeys.Any())
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<DataContracts.Calendar>>(null, Collections.EmptyArray<DataContracts.Calendar>.Value));
                    return;
                }

                this.SetWorkActionState(work.IsBackground, ActionState.GetCalendar);

                IEnumerable<DataContracts.Calendar> calendars = Collections.EmptyArray<DataContracts.Calendar>.Value;
                int[] uncachedKeys = Collections.EmptyArray<int>.Value;

                if (!work.ForceRefresh)
                {
                    // GetFromCache splits the requested keys into calendars found in the cache and
                    // keys still to fetch.
                    GetFromCache(work.CalendarKeys, this.cacheManager.GetCalendarByKeyCache, out calendars, out uncachedKeys);
                }
                else
                {
                    // With ForceRefresh every requested key, duplicates included, is sent to the
                    // service.
                    uncachedKeys = work.CalendarKeys.ToArray();
                }

                if (uncachedKeys.Length != 0)
                {
                    var newCalendars = this.DoWebServiceFunc(() => this.GetCoreClientEx(work).GetCalendarByKey(uncachedKeys), -1);

                    foreach (var item in newCalendars)
                    {
                        item.Freeze();
                    }

                    // Each requested key is cached, not each returned calendar: a key the service
                    // did not return is stored with the null that FirstOrDefault yields.
                    foreach (var uncachedKey in uncachedKeys)
                    {
                        this.cacheManager.GetCalendarByKeyCache.Add(uncachedKey, 
                            newCalendars.FirstOrDefault(p => p.Key == uncachedKey));
                    }

                    // The result lists cached calendars first and fetched ones after, so its order
                    // need not follow CalendarKeys.
                    calendars = calendars.Concat(newCalendars);
                }

                work.InvokeCallback(new AsyncEndedEventArgs<IList<DataContracts.Calendar>>(null, calendars.ToArray()));
            });
        }

        /// <summary>
        /// Adds calendars and answers the keys the service assigned to them.
        /// </summary>
        public void DoWork(Works.AddCalendarWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            {
                if (work.Calendars == null)
                {
                    throw new ArgumentNullException("AddCalendarWork.Calendars");
                }

                if (!work.Calendars.Any())
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<int>>(null, Collections.EmptyArray<int>.Value));
                    return;
                }

                this.SetWorkActionState(work.IsBackground, ActionState.AddCalendar);

                // Works on new Calendar instances built from the inputs through the Calendar
                // constructor, left unfrozen here so Key and CreateDate can be set after the call.
                var calendars = new DataContracts.Calendar[work.Calendars.Count];
                for (int i = 0; i < calendars.Length; i++)
                {
                    calendars[i] = new DataContracts.Calendar(work.Calendars[i]);
                    calendars[i].NormalizeNValidate();
                }

                IList<int> calendarKeys = this.DoWebServiceFunc(() => this.GetCoreClientEx(work).AddCalendar(calendars), -1);

                // Returned keys are paired with calendars by index, so the service's key list is
                // taken to follow the input order. CreateDate comes from the local clock here, not
                // from the service.
                for (int i = 0; i < calendarKeys.Count; i++)
                {
                    calendars[i].Key = calendarKeys[i];
                    calendars[i].CreateDate = DateTime.Now;
                    calendars[i].Freeze();
                    this.cacheManager.GetCalendarByKeyCache.Add(calendars[i].Key, calendars[i]);
                }

                // The sync calendar and sync calendar-user-setting caches and the list-related
                // caches are cleared, since cached lists may lack the new calendars; the next sync
                // fetch then has no previous list to compare against.
                this.cacheManager.SyncCalendarCache.Value = null;
                this.cacheManager.SyncCalendarUserSettingCache.Value = null;
                this.cacheManager.ClearCalendarListRelatedCache();

                // Added events carry false in their tag and are raised only after the caches are
                // updated.
                foreach (var item in calendars)
                {
                    this.session.Raise(new StateChangedEventArgs(StateType.Calendar, TagType.CalendarAdded, new Tags.CalendarAddedTag(item, false)));
                }

                work.InvokeCallback(new AsyncEndedEventArgs<IList<int>>(null, calendarKeys));
            });
        }

        /// <summary>
        /// Edits calendars and answers the keys the service reports as edited.
        /// </summary>
        public void DoWork(Works.EditCalendarWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            {
                if (work.Calendars == null)
                {
                    throw new ArgumentNullException("EditCalendarWork.Calendars");
                }

                if (!work.Calendars.Any())
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<int>>(null, Collections.EmptyArray<int>.Value));
                    return;
                }

                this.SetWorkActionState(work.IsBackground, ActionState.EditCalendar);

                var calendars = new DataContracts.Calendar[work.Calendars.Count];
                for (int i = 0; i < calendars.Length; i++)
                {
                    // Calendars are frozen before the call, and nothing returned by the service is
                    // written into them afterwards.
                    calendars[i] = CopyNNormalizeNValidateNFreeze(work.Calendars[i]);
                }

                IList<int> calendarKeys = this.DoWebServiceFunc(() => this.GetCoreClientEx(work).EditCalendar(calendars), -1);

                this.cacheManager.ClearCalendarListRelatedCache();

                List<DataContracts.Calendar> changedCalendars = new List<DataContracts.Calendar>();

                // Each returned key is matched to a sent calendar by Key; a key with no match is
                // cached as null and raises no CalendarChanged event.
                foreach (var key in calendarKeys)
                {
                    var item = calendars.FirstOrDefault(p => p.Key == key);
                    this.cacheManager.GetCalendarByKeyCache.Add(key, item);
                    if (item != null)
                    {
                        changedCalendars.Add(item);
                    }
                }

                foreach (var item in changedCalendars)
                {
                    this.session.Raise(new StateChangedEventArgs(StateType.Calendar, TagType.CalendarChanged, new Tags.CalendarChangedTag(item, false)));
                }

                work.InvokeCallback(new AsyncEndedEventArgs<IList<int>>(null, calendarKeys));
            });
        }

        /// <summary>
        /// Deletes calendars by key and answers the deleted count from the service; an empty key
        /// set answers 0 without a service call.
        /// </summary>
        public void DoWork(Works.DeleteCalendarWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, delegate
            {
                if (work.CalendarKeys == null)
                {
                    throw new ArgumentNullException("DeleteCalendarWork.CalendarKeys");
                }

                if (!work.CalendarKeys.Any())
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<int>(null, 0));
                    return;
                }

                this.SetWorkActionState(work.IsBackground, ActionState.DeleteCalendar);

                var deletedCount = this.DoWebServiceFunc(() => this.GetCoreClientEx(work).DeleteCalendar(work.CalendarKeys.ToArray()), -1);

                // Besides the list-related caches, the file link sync cache and the file link
                // expiry cache are cleared as well.
                this.cacheManager.ClearCalendarListRelatedCache();
                this.cacheManager.SyncFileLinkCache.Value = null;
                this.cacheManager.ClearFileLinkExpiryCache();

                // Every requested key is cached as null whether or not the service counted it as
                // deleted, and each one raises its own CalendarDeleted event, so a duplicate key
                // raises the event twice.
                foreach (var key in work.CalendarKeys)
                {
                    this.cacheManager.GetCalendarByKeyCache.Add(key, null);
                }

                foreach (var key in work.CalendarKeys)
                {
                    this.session.Raise(new StateChangedEventArgs(StateType.Calendar, TagType.CalendarDeleted, new Tags.CalendarDeletedTag(key, false)));
                }

                work.InvokeCallback(new AsyncEndedEventArgs<int>(null, deletedCount));
            });
        }
    }
}
