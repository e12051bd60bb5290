/*
 * Serves rank-path, user-count, user, user-standing and expanded-standing requests, each run
 * inside DoWorkAction and answered through the work's InvokeCallback with a null error. Each
 * method checks the matching cacheManager cache first unless ForceRefresh is set, and calls the
 * web service through GetCoreClientEx only for what the cache lacks. The key-based methods split
 * the requested keys into cached results and uncached keys with GetFromCache, fetch only the
 * uncached keys, freeze what comes back, and cache an entry for each uncached key. Expanded
 * standings are built by chaining the standing, group-path and rank-path works through nested
 * callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Client.Caches;
using Weldefen.CoolendarCommonApi;
using Weldefen.CoolendarCommonApi.Collections;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client
{
    partial class SessionWorkHandler : WorkHandler
    {
        #region Work Methods
        /// <summary>
        /// Returns the rank paths for RankKeys. Fetched paths also fill GetRankByKeyCache, and
        /// cached paths are rebuilt so their ranks come from that per-key cache.
        /// </summary>
        public void DoWork(GetRankPathWork work)
        {
            // This check runs before DoWorkAction, so a null work is thrown straight to the
            // caller; the checks inside the lambda run under DoWorkAction.
            if (work == null)
                throw new ArgumentNullException("work");

            DoWorkAction(work, () =>
            {
                if (work.RankKeys == null)
                    throw new ArgumentNullException("GetRankPathWork.RankKeys");

                // An empty key list is answered at once with an empty array, with no action state
                // change and no service call.
                if (!work.RankKeys.Any())
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<RankPath>>(null, EmptyArray<RankPath>.Value));
                    return;
                }

                SetWorkActionState(work.IsBackground, ActionState.GetRankPath);

                // With ForceRefresh these defaults keep the cached part empty, and every requested
                // key is treated as uncached.
                IEnumerable<RankPath> result = EmptyArray<RankPath>.Value;
                int[] uncachedKeys = EmptyArray<int>.Value;

                // Get cache data

                if (!work.ForceRefresh)
                    GetFromCache<int, RankPath>(work.RankKeys, cacheManager.GetRankPathCache, out result, out uncachedKeys);

                else
                    uncachedKeys = work.RankKeys.ToArray();

                if (uncachedKeys.Length > 0)
                {
                    var wsResult = DoWebServiceFunc(() => GetCoreClientEx(work).GetRankPath(uncachedKeys), -1);
                    
                    // Paths are frozen before they are cached, so every instance placed in the
                    // caches here is frozen.
                    Array.ForEach(wsResult, p => p.Freeze());
                    
                    // The loop runs over the requested keys rather than the response, so a key the
                    // service did not return is cached with a null value. Each rank of a returned
                    // path is also indexed by its own key in GetRankByKeyCache.
                    foreach (var uncachedKey in uncachedKeys)
                    {
                        var rankPath = wsResult.FirstOrDefault(p => p.RankKey == uncachedKey);

                        // Adds to cache
                        cacheManager.GetRankPathCache.Add(uncachedKey, rankPath);

                        // Index cache
                        if (rankPath != null)
                            foreach (var item in rankPath.Ranks)
                                cacheManager.GetRankByKeyCache.Add(item.Key, item);
                    }

                    // Concat with cached items
                    result = result.Concat(wsResult);
                }

                // Paths whose RankKey is not among uncachedKeys came from the cache. Those cached
                // instances are frozen, so a copy is built with Ranks swapped for the
                // GetRankByKeyCache entries and then frozen. Example: keys [1, 2] with 1 cached
                // gives uncachedKeys [2], so only the path for 1 is rebuilt.
                var resultArray = result.ToArray();
                for (int i = 0; i < resultArray.Length; i++)
                {
                    if (!uncachedKeys.Contains(resultArray[i].RankKey))
                    {
                        resultArray[i] = new RankPath(resultArray[i])
                        {
                            // Normalize cached Rank
                            Ranks = ReplaceWithCache(resultArray[i].Ranks.Select(p => p.Key), resultArray[i].Ranks, cacheManager.GetRankByKeyCache),
                        };

                        resultArray[i].Freeze();
                    }
                }

                work.InvokeCallback(new AsyncEndedEventArgs<IList<RankPath>>(null, resultArray));
            });
        }

        /// <summary>
        /// Returns the number of users matching Filter, cached per filter.
        /// </summary>
        public void DoWork(GetUserCountWork work)
        {
            if (work == null)
                throw new ArgumentNullException("work");

            DoWorkAction(work, () =>
            {
                if (work.Filter == null)
                    throw new ArgumentNullException("GetUserCountWork.Filter");

                SetWorkActionState(work.IsBackground, ActionState.GetUserCount);

                // The same prepared filter is used as the cache key and as the service argument,
                // so a lookup and a store for equal requests use equal keys.
                UserFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                int? result = null;

                #region Get cache data

                if (!work.ForceRefresh)
                {
                    // A miss is a null entry rather than a null value, so a cached count of 0 is
                    // still a hit.
                    var cachedData = cacheManager.GetUserCountCache.Find(filter);

                    if (cachedData != null)
                        result = cachedData.Value;
                }

                #endregion
                if (result == null)
                {
                    // The fetched count is cached whether or not an entry already existed, which
                    // is also how ForceRefresh replaces a stale count.
                    result = DoWebServiceFunc(() => GetCoreClientEx(work).GetUserCount(filter), -1);

                    #region Update cache

                    cacheManager.GetUserCountCache.Add(filter, result.Value);

                    #endregion
                }

                work.InvokeCallback(new AsyncEndedEventArgs<int>(null, result.Value));
            });
        }

        /// <summary>
        /// Returns users matching Filter, ordered by Sort and limited by Range. Whole lists are
        /// cached per filter and sort, and every fetched user is also cached by key.
        /// </summary>
        public void DoWork(GetUserWork work)
        {
            if (work == null)
                throw new ArgumentNullException("work");

            DoWorkAction(work, () =>
            {
                if (work.Filter == null)
                    throw new ArgumentNullException("GetUserWork.Filter");

                SetWorkActionState(work.IsBackground, ActionState.GetUser);

                UserFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                Range range = CopyNNormalizeNValidateNFreeze(work.Range);
                Sort<UserSortTarget> sort = CopyNNormalizeNValidateNFreeze(work.Sort);

                IList<User> result = null;

                // Range is not part of the key, which is why the list cache is read and written
                // only when range is null.
                var cacheKey = CacheKey.Create(filter, sort);
                
                #region Get cache data

                if (!work.ForceRefresh && range == null)
                {
                    var cachedData = cacheManager.GetUserCache.Find(cacheKey);

                    if (cachedData != null)
                    {
                        result = cachedData.Value;
                        // The cached list's users are swapped for their GetUserByKeyCache entries,
                        // so a user fetched later by key replaces the copy stored with the list.
                        result = ReplaceWithCache(result.Select(p => p.Key), result, cacheManager.GetUserByKeyCache);
                    }
                }

                #endregion
                if (result == null)
                {
                    result = DoWebServiceFunc(() => GetCoreClientEx(work).GetUser(filter, range, sort), -1);

                    #region Update cache

                    // A ranged result is only part of the list, so caching it under the
                    // filter-and-sort key would answer later unranged requests with a partial
                    // list.
                    if (range == null)
                        cacheManager.GetUserCache.Add(cacheKey, result);

                    // Users from ranged queries are indexed too, so GetUserByKeyWork can reuse
                    // them.
                    foreach (var item in result)
                    {
                        item.Freeze();
                        cacheManager.GetUserByKeyCache.Add(item.Key, item);
                    }

                    #endregion
                }

                work.InvokeCallback(new AsyncEndedEventArgs<IList<User>>(null, result));
            });
        }

        /// <summary>
        /// Returns the users for UserKeys, following the same cached-then-fetched pattern as the
        /// rank path method, without rank normalization.
        /// </summary>
        public void DoWork(GetUserByKeyWork work)
        {
            if (work == null)
                throw new ArgumentNullException("work");

            DoWorkAction(work, () =>
            {
                if (work.UserKeys == null)
                    throw new ArgumentNullException("GetUserByKeyWork.UserKeys");

                if (!work.UserKeys.Any())
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<User>>(null, EmptyArray<User>.Value));
                    return;
                }

                SetWorkActionState(work.IsBackground, ActionState.GetUser);

                IEnumerable<User> result = EmptyArray<User>.Value;
                int[] uncachedKeys = EmptyArray<int>.Value;
                
                // Get cache data

                if (!work.ForceRefresh)
                    GetFromCache<int, User>(work.UserKeys, cacheManager.GetUserByKeyCache, out result, out uncachedKeys);

                else
                    uncachedKeys = work.UserKeys.ToArray();

                if (uncachedKeys.Length > 0)
                {
                    var wsResult = DoWebServiceFunc(() => GetCoreClientEx(work).GetUserByKey(uncachedKeys), -1);
                    
                    Array.ForEach(wsResult, p => p.Freeze());
                    
                    // A key missing from the response is cached with a null user.
                    foreach (var uncachedKey in uncachedKeys)
                    {
                        var user = wsResult.FirstOrDefault(p => p.Key == uncachedKey);

                        // Adds to cache
                        cacheManager.GetUserByKeyCache.Add(uncachedKey, user);
                    }

                    // Concat with cached items
		            result = result.Concat(wsResult);
	            }

                // Cached users come before fetched ones, so the output need not follow the order
                // of UserKeys.
                work.InvokeCallback(new AsyncEndedEventArgs<IList<User>>(null, result.ToArray()));
            });
        }

        /// <summary>
        /// Returns the standings of the users in UserKeys, cached per user key; the pattern matches
        /// the user-by-key method.
        /// </summary>
        public void DoWork(GetUserStandingWork work)
        {
            if (work == null)
                throw new ArgumentNullException("work");

            DoWorkAction(work, () =>
            {
                if (work.UserKeys == null)
                    throw new ArgumentNullException("GetUserStandingWork.UserKeys");

                if (!work.UserKeys.Any())
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<UserStanding>>(null, EmptyArray<UserStanding>.Value));
                    return;
                }

                SetWorkActionState(work.IsBackground, ActionState.GetUserStanding);

                IEnumerable<UserStanding> result = EmptyArray<UserStanding>.Value;
                int[] uncachedKeys = EmptyArray<int>.Value;
                
                // Get cache data

                if (!work.ForceRefresh)
                    GetFromCache(work.UserKeys.ToArray(), cacheManager.GetUserStandingCache, out result, out uncachedKeys);

                else
                    uncachedKeys = work.UserKeys.ToArray();

                if (uncachedKeys.Length > 0)
                {
                    var wsResult = DoWebServiceFunc(() => GetCoreClientEx(work).GetUserStanding(uncachedKeys), -1);

                    Array.ForEach(wsResult, p => p.Freeze());
                    
                    // A key the service did not return is cached with a null standing.
                    foreach (var uncachedKey in uncachedKeys)
                    {
                        var userStanding = wsResult.FirstOrDefault(p => p.UserKey == uncachedKey);

                        // Adds to cache
                        cacheManager.GetUserStandingCache.Add(uncachedKey, userStanding);
                    }

                    // Concat with cached items
                    result = result.Concat(wsResult);
                }

                work.InvokeCallback(new AsyncEndedEventArgs<IList<UserStanding>>(null, result.ToArray()));
            });
        }

        /// <summary>
        /// Builds, for each user, the standings with their full group path and optional rank path
        /// attached, cached per user key. Uncached users are handled by running the standing,
        /// group-path and rank-path works in a chain.
        /// </summary>
        public void DoWork(GetUserExpandedStandingWork work)
        {
            if (work == null)
                throw new ArgumentNullException("work");

            DoWorkAction(work, () =>
            {
                if (work.UserKeys == null)
                    throw new ArgumentNullException("GetUserExpandedStandingWork.UserKeys");

                if (!work.UserKeys.Any())
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<UserExpandedStanding>>(null, EmptyArray<UserExpandedStanding>.Value));
                    return;
                }

                SetWorkActionState(work.IsBackground, ActionState.GetUserStanding);

                IEnumerable<UserExpandedStanding> result = EmptyArray<UserExpandedStanding>.Value;
                int[] uncachedKeys = EmptyArray<int>.Value;

                // Get cached data

                if (!work.ForceRefresh)
                    GetFromCache(work.UserKeys.ToArray(), cacheManager.GetUserExpandedStandingCache, out result, out uncachedKeys);

                else
                    uncachedKeys = work.UserKeys.ToArray();

                if (uncachedKeys.Length > 0)
                {
                    // The nested callbacks report failure through IsSuccess and Error instead of
                    // throwing, so the first failure seen is kept here and rethrown after the
                    // chain. The check below and the final callback read exception and result
                    // after the outer DoWork returns, so they rely on the callbacks having run by
                    // then.
                    Exception exception = null;
                    // IsBackground and ForceRefresh are passed on, so a forced refresh also
                    // bypasses the standing, group-path and rank-path caches.
                    DoWork(new GetUserStandingWork(uncachedKeys, (e) =>
                    {
                        if (!e.IsSuccess)
                        {
                            exception = e.Error;
                            return;
                        }

                        var userStandings = e.Result;

                        // Group keys are collected from every standing without removing
                        // duplicates.
                        var groupKeys = new List<int>();
                        foreach (var userStanding in userStandings)
                        {
                            foreach (var standing in userStanding.Standings)
                            {
                                groupKeys.Add(standing.GroupKey);
                            }
                        }

                        DoWork(new GetGroupPathWork(groupKeys, (e2) =>
                            {
                                if (!e2.IsSuccess)
                                {
                                    exception = e2.Error;
                                    return;
                                }

                                var groupPaths = e2.Result;

                                // Standings without a RankKey add no key here, and later get a
                                // null RankPath.
                                var rankKeys = new List<int>();
                                foreach (var userStanding in userStandings)
                                {
                                    foreach (var standing in userStanding.Standings)
                                    {
                                        var rankKey = standing.RankKey;
                                        if (rankKey != null)
                                            rankKeys.Add(standing.RankKey.Value);
                                    }
                                }

                                // If no standing has a RankKey, rankKeys is empty and
                                // GetRankPathWork answers with an empty array without a service
                                // call.
                                DoWork(new GetRankPathWork(rankKeys, (e3) =>
                                    {
                                        if (!e3.IsSuccess)
                                        {
                                            exception = e3.Error;
                                            return;
                                        }

                                        var rankPaths = e3.Result;

                                        var newExpandedStandings = new List<UserExpandedStanding>();

                                        foreach (var userStanding in userStandings)
                                        {
                                            // A user who already has an entry in result reuses
                                            // that entry. Only users created here go into
                                            // newExpandedStandings, so only they are frozen, cached
                                            // and appended.
                                            UserExpandedStanding expandedStanding = result.FirstOrDefault(p => p.UserKey == userStanding.UserKey);

                                            if (expandedStanding == null)
                                            {
                                                expandedStanding = new UserExpandedStanding() { UserKey = userStanding.UserKey, Standings = new List<ExpandedStanding>() };
                                                newExpandedStandings.Add(expandedStanding);
                                            }

                                            foreach (var standing in userStanding.Standings)
                                            {
                                                GroupPath groupPath = groupPaths.FirstOrDefault(p => p.GroupKey == standing.GroupKey);

                                                // A standing whose group path is missing or has no
                                                // groups is left out of the result.
                                                if (groupPath == null || groupPath.Groups.Count == 0)
                                                    continue;

                                                RankPath rankPath = null;
                                                // A standing with a RankKey but no usable rank path
                                                // is left out. Example: RankKey 7 with no path or an
                                                // empty path for 7 is skipped, while RankKey null is
                                                // kept with RankPath null.
                                                if (standing.RankKey != null)
                                                {
                                                    rankPath = rankPaths.FirstOrDefault(p => p.RankKey == standing.RankKey.Value);

                                                    if (rankPath == null || rankPath.Ranks.Count == 0)
                                                        continue;
                                                }
                                                expandedStanding.Standings.Add(new ExpandedStanding()
                                                {
                                                    GroupPath = groupPath.Groups,
                                                    RankPath = rankPath == null ? null : rankPath.Ranks,
                                                    Priority = standing.Priority
                                                });

                                            }
                                        }
                                        
                                        // New entries are frozen only after their Standings lists
                                        // are complete.
                                        foreach (var item in newExpandedStandings)
                                            item.Freeze();
                                        
                                        // An uncached key with no new entry is cached with a null
                                        // value.
                                        foreach (var uncachedKey in uncachedKeys)
                                        {
                                            var userExpandedStanding = newExpandedStandings.FirstOrDefault(p => p.UserKey == uncachedKey);

                                            // Adds to cache
                                            cacheManager.GetUserExpandedStandingCache.Add(uncachedKey, userExpandedStanding);
                                        }

                                        // Concat with cached items
                                        result = result.Concat(newExpandedStandings);
                                    }, work.IsBackground, work.ForceRefresh));

                            }, work.IsBackground, work.ForceRefresh));
                    }, work.IsBackground, work.ForceRefresh));

                    // Rethrowing here hands the nested failure to DoWorkAction and skips the
                    // success callback below.
                    if (exception != null)
                        throw exception;
                }

                // The cached entries come first, then the entries built in the chain.
                work.InvokeCallback(new AsyncEndedEventArgs<IList<UserExpandedStanding>>(null, result.ToArray()));
            });
        }

        #endregion
    }
}
