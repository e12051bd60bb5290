/*
 * Runs one signed-in client session on its own worker thread. The thread first connects, signs in,
 * loads metadata and the initialization config, and creates a personal calendar if the config says
 * it is missing. It then starts the cache, connection and remind managers and a streaming session,
 * and loops draining a shared work queue. Queued works that are not streaming works are sent by
 * reflection to a SessionWorkHandler DoWork overload picked by the work's type; streaming works
 * are forwarded. Connection and identity changes are guarded by locks and announced through
 * StateChanged, and failures surface through Error.
 */
using System;
using System.Threading;
using System.ComponentModel;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.Coolendar2Api.Client.Caches;
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.Client.Tags;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client
{
    /// <summary>
    /// Acts as the IErrorRaiser handed to the startup work, so callback failures also reach this
    /// session's Error event.
    /// </summary>
    internal class Session : StatedThreader, IErrorRaiser
    {
        /// <summary>
        /// Signalled only by CloseAsync; it is one of the handles the worker loop waits on, so
        /// setting it wakes and ends the loop.
        /// </summary>
        private ManualResetEvent endRequestedEvent = new ManualResetEvent(false);
        /// <summary>
        /// Holds the engine-wide end handle and this session's own end event, so either the engine
        /// or this session can stop the thread.
        /// </summary>
        private WaitHandle[] endRequestedWaitHandles;
        private WorkQueue<ISessionWork> workQueue;
        private IPreferredCultureProvider preferredCultureProvider;
        /// <summary>
        /// Starts as Disconnected rather than null, so the setter can call Equals without a null
        /// check; the lock guards only the compare-and-replace.
        /// </summary>
        private ConnectionInfo connectionInfo = ConnectionInfo.Disconnected; private object connectionInfoLock = new object();
        private Identity identity; private object identityLock = new object();
        private SessionConnectionManager connectionManager;
        private SessionCacheManager cacheManager;
        private SessionRemindManager remindManager;
        private StreamingSession streamingSession;

        public Session(WaitHandle engineEndRequestedWaitHandle, WorkQueue<ISessionWork> workQueue, IPreferredCultureProvider preferredCultureProvider)
        {
            this.endRequestedWaitHandles = new WaitHandle[] { engineEndRequestedWaitHandle, this.endRequestedEvent };
            this.workQueue = workQueue;
            this.preferredCultureProvider = preferredCultureProvider;
            this.connectionManager = new SessionConnectionManager(this);
        }

        public override WaitHandle[] EndRequestedWaitHandles { get { return this.endRequestedWaitHandles; } }

        public event EventHandler<ErrorEventArgs> Error;

        protected virtual void OnError(ErrorEventArgs e) { var handler = this.Error; if (handler != null) { handler(this, e); } }

        public void Raise(ErrorEventArgs e)
        {
            if (e == null) { throw new ArgumentNullException("e"); }
            this.OnError(e);
        }

        /// <summary>
        /// Merges this session's state with the streaming session's. If there is no streaming
        /// session, or this session is not Ready, the base value is returned. If the base is Ready
        /// but the streaming session's ActionState is not, that value is reported instead;
        /// otherwise the streaming session's background state is reported.
        /// </summary>
        public override ActionState BackgroundActionState
        {
            get
            {
                if (this.streamingSession == null) { return base.BackgroundActionState; }
                if (base.BackgroundActionState != ActionState.Ready) { return base.BackgroundActionState; }
                if (this.streamingSession.ActionState != ActionState.Ready) { return this.streamingSession.ActionState; }
                return this.streamingSession.BackgroundActionState;
            }
            set
            {
                // Writes only the base value, so a read can return a streaming-session value
                // different from what was set.
                base.BackgroundActionState = value;
            }
        }

        public ConnectionInfo ConnectionInfo
        {
            get { return this.connectionInfo; }
            internal set
            {
                // Null is rejected with ArgumentException, not ArgumentNullException.
                if (value == null) { throw new ArgumentException("ConnectionInfo can not be null."); }

                lock (this.connectionInfoLock)
                {
                    // Setting an equal value returns early, so StateChanged fires only on a real
                    // change, and it fires outside the lock.
                    if (this.connectionInfo.Equals(value)) { return; }
                    this.connectionInfo = value;
                }

                this.OnStateChanged(new StateChangedEventArgs(StateType.Connection));
            }
        }

        public Identity Identity
        {
            get { return this.identity; }
            internal set
            {
                // A sign-in is a change from a null identity. Assigning null over an existing
                // identity counts as changed with TagType.Null, because Equals(null) returns
                // false.
                bool isSignIn = false, isChanged = false;
                lock (this.identityLock)
                {
                    // Reassigning the same instance exits before isSignIn is computed, so no event
                    // is raised.
                    if (ReferenceEquals(this.identity, value)) { return; }

                    if (this.identity == null) { isSignIn = true; }

                    isChanged = isSignIn || !this.identity.Equals(value);
                    this.identity = value;
                }

                if (isChanged)
                {
                    this.OnStateChanged(new StateChangedEventArgs(StateType.Identity, isSignIn ? TagType.SignedIn : TagType.Null, isSignIn ? new SignedInTag(this.identity) : null));
                }
            }
        }

        /// <summary>
        /// These config properties return null until InitializeSession has created the cache
        /// manager.
        /// </summary>
        public CoreMetadata Metadata { get { if (this.cacheManager != null) { return this.cacheManager.MetadataCache.Value; } return null; } }
        public RemindConfig RemindConfig { get { if (this.cacheManager != null) { return this.cacheManager.RemindConfigCache.Value; } return null; } }
        public SyncConfig SyncConfig { get { if (this.cacheManager != null) { return this.cacheManager.SyncConfigCache.Value; } return null; } }
        public DataDisplayConfig DataDisplayConfig { get { if (this.cacheManager != null) { return this.cacheManager.DataDisplayConfigCache.Value; } return null; } }
        public DefaultColorConfig DefaultColorConfig { get { if (this.cacheManager != null) { return this.cacheManager.DefaultColorConfigCache.Value; } return null; } }
        public PublicScheduleConfig PublicScheduleConfig { get { if (this.cacheManager != null) { return this.cacheManager.PublicScheduleConfigCache.Value; } return null; } }

        /// <summary>
        /// The work becomes the thread parameter that ThreadProcCore casts back to
        /// ConnectNSignInWork.
        /// </summary>
        public void StartAsync(ConnectNSignInWork connectNSignInWork)
        {
            if (connectNSignInWork == null) { throw new ArgumentNullException("connectNSignInWork"); }
            this.StartThread(connectNSignInWork);
        }

        public void CloseAsync()
        {
            this.endRequestedEvent.Set();
            // The streaming session is closed as well, because the worker loop also ends when that
            // session reports it has ended.
            if (this.streamingSession != null) { this.streamingSession.CloseAsync(); }
        }

        public void Enqueue(ISessionWork work)
        {
            if (work == null) { throw new ArgumentNullException("work"); }
            // Adding to the queue signals its NotEmptyWaitHandle, which wakes the worker loop.
            this.workQueue.Enqueue(work);
        }
        
        public void RecoverConnectionAsync()
        {
            this.connectionManager.RecoverConnectionAsync();
        }
        
        /// <summary>
        /// Returns true only when every startup step succeeded. Each step's callback stores its
        /// error in the captured local, which is checked right after DoWork returns and rethrown.
        /// The catch passes the exception to the work's callback and returns false. The finally
        /// clears the callback, so it cannot run a second time.
        /// </summary>
        private bool InitializeSession(ConnectNSignInWork work)
        {
            try
            {
                // With this session set as ErrorRaiser, InvokeCallback(exception) also raises this
                // session's Error event with ErrorType.Callback.
                work.ErrorRaiser = this;

                this.cacheManager = new SessionCacheManager(this);

                // 초기화
                using (var handler = new SessionWorkHandler(this, this.cacheManager, this.preferredCultureProvider))
                {
                    Exception error = null;
                    handler.DoWork(new ConnectWork(work.Addresses, e => error = e.Error, false));
                    if (error != null) { throw error; }
                    handler.DoWork(new SignInWork(work.UserId, work.Password, work.Ticket, true, e => error = e.Error, false));
                    if (error != null) { throw error; }
                    handler.DoWork(new GetMetadataWork(e => error = e.Error, false, false));
                    if (error != null) { throw error; }
                    InitializationConfig initializationConfig = null;
                    // The config is kept only on success; on failure error is set and thrown
                    // before the config is read.
                    handler.DoWork(new GetInitializationConfigWork(e => { error = e.Error; initializationConfig = e.IsSuccess ? e.Result : null; }, false, false));
                    if (error != null) { throw error; }
                    // Runs only when the server reports the personal calendar as not yet made. The
                    // calendar is owned by the signed-in user's Key, and a copy of the config with
                    // the flag set true is then saved.
                    if (!initializationConfig.IsMyScheduleCalendarInitialized)
                    {
                        var myScheduleCalendar = new Calendar(true) { OwnerKey = this.Identity.Key, Name = Properties.Resources.N_MySchedule, Description = Properties.Resources.S_MyScheduleDescription };
                        handler.DoWork(new AddCalendarWork(new Calendar[] { myScheduleCalendar }, e => error = e.Error, false));
                        if (error != null) { throw error; }
                        initializationConfig = new InitializationConfig(initializationConfig) { IsMyScheduleCalendarInitialized = true };
                        handler.DoWork(new SetInitializationConfigWork(initializationConfig, e => error = e.Error, false));
                        if (error != null) { throw error; }
                    }

                }

                // 캐시 초기화
                this.cacheManager.StartAsync();

                // 연결 초기화
                this.connectionManager.StartAsync();

                // 작업 알림 초기화
                this.remindManager = new SessionRemindManager(this);
                // The managers start in this order: caches, then connection, then reminders, after
                // the startup handler above has been disposed.
                this.remindManager.StartAsync();

                // A successful start reports the sign-in ticket through the callback.
                work.InvokeCallback(new AsyncEndedEventArgs<string>(null, this.Identity.Ticket));
            }
            catch (Exception exception)
            {
                work.InvokeCallback(exception);
                return false;
            }
            finally
            {
                work.ClearCallback();
            }
            return true;
        }
        
        protected override void ThreadProcCore(object parameter)
        {
            try
            {
                // A failed start has already been reported through the callback, so the thread
                // simply ends without a streaming session.
                if (this.InitializeSession((ConnectNSignInWork)parameter) == false) { return; }

                this.streamingSession = new StreamingSession(this, new WorkQueue<IStreamingSessionWork>(), this.preferredCultureProvider);
                this.streamingSession.StateChanged += (_, e) =>
                {
                    // Action and BackgroundAction changes from the streaming session are re-raised
                    // as this session's BackgroundAction, keeping their tag. All other changes
                    // pass through unchanged.
                    if (e.StateType == StateType.Action || e.StateType == StateType.BackgroundAction) { this.OnStateChanged(new StateChangedEventArgs(StateType.BackgroundAction, e.TagType, e.Tag)); }
                    else
                    {
                        if (e.TagType == TagType.Uploaded) 
                        { 
                            UploadedTag tag = (UploadedTag)e.Tag;
                            var fileInfoCacheItem = this.cacheManager.GetFileInfoByKeyCache.Find(tag.FileInfoKey);
                            if (fileInfoCacheItem != null)
                            {
                                // Copies the cached FileInfo with IsUploaded set and freezes it
                                // before replacing the cache entry under the same key.
                                var fileInfo = new FileInfo(fileInfoCacheItem.Value) { IsUploaded = true }; fileInfo.Freeze();
                                this.cacheManager.GetFileInfoByKeyCache.Add(fileInfo.Key, fileInfo);
                            }
                        }
                        this.OnStateChanged(e);
                    }
                };
                this.streamingSession.Error += (_, e) => this.OnError(e);
                this.streamingSession.StartAsync();

                // These arrays are reused for every reflective DoWork lookup and call.
                object[] parameters = new object[1];
                Type handlerType = typeof(SessionWorkHandler);
                Type[] parameterTypes = new Type[1];
                // The loop wakes on an end request, on new queued work, or when the streaming
                // session ends.
                var endRequestedWaitHandles = this.GetEndRequestedWaitHandlesWith(this.workQueue.NotEmptyWaitHandle, this.streamingSession.EndedWaitHandle);
                while (true)
                {
                    WaitHandle.WaitAny(endRequestedWaitHandles);
                    // End conditions are checked before dequeuing, so pending works are left in
                    // the queue once an end is requested.
                    if (this.IsEndRequested()) { return; }
                    if (this.streamingSession.IsEnded()) { return; }

                    // One handler is created on demand for each drained batch and disposed when
                    // the batch ends or throws.
                    SessionWorkHandler handler = null;
                    try
                    {
                        ISessionWork work;
                        while ((work = this.workQueue.Dequeue(this)) != null)
                        {
                            IStreamingSessionWork streamingWork = work as IStreamingSessionWork;
                            if (streamingWork == null)
                            {
                                // ConnectWork and SignInWork are rejected here;
                                // NotSupportedWorkException is rethrown out of the thread instead
                                // of being reported through Error.
                                if (work is ConnectWork) { throw new NotSupportedWorkException("ConnectWork can not be in the queue."); }
                                else if (work is SignInWork) { throw new NotSupportedWorkException("You must sign out before signing in."); }
                                else
                                {
                                    if (handler == null) { handler = new SessionWorkHandler(this, this.cacheManager, this.preferredCultureProvider); }

                                    // Reconnects with the stored identity's service URI before a
                                    // work that needs a connection.
                                    if (work.IsConnectionRequired && handler.IsConnected == false)
                                    {
                                        handler.DoWork(new ConnectWork(new string[] { this.Identity.ServiceUri.ToString() }, null, true));
                                    }

                                    if (work.IsAuthenticationRequired && handler.IsSignedIn == false)
                                    {
                                        // Signs in again with the stored Id, Password and Ticket
                                        // when the work needs authentication.
                                        handler.DoWork(new SignInWork(this.Identity.Id, this.Identity.Password, this.Identity.Ticket, false, null, true));
                                    }

                                    parameterTypes[0] = work.GetType();
                                    // The overload is looked up by the work's runtime type; if
                                    // none is found, the work is rejected.
                                    var method = handlerType.GetMethod("DoWork", parameterTypes);
                                    // SessionWorkHandler에 DoWork 메서드가 존재하지 않는 경우
                                    if (method == null) { throw new NotSupportedWorkException(work); }

                                    parameters[0] = work;
                                    method.Invoke(handler, parameters);
                                    // After a SignOutWork has run, the thread ends.
                                    if (work is SignOutWork) { return; }
                                }
                            }
                            else { this.streamingSession.Enqueue(streamingWork); }

                            // End conditions are checked again after each work, so a long queue
                            // stops promptly.
                            if (this.IsEndRequested()) { return; }
                            if (this.streamingSession.IsEnded()) { return; }
                        }
                    }
                    finally { if (handler != null) { handler.Dispose(); } }
                }
            }
            catch (NotSupportedWorkException) { throw; }
            catch (Exception exception)
            {
                // Any other failure ends the thread and is reported through Error with
                // ErrorType.Normal.
                this.OnError(new ErrorEventArgs(exception));
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // Disposing also signals the end event and closes the streaming session.
                this.CloseAsync();
            }
        }
    }

    public class ErrorEventArgs : EventArgs
    {
        internal ErrorEventArgs(ErrorType type, Exception error)
        {
            this.ErrorType = type;
            this.Error = error;
        }
        /// <summary>
        /// Errors built from just an exception are typed as Normal.
        /// </summary>
        internal ErrorEventArgs(Exception error) : this(ErrorType.Normal, error) { }

        public ErrorType ErrorType { get; private set; }
        public Exception Error { get; private set; }
    }

    /// <summary>
    /// Built from a sign-in result. Password and Ticket stay internal and are reused when the
    /// worker signs in again.
    /// </summary>
    public class Identity
    {
        internal Identity(Uri serviceUri, SignInResult signInResult, string password)
        {
            this.ServiceUri = serviceUri;
            this.Key = signInResult.User.Key;
            this.Id = signInResult.User.Id;
            this.Name = signInResult.User.Name;
            this.IsAdmin = signInResult.User.IsAdmin;

            this.Password = password;

            this.Ticket = signInResult.Ticket;
        }

        public Uri ServiceUri { get; private set; }
        public int Key { get; private set; }
        public string Id { get; private set; }
        public string Name { get; private set; }
        public bool IsAdmin { get; private set; }

        internal string Password { get; private set; }
        internal string Ticket { get; private set; }

        // 계정이 같은지 판단
        public static bool IsTheSameUser(Identity left, Identity right)
        {
            // null == null 일 경우, false 반환
            if (left == null && right == null) { return false; }

            // 참조가 같으면 true
            if (Object.ReferenceEquals(left, right)) { return true; }

            // 한쪽만 null 일 경우 false
            if (left == null || right == null) { return false; }

            // Two identities are the same user when their service URIs and user keys match; Id,
            // Name and IsAdmin are ignored.
            return (left.ServiceUri == right.ServiceUri && left.Key == right.Key);
        }

        // 계정이 같은지 판단
        public bool IsTheSameUser(Identity target)
        {
            // A null target always gives false.
            return IsTheSameUser(this, target);
        }

        /// <summary>
        /// Hashing only Key agrees with Equals, because equal identities always share a Key.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Key;
        }
        public override bool Equals(object obj)
        {
            Identity Other = obj as Identity;
            if (Other == null) { return false; }

            // Password and Ticket are left out, so a new identity differing only in those is equal
            // and the Identity setter raises no event.
            return (this.ServiceUri == Other.ServiceUri && this.Key == Other.Key && this.Id == Other.Id && this.Name == Other.Name && this.IsAdmin == Other.IsAdmin);
        }

    }

    public class StateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Used for changes that carry no payload: TagType.Null with a null tag.
        /// </summary>
        internal StateChangedEventArgs(StateType stateType)
            : this(stateType, TagType.Null, null) { }

        internal StateChangedEventArgs(StateType stateType, TagType tagType, object tag)
        {
            this.StateType = stateType;
            this.TagType = tagType;
            this.Tag = tag;
        }

        public StateType StateType { get; private set; }
        public TagType TagType { get; private set; }
        public object Tag { get; private set; }
    }
}
