using System;
using System.Collections.Generic;
using System.Linq;
using Weldefen.Coolendar2Api.Client.Caches;
using Weldefen.Coolendar2Api.Client.Tags;
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client
{
    internal partial class SessionWorkHandler : WorkHandler
    {
        public void DoWork(AddScheduleWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
                               {
                                   if (work.Schedules == null)
                                   {
                                       throw new ArgumentNullException("AddScheduleWork.Schedules");
                                   }

                                   if (work.Schedules.Any() == false)
                                   {
                                       // An empty request returns an empty key list and never
                                       // calls the service. No state is set and no event is
                                       // raised.
                                       work.InvokeCallback(new AsyncEndedEventArgs<IList<int>>(null, CoolendarCommonApi.Collections.EmptyArray<int>.Value));
                                       return;
                                   }

                                   SetWorkActionState(work.IsBackground, ActionState.AddSchedule);

                                   // Clone, Force Normalize,Validate and Freeze !!
                                   var schedules = new Schedule[work.Schedules.Count];
                                   for (int iSchedule = 0; iSchedule < schedules.Length; ++iSchedule)
                                   {
                                       // Each schedule is copied, so whatever the caller does to
                                       // its own objects later cannot change what is sent or
                                       // cached.
                                       schedules[iSchedule] = new Schedule(work.Schedules[iSchedule]);
                                       schedules[iSchedule].NormalizeNValidate();
                                   }

                                   // Each key in the result is written back to schedules[iResult]
                                   // by position, so the reply must list keys in the order the
                                   // schedules were sent. A reply with more entries than schedules
                                   // would index past the array.
                                   IList<int> result = DoWebServiceFunc<int[]>(() => GetCoreClientEx(work).AddSchedule(schedules), -1);

                                   for (int iResult = 0; iResult < result.Count; ++iResult)
                                   {
                                       schedules[iResult].Key = result[iResult];
                                       // The creation date is the local clock at the moment the
                                       // reply arrives, not a value from the service.
                                       schedules[iResult].CreateDate = DateTime.Now;
                                       // Freezing happens only after Key and CreateDate are set,
                                       // because a frozen schedule can no longer be changed. The
                                       // same instance is then shared by the cache and the raised
                                       // events.
                                       schedules[iResult].Freeze();
                                       this.cacheManager.GetScheduleByKeyCache.Add(schedules[iResult].Key, schedules[iResult]);
                                   }

                                   // The sync snapshot and its per-user settings are dropped
                                   // rather than patched, so the next sync read goes back to the
                                   // service and picks up the new schedules.
                                   this.cacheManager.SyncRealScheduleCache.Value = null;
                                   this.cacheManager.SyncRealScheduleUserSettingCache.Value = null;
                                   this.cacheManager.ClearScheduleListRelatedCache();

                                   foreach (Schedule schedule in schedules)
                                   {
                                       // Listeners are told only after every cache has been
                                       // updated, so a handler that reads back through this
                                       // session sees the added schedules.
                                       this.session.Raise(new StateChangedEventArgs(StateType.Schedule, TagType.ScheduleAdded, new ScheduleAddedTag(schedule)));
                                   }

                                   work.InvokeCallback(new AsyncEndedEventArgs<IList<int>>(null, result));
                               });
        }

        public void DoWork(EditScheduleWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
                               {
                                   if (work.Schedules == null)
                                   {
                                       throw new ArgumentNullException("EditScheduleWork.Schedules");
                                   }

                                   if (work.Schedules.Any() == false)
                                   {
                                       // An empty request returns an empty key list without
                                       // calling the service.
                                       work.InvokeCallback(new AsyncEndedEventArgs<IList<int>>(null, CoolendarCommonApi.Collections.EmptyArray<int>.Value));
                                       return;
                                   }

                                   SetWorkActionState(work.IsBackground, ActionState.EditSchedule);

                                   // Clone, Force Normalize,Validate and Freeze !!
                                   var schedules = new Schedule[work.Schedules.Count];
                                   for (int iSchedule = 0; iSchedule < schedules.Length; ++iSchedule)
                                   {
                                       schedules[iSchedule] = CopyNNormalizeNValidateNFreeze<Schedule>(work.Schedules[iSchedule]);
                                   }

                                   // The result holds the keys the service reports as edited. Keys
                                   // are matched against the local copies, not by position.
                                   IList<int> result = DoWebServiceFunc<int[]>(() => GetCoreClientEx(work).EditSchedule(schedules), -1);

                                   this.cacheManager.ClearScheduleListRelatedCache();

                                   var changedSchedules = new List<Schedule>();
                                   foreach (int key in result)
                                   {
                                       // If the service returns a key that none of the sent
                                       // schedules carry, editedSchedule is null, and null is
                                       // stored in the by-key cache for that key.
                                       var editedSchedule = schedules.FirstOrDefault(p => p.Key == key);
                                       this.cacheManager.GetScheduleByKeyCache.Add(key, editedSchedule);
                                       if (editedSchedule != null)
                                       {
                                           // Only schedules matched to a returned key raise
                                           // ScheduleChanged. A schedule the service did not
                                           // report stays silent.
                                           changedSchedules.Add(editedSchedule);
                                       }
                                   }

                                   foreach (Schedule schedule in changedSchedules)
                                   {
                                       this.session.Raise(new StateChangedEventArgs(StateType.Schedule, TagType.ScheduleChanged, new ScheduleChangedTag(schedule)));
                                   }

                                   work.InvokeCallback(new AsyncEndedEventArgs<IList<int>>(null, result));
                               });
        }

        public void DoWork(DeleteScheduleWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, ()
                               =>
                               {
                                   if (work.ScheduleKeys == null)
                                   {
                                       throw new ArgumentNullException("DeleteScheduleWork.ScheduleKeys");
                                   }

                                   if (work.ScheduleKeys.Any() == false)
                                   {
                                       // An empty key list reports zero deleted and never contacts
                                       // the service.
                                       work.InvokeCallback(new AsyncEndedEventArgs<int>(null, 0));
                                       return;
                                   }

                                   SetWorkActionState(work.IsBackground, ActionState.DeleteSchedule);

                                   // The keys are copied into an array before the call, so the
                                   // request is built from a fixed snapshot of the caller's
                                   // collection.
                                   int result = DoWebServiceFunc<int>(() => GetCoreClientEx(work).DeleteSchedule(work.ScheduleKeys.ToArray()), -1);

                                   this.cacheManager.ClearScheduleListRelatedCache();

                                   // SyncFileLink 캐시도 비워야함. 12-Aug-11
                                   this.cacheManager.SyncFileLinkCache.Value = null;
                                   this.cacheManager.ClearFileLinkExpiryCache(); // ClearFileLinkExpiryCache 도 비워야함. 12-Aug-11

                                   foreach (int scheduleKey in work.ScheduleKeys)
                                   {
                                       // A null entry per deleted key records the schedule as
                                       // gone, instead of leaving an old copy in the by-key cache.
                                       this.cacheManager.GetScheduleByKeyCache.Add(scheduleKey, null);
                                   }

                                   foreach (int scheduleKey in work.ScheduleKeys)
                                   {
                                       this.session.Raise(new StateChangedEventArgs(StateType.Schedule, TagType.ScheduleDeleted, new ScheduleDeletedTag(scheduleKey)));
                                   }

                                   work.InvokeCallback(new AsyncEndedEventArgs<int>(null, result));
                               });
        }

        /// <summary>
        /// Returns one setting for every requested key, including keys the service has no setting
        /// for. Every returned setting is frozen and cached by schedule key.
        /// </summary>
        private IEnumerable<ScheduleUserSetting> GetScheduleUserSetting(ISessionWork work, int[] scheduleKeys)
        {
            // An empty key array returns at once and makes no service call.
            if (scheduleKeys.Length == 0)
            {
                return CoolendarCommonApi.Collections.EmptyArray<ScheduleUserSetting>.Value;
            }

            IList<ScheduleUserSetting> serviceFound = DoWebServiceFunc<ScheduleUserSetting[]>(() => GetCoreClientEx(work).GetScheduleUserSetting(scheduleKeys), -1);

            foreach (ScheduleUserSetting foundSetting in serviceFound)
            {
                foundSetting.Freeze();
            }

            // Non-existent ScheduleUserSetting are necessary also
            var missingValueList = new List<ScheduleUserSetting>();
            foreach (int scheduleKey in scheduleKeys)
            {
                int scheduleKey1 = scheduleKey;
                // A linear search per key makes this O(keys × found). With 200 keys it is about
                // 40,000 comparisons at worst.
                ScheduleUserSetting scheduleUserSetting = serviceFound.FirstOrDefault(p => p.ScheduleKey == scheduleKey1);
                if (scheduleUserSetting == null)
                {
                    // A missing setting is filled with a default instance, and that default is
                    // cached too. A later cached read then neither misses nor calls the service
                    // for that key.
                    scheduleUserSetting = new ScheduleUserSetting(true) {ScheduleKey = scheduleKey};
                    scheduleUserSetting.Freeze();
                    missingValueList.Add(scheduleUserSetting);
                }

                this.cacheManager.GetScheduleUserSettingCache.Add(scheduleKey, scheduleUserSetting);
            }

            // Returned order is service results first, then the defaults. For keys [1,2,3] where
            // only 2 exists, the order is 2, 1, 3.
            return serviceFound.Concat(missingValueList);
        }

        public void DoWork(GetScheduleUserSettingWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
                               {
                                   if (work.ScheduleKeys == null)
                                   {
                                       throw new ArgumentNullException("GetScheduleUserSettingWork.ScheduleKeys");
                                   }

                                   if (work.ScheduleKeys.Any() == false)
                                   {
                                       work.InvokeCallback(new AsyncEndedEventArgs<IList<ScheduleUserSetting>>(null, CoolendarCommonApi.Collections.EmptyArray<ScheduleUserSetting>.Value));
                                       return;
                                   }

                                   SetWorkActionState(work.IsBackground, ActionState.GetScheduleUserSetting);

                                   IEnumerable<ScheduleUserSetting> result = CoolendarCommonApi.Collections.EmptyArray<ScheduleUserSetting>.Value;

                                   int[] toGet = CoolendarCommonApi.Collections.EmptyArray<int>.Value;
                                   if (work.ForceRefresh == false)
                                   {
                                       // Keys already cached go into result. Only the rest come
                                       // back in toGet to be fetched.
                                       GetFromCache(work.ScheduleKeys, this.cacheManager.GetScheduleUserSettingCache, out result, out toGet);
                                   }
                                   else
                                   {
                                       // A forced refresh skips the cache and fetches every
                                       // requested key, though fetched values are still cached.
                                       toGet = work.ScheduleKeys.ToArray();
                                   }

                                   if (toGet.Length != 0)
                                   {
                                       result = result.Concat(this.GetScheduleUserSetting(work, toGet));
                                   }

                                   // The result is materialised here. Cached entries come first
                                   // and freshly fetched ones after, so the order can differ from
                                   // the order of work.ScheduleKeys.
                                   work.InvokeCallback(new AsyncEndedEventArgs<IList<ScheduleUserSetting>>(null, result.ToArray()));
                               });
        }

        public void DoWork(GetSyncRealScheduleUserSettingWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
                               {
                                   Exception exception = null;
                                   IList<Schedule> syncRealSchedules = null;
                                   // The nested sync-schedule work runs inside this action, and
                                   // its outcome is read right after the call returns. This only
                                   // works if the nested work has finished and called back by
                                   // then.
                                   DoWork(new GetSyncRealScheduleWork((AsyncEndedEventArgs<IList<Schedule>> e) =>
                                                                      {
                                                                          if (e.IsSuccess == false)
                                                                          {
                                                                              exception = e.Error;
                                                                              return;
                                                                          }

                                                                          syncRealSchedules = e.Result;
                                                                      }, work.IsBackground, false));
                                   if (exception != null)
                                   {
                                       // A failure in the nested sync read ends this work with the
                                       // same exception, before any state is set.
                                       throw exception;
                                   }

                                   SetWorkActionState(work.IsBackground, ActionState.GetScheduleUserSetting);

                                   // This relies on the nested sync read having left the sync
                                   // schedule cache filled. Its filter key decides whether the
                                   // cached settings still apply.
                                   RealScheduleFilter realScheduleFilter = this.cacheManager.SyncRealScheduleCache.Value.Key;

                                   IList<ScheduleUserSetting> result = null;
                                   if (work.ForceRefresh == false)
                                   {
                                       KeyValue<RealScheduleFilter, IList<ScheduleUserSetting>> temp = this.cacheManager.SyncRealScheduleUserSettingCache.Value;
                                       if ((temp != null) && temp.Key.Equals(realScheduleFilter))
                                       {
                                           result = temp.Value;
                                           if (result != null)
                                           {
                                               // Cached settings are replaced with the by-key
                                               // entries where one exists, so per-key edits made by
                                               // SetScheduleUserSetting are visible here.
                                               result = ReplaceWithCache(result.Select(p => p.ScheduleKey), result, this.cacheManager.GetScheduleUserSettingCache);
                                           }
                                       }
                                   }

                                   if (result == null)
                                   {
                                       result = this.GetScheduleUserSetting(work, syncRealSchedules.Select(p => p.Key).ToArray()).ToArray();

                                       KeyValue<RealScheduleFilter, IList<ScheduleUserSetting>> prev = this.cacheManager.SyncRealScheduleUserSettingCache.Value;

                                       // The previous snapshot is read before being overwritten,
                                       // so it can be compared against the new one below.
                                       this.cacheManager.SyncRealScheduleUserSettingCache.Value = new KeyValue<RealScheduleFilter, IList<ScheduleUserSetting>>(realScheduleFilter, result);

                                       IList<ScheduleUserSetting> previous = prev != null ? prev.Value : null;
                                       // A setting counts as added when its schedule key was not
                                       // in the previous snapshot. It counts as updated when the
                                       // key matched but Equals reports a difference.
                                       Func<ScheduleUserSetting, ScheduleUserSetting, bool> addCompare = (x, y) => x.ScheduleKey == y.ScheduleKey;
                                       Func<ScheduleUserSetting, ScheduleUserSetting, bool> updateCompare = (x, y) => x.Equals(y);
                                       Action<ScheduleUserSetting> addStateChange = item =>
                                                                                    this.session.Raise(new StateChangedEventArgs(StateType.Schedule, TagType.ScheduleUserSettingChanged, new ScheduleUserSettingChangedTag(item, true)));
                                       Action<ScheduleUserSetting> updateStateChange = item =>
                                                                                       this.session.Raise(new StateChangedEventArgs(StateType.Schedule, TagType.ScheduleUserSettingChanged, new ScheduleUserSettingChangedTag(item, true)));
                                       // No event is raised for settings that dropped out of the
                                       // sync set.
                                       Action<ScheduleUserSetting> removeStateChange = null;

                                       FindDifference(result, previous, addCompare, updateCompare, addStateChange, updateStateChange, removeStateChange);
                                   }

                                   work.InvokeCallback(new AsyncEndedEventArgs<IList<ScheduleUserSetting>>(null, result));
                               });
        }

        public void DoWork(SetScheduleUserSettingWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
                               {
                                   if (work.ScheduleUserSettings == null)
                                   {
                                       throw new ArgumentNullException("SetScheduleUserSettingWork.ScheduleUserSettings");
                                   }

                                   if (work.ScheduleUserSettings.Any() == false)
                                   {
                                       // An empty list reports success without calling the
                                       // service.
                                       work.InvokeCallback(AsyncEndedEventArgs.Success);
                                       return;
                                   }

                                   SetWorkActionState(work.IsBackground, ActionState.SetScheduleUserSetting);

                                   // Clone, Force Normalize,Validate and Freeze !!
                                   var settings = new ScheduleUserSetting[work.ScheduleUserSettings.Count];
                                   for (int iSchedule = 0; iSchedule < settings.Length; ++iSchedule)
                                   {
                                       // Settings are copied and frozen before sending, so the
                                       // cache and the events hold instances that cannot be
                                       // changed later.
                                       settings[iSchedule] = CopyNNormalizeNValidateNFreeze(work.ScheduleUserSettings[iSchedule]);
                                   }

                                   // The cache and events are updated only after the service call
                                   // returns. A failing call leaves the cache untouched.
                                   DoWebServiceAction(() => GetCoreClientEx(work).SetScheduleUserSetting(settings), -1);

                                   foreach (ScheduleUserSetting setting in settings)
                                   {
                                       this.cacheManager.GetScheduleUserSettingCache.Add(setting.ScheduleKey, setting);
                                   }

                                   foreach (ScheduleUserSetting setting in settings)
                                   {
                                       this.session.Raise(new StateChangedEventArgs(StateType.Schedule, TagType.ScheduleUserSettingChanged, new ScheduleUserSettingChangedTag(setting)));
                                   }

                                   work.InvokeCallback(AsyncEndedEventArgs.Success);
                               });
        }

