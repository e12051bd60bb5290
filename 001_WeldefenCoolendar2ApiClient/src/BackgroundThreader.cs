/*
 * Runs a subclass's work on a background thread and sets a manual-reset event once that work ends,
 * whether it returns or throws, so callers can wait on or poll for completion.
 */
using System;
using System.Threading;




namespace Weldefen.Coolendar2Api.Client
{
	public abstract class BackgroundThreader : IDisposable
	{
		public BackgroundThreader()
		{
		}



		public WaitHandle EndedWaitHandle
		{
			get 
			{
				return this.endedEvent;
			}
		}

		ManualResetEvent endedEvent = new ManualResetEvent(false);



		public bool IsEnded()
		{
			// A zero timeout polls without blocking.
			return this.EndedWaitHandle.WaitOne(0);
		}



		protected void StartThread(object parameter = null)
		{
			// As a background thread, it does not keep the process alive.
			var thread = 
				new Thread(new ParameterizedThreadStart(ThreadProc))
				{
					IsBackground = true,
				}
				;
			thread.Start(parameter);
		}

		void ThreadProc(object parameter)
		{
			try
			{
				this.ThreadProcCore(parameter);
			}
			finally
			{
				// Set in finally so waiters are released even when the work throws.
				this.endedEvent.Set();
			}
		}

		protected abstract void ThreadProcCore(object parameter);



		~BackgroundThreader()
		{
			this.Dispose(false);
		}



		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}



		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
