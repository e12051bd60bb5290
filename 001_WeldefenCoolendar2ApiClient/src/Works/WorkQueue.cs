/*
 * Thread-safe first-in, first-out queue of works whose wait handle stays signaled while at least
 * one item is queued. Consumers wait on it, then call Dequeue, which attaches the given error
 * raiser to the work it hands out.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Weldefen.Coolendar2Api.Client.Works
{
	internal class WorkQueue<T> where T : IWork
	{
		private Queue<T> queue;
		private ManualResetEvent notEmptyEvent;

		internal WorkQueue()
		{
			this.queue = new Queue<T>();
			this.notEmptyEvent = new ManualResetEvent(false);
		}

		public WaitHandle NotEmptyWaitHandle { get { return this.notEmptyEvent; } }

		public void Enqueue(T work)
		{
			if (work == null) { throw new ArgumentNullException("work"); }
			lock (this.queue)
			{
				this.queue.Enqueue(work);
				this.notEmptyEvent.Set();
			}
		}

		public T Dequeue(IErrorRaiser errorRaiser)
		{
			lock (this.queue)
			{
				// An empty queue yields default(T) instead of throwing, so callers must check the
				// result.
				if (this.queue.Count == 0) { return default(T); }
				var result = this.queue.Dequeue();
				if (this.queue.Count == 0) { this.notEmptyEvent.Reset(); }
				result.ErrorRaiser = errorRaiser;
				return result;
			}
		}
	}
}
