using System;

namespace Weldefen.Coolendar2Api.Client.Works
{
    /// <summary>
    /// Base for authenticated core works that return no typed value, namely the Set works and
    /// RecoverConnectionWork. They take no forceRefresh.
    /// </summary>
    internal abstract class CoreAuthenticationRequiredWork : SessionlessWork
    {
        /// <summary>
        /// Constructs a new CoreAuthenticationRequiredWork.
        /// </summary>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        public CoreAuthenticationRequiredWork(Action<AsyncEndedEventArgs> callback, bool isBackground = false) : base(callback, isBackground) { }

        /// <summary>
        /// True for every subclass, so each Set work and RecoverConnectionWork is marked as needing
        /// an authenticated user.
        /// </summary>
        public override bool IsAuthenticationRequired { get { return true; } }

    }

    /// <summary>
    /// Generic counterpart returning TResult. It derives from SessionlessWork&lt;TResult&gt;, not
    /// from the non-generic class, so the flag is repeated below.
    /// </summary>
    internal abstract class CoreAuthenticationRequiredWork<TResult> : SessionlessWork<TResult>
    {
        /// <summary>
        /// Constructs a new CoreAuthenticationRequiredWork.
        /// </summary>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        public CoreAuthenticationRequiredWork(Action<AsyncEndedEventArgs<TResult>> callback, bool isBackground = false) : base(callback, isBackground) { }

        /// <summary>
        /// Must stay in step with the non-generic override. Every authenticated read work gets it
        /// through CoreAuthenticationRequiredGetWork.
        /// </summary>
        public override bool IsAuthenticationRequired { get { return true; } }

    }

    /// <summary>
    /// Base for authenticated core reads. It adds ForceRefresh and IRefreshableWork on top of the
    /// authentication flag.
    /// </summary>
    internal abstract class CoreAuthenticationRequiredGetWork<TResult> : CoreAuthenticationRequiredWork<TResult>, IRefreshableWork
    {
        /// <summary>
        /// Constructs a new CoreAuthenticationRequiredGetWork.
        /// </summary>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public CoreAuthenticationRequiredGetWork(Action<AsyncEndedEventArgs<TResult>> callback, bool isBackground = false, bool forceRefresh = false) : base(callback, isBackground) { ForceRefresh = forceRefresh; }

        /// <summary>
        /// Assigned after the base constructors have run and fixed afterwards by the private
        /// setter.
        /// </summary>
        public Boolean ForceRefresh { get; private set; }

    }
}
