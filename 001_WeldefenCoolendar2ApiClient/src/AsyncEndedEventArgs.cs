/*
 * Event arguments that report how an asynchronous operation ended, where a null error means
 * success. The generic form also carries a typed result. One shared success instance is created on
 * first use and reused.
 */
using System;

namespace Weldefen.Coolendar2Api.Client
{
    public class AsyncEndedEventArgs : EventArgs
    {
        private static AsyncEndedEventArgs theInstance;
        public static AsyncEndedEventArgs Success
        {
            get
            {
                // Created on first read, and every later read returns that same object, which has
                // no error and no tag.
                if (theInstance == null) { theInstance = new AsyncEndedEventArgs(); }
                return theInstance;
            }
        }

        public AsyncEndedEventArgs() : this(null) { }
        public AsyncEndedEventArgs(Exception error)
            : this(error, null)
        {
        }
        public AsyncEndedEventArgs(Exception error, object tag)
        {
            this.Error = error;
            this.Tag = tag;
        }
        /// <summary>
        /// Success depends only on Error being null, so Tag and Result play no part.
        /// </summary>
        public bool IsSuccess
        {
            get { return this.Error == null; }
        }
        public Exception Error { get; private set; }
        public object Tag { get; private set; }
    }


    public class AsyncEndedEventArgs<TResult> : AsyncEndedEventArgs
    {
        private TResult result;

        public AsyncEndedEventArgs() : this(null) { }
        /// <summary>
        /// On failure the stored result is default(TResult), for example 0 for int.
        /// </summary>
        public AsyncEndedEventArgs(Exception error) : this(error, default(TResult)) { }
        public AsyncEndedEventArgs(Exception error, TResult result) : this(error, result, null) { }
        public AsyncEndedEventArgs(Exception error, TResult result, object tag)
            : base(error, tag)
        {
            this.Result = result;
        }
        public TResult Result
        {
            get
            {
                // After a failure, reading Result throws the stored exception instead of returning
                // the default value.
                if (!this.IsSuccess) { throw this.Error; }
                return result;
            }
            private set { result = value; }
        }


    }


}
