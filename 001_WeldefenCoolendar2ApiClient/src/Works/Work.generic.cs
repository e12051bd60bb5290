/*
 * Defines the work objects a client queues. Each one carries its input, an optional callback that
 * receives AsyncEndedEventArgs<TResult>, a Tag that is handed back to that callback, and a
 * background flag. SessionWork, CoreWork and CoreAuthenticationRequiredWork only override
 * IsConnectionRequired and IsAuthenticationRequired, so a concrete work gets its preconditions
 * from the class it derives from. A finished work reports through InvokeCallback, which hands a
 * failure to ErrorRaiser before it calls the callback. Once ClearCallback has run, any later
 * InvokeCallback throws.
 */
using System;
using System.Collections.Generic;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Properties;

namespace Weldefen.Coolendar2Api.Client.Works
{
    internal abstract class Work<TResult> : IWork
    {
        /// <summary>
        /// This is set only by ClearCallback and is never reset, so a cleared work can never report
        /// again.
        /// </summary>
        private bool isCallbackCleared = false;
        private Action<AsyncEndedEventArgs<TResult>> callback;

        public Work(Action<AsyncEndedEventArgs<TResult>> callback, bool isBackground = false) { this.callback = callback; this.IsBackground = isBackground; }

        public IErrorRaiser ErrorRaiser { get; set; }
        public object Tag { get; set; }

        public bool IsBackground { get; private set; }

        public void InvokeCallback(Exception exception)
        {
            // A failure report needs an exception; a successful result goes through the other
            // overload.
            if (exception == null) { throw new ArgumentNullException("exception"); }

            this.ValidateCallback();

            // The error raiser sees the failure before the callback runs; when neither is set,
            // nothing observes the failure.
            if (this.ErrorRaiser != null) { this.ErrorRaiser.Raise(new ErrorEventArgs(ErrorType.Callback, exception)); }
            // The result is default(TResult), for example null for the IList<Int32> of
            // AddTaskWork, and Tag goes back unchanged.
            if (this.callback != null) { this.callback(new AsyncEndedEventArgs<TResult>(exception, default(TResult), this.Tag)); }
        }

        public void InvokeCallback(AsyncEndedEventArgs<TResult> args)
        {
            if (args == null) { throw new ArgumentNullException("args"); }

            this.ValidateCallback();

            // Only failed results reach the error raiser; a success goes to the callback alone.
            if (args.IsSuccess == false)
            {
                if (this.ErrorRaiser != null) { this.ErrorRaiser.Raise(new ErrorEventArgs(ErrorType.Callback, args.Error)); }
            }
            if (this.callback != null) { this.callback(args); }
        }

        private void ValidateCallback()
        {
            if (this.isCallbackCleared) { throw new InvalidOperationException(String.Format(Resources.S_TheWorkCallbackHasCleared, this.GetType().ToString())); }
        }

        public void ClearCallback()
        {
            // A repeated call does nothing, so clearing twice is harmless.
            if (this.isCallbackCleared) { return; }

            this.isCallbackCleared = true;
            this.callback = null;
        }
    }

    internal abstract class SessionWork<TResult> : Work<TResult>, ISessionWork
    {
        public SessionWork(Action<AsyncEndedEventArgs<TResult>> callback, bool isBackground = false) : base(callback, isBackground) { }

        /// <summary>
        /// By default a work needs neither a connection nor a sign-in; ConnectWork derives from
        /// this class directly and keeps both defaults.
        /// </summary>
        public virtual bool IsConnectionRequired { get { return false; } }
        public virtual bool IsAuthenticationRequired { get { return false; } }
    }

    internal abstract class CoreWork<TResult> : SessionWork<TResult>
    {
        public CoreWork(Action<AsyncEndedEventArgs<TResult>> callback, bool isBackground = false) : base(callback, isBackground) { }

        public override bool IsConnectionRequired { get { return true; } }
    }
    
    internal abstract class CoreAuthenticationRequiredWork<TResult> : CoreWork<TResult>
    {
        public CoreAuthenticationRequiredWork(Action<AsyncEndedEventArgs<TResult>> callback, bool isBackground = false) : base(callback, isBackground) { }

        public override bool IsAuthenticationRequired { get { return true; } }
    }

    /// <summary>
    /// The callback defaults to null, so the work can run without one; the tasks list is kept by
    /// reference.
    /// </summary>
    internal class AddTaskWork : CoreAuthenticationRequiredWork<global::System.Collections.Generic.IList<Int32>>
    {
        public AddTaskWork(IList<Task> tasks, Action<AsyncEndedEventArgs<IList<Int32>>> callback = null, bool isBackground = false) : base(callback, isBackground) { this.Tasks = tasks; }
        public IList<Task> Tasks { get; private set; }
    }

    internal class AddCalendarWork : CoreAuthenticationRequiredWork<IList<Int32>>
    {
        public AddCalendarWork(IList<Calendar> calendars, Action<AsyncEndedEventArgs<IList<Int32>>> callback = null, bool isBackground = false) : base(callback, isBackground) { this.Calendars = calendars; }
        public IList<Calendar> Calendars { get; private set; }
    }

    internal class AddScheduleWork : CoreAuthenticationRequiredWork<IList<Int32>>
    {
        public AddScheduleWork(IList<Schedule> schedules, Action<AsyncEndedEventArgs<IList<Int32>>> callback = null, bool isBackground = false) : base(callback, isBackground) { this.Schedules = schedules; }
        public IList<Schedule> Schedules { get; private set; }
    }

    internal class ConnectWork : SessionWork<string>
    {
        public ConnectWork(IList<string> addresses, Action<AsyncEndedEventArgs<string>> callback = null, bool isBackground = false) : base(callback, isBackground) { this.Addresses = addresses; }
        public IList<string> Addresses { get; private set; }
    }
}
