using System;

namespace Weldefen.Coolendar2Api.Client.Works
{
    /// <summary>
    /// Non-generic base for public-server works whose callback carries no typed value.
    /// </summary>
    internal abstract class PublicCoreWork : SessionlessWork
    {
        /// <summary>
        /// Constructs a new PublicCoreWork.
        /// </summary>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        public PublicCoreWork(Action<AsyncEndedEventArgs> callback, bool isBackground = false) : base(callback, isBackground) { }

        /// <summary>
        /// PublicCoreWork&lt;TResult&gt; does not derive from this class, so the same override is
        /// repeated there. The two must be changed together.
        /// </summary>
        public override bool IsPublicConnectionRequired { get { return true; } }
    }

    /// <summary>
    /// Generic counterpart for public-server works returning TResult. It derives from
    /// SessionlessWork&lt;TResult&gt;, not from PublicCoreWork.
    /// </summary>
    internal abstract class PublicCoreWork<TResult> : SessionlessWork<TResult>
    {
        /// <summary>
        /// Constructs a new PublicCoreWork.
        /// </summary>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        public PublicCoreWork(Action<AsyncEndedEventArgs<TResult>> callback, bool isBackground = false) : base(callback, isBackground) { }

        /// <summary>
        /// Duplicate of the override in the non-generic PublicCoreWork. Every public read work gets
        /// the flag through this class.
        /// </summary>
        public override bool IsPublicConnectionRequired { get { return true; } }
    }

    /// <summary>
    /// Adds ForceRefresh and IRefreshableWork. A work that derives directly from
    /// PublicCoreWork&lt;TResult&gt; has no refresh option.
    /// </summary>
    internal abstract class PublicCoreGetWork<TResult> : PublicCoreWork<TResult>, IRefreshableWork
    {
        /// <summary>
        /// Constructs a new PublicCoreGetWork.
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
        public PublicCoreGetWork(Action<AsyncEndedEventArgs<TResult>> callback, bool isBackground = false, bool forceRefresh = false) : base(callback, isBackground) { ForceRefresh = forceRefresh; }

        /// <summary>
        /// Assigned in the constructor body after the base constructors have run, so it reads false
        /// while they execute. The private setter fixes it once construction ends.
        /// </summary>
        public Boolean ForceRefresh { get; private set; }
    }
}
