using System;
using System.Diagnostics.CodeAnalysis;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work.
	/// </summary>
	internal abstract class Work : IWork
	{
		/// <summary>
		/// Once this is set it is never reset. A work whose callback has been cleared rejects every
		/// later InvokeCallback call.
		/// </summary>
		private bool isCallbackCleared;
		private Action<AsyncEndedEventArgs> callback;

		/// <summary>
		/// Initializes a new instance of the <see cref="Work"/> class.
		/// </summary>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public Work(Action<AsyncEndedEventArgs> callback, bool isBackground = false)
		{
			// A null callback is allowed. The work then ends without notifying the caller, and
			// failures are reported only through ErrorRaiser.
			this.callback = callback;
			IsBackground = isBackground;
		}

		/// <summary>
		/// Gets or sets a <see cref="IErrorRaiser"/> to raise an error event when an error occurs on.
		/// </summary>
		public IErrorRaiser ErrorRaiser { get; set; }

		/// <summary>
		/// Gets or sets an object containing data of the work.
		/// </summary>
		public object Tag { get; set; }

		/// <summary>
		/// Gets a value indicating whether the work has been executed as background task or not.
		/// </summary>
		public bool IsBackground { get; private set; }

		/// <summary>
		/// Invokes callback registered to work. 
		/// </summary>
		/// <param name="exception">An exception that occurs while processing work.</param>
		/// <exception cref="ArgumentNullException"><paramref name="exception"/> is null.</exception>
		/// <exception cref="InvalidOperationException">The callback registered to the work has cleared.</exception>
		public void InvokeCallback(Exception exception)
		{
			// The null check comes before ValidateCallback. A null argument therefore throws
			// ArgumentNullException even on a cleared work.
			if (exception == null)
			{
				throw new ArgumentNullException("exception");
			}

			// This check runs before the error is raised, so a cleared work reports nothing to
			// ErrorRaiser either.
			ValidateCallback();
			if (ErrorRaiser != null)
			{
				// Every exception passed here is raised as a Callback error before the callback
				// runs, whether or not a callback is registered.
				ErrorRaiser.Raise(new ErrorEventArgs(ErrorType.Callback, exception));
			}

			if (callback != null)
			{
				// The exception is wrapped together with Tag, so the receiver gets the data that
				// was attached to this work.
				callback(new AsyncEndedEventArgs(exception, Tag));
			}
		}

		/// <summary>
		/// Invokes callback registered to work. 
		/// </summary>
		/// <param name="args">A <see cref="AsyncEndedEventArgs"/> containing event information.</param>
		/// <exception cref="ArgumentNullException"><paramref name="args"/> is null.</exception>
		/// <exception cref="InvalidOperationException">The callback registered to the work has cleared.</exception>
		public void InvokeCallback(AsyncEndedEventArgs args)
		{
			if (args == null)
			{
				throw new ArgumentNullException("args");
			}

			ValidateCallback();
			// Only failed results reach ErrorRaiser. A successful result goes to the callback
			// alone.
			if (!args.IsSuccess && ErrorRaiser != null)
			{
				ErrorRaiser.Raise(new ErrorEventArgs(ErrorType.Callback, args.Error));
			}

			if (callback != null)
			{
				callback(args);
			}
		}

		/// <summary>
		/// Validates callback for avoiding cleared.
		/// </summary>
		/// <exception cref="InvalidOperationException">The callback registered to the work has cleared.</exception>
		protected virtual void ValidateCallback()
		{
			// A derived class may add further checks by overriding this method. It must call this
			// base check first so that a cleared end callback is still caught.
			if (isCallbackCleared)
			{
				throw new InvalidOperationException(string.Format(Coolendar2Api.Properties.Resources.S_TheWorkCallbackHasCleared, GetType().ToString()));
			}
		}

		/// <summary>
		/// Clears callback for avoiding leaking.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Always clear.")]
		public virtual void ClearCallback()
		{
			// This guard makes a second clear do nothing.
			if (isCallbackCleared)
			{
				return;
			}

			isCallbackCleared = true;
			// Dropping the delegate releases whatever it captured. After this, InvokeCallback
			// throws InvalidOperationException.
			callback = null;
		}
	}
}
