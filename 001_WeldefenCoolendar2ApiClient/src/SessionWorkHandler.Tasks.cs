/*
 * Runs the task and folder works of a session. Each DoWork overload rejects a null work, then runs
 * its body through DoWorkAction. The body records an ActionState, calls the web service through
 * GetCoreClientEx and delivers the result with work.InvokeCallback. Read works check the
 * cacheManager caches first unless ForceRefresh is set, and they freeze and store every fetched
 * item in a by-key cache. The add, edit and delete works write to GetTaskByKeyCache, call
 * ClearTaskListRelatedCache and raise StateChangedEventArgs on the session. The sync read compares
 * the new sync list with the previous one to raise events marked isSync.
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
    partial class SessionWorkHandler : WorkHandler
    {
        #region GetTaskCountWork

        /// <summary>
        /// Returns how many tasks match a filter, cached per filter. A null work throws before
        /// DoWorkAction, but a null Filter throws inside the action body, so that error reaches the
        /// caller however DoWorkAction handles it.
        /// </summary>
        public void DoWork(GetTaskCountWork work)
        {
            if (work == null) throw new ArgumentNullException("work");

            this.DoWorkAction(work, () =>
                {
                    if (work.Filter == null) throw new ArgumentNullException("GetTaskCountWork.Filter");

                    SetWorkActionState(work.IsBackground, ActionState.GetTaskCount);

                    // Both the cache lookup and the service call use this returned filter, so the
                    // stored key is exactly the one that was queried.
                    TaskFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);

                    // Null means the cache had no entry, so a cached count of 0 still counts as a
                    // hit and skips the service.
                    int? retVal = null;

                    if (work.ForceRefresh == false)
                    {
                        KeyValue<TaskFilter, int> find = this.cacheManager.GetTaskCountCache.Find(filter);
                        if (find != null) retVal = find.Value;
                    }

                    if (retVal == null)
                    {
                        // Reached on a cache miss or when ForceRefresh is set; either way the
                        // fresh count is added to the cache under the same filter.
                        retVal = base.DoWebServiceFunc(() => this.GetCoreClientEx(work).GetTaskCount(filter), -1);

                        this.cacheManager.GetTaskCountCache.Add(filter, retVal.Value);
                    }

                    work.InvokeCallback(new AsyncEndedEventArgs<int>(null, retVal.Value));
                });
        }

        #endregion

        #region GetTaskWork

        /// <summary>
        /// Returns a list of tasks for a filter, an optional range and a sort. Whole results are
        /// cached under the filter and sort together.
        /// </summary>
        public void DoWork(GetTaskWork work)
        {
            if (work == null) throw new ArgumentNullException("work");

            this.DoWorkAction(work, () =>
                {
                    if (work.Filter == null) throw new ArgumentNullException("GetTaskWork.Filter");

                    SetWorkActionState(work.IsBackground, ActionState.GetTask);

                    TaskFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                    Range range = CopyNNormalizeNValidateNFreeze(work.Range);
                    Sort<TaskSortTarget> sort = CopyNNormalizeNValidateNFreeze(work.Sort);

                    IList<Task> retVal = null;

                    // The key holds only the filter and the sort, never the range, which is why
                    // paged requests below neither read nor fill this cache.
                    CacheKey<TaskFilter, Sort<TaskSortTarget>> cacheKey = CacheKey.Create(filter, sort);

                    // With a range set, the request always goes to the service. Otherwise a page
                    // could be answered with the full list stored for the same filter and sort.
                    if (work.ForceRefresh == false && range == null)
                    {
                        KeyValue<CacheKey<TaskFilter, Sort<TaskSortTarget>>, IList<Task>> find = this.cacheManager.GetTaskCache.Find(cacheKey);

                        if (find != null)
                        {
                            retVal = find.Value;

                            // ReplaceWithCache gets the keys of the cached tasks together with
                            // GetTaskByKeyCache, the cache that every task work here except the
                            // count writes to.
                            retVal = ReplaceWithCache(retVal.Select(p => p.Key), retVal, this.cacheManager.GetTaskByKeyCache);
                        }
                    }

                    if (retVal == null)
                    {
                        retVal = base.DoWebServiceFunc(() => this.GetCoreClientEx(work).GetTask(filter, range, sort), -1);

                        //캐시, 결과가 전에 요청한 것에 대해서 같을 때
                        if (range == null) this.cacheManager.GetTaskCache.Add(cacheKey, retVal);

                        // Every fetched task is frozen and stored by key, paged or not, so later
                        // key lookups can be answered without the service.
                        foreach (Task task in retVal)
                        {
                            task.Freeze();

                            this.cacheManager.GetTaskByKeyCache.Add(task.Key, task);
                        }
                    }

                    work.InvokeCallback(new AsyncEndedEventArgs<IList<Task>>(null, retVal));
                });
        }

        #endregion

        #region GetSyncTaskWork

        /// <summary>
        /// Fetches every task in the sync period and keeps it as one value in SyncTaskCache rather
        /// than keyed by filter.
        /// </summary>
        public void DoWork(GetSyncTaskWork work)
        {
            if (work == null) throw new ArgumentNullException("work");

            this.DoWorkAction(work, () =>
            {
                SetWorkActionState(work.IsBackground, ActionState.GetTask);

                IList<Task> retVal = null;

                if (work.ForceRefresh == false)
                {
                    // Null here means the list was never fetched or was dropped, for example by
                    // AddTaskWork, and it forces the service call below.
                    retVal = this.cacheManager.SyncTaskCache.Value;

                    if (retVal != null)
                    {
                        retVal = ReplaceWithCache(retVal.Select(p => p.Key), retVal, this.cacheManager.GetTaskByKeyCache);
                    }
                }

                if (retVal == null)
                {
                    // The request uses only a TaskFilter(true) bounded by the start and end dates
                    // of GetSyncPeriod, with no range and no sort.
                    PeriodOffset syncPeriodOffset = GetSyncPeriod();
                    Period period = new Period(syncPeriodOffset);

                    retVal = base.DoWebServiceFunc(
                        () => this.GetCoreClientEx(work).GetTask(
                            new TaskFilter(true)
                            {
                                StartDate = syncPeriodOffset.StartDate,
                                EndDate = syncPeriodOffset.EndDate,
                            }, null, null),
                            -1);

                    //캐시
                    foreach (Task task in retVal)
                    {
                        task.Freeze();

                        this.cacheManager.GetTaskByKeyCache.Add(task.Key, task);
                    }

                    //이전의 것을 비교해서 빠진 것은 없는지.
                    IList<Task> prev = this.cacheManager.SyncTaskCache.Value;
                    // The previous list is read just before this replacement. Reversing the order
                    // would compare the new list with itself. FindDifference then pairs items by
                    // Key and compares pairs with Equals, raising added, changed and deleted
                    // events with isSync true. Deleted items pass only their key.
                    this.cacheManager.SyncTaskCache.Value = retVal;

                    //여기서 필요한 것은 sync 기간안에 디폴트로 들어와 있는지 아닌지를 찾는 것

                    FindDifference(
                        retVal,
                        prev,
                        (x, y) => x.Key == y.Key,
                        (x, y) => x.Equals(y),
                        item => this.session.Raise(new StateChangedEventArgs(StateType.Task, TagType.TaskAdded, new TaskAddedTag(item, isSync: true))),
                        item => this.session.Raise(new StateChangedEventArgs(StateType.Task, TagType.TaskChanged, new TaskChangedTag(item, isSync: true))),
                        item => this.session.Raise(new StateChangedEventArgs(StateType.Task, TagType.TaskDeleted, new TaskDeletedTag(item.Key, isSync: true))));
                }

                // A cache hit returns here without raising any event; only a fresh fetch is
                // compared with the previous list.
                work.InvokeCallback(new AsyncEndedEventArgs<IList<Task>>(null, retVal));
            });
        }

        #endregion

        #region GetTaskByKeyWork

        /// <summary>
        /// Returns the tasks for a set of keys, taking what it can from GetTaskByKeyCache and
        /// fetching only the rest.
        /// </summary>
        public void DoWork(GetTaskByKeyWork work)
        {
            if (work == null) throw new ArgumentNullException("work");

            this.DoWorkAction(work, () =>
                {
                    if (work.TaskKeys == null) throw new ArgumentNullException("GetTaskByKeyWork.TaskKeys");
                    
                    // An empty key list is answered at once with an empty array, without setting
                    // an action state or calling the service.
                    if (work.TaskKeys.Any() == false)
                    {
                        work.InvokeCallback(new AsyncEndedEventArgs<IList<Task>>(
                            null,
                            EmptyArray<Task>.Value));

                        return;
                    }

                    SetWorkActionState(work.IsBackground, ActionState.GetTaskEx);

                    IEnumerable<Task> getFromCache = EmptyArray<Task>.Value;
                    // These defaults mean the ForceRefresh branch starts with nothing from the
                    // cache.
                    int[] uncachedKeys = EmptyArray<int>.Value;

                    //키들 중에서 이미 받아왔던 것이 있는지 찾는다
                    if (work.ForceRefresh == false)
                    {
                        GetFromCache(work.TaskKeys, this.cacheManager.GetTaskByKeyCache, out getFromCache, out uncachedKeys);
                    }
                    else
                    {
                        // ForceRefresh treats every requested key as uncached, and ToArray keeps
                        // any duplicate keys.
                        uncachedKeys = work.TaskKeys.ToArray();
                    }

                    //캐시가 아닌 진짜 데이터를 서버로부터 받아서 만약 데이터가 있다면 cache 에 추가한다.
                    if (uncachedKeys.Length > 0)
                    {
                        // Only the keys the cache could not answer are sent to the service.
                        Task[] getFromService = base.DoWebServiceFunc(() => this.GetCoreClientEx(work).GetTaskByKey(uncachedKeys), -1);

                        foreach (Task item in getFromService)
                        {
                            item.Freeze();
                        }

                        // Every uncached key gets an entry, null when the service returned no task
                        // with that key. This is the same null that DeleteTaskWork stores for
                        // deleted keys.
                        foreach (int uncachedKey in uncachedKeys)
                        {
                            // Each iteration's key is copied to a local, so each lambda gets its
                            // own value.
                            int key = uncachedKey;
                            this.cacheManager.GetTaskByKeyCache.Add(
                                uncachedKey,
                                getFromService.FirstOrDefault(p => p.Key == key));
                        }

                        // Cached tasks come first and fetched ones after. For keys 5, 7 and 9 with
                        // only 7 cached, the result is 7 followed by the service's tasks for 5 and
                        // 9, not the request order.
                        getFromCache = getFromCache.Concat(getFromService);
                    }

                    work.InvokeCallback(new AsyncEndedEventArgs<IList<Task>>(
                        null,
                        getFromCache.ToArray()));
                });
        }

        #endregion

        #region AddTaskWork

        /// <summary>
        /// Adds tasks on the server, caches them by their new keys and announces each as added. The
        /// callback receives the new keys.
        /// </summary>
        public void DoWork(AddTaskWork work)
        {
            if (work == null) throw new ArgumentNullException("work");

            this.DoWorkAction(work, () =>
                {
                    if (work.Tasks == null) throw new ArgumentNullException("AddTaskWork.Tasks");

                    // An empty task list is answered with an empty key list and no service call.
                    if (work.Tasks.Any() == false)
                    {
                        work.InvokeCallback(new AsyncEndedEventArgs<IList<int>>(
                            null,
                            EmptyArray<int>.Value));

                        return;
                    }

                    SetWorkActionState(work.IsBackground, ActionState.AddTask);

                    Task[] tasks = new Task[work.Tasks.Count];

                    for (int i = 0; i < tasks.Length; ++i)
                    {
                        // Each entry is a new Task built from the caller's task, so the key and
                        // date set below are written to these instances, not to work.Tasks.
                        tasks[i] = new Task(work.Tasks[i]);
                        tasks[i].NormalizeNValidate();
                    }

                    IList<int> retVal = base.DoWebServiceFunc(() => this.GetCoreClientEx(work).AddTask(tasks), -1);

                    // Keys are paired with tasks by position: retVal[0] becomes the key of
                    // tasks[0], and so on. CreateDate is the client's local time, not a value from
                    // the service.
                    for (int i = 0; i < retVal.Count; ++i)
                    {
                        tasks[i].Key = retVal[i];
                        tasks[i].CreateDate = DateTimeOffset.Now;
                        tasks[i].Freeze();

                        this.cacheManager.GetTaskByKeyCache.Add(tasks[i].Key, tasks[i]);
                    }

                    //sync period 캐시를 null 로 만들면 다시 받으면서 sync task 에 대한 dictate 이벤트가 날것이다.
                    //특별히 sync task 에 대한 raise 이벤트는 없다.
                    this.cacheManager.SyncTaskCache.Value = null;

                    // Lists and counts built before the add may lack the new tasks, so the
                    // list-related caches are cleared.
                    this.cacheManager.ClearTaskListRelatedCache();

                    // One TaskAdded event is raised per task sent, in request order.
                    foreach (Task task in tasks)
                    {
                        //이벤트 raise
                        this.session.Raise(new StateChangedEventArgs(
                            StateType.Task,
                            TagType.TaskAdded,
                            new TaskAddedTag(task)));
                    }

                    // The keys go back to the caller as the service returned them.
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<int>>(null, retVal));
                });
        }

        #endregion

        #region EditTaskWork

        /// <summary>
        /// Sends edited tasks to the server, then caches and announces only those the service
        /// reports as edited.
        /// </summary>
        public void DoWork(EditTaskWork work)
        {
            if (work == null) throw new ArgumentNullException("work");

            this.DoWorkAction(work, () =>
                {
                    if (work.Tasks == null) throw new ArgumentNullException("EditTaskWork.Tasks");

                    // An empty task list is answered with an empty key list and no service call.
                    if (work.Tasks.Any() == false)
                    {
                        work.InvokeCallback(new AsyncEndedEventArgs<IList<int>>(
                            null,
                            EmptyArray<int>.Value));

                        return;
                    }

                    SetWorkActionState(work.IsBackground, ActionState.EditTask);

                    Task[] tasks = new Task[work.Tasks.Count];

                    for (int i = 0; i < tasks.Length; ++i)
                    {
                        // The converted copies, not work.Tasks, are what is sent, cached and
                        // raised below.
                        tasks[i] = CopyNNormalizeNValidateNFreeze(work.Tasks[i]);
                    }

                    // The service returns the keys it actually edited, and only those drive the
                    // cache updates and the events.
                    IList<int> editedTaskKeys = base.DoWebServiceFunc(() => this.GetCoreClientEx(work).EditTask(tasks), -1);

                    // An edit can change which lists or counts a task belongs to, so the
                    // list-related caches are cleared.
                    this.cacheManager.ClearTaskListRelatedCache();

                    List<Task> raiseTasks = new List<Task>();

                    // Each returned key is looked up among the tasks sent. For example, if tasks 3
                    // and 4 are sent and the service returns only 4, only task 4 is cached and
                    // raised as changed.
                    foreach (int key in editedTaskKeys)
                    {
                        //위의 tasks 안에 포함되어 있어야 한다.
                        Task task = tasks.FirstOrDefault(p => p.Key == key);

                        this.cacheManager.GetTaskByKeyCache.Add(task.Key, task);

                        if (task != null) raiseTasks.Add(task);
                    }

                    //편집할 때 쓰는 task 는 대개 모델로서, freezing 이 안되어 있을 수 있다. 이 경우 생성자에서 freeze 를 해주어야 한다.
                    foreach (Task task in raiseTasks)
                    {
                        //이벤트 raise
                        this.session.Raise(new StateChangedEventArgs(
                            StateType.Task,
                            TagType.TaskChanged,
                            new TaskChangedTag(task)));
                    }

                    // The callback receives the service's key list, which may be shorter than the
                    // task list sent.
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<int>>(null, editedTaskKeys));
                });
        }

        #endregion

        #region DeleteTaskWork

        /// <summary>
        /// Deletes tasks by key and returns the count reported by the service.
        /// </summary>
        public void DoWork(DeleteTaskWork work)
        {
            if (work == null) throw new ArgumentNullException("work");

            this.DoWorkAction(work, delegate()
            {
                if (work.TaskKeys == null) throw new ArgumentNullException("DeleteTaskWork.TaskKeys");

                // An empty key list is answered with a count of 0 and no service call.
                if (work.TaskKeys.Any() == false)
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<int>(
                        null,
                        0));

                    return;
                }

                SetWorkActionState(work.IsBackground, ActionState.DeleteTask);

                int retVal = base.DoWebServiceFunc(() => this.GetCoreClientEx(work).DeleteTask(work.TaskKeys.ToArray()), -1);

                this.cacheManager.ClearTaskListRelatedCache();

                //연관된 file link 캐시를 지운다.
                this.cacheManager.SyncFileLinkCache.Value = null;

                // Besides the task lists, deleting tasks also drops the sync file link value and
                // the file link expiry cache.
                this.cacheManager.ClearFileLinkExpiryCache();

                // Each deleted key is stored as null in the by-key cache, the same entry
                // GetTaskByKeyWork records for keys the service did not return.
                foreach (int taskKey in work.TaskKeys) this.cacheManager.GetTaskByKeyCache.Add(taskKey, null);

                // A TaskDeleted event is raised for every requested key, whatever count the
                // service returned.
                foreach (int taskKey in work.TaskKeys)
                {
                    //이벤트 raise
                    this.session.Raise(new StateChangedEventArgs(
                        StateType.Task,
                        TagType.TaskDeleted,
                        new TaskDeletedTag(taskKey)));
                }

                work.InvokeCallback(new AsyncEndedEventArgs<int>(null, retVal));
            });
        }

        #endregion

        #region GetFolderCountExWork

        /// <summary>
        /// Counts folders for a filter and an optional security filter, cached under both together.
        /// </summary>
        public void DoWork(GetFolderCountExWork work)
        {
            if (work == null) throw new ArgumentNullException("work");

            this.DoWorkAction(work, () =>
                {
                    if (work.Filter == null) throw new ArgumentNullException("GetFolderCountExWork.Filter");

                    // When the metadata says file receive is unsupported, the answer is 0 without
                    // an action state or a service call. A null Filter is still rejected before
                    // this check.
                    if (this.cacheManager.MetadataCache.Value.IsFileReceiveSupported == false)
                    {
                        work.InvokeCallback(new AsyncEndedEventArgs<int>(null, 0));

                        return;
                    }

                    SetWorkActionState(work.IsBackground, ActionState.GetFolderCountEx);

                    FolderFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                    FolderSecurityFilter securityFilter = CopyNNormalizeNValidateNFreeze(work.SecurityFilter);

                    int? retVal = null;

                    CacheKey<FolderFilter, FolderSecurityFilter> cacheKey = CacheKey.Create(filter, securityFilter);

                    // Same pattern as the task count: cached unless ForceRefresh, and a cached 0
                    // counts as a hit.
                    if (work.ForceRefresh == false)
                    {
                        KeyValue<CacheKey<FolderFilter, FolderSecurityFilter>, int> find = this.cacheManager.GetFolderCountExCache.Find(cacheKey);
                        if (find != null) retVal = find.Value;
                    }

                    if (retVal == null)
                    {
                        // The fetched count is stored under the combined key so both filters must
                        // match for a later hit.
                        retVal = base.DoWebServiceFunc(() => this.GetCoreClientEx(work).GetFolderCountEx(filter, securityFilter), -1);

                        this.cacheManager.GetFolderCountExCache.Add(cacheKey, retVal.Value);
                    }

                    work.InvokeCallback(new AsyncEndedEventArgs<int>(null, retVal.Value));
                });
        }

        #endregion

        #region GetFolderExWork

        //이건 거의 GetTask 와 맞먹는다.

        public void DoWork(GetFolderExWork work)
        {
            // Lists folders for a filter, security filter, range and sort, following the same
            // cache rules as GetTaskWork.
            if (work == null) throw new ArgumentNullException("work");

            this.DoWorkAction(work, () =>
            {
                if (work.Filter == null) throw new ArgumentNullException("GetFolderExWork.Filter");

                // Without file receive support, an empty folder list is returned without calling
                // the service.
                if (this.cacheManager.MetadataCache.Value.IsFileReceiveSupported == false)
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<Folder>>(null, EmptyArray<Folder>.Value));

                    return;
                }

                SetWorkActionState(work.IsBackground, ActionState.GetFolderEx);

                FolderFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                FolderSecurityFilter securityFilter = CopyNNormalizeNValidateNFreeze(work.SecurityFilter);
                Range range = CopyNNormalizeNValidateNFreeze(work.Range);
                Sort<FolderSortTarget> sort = CopyNNormalizeNValidateNFreeze(work.Sort);

                IList<Folder> retVal = null;

                // The key combines filter, security filter and sort but not the range.
                CacheKey<FolderFilter, FolderSecurityFilter, Sort<FolderSortTarget>> cacheKey = CacheKey.Create(filter, securityFilter, sort);

                // Paged requests skip the list cache for the same reason as in GetTaskWork.
                if (work.ForceRefresh == false && range == null)
                {
                    KeyValue<CacheKey<FolderFilter, FolderSecurityFilter, Sort<FolderSortTarget>>, IList<Folder>> find = this.cacheManager.GetFolderExCache.Find(cacheKey);

                    if (find != null)
                    {
                        retVal = find.Value;

                        // Cached folder lists are checked against GetFolderByKeyCache, which in
                        // this class only this method writes.
                        retVal = ReplaceWithCache(retVal.Select(p => p.Key), retVal, this.cacheManager.GetFolderByKeyCache);
                    }
                }

                if (retVal == null)
                {
                    retVal = base.DoWebServiceFunc(
                        () => this.GetCoreClientEx(work).GetFolderEx(filter, securityFilter, range, sort),
                        -1);

                    // Only full, unpaged results are stored, since the key cannot tell pages
                    // apart.
                    if (range == null) this.cacheManager.GetFolderExCache.Add(cacheKey, retVal);

                    foreach (Folder folder in retVal)
                    {
                        // Every fetched folder is frozen and stored by key, paged or not, before
                        // it is returned.
                        folder.Freeze();

                        this.cacheManager.GetFolderByKeyCache.Add(folder.Key, folder);
                    }
                }

                // The callback receives either the list from the cache or the one just fetched.
                work.InvokeCallback(new AsyncEndedEventArgs<IList<Folder>>(null, retVal));
            });
        }

        #endregion
    }
}