#if ALTERNATIVE_REAL_SCHEDULE_HANDLERS // an older variant of the handlers built in SessionWorkHandler.RealSchedules.cs; out of the build
        public void DoWork(GetRealScheduleExWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
                               {
                                   if (work.Filter == null)
                                   {
                                       throw new ArgumentNullException("GetRealScheduleExWork.Filter");
                                   }

                                   if (work.SortTarget == null)
                                   {
                                       throw new ArgumentNullException("GetRealScheduleExWork.SortTarget");
                                   }

                                   SetWorkActionState(work.IsBackground, ActionState.GetRealScheduleEx);

                                   // Clone, Force Normalize,Validate and Freeze !!
                                   RealScheduleFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                                   // The sort type used for cache lookups follows the filter:
                                   // attendee expansion sorts by attendee, otherwise by file.
                                   SortType sortType = filter.ExpandAttendees ? SortType.ByAttendee : SortType.ByFile;
                                   Range range = CopyNNormalizeNValidateNFreeze(work.Range);
                                   Sort<RealScheduleSortTarget> sort = CopyNNormalizeNValidateNFreeze(work.SortTarget);

                                   // Brain Cache Part
                                   IList<Schedule> result = null;
                                   CacheKey<RealScheduleFilter, Sort<RealScheduleSortTarget>> cacheKey = CacheKey.Create(filter, sort);

                                   var scheduleListLock = this.cacheManager.LockScheduleListCache;
                                   bool keyRestricted = (work.ScheduleKeys != null) && work.ScheduleKeys.Any();

                                   if (work.ForceRefresh == false)
                                   {
                                       // Find result w. RWLock
                                       KeyValue<CacheKey<RealScheduleFilter, Sort<RealScheduleSortTarget>>, IList<Schedule>> temp = (range == null) && (keyRestricted == false) ? this.cacheManager.GetRealScheduleCache.Find(cacheKey, sortType, scheduleListLock) : null;
                                       if (temp != null)
                                       {
                                           result = temp.Value;

                                           // 캐시에서 읽어낸 경우, 캐시에 존재하던 것으로 교체
                                           result = ReplaceWithCache(result.Select(p => p.Key), result, this.cacheManager.GetScheduleByKeyCache);
                                       }
                                   }

                                   if (result == null)
                                   {
                                       DoWebServiceAction(() =>
                                                          {
                                                              // When schedule keys are given, the key-restricted
                                                              // overload is used. A null or empty key list asks
                                                              // for everything matching the filter.
                                                              if ((work.ScheduleKeys != null) && work.ScheduleKeys.Any())
                                                              {
                                                                  result = GetCoreClientEx(work).GetRealScheduleEx(filter, work.ScheduleKeys.ToArray(), range, sort);
                                                                  return;
                                                              }
                                                              result = GetCoreClientEx(work).GetRealScheduleEx(filter, range, sort);
                                                          }, -1);

                                       // Cache 에 등록하기
                                       if ((range == null) && (keyRestricted == false))
                                       {
                                           // The list is cached before its items are frozen, but
                                           // the cache holds the same instances, so they end up
                                           // frozen as well.
                                           this.cacheManager.GetRealScheduleCache.Add(cacheKey, result, sortType);
                                       }

                                       foreach (Schedule item in result)
                                       {
                                           item.Freeze();
                                           this.cacheManager.GetScheduleByKeyCache.Add(item.Key, item);
                                       }
                                   }

                                   work.InvokeCallback(new AsyncEndedEventArgs<IList<Schedule>>(null, result));
                               });
        }

        public void DoWork(GetRealScheduleWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
                               {
                                   if (work.Filter == null)
                                   {
                                       throw new ArgumentNullException("GetRealScheduleWork.Filter");
                                   }

                                   if (work.SortTarget == null)
                                   {
                                       throw new ArgumentNullException("GetRealScheduleWork.SortTarget");
                                   }

                                   SetWorkActionState(work.IsBackground, ActionState.GetRealSchedule);

                                   // Clone, Force Normalize,Validate and Freeze !!
                                   RealScheduleFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                                   SortType sortType = filter.ExpandAttendees ? SortType.ByAttendee : SortType.ByFile;
                                   Range range = CopyNNormalizeNValidateNFreeze(work.Range);
                                   Sort<RealScheduleSortTarget> sort = CopyNNormalizeNValidateNFreeze(work.SortTarget);

                                   // Brain Cache Part
                                   IList<Schedule> result = null;
                                   CacheKey<RealScheduleFilter, Sort<RealScheduleSortTarget>> cacheKey = CacheKey.Create(filter, sort);

                                   if (work.ForceRefresh == false)
                                   {
                                       // Find result w. RWLock
                                       KeyValue<CacheKey<RealScheduleFilter, Sort<RealScheduleSortTarget>>, IList<Schedule>> temp = range == null ? this.cacheManager.GetRealScheduleCache.Find(cacheKey, sortType, this.cacheManager.LockScheduleListCache) : null;
                                       if (temp != null)
                                       {
                                           result = temp.Value;

                                           // 캐시에서 읽어낸 경우, 캐시에 존재하던 것으로 교체
                                           result = ReplaceWithCache(result.Select(p => p.Key), result, this.cacheManager.GetScheduleByKeyCache);
                                       }
                                   }

                                   if (result == null)
                                   {
                                       DoWebServiceAction(() => { result = GetCoreClientEx(work).GetRealSchedule(filter, range, sort); }, -1);

                                       // Cache 에 등록하기
                                       if (range == null)
                                       {
                                           this.cacheManager.GetRealScheduleCache.Add(cacheKey, result, sortType);
                                       }

                                       foreach (Schedule item in result)
                                       {
                                           item.Freeze();
                                           this.cacheManager.GetScheduleByKeyCache.Add(item.Key, item);
                                       }
                                   }

                                   work.InvokeCallback(new AsyncEndedEventArgs<IList<Schedule>>(null, result));
                               });
        }

        public void DoWork(GetSyncRealScheduleWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
                               {
                                   SetWorkActionState(work.IsBackground, ActionState.GetRealSchedule);

                                   // Find result w. RWLock
                                   RealScheduleFilter filter = this.session.SyncFilter;
                                   string lastestModifyDate = this.session.LastestModifyDate;

                                   // Brain Cache Part
                                   IList<Schedule> result = null;

                                   if (work.ForceRefresh == false)
                                   {
                                       KeyValue<RealScheduleFilter, IList<Schedule>> temp = this.cacheManager.SyncRealScheduleCache.Value;
                                       // The cached sync result is reused only if it was built for
                                       // an equal filter. A change of filter forces a fetch.
                                       result = (temp != null) && temp.Key.Equals(filter) ? temp.Value : null;
                                   }

                                   if (result == null)
                                   {
                                       DoWebServiceAction(() =>
                                                          {
                                                              result = GetCoreClientEx(work).GetRealSchedule(filter, lastestModifyDate);

                                                              // 캐시에 넣기
                                                              this.cacheManager.SyncRealScheduleCache.Value = new KeyValue<RealScheduleFilter, IList<Schedule>>(filter, result);

                                                              // Last Modify Date 도 넣기
                                                              if (result.Count > 0)
                                                              {
                                                                  string newLastestModifyDate = result.Max(p => p.LastModifyDate).ToString();
                                                                  this.session.LastestModifyDate = newLastestModifyDate;
                                                              }

                                                              foreach (Schedule item in result)
                                                              {
                                                                  item.Freeze();
                                                                  // Only schedules already in the by-key cache are
                                                                  // refreshed. The sync read does not add new entries
                                                                  // there.
                                                                  if (this.cacheManager.GetScheduleByKeyCache.Find(item.Key) != null)
                                                                  {
                                                                      this.cacheManager.GetScheduleByKeyCache.Add(item.Key, item);
                                                                  }
                                                              }
                                                          }, -1);
                                   }

                                   work.InvokeCallback(new AsyncEndedEventArgs<IList<Schedule>>(null, result));
                               });
        }

