/*
 * Adds a ForceRefresh flag, fixed at construction, to NoticeCoreWork so its subclasses can be
 * handled as IRefreshableWork.
 */
using System;
namespace Weldefen.Coolendar2Api.Client.Works
{
    internal abstract class NoticeCoreGetWork<TResult> : NoticeCoreWork<TResult>, IRefreshableWork
    {
        /// <summary>
        /// The base constructor receives only callback and isBackground; forceRefresh is stored
        /// here after it runs.
        /// </summary>
        public NoticeCoreGetWork(Action<AsyncEndedEventArgs<TResult>> callback, bool isBackground = false, bool forceRefresh = false) : base(callback, isBackground) { ForceRefresh = forceRefresh;}

        public Boolean ForceRefresh {get; private set;}
    }
}
