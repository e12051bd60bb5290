using System;
namespace Weldefen.Coolendar2Api.Client.Works
{
#if ALTERNATIVE_CORE_WORK // session-less variants of the CoreWork classes built in CoreWork.cs and Work.generic.cs; out of the build
    /// <summary>
    /// Core-server base that overrides none of the connection or authentication flags, so
    /// SessionlessWork's own values apply to its subclasses.
    /// </summary>
    internal abstract class CoreWork : SessionlessWork
    {
        /// <summary>
        /// Constructs a new CoreWork.
        /// </summary>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        public CoreWork(Action<AsyncEndedEventArgs> callback, bool isBackground = false) : base(callback, isBackground) { }
    }

    /// <summary>
    /// Generic counterpart that derives from SessionlessWork&lt;TResult&gt;, not from CoreWork. Any
    /// override added to one must be mirrored in the other.
    /// </summary>
    internal abstract class CoreWork<TResult> : SessionlessWork<TResult>
    {
        /// <summary>
        /// Constructs a new CoreWork.
        /// </summary>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        public CoreWork(Action<AsyncEndedEventArgs<TResult>> callback, bool isBackground = false) : base(callback, isBackground) { }
    }
#endif

    /// <summary>
    /// GetMetadataWork is built on this class, so it runs without the IsAuthenticationRequired
    /// override that the config and schedule works get.
    /// </summary>
    internal abstract class CoreGetWork<TResult> : CoreWork<TResult>, IRefreshableWork
    {
        /// <summary>
        /// Constructs a new CoreGetWork.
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
        public CoreGetWork(Action<AsyncEndedEventArgs<TResult>> callback, bool isBackground = false, bool forceRefresh = false) : base(callback, isBackground) { ForceRefresh = forceRefresh; }

        /// <summary>
        /// Set after the base constructors have run and fixed afterwards by the private setter.
        /// </summary>
        public Boolean ForceRefresh { get; private set; }
    }
}
