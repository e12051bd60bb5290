/*
 * Loads ranks and rank counts for a session, following the same cache-first pattern as the group
 * handlers. Query inputs are normalized and frozen into cache keys. The session caches answer
 * unless ForceRefresh is set, and the core web service fills each miss. Every fetched rank is
 * frozen and indexed in GetRankByKeyCache, which serves key lookups and re-resolves entries of
 * cached rank lists.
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
        public void DoWork(GetRankCountWork work)
        {
            if (work == null) throw new ArgumentNullException("work");
            this.DoWorkAction(work, () => {
                if (work.Filter == null) throw new ArgumentNullException("GetRankCountWork.Filter");
                this.SetWorkActionState(work.IsBackground, ActionState.GetRankCount);
            
                // Normalizing before lookup lets equivalent filters share one cached count.
                var filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                int? retVal = null;
                    
                if(!work.ForceRefresh)
                {
                    var cache = this.cacheManager.GetRankCountCache.Find(filter);
                    if (cache != null)
                        retVal = cache.Value;
                }
            
                if(retVal == null)
                {
                    // A server count is cached under the filter even after a forced refresh,
                    // replacing what later lookups see.
                    retVal = this.DoWebServiceFunc(() => this.GetCoreClientEx(work).GetRankCount(filter));
            
                    this.cacheManager.GetRankCountCache.Add(filter, retVal.Value);
                }
            
                work.InvokeCallback(new AsyncEndedEventArgs<int>(null, retVal.Value));
            });
        }

        public void DoWork(GetRankWork work)
        {
            if (work == null) throw new ArgumentNullException("work");
            this.DoWorkAction(work, () => {
                if (work.Filter == null) throw new ArgumentNullException("GetRankWork.Filter");
                this.SetWorkActionState(work.IsBackground, ActionState.GetRank);
            
                var filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                var range = CopyNNormalizeNValidateNFreeze(work.Range);
                var sort = CopyNNormalizeNValidateNFreeze(work.Sort);
                
                IList<Rank> entries = null;
                var cacheKey = CacheKey.Create(filter, sort);
                
                // Ranged queries bypass the list cache because only full, unranged results are
                // kept there.
                if(!work.ForceRefresh && range == null)
                {
                    var cache = this.cacheManager.GetRankCache.Find(cacheKey);
                    if(cache != null)
                    {
                        entries = cache.Value;
                    
                        // Cached list entries are swapped for their current GetRankByKeyCache
                        // entries, matched by rank key.
                        entries = ReplaceWithCache(entries.Select(p => p.Key), entries, this.cacheManager.GetRankByKeyCache);
                    }
                }

                if(entries == null)
                {
                    entries = this.DoWebServiceFunc(() => this.GetCoreClientEx(work).GetRank(filter, range, sort));
                
                    // A list is stored only when no range was requested, matching the lookup
                    // condition above.
                    if(range == null)
                    {
                        this.cacheManager.GetRankCache.Add(cacheKey, entries);
                    }
                
                    foreach(var entry in entries)
                    {
                        // Frozen before indexing, because cached ranks are shared with every later
                        // caller.
                        entry.Freeze();
                        this.cacheManager.GetRankByKeyCache.Add(entry.Key, entry);
                    }
                }
            
                work.InvokeCallback(new AsyncEndedEventArgs<IList<Rank>>(null, entries));
            });
        }

        public void DoWork(GetRankByKeyWork work)
        {
            if (work == null) throw new ArgumentNullException("work");
            this.DoWorkAction(work, () => {
                if (work.RankKeys == null) throw new ArgumentNullException("GetRankByKeyWork.RankKeys");
            
                // An empty request completes immediately with an empty array and makes no server
                // call.
                if (!work.RankKeys.Any())
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<Rank>>(null, EmptyArray<Rank>.Value));
                    return;
                }
            
                this.SetWorkActionState(work.IsBackground, ActionState.GetRank);

                IEnumerable<Rank> entries = EmptyArray<Rank>.Value;
                var uncachedKeys = EmptyArray<int>.Value;
                
                // Without ForceRefresh, only keys that GetFromCache reports as missing are sent to
                // the server.
                if(!work.ForceRefresh)
                    GetFromCache(work.RankKeys, this.cacheManager.GetRankByKeyCache, out entries, out uncachedKeys);
                else
                    uncachedKeys = work.RankKeys.ToArray();
                
                if(uncachedKeys.Length > 0)
                {
                    var newEntries = this.DoWebServiceFunc(() => this.GetCoreClientEx(work).GetRankByKey(uncachedKeys));
                    
                    foreach(var newEntry in newEntries)
                        newEntry.Freeze();
                        
                    // Keys the server did not return are cached as null, the FirstOrDefault
                    // default.
                    foreach(var uncachedKey in uncachedKeys)
                        this.cacheManager.GetRankByKeyCache.Add(uncachedKey, newEntries.FirstOrDefault(p => p.Key == uncachedKey));

                    // Results list cached ranks before fetched ones, so the output need not follow
                    // the order of RankKeys.
                    entries = entries.Concat(newEntries);
                }
            
                work.InvokeCallback(new AsyncEndedEventArgs<IList<Rank>>(null, entries.ToArray()));
            });
        }
    }
}
