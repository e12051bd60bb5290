/*
 * Runs folder and file-info requests for a session. Each DoWork checks its work object and hands
 * the real job to DoWorkAction as a delegate, and the answer goes back through
 * work.InvokeCallback. The six read methods return 0 or an empty list without calling the server
 * when MetadataCache reports IsFileReceiveSupported as false. Otherwise they look in a
 * cacheManager cache unless ForceRefresh is set, then call GetCoreClientEx(work) through
 * DoWebServiceFunc and store what comes back. The add, edit and delete methods call the server for
 * any non-empty batch, clear list-related caches, write the affected keys into GetFolderByKeyCache
 * and raise StateChangedEventArgs on the session.
 */
namespace Weldefen.Coolendar2Api.Client
{
	using Caches;
	using CoolendarCommonApi.Collections;
	using DataContracts;
	using Weldefen.CoolendarCommonApi.DataContracts;
	using Weldefen.Coolendar2Api.Client.Tags;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Works;

	internal partial class SessionWorkHandler : WorkHandler
	{
		#region Folders

		public void DoWork(GetFolderCountWork work)
		{
			// This null check on work runs before DoWorkAction, so it throws straight to the
			// caller. Checks on the members of work run inside the delegate.
			if (work == null)
			{
				throw new ArgumentNullException("work");
			}

			this.DoWorkAction(work, delegate
			{
				if (work.Filter == null)
				{
					throw new ArgumentNullException("GetFolderCountWork.Filter");
				}
				// When file receiving is not supported, the count is reported as 0 with no server
				// call, no action state set and nothing cached.
				if (!cacheManager.MetadataCache.Value.IsFileReceiveSupported)
				{
					work.InvokeCallback(new AsyncEndedEventArgs<int>(null, 0));
					return;
				}

				SetWorkActionState(work.IsBackground, ActionState.GetFolderCount);
				FolderFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);

				// result stays null unless the cache holds an entry. The test is on the entry, not
				// its value, so a cached count of 0 is still a hit. With ForceRefresh the lookup
				// is skipped, but the fresh count is still added to the cache.
				int? result = null;
				if (!work.ForceRefresh)
				{
					KeyValue<FolderFilter, int> item = cacheManager.GetFolderCountCache.Find(filter);
					if (item != null)
					{
						result = item.Value;
					}
				}
				if (result == null)
				{
					result = DoWebServiceFunc(() => GetCoreClientEx(work).GetFolderCount(filter), -1);
					cacheManager.GetFolderCountCache.Add(filter, result.Value);
				}

				work.InvokeCallback(new AsyncEndedEventArgs<int>(null, result.Value));
			});
		}

