/*
 * Wraps a started ClientEngine and records every StateChanged event it raises. Tests can later
 * read the tags of one TagType with Tags, or poll with WaitTag until a matching tag has been
 * recorded. SignedIn builds one client and signs it in to the server test fixture's address with
 * password "pw". The event list is locked on both write and read because the handler and the test
 * can run on different threads.
 */
using System;
using System.Collections.Generic;
using Weldefen.Coolendar2Api.Client;
using Xunit;

namespace Client.Tests
{
    /// <summary>
    /// A started engine that keeps every state event it raises.
    /// </summary>
    public sealed class TestClient : IDisposable
    {
        private readonly List<StateChangedEventArgs> events = new List<StateChangedEventArgs>();

        public TestClient()
        {
            Engine = new ClientEngine();
            // The handler is attached before StartAsync so that events raised while starting are
            // recorded too.
            Engine.StateChanged += (_, e) => { lock (events) events.Add(e); };
            Engine.StartAsync();
        }

        public ClientEngine Engine { get; private set; }

        /// <summary>A client signed in to the test server.</summary>
        public static TestClient SignedIn(string userId)
        {
            var client = new TestClient();
            // A sign-in must return a non-empty string, or the client is not handed out.
            Assert.False(string.IsNullOrEmpty(Wait.Success(Wait.For<string>(cb => client.Engine.SignInAsync(Server.Tests.ServerFixture.Address, userId, "pw", false, cb)))));
            return client;
        }

        public List<T> Tags<T>(TagType tagType)
        {
            // Events are kept only when their TagType matches and their Tag is a T. The result is
            // a new list, so callers can enumerate it without holding the lock.
            lock (events)
                return events.FindAll(p => p.TagType == tagType && p.Tag is T).ConvertAll(p => (T)p.Tag);
        }

        /// <summary>Waits for a state event with the tag type that matches.</summary>
        public T WaitTag<T>(TagType tagType, Func<T, bool> match = null, int millisecondsTimeout = 60000)
        {
            T found = default(T);
            // Wait.Until reruns this check every 50 ms. It takes the earliest matching tag already
            // recorded, so a tag raised by an earlier action also satisfies the wait. After the
            // timeout the test fails with "No <tagType> event.".
            Assert.True(Wait.Until(() => { var tags = Tags<T>(tagType).FindAll(p => match == null || match(p)); if (tags.Count > 0) found = tags[0]; return tags.Count > 0; }, millisecondsTimeout), "No " + tagType + " event.");
            return found;
        }

        public void Dispose()
        {
            Engine.Dispose();
        }
    }
}
