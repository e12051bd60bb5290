/*
 * Base for worker classes that run web-service calls on the thread pool. The calling thread blocks
 * until the call finishes or the shared StatedThreader signals an end request. Subclasses can also
 * read and set the foreground or background action state on that threader. They can merge service
 * results with keyed caches and copy data contracts into normalized, frozen instances. They can
 * also sort exceptions into disconnection causes and map them to ConnectionInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Weldefen.Coolendar2Api.Client.Caches;
using Weldefen.Coolendar2Api.WcfServices;
using Weldefen.CoolendarCommonApi;
using Weldefen.CoolendarCommonApi.Collections;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client
{
	internal abstract class WorkHandler : IDisposable
	{
		private StatedThreader statedThreader;

		public WorkHandler(StatedThreader statedThreader) {
			this.statedThreader = statedThreader;
		}

		protected ActionState GetWorkActionState(bool isBackground) {
			return isBackground ? this.statedThreader.BackgroundActionState : this.statedThreader.ActionState;
		}

		protected void SetWorkActionState(bool isBackground, ActionState actionState) {
			if (isBackground)
				this.statedThreader.BackgroundActionState = actionState;
			else
				this.statedThreader.ActionState = actionState;
		}

		/// <summary>
		/// Blocks until the action finishes, an end-request handle fires, or millisecondsTimeout
		/// elapses (-1 waits forever). The end request is checked before the captured exception, so
		/// it wins even if the action also failed. On timeout or end request the pool work item
		/// keeps running.
		/// </summary>
		protected void DoWebServiceAction(Action action, int millisecondsTimeout = -1) {
			var waitEvent = new ManualResetEvent(false);
			Exception exception = null;
			ThreadPool.QueueUserWorkItem(state => {
				try {
					action();
				}
				catch (Exception e) {
					exception = e;
				}
				waitEvent.Set();
			});
			// Adds waitEvent to the threader's end-request handles so WaitAny wakes on whichever
			// signals first.
			var handles = this.statedThreader.GetEndRequestedWaitHandlesWith(waitEvent);
			var result = WaitHandle.WaitAny(handles, millisecondsTimeout);

			if (result == WaitHandle.WaitTimeout)
				throw new Exception("DoWebServiceAction is timed out.");

			if (this.statedThreader.IsEndRequested())
				throw StatedThreaderEndRequestedException.Instance;

			if (exception != null)
				throw exception;
		}

		/// <summary>
		/// Uses the same wait and error order as DoWebServiceAction. The result of func is returned
		/// only when the call completed with no end request and no exception.
		/// </summary>
		protected T DoWebServiceFunc<T>(Func<T> func, int millisecondsTimeout = -1) {
			var result = default(T);

			var waitEvent = new ManualResetEvent(false);
			Exception exception = null;
			ThreadPool.QueueUserWorkItem(state => {
				try {
					result = func();
				}
				catch (Exception e) {
					exception = e;
				}
				waitEvent.Set();
			});
			var handles = this.statedThreader.GetEndRequestedWaitHandlesWith(waitEvent);
			var value = WaitHandle.WaitAny(handles, millisecondsTimeout);

			if (value == WaitHandle.WaitTimeout)
				throw new Exception("DoWebServiceFunc is timed out.");

			if (this.statedThreader.IsEndRequested())
				throw StatedThreaderEndRequestedException.Instance;

			if (exception != null)
				throw exception;

			return result;
		}

		/// <summary>
		/// Overwrites items by position with cached values, so keys and items must line up by
		/// index. Example: keys [a,b,c] with b cached as null gives position 1 null, which is then
		/// dropped, leaving two items.
		/// </summary>
		protected static IList<TValue> ReplaceWithCache<TKey, TValue>(

			IEnumerable<TKey> keys, IEnumerable<TValue> items, KeyedCache<TKey, TValue> cache) {

			var orderedItems = items.ToArray();

			if (orderedItems.Length == 0)
				return orderedItems;

			var cacheResult = cache.Find(keys);

			var i = 0;
			var any = false;
			foreach (var key in keys) {
				var cacheItem = cacheResult.FirstOrDefault(p => p.Key.Equals(key));
				if (cacheItem != null) {
					orderedItems[i] = cacheItem.Value;
					// A cached null marks that item for removal once the loop ends.
					any = any || cacheItem.Value == null;
				}
				i++;
			}

			return any ? orderedItems.Where(p => p != null).ToArray() : orderedItems;
		}

		/// <summary>
		/// Any key found in the cache result counts as cached, even with a null value. Only keys
		/// absent from the result are returned, without duplicates.
		/// </summary>
		protected static void GetFromCache<TKey, TValue>(

			IEnumerable<TKey> keys, KeyedCache<TKey, TValue> cache,
			out IEnumerable<TValue> cachedValues, out TKey[] uncachedKeys) {

			var cacheResult = cache.Find(keys);
			cachedValues = cacheResult.Where(p => p.Value != null).Select(p => p.Value);
			uncachedKeys = keys.Except(cacheResult.Select(p => p.Key)).Distinct().ToArray();
		}

		protected static void GetFromCache<TKey, TValue>(

			IEnumerable<TKey> keys, KeyedCache<TKey, IList<TValue>> cache,
			out IEnumerable<TValue> cachedValues, out IEnumerable<TKey> uncachedKeys) {

			var cacheResult = cache.Find(keys);

			// The shared empty array is kept until a nonempty list appears. ReferenceEquals
			// detects when to switch to a fresh List.
			IList<TValue> cachedList = EmptyArray<TValue>.Value;
			foreach (var item in cacheResult) {
				if (item.Value != null && item.Value.Any()) {
					if (ReferenceEquals(cachedList, EmptyArray<TValue>.Value))
						cachedList = new List<TValue>();
					foreach (var value in item.Value) {
						// Contains keeps values unique across all keys' lists.
						if (!cachedList.Contains(value))
							cachedList.Add(value);
					}
				}
			}

			cachedValues = cachedList;
			uncachedKeys = keys.Except(cacheResult.Select(p => p.Key)).Distinct().ToArray();
		}

		/// <summary>
		/// T must have a public constructor taking a T, otherwise Activator.CreateInstance throws.
		/// </summary>
		protected static T CopyNNormalizeNValidateNFreeze<T>(T source) where T : DataContractBase {
			if ((object) source == null)
				return null;

			var item = (T) Activator.CreateInstance(typeof(T), new object[] { source });
			item.NormalizeNValidate();
			item.Freeze();

			return item;
		}

		/// <summary>
		/// Timeouts, connection failures, non-fault communication errors, and faults coded as not
		/// licensed or fatal count as disconnection. Any other fault is treated as an ordinary
		/// service error.
		/// </summary>
		protected static bool IsDisconnectionRelatedException(Exception e) {
			if (e == null)
				throw new ArgumentNullException("e");

			if (e is TimeoutException)
				return true;

			if (e is FailedToConnectException)
				return true;

			var fe = e as FaultException;
			// FaultException derives from CommunicationException, so faults are excluded here and
			// judged by their code below.
			if ((e is CommunicationException) && (fe == null))
				return true;

			if (fe != null) {
				if (FaultHelper.IsNotLicensed(fe.Code) || FaultHelper.IsFatalError(fe.Code))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Non-fault exceptions and other fault codes fall back to plain Disconnected.
		/// </summary>
		protected static ConnectionInfo GetDisconnectedConnectionInfoFrom(Exception e) {
			if (e == null)
				throw new ArgumentNullException("e");

			var fe = e as FaultException;
			if (fe != null) {
				if (FaultHelper.IsNotLicensed(fe.Code))
					return new ConnectionInfo(ConnectionState.DisconnectedByNoLicense, fe.Message);
				if (FaultHelper.IsFatalError(fe.Code))
					return new ConnectionInfo(ConnectionState.DisconnectedByFatalError, fe.Message);
			}

			return ConnectionInfo.Disconnected;
		}

		public virtual void CloseAsync() {
		}

		~WorkHandler() {
			Dispose(false);
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The finalizer passes false, so CloseAsync runs only on an explicit Dispose.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				this.CloseAsync();
			}
		}
	}
}
