using System;
using System.Threading;
using Weldefen.Coolendar2Api.Client;
using Xunit;

// The engines' connects have short time limits (6 s to the stand-ins); the collections run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Client.Tests
{
    /// <summary>
    /// Runs an engine call and waits for its callback, which the engine invokes on its worker thread.
    /// </summary>
    static class Wait
    {
        public static AsyncEndedEventArgs<T> For<T>(Action<Action<AsyncEndedEventArgs<T>>> call)
        {
            var done = new ManualResetEvent(false);
            AsyncEndedEventArgs<T> result = null;
            call(e => { if (result == null) { result = e; } done.Set(); });
            Assert.True(done.WaitOne(60000), "The callback was not called.");
            return result;
        }

        public static AsyncEndedEventArgs For(Action<Action<AsyncEndedEventArgs>> call)
        {
            var done = new ManualResetEvent(false);
            AsyncEndedEventArgs result = null;
            call(e => { if (result == null) { result = e; } done.Set(); });
            Assert.True(done.WaitOne(60000), "The callback was not called.");
            return result;
        }

        /// <summary>
        /// Waits until the condition holds, polling.
        /// </summary>
        public static bool Until(Func<bool> condition, int millisecondsTimeout = 60000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(millisecondsTimeout);
            while (!condition())
            {
                if (DateTime.UtcNow > end) { return false; }
                Thread.Sleep(50);
            }
            return true;
        }

        public static void Success(AsyncEndedEventArgs e)
        {
            Assert.True(e.IsSuccess, e.Error == null ? null : e.Error.ToString());
        }

        public static T Success<T>(AsyncEndedEventArgs<T> e)
        {
            Assert.True(e.IsSuccess, e.Error == null ? null : e.Error.ToString());
            return e.Result;
        }
    }
}
