/*
 * Base for sessionless works that need a notice service connection but not a public one.
 */
using System;


namespace Weldefen.Coolendar2Api.Client.Works
{
    internal abstract class NoticeCoreWork : SessionlessWork
    {
        public NoticeCoreWork(Action<AsyncEndedEventArgs> callback, bool isBackground = false) : base(callback, isBackground)
        {
        }

        /// <summary>
        /// Overrides the false default inherited from SessionlessWork.
        /// </summary>
        public override bool IsNoticeConnectionRequired { get { return true; } }
    }
}
