/*
 * Loads groups, group counts and group paths for a session through a cache-first pattern. Each
 * handler normalizes and freezes its query inputs so they can act as cache keys, serves from the
 * session caches unless ForceRefresh is set, and falls back to the core web service on a miss.
 * Fetched groups are frozen and copied into GetGroupByKeyCache, which the list and path handlers
 * also use to re-resolve cached entries by key. Key-based lookups ask the server only for the keys
 * the cache could not supply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.Client.Caches;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.CoolendarCommonApi.Collections;

namespace Weldefen.Coolendar2Api.Client
{
    internal partial class SessionWorkHandler
    {
        public void DoWork(GetGroupCountWork work)
        {
            if (work == null) throw new ArgumentNullException("work");
            this.DoWorkAction(work, () => {
                if (work.Filter == null) throw new ArgumentNullException("GetGroupCountWork.Filter");
                this.SetWorkActionState(work.IsBackground, ActionState.GetGroupCount);
            
                // The normalized, frozen copy is the cache key, so two filters that normalize the
                // same way share one cached count.
                var filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                int? retVal = null;
                    
                if(!work.ForceRefresh)
                {
                    var cache = this.cacheManager.GetGroupCountCache.Find(filter);
                    if (cache != null)
                        retVal = cache.Value;
                }
            
                if(retVal == null)
                {
                    // On a miss, the count from the server is cached under the filter even when
                    // ForceRefresh caused the miss.
                    retVal = this.DoWebServiceFunc(() => this.GetCoreClientEx(work).GetGroupCount(filter));
            
                    this.cacheManager.GetGroupCountCache.Add(filter, retVal.Value);
                }
            
                work.InvokeCallback(new AsyncEndedEventArgs<int>(null, retVal.Value));
            });
        }

        public void DoWork(GetGroupWork work)
        {
            if (work == null) throw new ArgumentNullException("work");
            this.DoWorkAction(work, () => {
                if (work.Filter == null) throw new ArgumentNullException("GetGroupWork.Filter");
                this.SetWorkActionState(work.IsBackground, ActionState.GetGroup);
            
                var filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                var range = CopyNNormalizeNValidateNFreeze(work.Range);
                var sort = CopyNNormalizeNValidateNFreeze(work.Sort);
                
                IList<Group> entries = null;
                // Range is left out of the key because only unranged results are ever stored under
                // it.
                var cacheKey = CacheKey.Create(filter, sort);
                
                // A ranged request always goes to the server, since the list cache holds only
                // complete, unranged results.
                if(!work.ForceRefresh && range == null)
                {
                    var cache = this.cacheManager.GetGroupCache.Find(cacheKey);
                    if(cache != null)
                    {
                        entries = cache.Value;
                    
                        // Each cached list entry is re-resolved by its key through
                        // GetGroupByKeyCache rather than returned as stored.
                        entries = ReplaceWithCache(entries.Select(p => p.Key), entries, this.cacheManager.GetGroupByKeyCache);
                    }
                }

                if(entries == null)
                {
                    entries = this.DoWebServiceFunc(() => this.GetCoreClientEx(work).GetGroup(filter, range, sort));
                
                    // This test uses work.Range, while the lookup above used the normalized range.
                    if(work.Range == null)
                    {
                        this.cacheManager.GetGroupCache.Add(cacheKey, entries);
                    }
                
                    // Every fetched group is frozen and indexed by key, ranged or not, so later
                    // GetGroupByKeyWork calls can hit the cache.
                    foreach(var entry in entries)
                    {
                        entry.Freeze();
                        this.cacheManager.GetGroupByKeyCache.Add(entry.Key, entry);
                    }
                }
            
                work.InvokeCallback(new AsyncEndedEventArgs<IList<Group>>(null, entries));
            });
        }

        public void DoWork(GetGroupByKeyWork work)
        {
            if (work == null) throw new ArgumentNullException("work");
            this.DoWorkAction(work, () => {
                if (work.GroupKeys == null) throw new ArgumentNullException("GetGroupByKeyWork.GroupKeys");
            
                // An empty key list returns an empty array at once, with no action state set and
                // no server call.
                if (!work.GroupKeys.Any())
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<Group>>(null, EmptyArray<Group>.Value));
                    return;
                }
            
                this.SetWorkActionState(work.IsBackground, ActionState.GetGroup);

                IEnumerable<Group> entries = EmptyArray<Group>.Value;
                var uncachedKeys = EmptyArray<int>.Value;
                
                // GetFromCache splits the requested keys into entries already cached and keys
                // still missing. ForceRefresh treats every key as missing.
                if(!work.ForceRefresh)
                    GetFromCache(work.GroupKeys, this.cacheManager.GetGroupByKeyCache, out entries, out uncachedKeys);
                else
                    uncachedKeys = work.GroupKeys.ToArray();
                
                if(uncachedKeys.Length > 0)
                {
                    var newEntries = this.DoWebServiceFunc(() => this.GetCoreClientEx(work).GetGroupByKey(uncachedKeys));
                    
                    foreach(var newEntry in newEntries)
                        newEntry.Freeze();
                        
                    // Each requested key is cached, and a key the server did not return is stored
                    // with the null that FirstOrDefault yields.
                    foreach(var uncachedKey in uncachedKeys)
                        this.cacheManager.GetGroupByKeyCache.Add(uncachedKey, newEntries.FirstOrDefault(p => p.Key == uncachedKey));

                    // Cached entries come first and fetched ones follow, so keys [1,2,3] with only
                    // 2 cached give [group 2, then whatever the server returns for 1 and 3].
                    entries = entries.Concat(newEntries);
                }
            
                work.InvokeCallback(new AsyncEndedEventArgs<IList<Group>>(null, entries.ToArray()));
            });
        }
        
        public void DoWork(GetGroupPathWork work)
        {
            if (work == null) throw new ArgumentNullException("work");
            this.DoWorkAction(work, () => {
                if (work.GroupKeys == null) throw new ArgumentNullException("GetGroupPathWork.GroupKeys");
                
                if (!work.GroupKeys.Any())
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<GroupPath>>(null, EmptyArray<GroupPath>.Value));
                    return;
                }
            
                this.SetWorkActionState(work.IsBackground, ActionState.GetGroupPath);

                IEnumerable<GroupPath> entries = EmptyArray<GroupPath>.Value;
                var uncachedKeys = EmptyArray<int>.Value;
                
                if(!work.ForceRefresh)
                    GetFromCache(work.GroupKeys, this.cacheManager.GetGroupPathCache, out entries, out uncachedKeys);
                else
                    uncachedKeys = work.GroupKeys.ToArray();
                
                if(uncachedKeys.Length > 0)
                {
                    var newEntries = this.DoWebServiceFunc(() => this.GetCoreClientEx(work).GetGroupPath(uncachedKeys));
                    
                    foreach(var newEntry in newEntries)
                        newEntry.Freeze();
                        
                    foreach(var uncachedKey in uncachedKeys)
                    {
                        var newEntry = newEntries.FirstOrDefault(p => p.GroupKey == uncachedKey);
                        this.cacheManager.GetGroupPathCache.Add(uncachedKey, newEntry);
                        
                        // The groups inside a fetched path are also indexed by key, so they are
                        // served from the cache next time.
                        if (newEntry != null)
                        {
                            foreach (var group in newEntry.Groups)
                               this.cacheManager.GetGroupByKeyCache.Add(group.Key, group);
                        }
                    }

                    entries = entries.Concat(newEntries);
                }
                
                var entryArray = entries.ToArray();
                for(int i = 0; i < entryArray.Length; i++)
                {
                    // Only paths taken from the cache are rebuilt, and freshly fetched paths pass
                    // through unchanged. Each entry costs one linear scan of uncachedKeys.
                    if(!uncachedKeys.Contains(entryArray[i].GroupKey))
                    {
                        var groupsOfEntry = ReplaceWithCache(entryArray[i].Groups.Select(p => p.Key), entryArray[i].Groups, this.cacheManager.GetGroupByKeyCache);
                        
                        // A new GroupPath is built instead of setting Groups on the cached one,
                        // which was frozen when it was stored.
                        entryArray[i] = new GroupPath(entryArray[i])
                        {
                            Groups = groupsOfEntry
                        };

                        entryArray[i].Freeze();
                    }
                }
            
                work.InvokeCallback(new AsyncEndedEventArgs<IList<GroupPath>>(null, entryArray));
            });
        }
    }
}