#endif

        public void DoWork(GetTaskCountExWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
                               {
                                   if (work.Filter == null)
                                   {
                                       throw new ArgumentNullException("GetTaskCountExWork.Filter");
                                   }

                                   SetWorkActionState(work.IsBackground, ActionState.GetTaskCountEx);

                                   // Clone, Force Normalize,Validate and Freeze !!
                                   TaskFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                                   TaskSecurityFilter securityFilter = CopyNNormalizeNValidateNFreeze(work.SecurityFilter);

                                   // Brain Cache Part
                                   int? result = null;
                                   CacheKey<TaskFilter, TaskSecurityFilter> cacheKey = CacheKey.Create(filter, securityFilter);

                                   if (work.ForceRefresh == false)
                                   {
                                       // Find result w. RWLock
                                       KeyValue<CacheKey<TaskFilter, TaskSecurityFilter>, int> temp = this.cacheManager.GetTaskCountExCache.Find(cacheKey);
                                       if (temp != null)
                                       {
                                           result = temp.Value;
                                       }
                                   }

                                   if (result == null)
                                   {
                                       result = DoWebServiceFunc(() => GetCoreClientEx(work).GetTaskCountEx(filter, securityFilter), -1);

                                       // Cache 에 등록하기
                                       this.cacheManager.GetTaskCountExCache.Add(cacheKey, result.Value);
                                   }

                                   work.InvokeCallback(new AsyncEndedEventArgs<int>(null, result.Value));
                               });
        }

        public void DoWork(GetTaskExWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
                               {
                                   if (work.Filter == null)
                                   {
                                       throw new ArgumentNullException("GetTaskExWork.Filter");
                                   }

                                   SetWorkActionState(work.IsBackground, ActionState.GetTaskEx);

                                   // Clone, Force Normalize,Validate and Freeze !!
                                   TaskFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                                   TaskSecurityFilter securityFilter = CopyNNormalizeNValidateNFreeze(work.SecurityFilter);
                                   Range range = CopyNNormalizeNValidateNFreeze(work.Range);
                                   Sort<TaskSortTarget> sort = CopyNNormalizeNValidateNFreeze(work.Sort);

                                   // Brain Cache Part
                                   IList<Task> result = null;
                                   CacheKey<TaskFilter, TaskSecurityFilter, Sort<TaskSortTarget>> cacheKey = CacheKey.Create(filter, securityFilter, sort);

                                   if (work.ForceRefresh == false)
                                   {
                                       // Find result w. RWLock
                                       KeyValue<CacheKey<TaskFilter, TaskSecurityFilter, Sort<TaskSortTarget>>, IList<Task>> temp = range == null ? this.cacheManager.GetTaskExCache.Find(cacheKey) : null;
                                       if (temp != null)
                                       {
                                           result = temp.Value;

                                           // 캐시에서 읽어낸 경우, 캐시에 존재하던 것으로 교체
                                           result = ReplaceWithCache(result.Select(p => p.Key), result, this.cacheManager.GetTaskByKeyCache);
                                       }
                                   }

                                   if (result == null)
                                   {
                                       result = DoWebServiceFunc<Task[]>(() => GetCoreClientEx(work).GetTaskEx(filter, securityFilter, range, sort), -1);

                                       // Cache 에 등록하기
                                       if (range == null)
                                       {
                                           // Only unpaged task lists are cached. Every task is
                                           // cached by key whether or not the request was paged.
                                           this.cacheManager.GetTaskExCache.Add(cacheKey, result);
                                       }

                                       foreach (Task task in result)
                                       {
                                           task.Freeze();
                                           this.cacheManager.GetTaskByKeyCache.Add(task.Key, task);
                                       }
                                   }

                                   work.InvokeCallback(new AsyncEndedEventArgs<IList<Task>>(null, result));
                               });
        }
    }
}
