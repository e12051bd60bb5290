/*
 * Serves file-info and file-link requests for a session and adds new file infos. Each DoWork
 * overload checks its work object, then does the rest inside DoWorkAction. If the server metadata
 * reports that file receiving is unsupported, the read overloads return an empty array and
 * AddFileInfo throws. Reads take what they can from the cacheManager caches unless ForceRefresh is
 * set, fetch only the rest from the web service, freeze what comes back and store it in the
 * caches. The by-key and link caches filled here are also read by the list and by-target lookups,
 * so the overloads share cache state.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Weldefen.Coolendar2Api.Client.Caches;
using Weldefen.Coolendar2Api.Client.Tags;
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.Collections;
using Weldefen.CoolendarCommonApi.DataContracts;

#endregion

namespace Weldefen.Coolendar2Api.Client
{
    internal partial class SessionWorkHandler : WorkHandler
    {
        /// <summary>
        /// Returns file infos that match a filter, optionally ranged and sorted. A whole list is
        /// cached under its filter and sort only when no range is given, so a ranged page is never
        /// stored as the full answer to a query.
        /// </summary>
        public void DoWork(GetFileInfoWork work)
        {
            // Argument Null Test

            if (work == null)
            {
                // This check runs before DoWorkAction is entered; the other argument checks run
                // inside the action.
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            { // Normalizing and Validating

                if (work.Filter == null)
                {
                    throw new ArgumentNullException("GetFileInfoWork.Filter");
                }

                // An unsupported server is not an error for reads: the callback gets an empty
                // array, and the action state is not set and no remote call is made.
                if (!cacheManager.MetadataCache.Value.IsFileReceiveSupported)
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<FileInfo>>(null, EmptyArray<FileInfo>.Value));
                    return;
                }

                /////////////////////////////////////////////////

                SetWorkActionState(work.IsBackground, ActionState.GetFileInfo);

                /////////////////////////////////////////////////

                FileInfoFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                // The range can be null, which means the whole list; only that case reads or
                // writes the list cache below.
                Range range = CopyNNormalizeNValidateNFreeze(work.Range);
                Sort<FileInfoSortTarget> sort = CopyNNormalizeNValidateNFreeze(work.Sort);

                IList<FileInfo> result = null;

                // The range is not part of the key, which is why ranged results must bypass this
                // cache.
                CacheKey<FileInfoFilter, Sort<FileInfoSortTarget>> key = CacheKey.Create(filter, sort);

                // ForceRefresh skips the cache read only; the fresh list is still written back
                // below when it is unranged.
                if (!work.ForceRefresh && range == null)
                {
                    KeyValue<CacheKey<FileInfoFilter, Sort<FileInfoSortTarget>>, IList<FileInfo>> fromCache =
                        cacheManager.GetFileInfoCache.Find(key);

                    if (fromCache != null)
                    {
                        result = fromCache.Value;
                        // Each item's Key is passed with the list to ReplaceWithCache against
                        // GetFileInfoByKeyCache, which the fetch path below fills with every item
                        // it returns.
                        result = ReplaceWithCache(result.Select(p => p.Key), result, cacheManager.GetFileInfoByKeyCache);
                    }
                }

                /////////////////////////////////////////////////

                if (result == null)
                {
                    result = DoWebServiceFunc(() => GetCoreClientEx(work).GetFileInfo(filter, range, sort));

                    if (range == null)
                    {
                        cacheManager.GetFileInfoCache.Add(key, result);
                    }

                    foreach (var p in result)
                    {
                        // Items are frozen before they enter the shared by-key cache; this happens
                        // for ranged results too.
                        p.Freeze();
                        cacheManager.GetFileInfoByKeyCache.Add(p.Key, p);
                    }
                }

                /////////////////////////////////////////////////

                work.InvokeCallback(new AsyncEndedEventArgs<IList<FileInfo>>(null, result));
            });
        }

        /// <summary>
        /// Looks up file infos by integer key, splitting the keys into cache hits and misses and
        /// sending only the misses to the server.
        /// </summary>
        public void DoWork(GetFileInfoByKeyWork work)
        {
            // Argument Null Test

            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            { // Normalizing and Validating

                if (work.FileInfoKeys == null)
                {
                    throw new ArgumentNullException("GetFileInfoByKeyWork.FileInfoKeys");
                }

                if (!cacheManager.MetadataCache.Value.IsFileReceiveSupported)
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<FileInfo>>(null, EmptyArray<FileInfo>.Value));
                    return;
                }

                // An empty key list is answered without a state change or a remote call.
                if (!work.FileInfoKeys.Any())
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<FileInfo>>(null, EmptyArray<FileInfo>.Value));
                    return;
                }

                /////////////////////////////////////////////////

                SetWorkActionState(work.IsBackground, ActionState.GetFileInfo);

                /////////////////////////////////////////////////

                IEnumerable<FileInfo> result = EmptyArray<FileInfo>.Value;
                int[] uncachedKeys = EmptyArray<int>.Value;

                if (!work.ForceRefresh)
                {
                    // GetFromCache returns the cached items in result and the keys it could not
                    // find in uncachedKeys.
                    GetFromCache(work.FileInfoKeys, cacheManager.GetFileInfoByKeyCache, out result, out uncachedKeys);
                }
                else
                {
                    // ForceRefresh treats every requested key as a miss.
                    uncachedKeys = work.FileInfoKeys.ToArray();
                }

                /////////////////////////////////////////////////

                if (uncachedKeys.Length > 0)
                {
                    IList<FileInfo> unCached =
                        DoWebServiceFunc(() => GetCoreClientEx(work).GetFileInfoByKey(uncachedKeys));

                    foreach (var x in unCached)
                    {
                        x.Freeze();
                    }

                    foreach (int uncachedKey in uncachedKeys)
                    {
                        // Every missed key is written, even one the server returned nothing for;
                        // FirstOrDefault then passes null. For example, with keys 5 and 9 and only
                        // item 5 returned, key 9 is added with null.
                        cacheManager.GetFileInfoByKeyCache.Add(uncachedKey,
                                                               unCached.FirstOrDefault(p => p.Key == uncachedKey));
                    }

                    // Cached hits come first, followed by the fetched items in server order, so
                    // the result is not in request order.
                    result = result.Concat(unCached);
                }

                /////////////////////////////////////////////////

                work.InvokeCallback(new AsyncEndedEventArgs<IList<FileInfo>>(null, result.ToArray()));
            });
        }

        /// <summary>
        /// Uploads metadata for new files and returns their server-assigned keys. Unlike the reads,
        /// an unsupported server throws here.
        /// </summary>
        public void DoWork(AddFileInfoWork work)
        {
            // Argument Null Test

            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            { // Normalizing and Validating

                if (work.FileInfos == null)
                {
                    throw new ArgumentNullException("AddFileInfoWork.FileInfos");
                }

                if (!cacheManager.MetadataCache.Value.IsFileReceiveSupported)
                {
                    throw new InvalidOperationException(Resources.SessionWorkHandler_S_ServerDoesNotSupportFileUpload);
                }

                if (!work.FileInfos.Any())
                {
                    // An empty input gives an empty key list and no remote call.
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<int>>(null, EmptyArray<int>.Value));
                    return;
                }

                /////////////////////////////////////////////////

                SetWorkActionState(work.IsBackground, ActionState.AddFileInfo);

                /////////////////////////////////////////////////

                FileInfo[] fileInfos = new FileInfo[work.FileInfos.Count];
                // The server receives copies of the inputs, each marked not uploaded and
                // normalized; the Key and CreateDate set below are written to these copies.
                for (int i = 0; i < fileInfos.Length; i++)
                {
                    fileInfos[i] = new FileInfo(work.FileInfos[i]);
                    fileInfos[i].IsUploaded = false;
                    fileInfos[i].NormalizeNValidate();
                }

                /////////////////////////////////////////////////

                IList<int> result = DoWebServiceFunc(() => GetCoreClientEx(work).AddFileInfo(fileInfos));

                // Keys are matched by position: result[i] belongs to fileInfos[i]. Only the first
                // result.Count copies get a key, a CreateDate, freezing and a by-key cache entry.
                for (int i = 0; i < result.Count; i++)
                {
                    fileInfos[i].Key = result[i];
                    // The creation date comes from the local clock, in local time, not from the
                    // server.
                    fileInfos[i].CreateDate = DateTime.Now;
                    fileInfos[i].Freeze();
                    cacheManager.GetFileInfoByKeyCache.Add(fileInfos[i].Key, fileInfos[i]);
                }

                // Any cached filter list may now be missing the new files, so list-related caches
                // are cleared before events are raised.
                cacheManager.ClearFileInfoListRelatedCache();

                foreach (var fileInfo in fileInfos)
                {
                    // One FileInfoAdded event is raised per copy, after the caches are updated.
                    session.Raise(new StateChangedEventArgs(StateType.File, TagType.FileInfoAdded,
                                                            new FileInfoAddedTag(fileInfo)));
                }

                // The callback receives the server's key list in input order.
                work.InvokeCallback(new AsyncEndedEventArgs<IList<int>>(null, result));
            });
        }

        /// <summary>
        /// Fetches file links by composite FileLinkKey. It uses the same hit and miss scheme as the
        /// by-key lookup, and a fetched link is matched to a key with Equals.
        /// </summary>
        public void DoWork(GetFileLinkWork work)
        {
            // Argument Null Test

            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            { // Normalizing and Validating

                if (work.FileLinkKeys == null)
                {
                    throw new ArgumentNullException("GetFileLinkWork.FileLinkKeys");
                }

                if (!cacheManager.MetadataCache.Value.IsFileReceiveSupported)
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<FileLink>>(null, EmptyArray<FileLink>.Value));
                    return;
                }

                if (!work.FileLinkKeys.Any())
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<FileLink>>(null, EmptyArray<FileLink>.Value));
                    return;
                }

                SetWorkActionState(work.IsBackground, ActionState.GetFileLink);

                FileLinkKey[] fileLinkKeys = new FileLinkKey[work.FileLinkKeys.Count];
                for (int i = 0; i < fileLinkKeys.Length; i++)
                {
                    // Keys are copied, normalized and frozen before they are used as cache keys,
                    // so later changes to the caller's objects cannot alter cache entries.
                    fileLinkKeys[i] = new FileLinkKey(work.FileLinkKeys[i]);
                    fileLinkKeys[i].NormalizeNValidate();
                    fileLinkKeys[i].Freeze();
                }

                /////////////////////////////////////////////////

                IEnumerable<FileLink> result = EmptyArray<FileLink>.Value;
                FileLinkKey[] uncachedKeys = EmptyArray<FileLinkKey>.Value;

                if (!work.ForceRefresh)
                {
                    GetFromCache(fileLinkKeys, cacheManager.GetFileLinkCache, out result, out uncachedKeys);
                }
                else
                {
                    uncachedKeys = fileLinkKeys;
                }

                /////////////////////////////////////////////////

                if (uncachedKeys.Length > 0)
                {
                    IList<FileLink> unCached =
                        DoWebServiceFunc(() => GetCoreClientEx(work).GetFileLink(uncachedKeys));

                    foreach (var x in unCached)
                    {
                        x.Freeze();
                    }

                    foreach (FileLinkKey uncachedKey in uncachedKeys)
                    {
                        // A key with no matching link from the server is added with null, as in
                        // the by-key lookup.
                        cacheManager.GetFileLinkCache.Add(uncachedKey,
                                                          unCached.FirstOrDefault(p => p.Key.Equals(uncachedKey)));
                    }

                    result = result.Concat(unCached);
                }

                /////////////////////////////////////////////////

                work.InvokeCallback(new AsyncEndedEventArgs<IList<FileLink>>(null, result.ToArray()));
            });
        }

        /// <summary>
        /// Finds all links attached to each target. A single target maps to an array of links, and
        /// that array is cached per target.
        /// </summary>
        public void DoWork(GetFileLinkByTargetWork work)
        {
            // Argument Null Test

            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            { // Normalizing and Validating

                if (work.FileLinkTargets == null)
                {
                    throw new ArgumentNullException("GetFileLinkByTargetWork.FileLinkTargets");
                }

                if (!cacheManager.MetadataCache.Value.IsFileReceiveSupported)
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<FileLink>>(null, EmptyArray<FileLink>.Value));
                    return;
                }

                if (!work.FileLinkTargets.Any())
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<FileLink>>(null, EmptyArray<FileLink>.Value));
                    return;
                }

                SetWorkActionState(work.IsBackground, ActionState.GetFileLink);

                FileLinkTarget[] fileLinkTargets = new FileLinkTarget[work.FileLinkTargets.Count];
                for (int i = 0; i < fileLinkTargets.Length; i++)
                {
                    fileLinkTargets[i] = new FileLinkTarget(work.FileLinkTargets[i]);
                    fileLinkTargets[i].NormalizeNValidate();
                    fileLinkTargets[i].Freeze();
                }

                /////////////////////////////////////////////////

                IEnumerable<FileLink> result = EmptyArray<FileLink>.Value;
                IEnumerable<FileLinkTarget> uncachedKeys = EmptyArray<FileLinkTarget>.Value;

                if (!work.ForceRefresh)
                {
                    GetFromCache(fileLinkTargets, cacheManager.GetFileLinkByTargetCache, out result, out uncachedKeys);
                    // Cached per-target links are passed by their Key to ReplaceWithCache against
                    // GetFileLinkCache.
                    result = ReplaceWithCache(result.Select(p => p.Key), result, cacheManager.GetFileLinkCache);
                }
                else
                {
                    uncachedKeys = fileLinkTargets;
                }

                /////////////////////////////////////////////////

                if (uncachedKeys.Any())
                {
                    IList<FileLink> unCached =
                        DoWebServiceFunc(() => GetCoreClientEx(work).GetFileLinkByTarget(uncachedKeys.ToArray()));

                    foreach (var x in unCached)
                    {
                        x.Freeze();
                        // Each fetched link is also stored by its own key in GetFileLinkCache,
                        // which GetFileLinkWork reads.
                        cacheManager.GetFileLinkCache.Add(x.Key, x);
                    }

                    foreach (FileLinkTarget uncachedKey in uncachedKeys)
                    {
                        // Each missed target gets the links whose Key.Target equals it. With
                        // targets A and B and links L1 and L2 both on A, A stores [L1, L2] and B
                        // stores an empty array.
                        cacheManager.GetFileLinkByTargetCache.Add(uncachedKey,
                                                                  unCached.Where(p => p.Key.Target.Equals(uncachedKey)).
                                                                      ToArray());
                    }

                    result = result.Concat(unCached);
                }

                /////////////////////////////////////////////////

                work.InvokeCallback(new AsyncEndedEventArgs<IList<FileLink>>(null, result.ToArray()));
            });
        }

        /// <summary>
        /// Same scheme as the by-target lookup, but the links are grouped by the integer
        /// FileInfoKey inside each link's key.
        /// </summary>
        public void DoWork(GetFileLinkByFileInfoKeyWork work)
        {
            // Argument Null Test

            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            { // Normalizing and Validating

                if (work.FileInfoKeys == null)
                {
                    throw new ArgumentNullException("GetFileLinkByFileInfoKeyWork.FileInfoKeys");
                }

                if (!cacheManager.MetadataCache.Value.IsFileReceiveSupported)
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<FileLink>>(null, EmptyArray<FileLink>.Value));
                    return;
                }

                if (!work.FileInfoKeys.Any())
                {
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<FileLink>>(null, EmptyArray<FileLink>.Value));
                    return;
                }

                SetWorkActionState(work.IsBackground, ActionState.GetFileLink);
                /////////////////////////////////////////////////

                IEnumerable<FileLink> result = EmptyArray<FileLink>.Value;
                IEnumerable<int> uncachedKeys = EmptyArray<int>.Value;

                if (!work.ForceRefresh)
                {
                    GetFromCache(work.FileInfoKeys, cacheManager.GetFileLinkByFileInfoKeyCache, out result,
                                 out uncachedKeys);
                    result = ReplaceWithCache(result.Select(p => p.Key), result, cacheManager.GetFileLinkCache);
                }
                else
                {
                    // Under ForceRefresh this is the caller's own sequence, which Any, ToArray and
                    // the foreach below each enumerate separately.
                    uncachedKeys = work.FileInfoKeys;
                }

                /////////////////////////////////////////////////

                if (uncachedKeys.Any())
                {
                    IList<FileLink> unCached =
                        DoWebServiceFunc(() => GetCoreClientEx(work).GetFileLinkByFileInfoKey(uncachedKeys.ToArray()));

                    foreach (var x in unCached)
                    {
                        x.Freeze();
                        cacheManager.GetFileLinkCache.Add(x.Key, x);
                    }

                    foreach (int uncachedKey in uncachedKeys)
                    {
                        // Each missed file key stores the links whose Key.FileInfoKey equals it; a
                        // key with no links stores an empty array.
                        cacheManager.GetFileLinkByFileInfoKeyCache.Add(uncachedKey,
                                                                       unCached.Where(
                                                                           p => p.Key.FileInfoKey == uncachedKey)
                                                                           .ToArray());
                    }

                    result = result.Concat(unCached);
                }

                /////////////////////////////////////////////////

                work.InvokeCallback(new AsyncEndedEventArgs<IList<FileLink>>(null, result.ToArray()));
            });
        }
    }
}
