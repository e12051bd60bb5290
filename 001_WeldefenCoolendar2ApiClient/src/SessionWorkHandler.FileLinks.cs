/*
 * Handles the session's file-link requests: it reads the file links attached to the synchronized
 * calendars, schedules and tasks, adds links, and deletes them by link key, by target or by file
 * info key. Each handler checks its work for null and runs its body through DoWorkAction. It
 * reports progress with SetWorkActionState and calls the web service. It then updates the cache
 * manager, raises StateChangedEventArgs on the session and invokes the work's callback last. The
 * sync read nests three other sync works before it queries links by target. CloseAsync detaches
 * the service client and shuts it down on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldefen.Coolendar2Api.Client.Caches;
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Client.Tags;
using Collections = Weldefen.CoolendarCommonApi.Collections;

namespace Weldefen.Coolendar2Api.Client
{
	/// <summary>
	/// Session 클래스의 Request 메소드들을 처리하기 위한 클래스.
	/// Thread-Safe하지 않고 Session 클래스를 구현하기 위한 부수적인 역할만을 수행하기 때문에
	/// Session 클래스의 내부 멤버로 인식하면 됨.
	/// </summary>
	internal partial class SessionWorkHandler : WorkHandler
	{
		#region Sync FileLink File

		#region GetSyncFileLink

		/// <summary>
		/// The sync list comes from SyncFileLinkCache unless ForceRefresh is set. When it is
		/// missing, it is rebuilt from the synced calendars, schedules and tasks, stored, and
		/// compared with the previous list so that events describe only what differs.
		/// </summary>
		public void DoWork(GetSyncFileLinkWork work)
		{
			if ((object)work == null) throw new ArgumentNullException("work");

			DoWorkAction(work, delegate()
			{
				SetWorkActionState(work.IsBackground, ActionState.GetFileLink);

				IList<FileLink> syncFileLinks = null;

				if (work.ForceRefresh == false)
				{
					syncFileLinks = this.cacheManager.SyncFileLinkCache.Value;

					// Passes the cached list's keys and items, together with GetFileLinkCache, to
					// ReplaceWithCache, so the per-link cache is consulted for each entry of the
					// cached list.
					if (syncFileLinks != null)
						syncFileLinks = WorkHandler.ReplaceWithCache(syncFileLinks.Select(p => p.Key), syncFileLinks, this.cacheManager.GetFileLinkCache);
				}

				if (syncFileLinks == null)
				{
					// Each nested work reports through its callback. A failure is stored here and
					// rethrown right after that call, so one failing source stops the rebuild
					// instead of producing a partial list.
					Exception capturedError = null;
					// Starts as an empty array, so the Select calls below still have something to
					// enumerate if the callback never assigns a result.
					IList<Calendar> syncCalendars = Collections.EmptyArray<Calendar>.Value;
					{
						this.DoWork(new GetSyncCalendarWork(e =>
						{
							if (e.IsSuccess)
								syncCalendars = e.Result;
							else
								capturedError = e.Error;
						}, true, false));

						if (capturedError != null) throw capturedError;
					}

					IList<Schedule> syncSchedules = Collections.EmptyArray<Schedule>.Value;
					{
						this.DoWork(new GetSyncRealScheduleWork(e =>
						{
							if (e.IsSuccess)
								syncSchedules = e.Result;
							else
								capturedError = e.Error;
						}, true, false));

						if (capturedError != null) throw capturedError;
					}

					IList<Task> syncTasks = Collections.EmptyArray<Task>.Value;
					{
						this.DoWork(new GetSyncTaskWork(e =>
						{
							if (e.IsSuccess)
								syncTasks = e.Result;
							else
								capturedError = e.Error;
						}, true, false));

						if (capturedError != null) throw capturedError;
					}

					// Each synced calendar, schedule and task becomes one FileLinkTarget of the
					// matching type, and Distinct drops repeated targets. For example, 2
					// calendars, 3 schedules and no tasks give 5 targets.
					var fileLinkTargets = syncCalendars.Select(calendar => new FileLinkTarget(true) { Type = FileLinkTargetType.Calendar, Key = calendar.Key }).Concat(
						syncSchedules.Select(schedule => new FileLinkTarget(true) { Type = FileLinkTargetType.Schedule, Key = schedule.Key })).Concat(
						syncTasks.Select(task => new FileLinkTarget(true) { Type = FileLinkTargetType.Task, Key = task.Key })
					).Distinct();

					// Unlike the three source works, this query passes on the caller's own
					// IsBackground and ForceRefresh values.
					this.DoWork(new GetFileLinkByTargetWork(fileLinkTargets.ToArray(), e =>
					{
						if (e.IsSuccess)
							syncFileLinks = e.Result;
						else
							capturedError = e.Error;
					}, work.IsBackground, work.ForceRefresh));

					if (capturedError != null) throw capturedError;

					// Set again because the nested works ran in between and may have reported
					// other states.
					SetWorkActionState(work.IsBackground, ActionState.GetFileLink);

					// The old list is read before it is overwritten so that FindDifference can
					// compare the old and new lists.
					var prevCache = this.cacheManager.SyncFileLinkCache.Value;
					{
						this.cacheManager.SyncFileLinkCache.Value = syncFileLinks;
					}

					// The first comparer pairs old and new links by Key, and the second decides
					// whether a pair differs. The actions raise added, changed and deleted events
					// with the tag flag true, where the add and delete handlers below pass false.
					FindDifference
					(
						syncFileLinks,
						prevCache,
						(x, y) => x.Key.Equals(y.Key),
						(x, y) => x.Equals(y),
						item => this.session.Raise(new StateChangedEventArgs(StateType.File, TagType.FileLinkAdded, new FileLinkAddedTag(item, true))),
						item => this.session.Raise(new StateChangedEventArgs(StateType.File, TagType.FileLinkChanged, new FileLinkChangedTag(item, true))),
						item => this.session.Raise(new StateChangedEventArgs(StateType.File, TagType.FileLinkDeleted, new FileLinkDeletedTag(item.Key, true)))
					);
				}

				// Events are raised only on the rebuild path. A cache hit just returns the list.
				work.InvokeCallback(new AsyncEndedEventArgs<IList<FileLink>>(null, syncFileLinks));
			});
		}

		#endregion

		#region AddFileLink

		/// <summary>
		/// An empty list calls back with an empty int array and makes no service call. Otherwise
		/// all links go to the service in one call, are cached one by one, and a plain Success is
		/// reported.
		/// </summary>
		public void DoWork(AddFileLinkWork work)
		{
			if ((object)work == null) throw new ArgumentNullException("work");

			DoWorkAction(work, delegate()
			{
				if ((object)work.FileLinks == null) throw new ArgumentNullException("AddFileLinkWork.FileLinks");
				if (work.FileLinks.Any() == false) { work.InvokeCallback(new AsyncEndedEventArgs<IList<int>>(null, Collections.EmptyArray<int>.Value)); return; }

				SetWorkActionState(work.IsBackground, ActionState.AddFileLink);

				// Works on copies so the caller's objects are left unchanged. Every copy is
				// validated before the service call, so one invalid link stops the whole batch.
				var fileLinks = new FileLink[work.FileLinks.Count];
				for (int i = 0; i < fileLinks.Length; i++)
				{
					fileLinks[i] = new FileLink(work.FileLinks[i]);
					fileLinks[i].NormalizeNValidate();
				}

				DoWebServiceAction(() => this.GetCoreClientEx(work).AddFileLink(fileLinks), -1);
				foreach (var fileLink in fileLinks)
				{
					// The creation date comes from the local clock after the call succeeds, not
					// from the service.
					fileLink.CreateDate = DateTime.Now;
					fileLink.Freeze();
					this.cacheManager.GetFileLinkCache.Add(fileLink.Key, fileLink);
				}

				// A null sync list makes the next GetSyncFileLink rebuild and diff it.
				this.cacheManager.SyncFileLinkCache.Value = null;
				this.cacheManager.ClearFileLinkListRelatedCache();

				foreach (var fileLink in fileLinks)
				{
					this.session.Raise(new StateChangedEventArgs(StateType.File, TagType.FileLinkAdded, new FileLinkAddedTag(fileLink, false)));
				}

				work.InvokeCallback(AsyncEndedEventArgs.Success);
			});
		}

		#endregion

		#region DeleteFileLink

		/// <summary>
		/// The keys are copied, validated and frozen. The count returned by the service is passed
		/// to the callback, and an empty input returns 0 without a call.
		/// </summary>
		public void DoWork(DeleteFileLinkWork work)
		{
			if ((object)work == null) throw new ArgumentNullException("work");

			DoWorkAction(work, delegate()
			{
				if ((object)work.FileLinkKeys == null) throw new ArgumentNullException("DeleteFileLinkWork.FileLinkKeys");
				if (work.FileLinkKeys.Any() == false) { work.InvokeCallback(new AsyncEndedEventArgs<int>(null, 0)); return; }

				SetWorkActionState(work.IsBackground, ActionState.DeleteFileLink);

				var fileLinkKeys = new FileLinkKey[work.FileLinkKeys.Count];
				for (int i = 0; i < fileLinkKeys.Length; i++)
				{
					fileLinkKeys[i] = new FileLinkKey(work.FileLinkKeys[i]);
					fileLinkKeys[i].NormalizeNValidate();
					fileLinkKeys[i].Freeze();
				}

				var result = DoWebServiceFunc(() => this.GetCoreClientEx(work).DeleteFileLink(fileLinkKeys), -1);

				this.cacheManager.ClearFileLinkListRelatedCache();

				foreach (var fileLinkKey in fileLinkKeys)
				{
					// Stores null under each deleted key instead of removing the entry, so the
					// per-link cache records that the link is gone.
					this.cacheManager.GetFileLinkCache.Add(fileLinkKey, null);
				}

				foreach (var fileLinkKey in fileLinkKeys)
				{
					this.session.Raise(new StateChangedEventArgs(StateType.File, TagType.FileLinkDeleted, new FileLinkDeletedTag(fileLinkKey, false)));
				}

				work.InvokeCallback(new AsyncEndedEventArgs<int>(null, result));
			});
		}

		#endregion

		#region DeleteFileLinkByTarget

		/// <summary>
		/// The affected link keys are never known here. The sync list and the expiry caches are
		/// therefore dropped, and one event is raised per target rather than per link.
		/// </summary>
		public void DoWork(DeleteFileLinkByTargetWork work)
		{
			if ((object)work == null) throw new ArgumentNullException("work");

			DoWorkAction(work, delegate()
			{
				if ((object)work.FileLinkTargets == null) throw new ArgumentNullException("DeleteFileLinkByTargetWork.FileLinkTargets");
				if (work.FileLinkTargets.Any() == false) { work.InvokeCallback(new AsyncEndedEventArgs<int>(null, 0)); return; }

				SetWorkActionState(work.IsBackground, ActionState.DeleteFileLink);

				var fileLinkTargets = new FileLinkTarget[work.FileLinkTargets.Count];
				for (int i = 0; i < fileLinkTargets.Length; i++)
				{
					fileLinkTargets[i] = new FileLinkTarget(work.FileLinkTargets[i]);
					fileLinkTargets[i].NormalizeNValidate();
					fileLinkTargets[i].Freeze();
				}

				var result = DoWebServiceFunc(() => this.GetCoreClientEx(work).DeleteFileLinkByTarget(fileLinkTargets), -1);

				this.cacheManager.SyncFileLinkCache.Value = null;
				this.cacheManager.ClearFileLinkExpiryCache();

				foreach (var fileLinkTarget in fileLinkTargets)
				{
					this.session.Raise(new StateChangedEventArgs(StateType.File, TagType.FileLinkDeletedByTarget, new FileLinkDeletedByTargetTag(fileLinkTarget)));
				}

				work.InvokeCallback(new AsyncEndedEventArgs<int>(null, result));
			});
		}

		#endregion

		#region DeleteFileLinkByFileInfoKey

		/// <summary>
		/// The keys are sent as given, without copying or validation. One event is raised for each
		/// entry of work.FileInfoKeys, so a repeated key produces a repeated event.
		/// </summary>
		public void DoWork(DeleteFileLinkByFileInfoKeyWork work)
		{
			if ((object)work == null) throw new ArgumentNullException("work");

			DoWorkAction(work, delegate()
			{
				if ((object)work.FileInfoKeys == null) throw new ArgumentNullException("DeleteFileLinkByFileInfoKeyWork.FileInfoKeys");
				if (work.FileInfoKeys.Any() == false) { work.InvokeCallback(new AsyncEndedEventArgs<int>(null, 0)); return; }

				SetWorkActionState(work.IsBackground, ActionState.DeleteFileLink);

				var result = DoWebServiceFunc(() => this.GetCoreClientEx(work).DeleteFileLinkByFileInfoKey(work.FileInfoKeys.ToArray()), -1);

				this.cacheManager.SyncFileLinkCache.Value = null;
				this.cacheManager.ClearFileLinkExpiryCache();

				foreach (var fileInfoKey in work.FileInfoKeys)
				{
					this.session.Raise(new StateChangedEventArgs(StateType.File, TagType.FileLinkDeletedByFileInfoKey, new FileLinkDeletedByFileInfoKeyTag(fileInfoKey)));
				}

				work.InvokeCallback(new AsyncEndedEventArgs<int>(null, result));
			});
		}

		#endregion

		#endregion

		/// <summary>
		/// Clears the field before queuing, so the handler no longer holds the client. Close runs
		/// on a thread pool thread. If Close throws, Abort is tried, and any error from Abort is
		/// ignored.
		/// </summary>
		public override void CloseAsync()
		{
			var prevCoreClientEx = this.coreClientEx;
			this.coreClientEx = null;

			if (prevCoreClientEx != null)
			{
				System.Threading.ThreadPool.QueueUserWorkItem(delegate(object state)
				{
					if (prevCoreClientEx != null)
					{
						try
						{
							prevCoreClientEx.Close();
						}
						catch
						{
							try
							{
								prevCoreClientEx.Abort();
							}
							catch
							{
							}
						}
					}
				});
			}
		}
	}
}