		public void DoWork(GetFolderWork work)
		{
			if (work == null)
			{
				throw new ArgumentNullException("work");
			}

			this.DoWorkAction(work, delegate
			{
				if (work.Filter == null)
				{
					throw new ArgumentNullException("GetFolderWork.Filter");
				}
				if (!cacheManager.MetadataCache.Value.IsFileReceiveSupported)
				{
					work.InvokeCallback(new AsyncEndedEventArgs<IList<Folder>>(null, EmptyArray<Folder>.Value));
					return;
				}

				SetWorkActionState(work.IsBackground, ActionState.GetFolder);
				FolderFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);
				Range range = CopyNNormalizeNValidateNFreeze(work.Range);
				Sort<FolderSortTarget> sort = CopyNNormalizeNValidateNFreeze(work.Sort);

				IList<Folder> result = null;
				// The list cache key is filter plus sort, and range is left out. A request with a
				// Range therefore never reads or writes the list cache: it always reaches the
				// server, and only its individual folders go into GetFolderByKeyCache.
				CacheKey<FolderFilter, Sort<FolderSortTarget>> cacheKey = CacheKey.Create(filter, sort);
				if (!work.ForceRefresh && range == null)
				{
					KeyValue<CacheKey<FolderFilter, Sort<FolderSortTarget>>, IList<Folder>> item = cacheManager.GetFolderCache.Find(cacheKey);
					if (item != null)
					{
						result = item.Value;
						// A cached list is passed, with its keys, through ReplaceWithCache against
						// GetFolderByKeyCache, which the add, edit and delete paths write to.
						result = ReplaceWithCache(result.Select(p => p.Key), result, cacheManager.GetFolderByKeyCache);
					}
				}
				if (result == null)
				{
					result = DoWebServiceFunc(() => GetCoreClientEx(work).GetFolder(filter, range, sort), -1);
					if (range == null)
					{
						cacheManager.GetFolderCache.Add(cacheKey, result);
					}
					// Each fetched folder is frozen and stored by key, even when a range kept the
					// list itself out of the cache.
					foreach (Folder itemIter in result)
					{
						itemIter.Freeze();
						cacheManager.GetFolderByKeyCache.Add(itemIter.Key, itemIter);
					}
				}

				work.InvokeCallback(new AsyncEndedEventArgs<IList<Folder>>(null, result));
			});
		}

		public void DoWork(GetFolderByKeyWork work)
		{
			if (work == null)
			{
				throw new ArgumentNullException("work");
			}

			this.DoWorkAction(work, delegate
			{
				if (work.FolderKeys == null)
				{
					throw new ArgumentNullException("GetFolderByKeyWork.FolderKeys");
				}
				if (!cacheManager.MetadataCache.Value.IsFileReceiveSupported)
				{
					work.InvokeCallback(new AsyncEndedEventArgs<IList<Folder>>(null, EmptyArray<Folder>.Value));
					return;
				}
				if (!work.FolderKeys.Any())
				{
					work.InvokeCallback(new AsyncEndedEventArgs<IList<Folder>>(null, EmptyArray<Folder>.Value));
					return;
				}

				SetWorkActionState(work.IsBackground, ActionState.GetFolder);
				IEnumerable<Folder> result = EmptyArray<Folder>.Value;

				// Without ForceRefresh, GetFromCache splits the keys into folders found in
				// GetFolderByKeyCache (result) and keys still to fetch. With ForceRefresh, every
				// requested key is fetched.
				int[] uncachedKeys = EmptyArray<int>.Value;
				if (!work.ForceRefresh)
				{
					GetFromCache(work.FolderKeys, cacheManager.GetFolderByKeyCache, out result, out uncachedKeys);
				}
				else
				{
					uncachedKeys = work.FolderKeys.ToArray();
				}
				if (uncachedKeys.Length > 0)
				{
					IList<Folder> tempResult = DoWebServiceFunc(() => GetCoreClientEx(work).GetFolderByKey(uncachedKeys), -1);
					foreach (Folder itemIter in tempResult)
					{
						itemIter.Freeze();
					}
					// Every fetched key gets a cache entry. FirstOrDefault yields null for a key
					// the server did not return, so, for example, fetching [4, 9] and getting back
					// only folder 4 stores 4→folder and 9→null.
					foreach (int uncachedKey in uncachedKeys)
					{
						cacheManager.GetFolderByKeyCache.Add(uncachedKey, tempResult.FirstOrDefault(p => p.Key == uncachedKey));
					}
					// Cached folders come before fetched ones, so the order can differ from
					// FolderKeys. With keys [4, 9] and only 9 cached, the answer is folder 9, then
					// folder 4.
					result = result.Concat(tempResult);
				}

				work.InvokeCallback(new AsyncEndedEventArgs<IList<Folder>>(null, result.ToArray()));
			});
		}

		public void DoWork(AddFolderWork work)
		{
			if (work == null)
			{
				throw new ArgumentNullException("work");
			}

			this.DoWorkAction(work, delegate
			{
				if (work.Folders == null)
				{
					throw new ArgumentNullException("AddFolderWork.Folders");
				}
				if (!work.Folders.Any())
				{
					work.InvokeCallback(new AsyncEndedEventArgs<IList<int>>(null, EmptyArray<int>.Value));
					return;
				}

				SetWorkActionState(work.IsBackground, ActionState.AddFolder);
				// Each input folder is copied with new Folder(...) and checked by
				// NormalizeNValidate. The copies, not the caller's objects, are sent and later
				// keyed, frozen and cached.
				Folder[] folders = new Folder[work.Folders.Count];
				for (int i = 0; i < folders.Length; ++i)
				{
					folders[i] = new Folder(work.Folders[i]);
					folders[i].NormalizeNValidate();
				}
				IList<int> result = DoWebServiceFunc(() => GetCoreClientEx(work).AddFolder(folders), -1);

				// Keys are matched to copies by position: result[0] becomes the Key of folders[0],
				// and so on. CreateDate is taken from the local clock, not from the server.
				for (int i = 0; i < result.Count; ++i)
				{
					folders[i].Key = result[i];
					folders[i].CreateDate = DateTimeOffset.Now;
					folders[i].Freeze();
					cacheManager.GetFolderByKeyCache.Add(folders[i].Key, folders[i]);
				}
				// ClearFolderListRelatedCache runs once for the whole batch after the per-key
				// entries are written. Then a FolderAdded event is raised for each entry of
				// folders.
				cacheManager.ClearFolderListRelatedCache();
				foreach (Folder itemIter in folders)
				{
					this.session.Raise(new StateChangedEventArgs(StateType.Folder, TagType.FolderAdded, new FolderAddedTag(itemIter)));
				}

				work.InvokeCallback(new AsyncEndedEventArgs<IList<int>>(null, result));
			});
		}

		public void DoWork(EditFolderWork work)
		{
			if (work == null)
			{
				throw new ArgumentNullException("work");
			}

			this.DoWorkAction(work, delegate
			{
				if (work.Folders == null)
				{
					throw new ArgumentNullException("EditFolderWork.Folders");
				}
				if (!work.Folders.Any())
				{
					work.InvokeCallback(new AsyncEndedEventArgs<IList<int>>(null, EmptyArray<int>.Value));
					return;
				}

				SetWorkActionState(work.IsBackground, ActionState.EditFolder);

				// Edited folders go through CopyNNormalizeNValidateNFreeze and keep the Key the
				// caller set, which is used below to match the returned keys.
				Folder[] folders = new Folder[work.Folders.Count];
				for (int i = 0; i < folders.Length; ++i)
				{
					folders[i] = CopyNNormalizeNValidateNFreeze(work.Folders[i]);
				}

				IList<int> result = DoWebServiceFunc(() => GetCoreClientEx(work).EditFolder(folders), -1);

				cacheManager.ClearFolderListRelatedCache();
				List<Folder> raiseItems = new List<Folder>();
				// Only keys the server returns are cached and announced. Each key is matched to
				// the first sent folder with that Key; with no match, null is stored and no event
				// is raised. Sending folders 3 and 4 and getting back [3] caches folder 3, leaves
				// 4's entry alone and raises one FolderChanged event.
				foreach (int key in result)
				{
					Folder item = folders.FirstOrDefault(p => p.Key == key);
					cacheManager.GetFolderByKeyCache.Add(key, item);
					if (item != null)
					{
						raiseItems.Add(item);
					}
				}
				foreach (Folder itemIter in raiseItems)
				{
					this.session.Raise(new StateChangedEventArgs(StateType.Folder, TagType.FolderChanged, new FolderChangedTag(itemIter)));
				}

				work.InvokeCallback(new AsyncEndedEventArgs<IList<int>>(null, result));
			});
		}

		public void DoWork(DeleteFolderWork work)
		{
			if (work == null)
			{
				throw new ArgumentNullException("work");
			}

			this.DoWorkAction(work, delegate
			{
				if (work.FolderKeys == null)
				{
					throw new ArgumentNullException("DeleteFolderWork.FolderKeys");
				}
				if (!work.FolderKeys.Any())
				{
					work.InvokeCallback(new AsyncEndedEventArgs<int>(null, 0));
					return;
				}

				SetWorkActionState(work.IsBackground, ActionState.DeleteFolder);

				// The cache and event steps below walk the caller's FolderKeys, not the server's
				// count. That count only goes back through the callback.
				int result = DoWebServiceFunc(() => GetCoreClientEx(work).DeleteFolder(work.FolderKeys.ToArray()), -1);

				cacheManager.ClearFolderListRelatedCache();
				cacheManager.ClearFileLinkExpiryCache();
				// Each requested key is stored in GetFolderByKeyCache with a null folder in place
				// of its old entry.
				foreach (int itemIter in work.FolderKeys)
				{
					cacheManager.GetFolderByKeyCache.Add(itemIter, null);
				}
				foreach (int itemIter in work.FolderKeys)
				{
					this.session.Raise(new StateChangedEventArgs(StateType.Folder, TagType.FolderDeleted, new FolderDeletedTag(itemIter)));
				}

				work.InvokeCallback(new AsyncEndedEventArgs<int>(null, result));
			});
		}

		#endregion
		
		#region FileInfos

		public void DoWork(GetFileInfoCountExWork work)
		{
			if (work == null)
			{
				throw new ArgumentNullException("work");
			}

			this.DoWorkAction(work, delegate
			{
				if (work.Filter == null)
				{
					throw new ArgumentNullException("GetFileInfoCountExWork.Filter");
				}
				if (!cacheManager.MetadataCache.Value.IsFileReceiveSupported)
				{
					work.InvokeCallback(new AsyncEndedEventArgs<int>(null, 0));
					return;
				}

				SetWorkActionState(work.IsBackground, ActionState.GetFileInfoCountEx);
				FileInfoFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);
				FileInfoSecurityFilter securityFilter = CopyNNormalizeNValidateNFreeze(work.SecurityFilter);

				int? result = null;
				// The count cache key joins filter and securityFilter, so the same filter with a
				// different security filter is cached as a separate count.
				var cacheKey = CacheKey.Create(filter, securityFilter);
				if (!work.ForceRefresh)
				{
					KeyValue<CacheKey<FileInfoFilter, FileInfoSecurityFilter>, int> item = cacheManager.GetFileInfoCountExCache.Find(cacheKey);
					if (item != null)
					{
						result = item.Value;
					}
				}
				if (result == null)
				{
					result = DoWebServiceFunc(() => GetCoreClientEx(work).GetFileInfoCountEx(filter, securityFilter), -1);
					cacheManager.GetFileInfoCountExCache.Add(cacheKey, result.Value);
				}

				work.InvokeCallback(new AsyncEndedEventArgs<int>(null, result.Value));
			});
		}

		public void DoWork(GetFileInfoExWork work)
		{
			if (work == null)
			{
				throw new ArgumentNullException("work");
			}

			this.DoWorkAction(work, delegate
			{
				if (work.Filter == null)
				{
					throw new ArgumentNullException("GetFileInfoExWork.Filter");
				}
				if (!cacheManager.MetadataCache.Value.IsFileReceiveSupported)
				{
					work.InvokeCallback(new AsyncEndedEventArgs<IList<FileInfo>>(null, EmptyArray<FileInfo>.Value));
					return;
				}

				SetWorkActionState(work.IsBackground, ActionState.GetFileInfoEx);
				FileInfoFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);
				FileInfoSecurityFilter securityFilter = CopyNNormalizeNValidateNFreeze(work.SecurityFilter);
				Range range = CopyNNormalizeNValidateNFreeze(work.Range);
				Sort<FileInfoSortTarget> sort = CopyNNormalizeNValidateNFreeze(work.Sort);

				IList<FileInfo> result = null;
				// As with folders, the list key is filter, security filter and sort, and a
				// non-null range skips both the lookup and the storing of the whole list.
				var cacheKey = CacheKey.Create(filter, securityFilter, sort);
				if (!work.ForceRefresh && range == null)
				{
					KeyValue<CacheKey<FileInfoFilter, FileInfoSecurityFilter, Sort<FileInfoSortTarget>>, IList<FileInfo>> item = cacheManager.GetFileInfoExCache.Find(cacheKey);
					if (item != null)
					{
						result = item.Value;
						result = ReplaceWithCache(result.Select(p => p.Key), result, cacheManager.GetFileInfoByKeyCache);
					}
				}
				if (result == null)
				{
					result = DoWebServiceFunc(() => GetCoreClientEx(work).GetFileInfoEx(filter, securityFilter, range, sort), -1);
					if (range == null)
					{
						cacheManager.GetFileInfoExCache.Add(cacheKey, result);
					}
					foreach (var itemIter in result)
					{
						itemIter.Freeze();
						cacheManager.GetFileInfoByKeyCache.Add(itemIter.Key, itemIter);
					}
				}

				work.InvokeCallback(new AsyncEndedEventArgs<IList<FileInfo>>(null, result));
			});
		}

		#endregion

		#region Others

		public void DoWork(GetFileInfoCountWork work)
		{
			if (work == null)
			{
				throw new ArgumentNullException("work");
			}

			this.DoWorkAction(work, delegate
			{
				if (work.Filter == null)
				{
					throw new ArgumentNullException("GetFileInfoCountWork.Filter");
				}
				if (!cacheManager.MetadataCache.Value.IsFileReceiveSupported)
				{
					work.InvokeCallback(new AsyncEndedEventArgs<int>(null, 0));
					return;
				}

				SetWorkActionState(work.IsBackground, ActionState.GetFileInfoCount);
				FileInfoFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);

				// This follows the GetFolderCountWork pattern but is keyed on the FileInfoFilter
				// alone, in GetFileInfoCountCache, separate from the cache used by
				// GetFileInfoCountExWork.
				int? result = null;
				if (!work.ForceRefresh)
				{
					KeyValue<FileInfoFilter, int> item = cacheManager.GetFileInfoCountCache.Find(filter);
					if (item != null)
					{
						result = item.Value;
					}
				}
				if (result == null)
				{
					result = DoWebServiceFunc(() => GetCoreClientEx(work).GetFileInfoCount(filter), -1);
					cacheManager.GetFileInfoCountCache.Add(filter, result.Value);
				}

				work.InvokeCallback(new AsyncEndedEventArgs<int>(null, result.Value));
			});
		}

		#endregion
	}
}
