/*
 * Base for background worker threads that publish state changes and poll end-request signals. The
 * two ActionState properties raise StateChanged with their StateType only when the value actually
 * changes, and Raise lets outside code publish any state event. Derived classes supply
 * EndRequestedWaitHandles. IsEndRequested polls those handles without blocking, and the
 * GetEndRequestedWaitHandlesWith overloads build WaitAny arrays that put the end-request handles
 * first and the caller's handles last.
 */
using System;
using System.Threading;
using Weldefen.Coolendar2Api.Client.Tags;

namespace Weldefen.Coolendar2Api.Client
{
	internal abstract class StatedThreader : BackgroundThreader
	{
		public StatedThreader()
		{
		}

		private EventHandler<StateChangedEventArgs> stateChangedHandler;
		/// <summary>
		/// Add and remove use a compare-exchange retry loop instead of a lock. Each pass combines
		/// or removes against a snapshot and tries again if another thread replaced the delegate in
		/// the meantime.
		/// </summary>
		public event EventHandler<StateChangedEventArgs> StateChanged { add { EventHandler<StateChangedEventArgs> prev, curr, next; curr = stateChangedHandler; do { prev = curr; next = (EventHandler<StateChangedEventArgs>)Delegate.Combine(prev, value); curr = Interlocked.CompareExchange<EventHandler<StateChangedEventArgs>>(ref stateChangedHandler, next, prev); } while (curr != prev); } remove { EventHandler<StateChangedEventArgs> prev, curr, next; curr = stateChangedHandler; do { prev = curr; next = (EventHandler<StateChangedEventArgs>)Delegate.Remove(prev, value); curr = Interlocked.CompareExchange<EventHandler<StateChangedEventArgs>>(ref stateChangedHandler, next, prev); } while (curr != prev); } }
		/// <summary>
		/// Copying the field into a local keeps a concurrent unsubscribe from nulling it between
		/// the check and the call.
		/// </summary>
		protected virtual void OnStateChanged(StateChangedEventArgs e) { EventHandler<StateChangedEventArgs> handler = stateChangedHandler; if (handler != null) handler(this, e); }
		public void Raise(StateChangedEventArgs e) { if (e == null) throw new ArgumentNullException("e"); OnStateChanged(e); }

		private ActionState actionState = ActionState.Ready;
		/// <summary>
		/// Assigning the current value again raises nothing.
		/// </summary>
		public virtual ActionState ActionState { get { return actionState; } set { if (actionState == value) return; actionState = value; OnStateChanged(new StateChangedEventArgs(StateType.Action)); } }

		private ActionState backgroundActionState = ActionState.Ready;
		public virtual ActionState BackgroundActionState { get { return backgroundActionState; } set { if (backgroundActionState == value) return; backgroundActionState = value; OnStateChanged(new StateChangedEventArgs(StateType.BackgroundAction)); } }

		// *Warning* derived class's WaitHandles should be in the order of higer priority.
		public abstract WaitHandle[] EndRequestedWaitHandles { get; }

		/// <summary>
		/// Check whether this instance is endRequested now.
		/// </summary>
		/// <returns>true if this instance is endRequested now; otherwise false</returns>
		public Boolean IsEndRequested()
		{
			// WaitAny does not accept an empty array, so with no handles nothing can request the
			// end.
			if (EndRequestedWaitHandles.Length == 0)
				return false;
			else
				return !(WaitHandle.WaitAny(EndRequestedWaitHandles, 0) == WaitHandle.WaitTimeout);
		}

		/// <summary>
		/// WaitAny reports the lowest signalled index, so putting the extra handle last lets any
		/// end request win over it. With two end handles the result has three entries and
		/// waitHandle sits at index 2.
		/// </summary>
		public WaitHandle[] GetEndRequestedWaitHandlesWith(WaitHandle waitHandle)
		{
			if (waitHandle == null)
				throw new ArgumentNullException("waitHandle");

			var result = new WaitHandle[EndRequestedWaitHandles.Length + 1];
			for (var i = 0; i < EndRequestedWaitHandles.Length; i++)
				result[i] = EndRequestedWaitHandles[i];

			result[result.Length - 1] = waitHandle;
			return result;
		}

		public WaitHandle[] GetEndRequestedWaitHandlesWith(WaitHandle waitHandle, WaitHandle waitHandle2)
		{
			if (waitHandle == null)
				throw new ArgumentNullException("waitHandle");

			if (waitHandle2 == null)
				throw new ArgumentNullException("waitHandle2");

			var result = new WaitHandle[EndRequestedWaitHandles.Length + 2];
			for (var i = 0; i < EndRequestedWaitHandles.Length; i++)
				result[i] = EndRequestedWaitHandles[i];

			result[result.Length - 2] = waitHandle;
			result[result.Length - 1] = waitHandle2;
			return result;
		}
	}
}
