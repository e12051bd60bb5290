/*
 * Turns calls into queued work items and runs them on a background loop. Nearly every public
 * method wraps its arguments in a work object and puts it on one of two queues. Work that needs a
 * signed-in user goes to the session queue. Culture, public calendar, public schedule and notice
 * lookups go to the sessionless queue. ThreadProcCore starts a Sessionless object that is given
 * the sessionless queue, then waits on the session queue. A ConnectNSignInWork creates a Session
 * that shares the session queue and runs until it ends or an abort is requested. Outside a
 * session, SignOutWork succeeds and other session work fails as not authenticated. Events from
 * Session and Sessionless are re-raised from the engine, and Dispose stops the loop through the
 * end event that all three share.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.CoolendarPublicApi.DataContracts;
using Weldefen.CoolendarNoticeApi.DataContracts;
using Weldefen.Coolendar2Api.Client.Tags;

namespace Weldefen.Coolendar2Api.Client {
    /// <summary>
    /// Public entry point for the client. Async methods here only enqueue work and return at once;
    /// results reach the caller through the callback passed in, on whatever thread runs the work.
    /// StartAsync must be called before queued session work is dequeued by the loop below.
    /// </summary>
    public class ClientEngine : BackgroundThreader, IErrorRaiser, IPreferredCultureProvider {
        /// <summary>
        /// Raised for the engine's own state changes and for every StateChanged forwarded from the
        /// current Session or Sessionless, with the engine as sender.
        /// </summary>
        public event EventHandler<StateChangedEventArgs> StateChanged;
        /// <summary>
        /// Raised for errors from Session and Sessionless, for errors passed in through
        /// IErrorRaiser, and for any exception that ends the worker loop.
        /// </summary>
        public event EventHandler<ErrorEventArgs> Error;

        /// <summary>
        /// Holds work that needs no sign-in. The queue is handed to Sessionless in ThreadProcCore,
        /// and the engine loop never dequeues from it itself.
        /// </summary>
        private WorkQueue<ISessionlessWork> sessionlessWorkQueue = new WorkQueue<ISessionlessWork>();
        /// <summary>
        /// Holds work that needs a session, including sign-in and sign-out. The engine loop
        /// dequeues from it while no session runs; a running Session is handed the same queue.
        /// </summary>
        private WorkQueue<ISessionWork> sessionWorkQueue = new WorkQueue<ISessionWork>();
        /// <summary>
        /// Set by Dispose to stop the worker loop. The same event object is passed to Sessionless
        /// and to each Session.
        /// </summary>
        private ManualResetEvent endRequestedEvent = new ManualResetEvent(false);
        /// <summary>
        /// Set by AbortSessionAsync to release the loop's wait on a running session. The loop
        /// resets it just before each new session starts, so an abort requested while no session
        /// runs does not end the next one.
        /// </summary>
        private ManualResetEvent abortSessionRequestedEvent = new ManualResetEvent(false);

        /// <summary>
        /// Created once on the worker thread. It stays null until ThreadProcCore runs, which is why
        /// the state getters check it for null.
        /// </summary>
        private Sessionless sessionless;
        /// <summary>
        /// Written only through the Session property so that every change raises the state events.
        /// Readers copy it into a local first, because the worker thread can replace it at any
        /// time.
        /// </summary>
        private Session session;
        /// <summary>
        /// Null means no explicit choice; ActualPreferredCulture then falls back to the calling
        /// thread's UI culture.
        /// </summary>
        private string preferredCulture;

        public ClientEngine() {
        }

        /// <summary>
        /// Copies the delegate into a local before the null check, so a handler removed on another
        /// thread between the check and the call cannot cause a null invocation.
        /// </summary>
        protected virtual void OnStateChanged(StateChangedEventArgs e) {
            EventHandler<StateChangedEventArgs> handler = StateChanged;
            if (handler != null) {
                handler(this, e);
            }
        }

        /// <summary>
        /// Uses the same local-copy pattern as OnStateChanged. Handlers run on the raising thread,
        /// which is often the worker thread.
        /// </summary>
        protected virtual void OnError(ErrorEventArgs e) {
            EventHandler<ErrorEventArgs> handler = Error;
            if (handler != null) {
                handler(this, e);
            }
        }

        /// <summary>
        /// Explicit implementation of IErrorRaiser. The engine passes itself as this raiser when
        /// building Session, Sessionless and in Dequeue, and any error reported that way surfaces
        /// through the public Error event.
        /// </summary>
        void IErrorRaiser.Raise(ErrorEventArgs e) {
            OnError(e);
        }

        /// <summary>
        /// Raises five events in a fixed order: Connection, ConnectionRecovery (tagged as ended),
        /// Action, BackgroundAction, then Identity. Listeners can reread every derived property
        /// after a session appears or disappears. Only when a non-null identity is passed does the
        /// Identity event carry a SignedOutTag; otherwise its tag is Null.
        /// </summary>
        private void RaiseFundamentalStateChanged(Identity identityWhenSignedOut = null) {
            OnStateChanged(new StateChangedEventArgs(StateType.Connection));
            OnStateChanged(new StateChangedEventArgs(StateType.ConnectionRecovery, TagType.ConnectionRecoveryEnded, ConnectionRecoveryEndedTag.Instance));
            OnStateChanged(new StateChangedEventArgs(StateType.Action));
            OnStateChanged(new StateChangedEventArgs(StateType.BackgroundAction));
            OnStateChanged(new StateChangedEventArgs(StateType.Identity, identityWhenSignedOut != null ? TagType.SignedOut : TagType.Null, identityWhenSignedOut != null ? new SignedOutTag(identityWhenSignedOut) : null));
        }

        /// <summary>
        /// The only path that changes the session field. Assigning the same reference is a no-op
        /// and raises nothing.
        /// </summary>
        private Session Session {
            get {
                return this.session;
            }
            set {
                if (object.ReferenceEquals(this.session, value)) {
                    return;
                }

                // When a session is set, the events go out after the field is updated, so handlers
                // see the new session's connection, action and identity state. No signed-out tag
                // is sent.
                if (value != null) {
                    this.session = value;
                    RaiseFundamentalStateChanged();
                    return;
                }

                // The identity must be read before the field is cleared, because GetIdentity reads
                // the field and would return null afterwards. With a signed-in session, the
                // Identity event then carries a SignedOutTag for that old identity. If the old
                // session had no identity, the tag is Null.
                Identity oldIdentity = GetIdentity();
                this.session = value;
                RaiseFundamentalStateChanged(oldIdentity);
            }
        }

        public ConnectionInfo ConnectionInfo {
            get {
                // Reads the field once into a local, so the null check and the use see the same
                // object even if the worker thread clears the field in between.
                Session session = this.session;
                if (session == null) {
                    return ConnectionInfo.Disconnected;
                }
            
                return session.ConnectionInfo;
            }
        }

        /// <summary>
        /// Combines both sources. A session state other than Ready wins. Otherwise the sessionless
        /// state is returned, or Ready if Sessionless has not been created yet. Example: a session
        /// reports Ready and Sessionless reports some other state, so the Sessionless state is
        /// returned.
        /// </summary>
        public ActionState ActionState {
            get {
                // Both fields are copied to locals so each is checked and used as the same
                // instance throughout.
                Sessionless sessionless = this.sessionless;
                Session session = this.session;

                if (session != null) {
                    ActionState state = session.ActionState;
                    if (state != ActionState.Ready) {
                        return state;
                    }
                }

                if (sessionless == null) {
                    return ActionState.Ready;
                }

                return sessionless.ActionState;
            }
        }

        /// <summary>
        /// Follows the same precedence as ActionState, but reads the BackgroundActionState of each
        /// source.
        /// </summary>
        public ActionState BackgroundActionState {
            get {
                Sessionless sessionless = this.sessionless;
                Session session = this.session;

                if (session != null) {
                    ActionState state = session.BackgroundActionState;
                    if (state != ActionState.Ready) {
                        return state;
                    }
                }

                if (sessionless == null) {
                    return ActionState.Ready;
                }

                return sessionless.BackgroundActionState;
            }
        }

        /// <summary>
        /// Returns null when no session exists. Otherwise it returns whatever the session holds,
        /// which may itself be null.
        /// </summary>
        public Identity GetIdentity() {
            Session session = this.session;
            if (session == null) {
                return null;
            }

            return session.Identity;
        }

        public string PreferredCulture {
            get {
                return this.preferredCulture;
            }
            // The old value is captured before the assignment so the comparison can tell whether
            // anything changed. String != compares contents, so setting an equal string raises no
            // event. Changes from null to text, or from text to null, do raise one.
            set {
                string oldValue = this.preferredCulture;
                this.preferredCulture = value;
                if (oldValue != value) {
                    OnStateChanged(new StateChangedEventArgs(StateType.Globalization, TagType.PreferredCultureChanged, PreferredCultureChangedTag.Instance));
                }
            }
        }

        /// <summary>
        /// Resolves the culture to use. The explicit PreferredCulture wins. Otherwise it uses the
        /// UI culture of the thread reading this property, which may differ from the worker
        /// thread's.
        /// </summary>
        public string ActualPreferredCulture {
            get {
                string preferredCulture = this.PreferredCulture;
                if (preferredCulture != null) {
                    return preferredCulture;
                }

                return Thread.CurrentThread.CurrentUICulture.Name;
            }
        }

        /// <summary>
        /// Static pass-through to SessionWorkHandler, so callers can test a period without holding
        /// an engine instance.
        /// </summary>
        public static bool IsInSyncPeriod(PeriodOffset period) {
            return SessionWorkHandler.IsInSyncPeriod(period);
        }

        /// <summary>
        /// Starts the base class's thread with a null parameter; ThreadProcCore ignores its
        /// parameter.
        /// </summary>
        public void StartAsync() {
            StartThread(null);
        }

        /// <summary>
        /// Only signals the event. The running session is torn down later by the worker loop, so
        /// the session may still exist when this returns.
        /// </summary>
        public void AbortSessionAsync() {
            this.abortSessionRequestedEvent.Set();
        }

        /// <summary>
        /// Like every GetCached method, it returns null without a session and otherwise reads the
        /// session's cached value, without queueing work or contacting anything.
        /// </summary>
        public CoreMetadata GetCachedMetadata() {
            Session session = this.session;
            if (session == null) {
                return null;
            }

            return session.Metadata;
        }

        /// <summary>
        /// Like every Get...Async method, it passes forceRefresh and the callback into the work
        /// object. The literal false given to each work constructor in this class is passed through
        /// unchanged.
        /// </summary>
        public void GetMetadataAsync(Action<AsyncEndedEventArgs<CoreMetadata>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetMetadataWork(callback, false, forceRefresh));
        }

        public RemindConfig GetCachedRemindConfig() {
            Session session = this.session;
            if (session == null) {
                return null;
            }

            return session.RemindConfig;
        }

        public void GetRemindConfigAsync(Action<AsyncEndedEventArgs<RemindConfig>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetRemindConfigWork(callback, false, forceRefresh));
        }

        /// <summary>
        /// Like every Set...Async method, it queues the value as given; the callback receives a
        /// result with no payload.
        /// </summary>
        public void SetRemindConfigAsync(RemindConfig remindConfig, Action<AsyncEndedEventArgs> callback = null) {
            this.sessionWorkQueue.Enqueue(new SetRemindConfigWork(remindConfig, callback, false));
        }

        public SyncConfig GetCachedSyncConfig() {
            Session session = this.session;
            if (session == null) {
                return null;
            }

            return session.SyncConfig;
        }

        public void GetSyncConfigAsync(Action<AsyncEndedEventArgs<SyncConfig>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetSyncConfigWork(callback, false, forceRefresh));
        }

        public void SetSyncConfigAsync(SyncConfig syncConfig, Action<AsyncEndedEventArgs> callback = null) {
            this.sessionWorkQueue.Enqueue(new SetSyncConfigWork(syncConfig, callback, false));
        }

        public DataDisplayConfig GetCachedDataDisplayConfig() {
            Session session = this.session;
            if (session == null) {
                return null;
            }

            return session.DataDisplayConfig;
        }

        public void GetDataDisplayConfigAsync(Action<AsyncEndedEventArgs<DataDisplayConfig>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetDataDisplayConfigWork(callback, false, forceRefresh));
        }

        public void SetDataDisplayConfigAsync(DataDisplayConfig dataDisplayConfig, Action<AsyncEndedEventArgs> callback = null) {
            this.sessionWorkQueue.Enqueue(new SetDataDisplayConfigWork(dataDisplayConfig, callback, false));
        }

        public DefaultColorConfig GetCachedDefaultColorConfig() {
            Session session = this.session;
            if (session == null) {
                return null;
            }

            return session.DefaultColorConfig;
        }

        public void GetDefaultColorConfigAsync(Action<AsyncEndedEventArgs<DefaultColorConfig>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetDefaultColorConfigWork(callback, false, forceRefresh));
        }

        public void SetDefaultColorConfigAsync(DefaultColorConfig defaultColorConfig, Action<AsyncEndedEventArgs> callback = null) {
            this.sessionWorkQueue.Enqueue(new SetDefaultColorConfigWork(defaultColorConfig, callback, false));
        }

        public PublicScheduleConfig GetCachedPublicScheduleConfig() {
            Session session = this.session;
            if (session == null) {
                return null;
            }

            return session.PublicScheduleConfig;
        }

        public void GetPublicScheduleConfigAsync(Action<AsyncEndedEventArgs<PublicScheduleConfig>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetPublicScheduleConfigWork(callback, false, forceRefresh));
        }

        public void SetPublicScheduleConfigAsync(PublicScheduleConfig publicScheduleConfig, Action<AsyncEndedEventArgs> callback = null) {
            this.sessionWorkQueue.Enqueue(new SetPublicScheduleConfigWork(publicScheduleConfig, callback, false));
        }

        /// <summary>
        /// Unlike the configs above, this one has no GetCached accessor on the engine.
        /// </summary>
        public void GetInitializationConfigAsync(Action<AsyncEndedEventArgs<InitializationConfig>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetInitializationConfigWork(callback, false, forceRefresh));
        }

        public void SetInitializationConfigAsync(InitializationConfig initializationConfig, Action<AsyncEndedEventArgs> callback = null) {
            this.sessionWorkQueue.Enqueue(new SetInitializationConfigWork(initializationConfig, callback, false));
        }

        public void GetScheduleEditorConfigAsync(Action<AsyncEndedEventArgs<ScheduleEditorConfig>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetScheduleEditorConfigWork(callback, false, forceRefresh));
        }

        public void SetScheduleEditorConfigAsync(ScheduleEditorConfig scheduleEditorConfig, Action<AsyncEndedEventArgs> callback = null) {
            this.sessionWorkQueue.Enqueue(new SetScheduleEditorConfigWork(scheduleEditorConfig, callback, false));
        }

        /// <summary>
        /// Sign-in with user credentials. The ticket argument is passed as null. The resulting
        /// ConnectNSignInWork is the one item the engine loop turns into a new Session.
        /// </summary>
        public void SignInAsync(IList<string> addresses, string userId, string password, bool isLong = false, Action<AsyncEndedEventArgs<string>> callback = null) {
            this.sessionWorkQueue.Enqueue(new ConnectNSignInWork(addresses, userId, password, null, isLong, callback, false));
        }

        /// <summary>
        /// Wraps the single address in a one-element array and delegates to the list overload.
        /// </summary>
        public void SignInAsync(string address, string userId, string password, bool isLong = false, Action<AsyncEndedEventArgs<string>> callback = null) {
            SignInAsync(new string[] { address }, userId, password, isLong, callback);
        }

        /// <summary>
        /// Ticket sign-in. The user id and password are passed as null, the reverse of the
        /// credential overload.
        /// </summary>
        public void SignInAsync(IList<string> addresses, string ticket, bool isLong = false, Action<AsyncEndedEventArgs<string>> callback = null) {
            this.sessionWorkQueue.Enqueue(new ConnectNSignInWork(addresses, null, null, ticket, isLong, callback, false));
        }

        public void SignInAsync(string address, string ticket, bool isLong = false, Action<AsyncEndedEventArgs<string>> callback = null) {
            SignInAsync(new string[] { address }, ticket, isLong, callback);
        }

        /// <summary>
        /// With no session running, the loop completes this work at once with success. While a
        /// session runs, the engine loop is blocked and does not dequeue it itself.
        /// </summary>
        public void SignOutAsync(Action<AsyncEndedEventArgs> callback = null) {
            this.sessionWorkQueue.Enqueue(new SignOutWork(callback, false));
        }

        /// <summary>
        /// Uses the private property, which returns the same field. Without a session the call does
        /// nothing and no callback or event results.
        /// </summary>
        public void RecoverConnectionAsync() {
            Session session = this.Session;
            if (session != null) {
                session.RecoverConnectionAsync();
            }
        }

        /// <summary>
        /// Count methods report an int through the callback. The matching list method further down
        /// takes the same filter plus an optional range and sort, which are forwarded as null when
        /// omitted.
        /// </summary>
        public void GetGroupCountAsync(GroupFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetGroupCountWork(filter, callback, false, forceRefresh));
        }

        public void GetGroupAsync(GroupFilter filter, Range range = null, Sort<GroupSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Group>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetGroupWork(filter, range, sort, callback, false, forceRefresh));
        }

        /// <summary>
        /// The ...ByKey and ...Path methods take a key list instead of a filter and return one list
        /// per call.
        /// </summary>
        public void GetGroupByKeyAsync(IList<int> groupKeys, Action<AsyncEndedEventArgs<IList<Group>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetGroupByKeyWork(groupKeys, callback, false, forceRefresh));
        }

        public void GetGroupPathAsync(IList<int> groupKeys, Action<AsyncEndedEventArgs<IList<GroupPath>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetGroupPathWork(groupKeys, callback, false, forceRefresh));
        }

        public void GetRankCountAsync(RankFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetRankCountWork(filter, callback, false, forceRefresh));
        }

        public void GetRankAsync(RankFilter filter, Range range = null, Sort<RankSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Rank>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetRankWork(filter, range, sort, callback, false, forceRefresh));
        }

        public void GetRankByKeyAsync(IList<int> rankKeys, Action<AsyncEndedEventArgs<IList<Rank>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetRankByKeyWork(rankKeys, callback, false, forceRefresh));
        }

        public void GetRankPathAsync(IList<int> rankKeys, Action<AsyncEndedEventArgs<IList<RankPath>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetRankPathWork(rankKeys, callback, false, forceRefresh));
        }

        public void GetUserCountAsync(UserFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetUserCountWork(filter, callback, false, forceRefresh));
        }

        public void GetUserAsync(UserFilter filter, Range range = null, Sort<UserSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<User>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetUserWork(filter, range, sort, callback, false, forceRefresh));
        }

        public void GetUserByKeyAsync(IList<int> userKeys, Action<AsyncEndedEventArgs<IList<User>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetUserByKeyWork(userKeys, callback, false, forceRefresh));
        }

        public void GetUserStandingAsync(IList<int> userKeys, Action<AsyncEndedEventArgs<IList<UserStanding>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetUserStandingWork(userKeys, callback, false, forceRefresh));
        }

        public void GetUserExpandedStandingAsync(IList<int> userKeys, Action<AsyncEndedEventArgs<IList<UserExpandedStanding>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetUserExpandedStandingWork(userKeys, callback, false, forceRefresh));
        }

        public void GetRealTopicAsync(RealTopicFilter filter, Action<AsyncEndedEventArgs<IList<Topic>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetRealTopicWork(filter, callback, false, forceRefresh));
        }

        public void GetSyncRealTopicAsync(Action<AsyncEndedEventArgs<IList<Topic>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetSyncRealTopicWork(callback, false, forceRefresh));
        }

        /// <summary>
        /// The ...Ex variants add a security filter alongside the plain filter. The non-Ex method
        /// below queues a different work type without one.
        /// </summary>
        public void GetCalendarCountExAsync(CalendarFilter filter, CalendarSecurityFilter securityFilter, Action<AsyncEndedEventArgs<int>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetCalendarCountExWork(filter, securityFilter, callback, false, forceRefresh));
        }

        public void GetCalendarExAsync(CalendarFilter filter, CalendarSecurityFilter securityFilter, Range range = null, Sort<CalendarSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Calendar>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetCalendarExWork(filter, securityFilter, range, sort, callback, false, forceRefresh));
        }

        public void GetCalendarCountAsync(CalendarFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetCalendarCountWork(filter, callback, false, forceRefresh));
        }

        public void GetCalendarAsync(CalendarFilter filter, Range range = null, Sort<CalendarSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Calendar>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetCalendarWork(filter, range, sort, callback, false, forceRefresh));
        }

        /// <summary>
        /// The GetSync... methods take no filter. What they select is decided entirely inside the
        /// work type.
        /// </summary>
        public void GetSyncCalendarAsync(Action<AsyncEndedEventArgs<IList<Calendar>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetSyncCalendarWork(callback, false, forceRefresh));
        }

        public void GetSyncCalendarUserSettingAsync(Action<AsyncEndedEventArgs<IList<CalendarUserSetting>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetSyncCalendarUserSettingWork(callback, false, forceRefresh));
        }

        public void GetCalendarByKeyAsync(IList<int> calendarKeys, Action<AsyncEndedEventArgs<IList<Calendar>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetCalendarByKeyWork(calendarKeys, callback, false, forceRefresh));
        }

        /// <summary>
        /// Add and Edit report a list of ints through the callback, and Delete reports an int. What
        /// these numbers mean is set by the work types.
        /// </summary>
        public void AddCalendarAsync(IList<Calendar> calendars, Action<AsyncEndedEventArgs<IList<int>>> callback = null) {
            this.sessionWorkQueue.Enqueue(new AddCalendarWork(calendars, callback, false));
        }

        public void EditCalendarAsync(IList<Calendar> calendars, Action<AsyncEndedEventArgs<IList<int>>> callback = null) {
            this.sessionWorkQueue.Enqueue(new EditCalendarWork(calendars, callback, false));
        }

        public void DeleteCalendarAsync(IList<int> calendarKeys, Action<AsyncEndedEventArgs<int>> callback = null) {
            this.sessionWorkQueue.Enqueue(new DeleteCalendarWork(calendarKeys, callback, false));
        }

        public void GetCalendarUserSettingAsync(IList<int> calendarKeys, Action<AsyncEndedEventArgs<IList<CalendarUserSetting>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetCalendarUserSettingWork(calendarKeys, callback, false, forceRefresh));
        }

        public void SetCalendarUserSettingAsync(IList<CalendarUserSetting> calendarUserSettings, Action<AsyncEndedEventArgs> callback = null) {
            this.sessionWorkQueue.Enqueue(new SetCalendarUserSettingWork(calendarUserSettings, callback, false));
        }

        public void GetScheduleCountExAsync(ScheduleFilter filter, ScheduleSecurityFilter securityFilter, Action<AsyncEndedEventArgs<int>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetScheduleCountExWork(filter, securityFilter, callback, false, forceRefresh));
        }

        public void GetScheduleExAsync(ScheduleFilter filter, ScheduleSecurityFilter securityFilter, Range range = null, Sort<ScheduleSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Schedule>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetScheduleExWork(filter, securityFilter, range, sort, callback, false, forceRefresh));
        }

        public void GetScheduleCountAsync(ScheduleFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetScheduleCountWork(filter, callback, false, forceRefresh));
        }

        public void GetScheduleAsync(ScheduleFilter filter, Range range = null, Sort<ScheduleSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Schedule>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetScheduleWork(filter, range, sort, callback, false, forceRefresh));
        }

        public void GetScheduleByKeyAsync(IList<int> scheduleKeys, Action<AsyncEndedEventArgs<IList<Schedule>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetScheduleByKeyWork(scheduleKeys, callback, false, forceRefresh));
        }

        public void AddScheduleAsync(IList<Schedule> schedules, Action<AsyncEndedEventArgs<IList<int>>> callback = null) {
            this.sessionWorkQueue.Enqueue(new AddScheduleWork(schedules, callback, false));
        }

        public void EditScheduleAsync(IList<Schedule> schedules, Action<AsyncEndedEventArgs<IList<int>>> callback = null) {
            this.sessionWorkQueue.Enqueue(new EditScheduleWork(schedules, callback, false));
        }

        public void DeleteScheduleAsync(IList<int> scheduleKeys, Action<AsyncEndedEventArgs<int>> callback = null) {
            this.sessionWorkQueue.Enqueue(new DeleteScheduleWork(scheduleKeys, callback, false));
        }

        public void GetScheduleUserSettingAsync(IList<int> scheduleKeys, Action<AsyncEndedEventArgs<IList<ScheduleUserSetting>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetScheduleUserSettingWork(scheduleKeys, callback, false, forceRefresh));
        }

        public void SetScheduleUserSettingAsync(IList<ScheduleUserSetting> scheduleUserSettings, Action<AsyncEndedEventArgs> callback = null) {
            this.sessionWorkQueue.Enqueue(new SetScheduleUserSettingWork(scheduleUserSettings, callback, false));
        }

        /// <summary>
        /// The Real... schedule methods use a RealScheduleFilter and take no range or sort.
        /// </summary>
        public void GetRealScheduleExAsync(RealScheduleFilter filter, ScheduleSecurityFilter securityFilter, Action<AsyncEndedEventArgs<IList<Schedule>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetRealScheduleExWork(filter, securityFilter, callback, false, forceRefresh));
        }

        public void GetRealScheduleAsync(RealScheduleFilter filter, Action<AsyncEndedEventArgs<IList<Schedule>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetRealScheduleWork(filter, callback, false, forceRefresh));
        }

        public void GetSyncRealScheduleAsync(Action<AsyncEndedEventArgs<IList<Schedule>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetSyncRealScheduleWork(callback, false, forceRefresh));
        }

        public void GetSyncRealScheduleUserSettingAsync(Action<AsyncEndedEventArgs<IList<ScheduleUserSetting>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetSyncRealScheduleUserSettingWork(callback, false, forceRefresh));
        }

        public void GetTaskCountExAsync(TaskFilter filter, TaskSecurityFilter securityFilter, Action<AsyncEndedEventArgs<int>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetTaskCountExWork(filter, securityFilter, callback, false, forceRefresh));
        }

        public void GetTaskExAsync(TaskFilter filter, TaskSecurityFilter securityFilter, Range range = null, Sort<TaskSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Task>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetTaskExWork(filter, securityFilter, range, sort, callback, false, forceRefresh));
        }

        public void GetTaskCountAsync(TaskFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetTaskCountWork(filter, callback, false, forceRefresh));
        }

        public void GetTaskAsync(TaskFilter filter, Range range = null, Sort<TaskSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Task>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetTaskWork(filter, range, sort, callback, false, forceRefresh));
        }

        public void GetSyncTaskAsync(Action<AsyncEndedEventArgs<IList<Task>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetSyncTaskWork(callback, false, forceRefresh));
        }

        public void GetTaskByKeyAsync(IList<int> taskKeys, Action<AsyncEndedEventArgs<IList<Task>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetTaskByKeyWork(taskKeys, callback, false, forceRefresh));
        }

        public void AddTaskAsync(IList<Task> tasks, Action<AsyncEndedEventArgs<IList<int>>> callback = null) {
            this.sessionWorkQueue.Enqueue(new AddTaskWork(tasks, callback, false));
        }

        public void EditTaskAsync(IList<Task> tasks, Action<AsyncEndedEventArgs<IList<int>>> callback = null) {
            this.sessionWorkQueue.Enqueue(new EditTaskWork(tasks, callback, false));
        }

        public void DeleteTaskAsync(IList<int> taskKeys, Action<AsyncEndedEventArgs<int>> callback = null) {
            this.sessionWorkQueue.Enqueue(new DeleteTaskWork(taskKeys, callback, false));
        }

        public void GetFolderCountExAsync(FolderFilter filter, FolderSecurityFilter securityFilter, Action<AsyncEndedEventArgs<int>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetFolderCountExWork(filter, securityFilter, callback, false, forceRefresh));
        }

        public void GetFolderExAsync(FolderFilter filter, FolderSecurityFilter securityFilter, Range range = null, Sort<FolderSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Folder>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetFolderExWork(filter, securityFilter, range, sort, callback, false, forceRefresh));
        }

        public void GetFolderCountAsync(FolderFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetFolderCountWork(filter, callback, false, forceRefresh));
        }

        public void GetFolderAsync(FolderFilter filter, Range range = null, Sort<FolderSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Folder>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetFolderWork(filter, range, sort, callback, false, forceRefresh));
        }

        public void GetFolderByKeyAsync(IList<int> folderKeys, Action<AsyncEndedEventArgs<IList<Folder>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetFolderByKeyWork(folderKeys, callback, false, forceRefresh));
        }

        public void AddFolderAsync(IList<Folder> folders, Action<AsyncEndedEventArgs<IList<int>>> callback = null) {
            this.sessionWorkQueue.Enqueue(new AddFolderWork(folders, callback, false));
        }

        public void EditFolderAsync(IList<Folder> folders, Action<AsyncEndedEventArgs<IList<int>>> callback = null) {
            this.sessionWorkQueue.Enqueue(new EditFolderWork(folders, callback, false));
        }

        public void DeleteFolderAsync(IList<int> folderKeys, Action<AsyncEndedEventArgs<int>> callback = null) {
            this.sessionWorkQueue.Enqueue(new DeleteFolderWork(folderKeys, callback, false));
        }

        public void GetFileInfoCountExAsync(FileInfoFilter filter, FileInfoSecurityFilter securityFilter, Action<AsyncEndedEventArgs<int>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetFileInfoCountExWork(filter, securityFilter, callback, false, forceRefresh));
        }

        public void GetFileInfoExAsync(FileInfoFilter filter, FileInfoSecurityFilter securityFilter, Range range = null, Sort<FileInfoSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<FileInfo>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetFileInfoExWork(filter, securityFilter, range, sort, callback, false, forceRefresh));
        }

        public void GetFileInfoCountAsync(FileInfoFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetFileInfoCountWork(filter, callback, false, forceRefresh));
        }

        public void GetFileInfoAsync(FileInfoFilter filter, Range range = null, Sort<FileInfoSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<FileInfo>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetFileInfoWork(filter, range, sort, callback, false, forceRefresh));
        }

        public void GetFileInfoByKeyAsync(IList<int> fileInfoKeys, Action<AsyncEndedEventArgs<IList<FileInfo>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetFileInfoByKeyWork(fileInfoKeys, callback, false, forceRefresh));
        }

        public void AddFileInfoAsync(IList<FileInfo> fileInfos, Action<AsyncEndedEventArgs<IList<int>>> callback = null) {
            this.sessionWorkQueue.Enqueue(new AddFileInfoWork(fileInfos, callback, false));
        }

        public void GetFileLinkAsync(IList<FileLinkKey> fileLinkKeys, Action<AsyncEndedEventArgs<IList<FileLink>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetFileLinkWork(fileLinkKeys, callback, false, forceRefresh));
        }

        public void GetFileLinkByTargetAsync(IList<FileLinkTarget> fileLinkTargets, Action<AsyncEndedEventArgs<IList<FileLink>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetFileLinkByTargetWork(fileLinkTargets, callback, false, forceRefresh));
        }

        public void GetFileLinkByFileInfoKeyAsync(IList<int> fileInfoKeys, Action<AsyncEndedEventArgs<IList<FileLink>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetFileLinkByFileInfoKeyWork(fileInfoKeys, callback, false, forceRefresh));
        }

        public void GetSyncFileLinkAsync(Action<AsyncEndedEventArgs<IList<FileLink>>> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new GetSyncFileLinkWork(callback, false, forceRefresh));
        }

        public void AddFileLinkAsync(IList<FileLink> fileLinks, Action<AsyncEndedEventArgs> callback = null, bool forceRefresh = false) {
            this.sessionWorkQueue.Enqueue(new AddFileLinkWork(fileLinks, callback, false));
        }

        public void DeleteFileLinkAsync(IList<FileLinkKey> fileLinkKeys, Action<AsyncEndedEventArgs<int>> callback = null) {
            this.sessionWorkQueue.Enqueue(new DeleteFileLinkWork(fileLinkKeys, callback, false));
        }

        public void DeleteFileLinkByTargetAsync(IList<FileLinkTarget> fileLinkTargets, Action<AsyncEndedEventArgs<int>> callback = null) {
            this.sessionWorkQueue.Enqueue(new DeleteFileLinkByTargetWork(fileLinkTargets, callback, false));
        }

        public void DeleteFileLinkByFileInfoKeyAsync(IList<int> fileInfoKeys, Action<AsyncEndedEventArgs<int>> callback = null) {
            this.sessionWorkQueue.Enqueue(new DeleteFileLinkByFileInfoKeyWork(fileInfoKeys, callback, false));
        }

        /// <summary>
        /// The Enqueue... upload and download methods queue transfer work in the same way. The tag
        /// object goes into the work, and progress is reported through a separate callback from
        /// completion.
        /// </summary>
        public void EnqueueFileUpload(int fileInfoKey, string filePath, object tag, Action<UploadProgressEventArgs> progressCallback = null, Action<AsyncEndedEventArgs> callback = null) {
            this.sessionWorkQueue.Enqueue(new FileUploadWork(fileInfoKey, filePath, tag, progressCallback, callback, false));
        }

        public void EnqueueStreamUpload(int fileInfoKey, System.IO.Stream stream, object tag, Action<UploadProgressEventArgs> progressCallback = null, Action<AsyncEndedEventArgs> callback = null) {
            this.sessionWorkQueue.Enqueue(new StreamUploadWork(fileInfoKey, stream, tag, progressCallback, callback, false));
        }

        /// <summary>
        /// With no offset and no count, both are passed as null. The other overloads fill them in
        /// one at a time.
        /// </summary>
        public void EnqueueFileDownload(int fileInfoKey, string filePath, bool isContinued, object tag, Action<DownloadProgressEventArgs> progressCallback = null, Action<AsyncEndedEventArgs> callback = null) {
            this.sessionWorkQueue.Enqueue(new FileDownloadWork(fileInfoKey, (long?)null, (long?)null, filePath, isContinued, tag, progressCallback, callback, false));
        }

        /// <summary>
        /// Passes only the start offset; count stays null.
        /// </summary>
        public void EnqueueFileDownload(int fileInfoKey, long offset, string filePath, bool isContinued, object tag, Action<DownloadProgressEventArgs> progressCallback = null, Action<AsyncEndedEventArgs> callback = null) {
            this.sessionWorkQueue.Enqueue(new FileDownloadWork(fileInfoKey, offset, (long?)null, filePath, isContinued, tag, progressCallback, callback, false));
        }

        public void EnqueueFileDownload(int fileInfoKey, long offset, long count, string filePath, bool isContinued, object tag, Action<DownloadProgressEventArgs> progressCallback = null, Action<AsyncEndedEventArgs> callback = null) {
            this.sessionWorkQueue.Enqueue(new FileDownloadWork(fileInfoKey, offset, count, filePath, isContinued, tag, progressCallback, callback, false));
        }

        /// <summary>
        /// Stream downloads mirror the file overloads without a target path: none, offset-only, or
        /// offset and count.
        /// </summary>
        public void EnqueueStreamDownload(int fileInfoKey, object tag, Action<DownloadProgressEventArgs> progressCallback = null, Action<AsyncEndedEventArgs> callback = null) {
            this.sessionWorkQueue.Enqueue(new StreamDownloadWork(fileInfoKey, (long?)null, (long?)null, tag, progressCallback, callback, false));
        }

        public void EnqueueStreamDownload(int fileInfoKey, long offset, object tag, Action<DownloadProgressEventArgs> progressCallback = null, Action<AsyncEndedEventArgs> callback = null) {
            this.sessionWorkQueue.Enqueue(new StreamDownloadWork(fileInfoKey, offset, (long?)null, tag, progressCallback, callback, false));
        }

        public void EnqueueStreamDownload(int fileInfoKey, long offset, long count, object tag, Action<DownloadProgressEventArgs> progressCallback = null, Action<AsyncEndedEventArgs> callback = null) {
            this.sessionWorkQueue.Enqueue(new StreamDownloadWork(fileInfoKey, offset, count, tag, progressCallback, callback, false));
        }

        /// <summary>
        /// From here on, work goes to the sessionless queue and is served by Sessionless, so these
        /// calls do not need a sign-in.
        /// </summary>
        public void GetCultureCountAsync(CultureFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool forceRefresh = false) {
            this.sessionlessWorkQueue.Enqueue(new GetCultureCountWork(filter, callback, false, forceRefresh));
        }

        public void GetCultureAsync(CultureFilter filter, Range range = null, Sort<CultureSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Culture>>> callback = null, bool forceRefresh = false) {
            this.sessionlessWorkQueue.Enqueue(new GetCultureWork(filter, range, sort, callback, false, forceRefresh));
        }

        public void GetCultureByKeyAsync(IList<string> cultureCodes, Action<AsyncEndedEventArgs<IList<Culture>>> callback = null, bool forceRefresh = false) {
            this.sessionlessWorkQueue.Enqueue(new GetCultureByKeyWork(cultureCodes, callback, false, forceRefresh));
        }

        public void GetPublicCalendarCountAsync(PublicCalendarFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool forceRefresh = false) {
            this.sessionlessWorkQueue.Enqueue(new GetPublicCalendarCountWork(filter, callback, false, forceRefresh));
        }

        public void GetPublicCalendarAsync(PublicCalendarFilter filter, Range range = null, Sort<PublicCalendarSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<PublicCalendar>>> callback = null, bool forceRefresh = false) {
            this.sessionlessWorkQueue.Enqueue(new GetPublicCalendarWork(filter, range, sort, callback, false, forceRefresh));
        }

        public void GetPublicCalendarByKeyAsync(IList<int> publicCalendarKeys, Action<AsyncEndedEventArgs<IList<PublicCalendar>>> callback = null, bool forceRefresh = false) {
            this.sessionlessWorkQueue.Enqueue(new GetPublicCalendarByKeyWork(publicCalendarKeys, callback, false, forceRefresh));
        }

        public void GetPublicScheduleCountAsync(PublicScheduleFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool forceRefresh = false) {
            this.sessionlessWorkQueue.Enqueue(new GetPublicScheduleCountWork(filter, callback, false, forceRefresh));
        }

        public void GetPublicScheduleAsync(PublicScheduleFilter filter, Range range = null, Sort<PublicScheduleSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<PublicSchedule>>> callback = null, bool forceRefresh = false) {
            this.sessionlessWorkQueue.Enqueue(new GetPublicScheduleWork(filter, range, sort, callback, false, forceRefresh));
        }

        public void GetPublicScheduleByKeyAsync(IList<int> publicScheduleKeys, Action<AsyncEndedEventArgs<IList<PublicSchedule>>> callback = null, bool forceRefresh = false) {
            this.sessionlessWorkQueue.Enqueue(new GetPublicScheduleByKeyWork(publicScheduleKeys, callback, false, forceRefresh));
        }

        public void GetRealPublicScheduleAsync(RealPublicScheduleFilter filter, Action<AsyncEndedEventArgs<IList<PublicSchedule>>> callback = null, bool forceRefresh = false) {
            this.sessionlessWorkQueue.Enqueue(new GetRealPublicScheduleWork(filter, callback, false, forceRefresh));
        }

        public void GetNoticeCountAsync(NoticeFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool forceRefresh = false) {
            this.sessionlessWorkQueue.Enqueue(new GetNoticeCountWork(filter, callback, false, forceRefresh));
        }

        public void GetNoticeAsync(NoticeFilter filter, Range range = null, Sort<NoticeSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Notice>>> callback = null, bool forceRefresh = false) {
            this.sessionlessWorkQueue.Enqueue(new GetNoticeWork(filter, range, sort, callback, false, forceRefresh));
        }

        public void GetNoticeByKeyAsync(IList<int> noticeKeys, Action<AsyncEndedEventArgs<IList<Notice>>> callback = null, bool forceRefresh = false) {
            this.sessionlessWorkQueue.Enqueue(new GetNoticeByKeyWork(noticeKeys, callback, false, forceRefresh));
        }

        /// <summary>
        /// Last of the sessionless lookups; it returns ThenNoticeKey items for the given filter.
        /// </summary>
        public void GetThenNoticeKeyAsync(ThenNoticeFilter filter, Action<AsyncEndedEventArgs<IList<ThenNoticeKey>>> callback = null, bool forceRefresh = false) {
            this.sessionlessWorkQueue.Enqueue(new GetThenNoticeKeyWork(filter, callback, false, forceRefresh));
        }

        /// <summary>
        /// Shared handler for both Session and Sessionless. It forwards the event args unchanged,
        /// so listeners cannot tell which source raised the event, and the engine becomes the
        /// sender.
        /// </summary>
        private void SessionOrSessionless_StateChanged(object sender, StateChangedEventArgs e) {
            OnStateChanged(e);
        }

        private void SessionOrSessionless_Error(object sender, ErrorEventArgs e) {
            OnError(e);
        }

        /// <summary>
        /// Runs the worker loop. It first starts Sessionless, then repeatedly waits for either the
        /// end request or pending session work. Sign-in blocks this loop for the life of the
        /// session it starts.
        /// </summary>
        protected override void ThreadProcCore(object parameter) {
            try {
                // Handlers are attached before StartAsync is called, so events raised once
                // Sessionless is running are forwarded.
                this.sessionless = new Sessionless(this.endRequestedEvent, this.sessionlessWorkQueue, this);
                this.sessionless.StateChanged += this.SessionOrSessionless_StateChanged;
                this.sessionless.Error += this.SessionOrSessionless_Error;
                this.sessionless.StartAsync();
                // Tells listeners to reread every state now that Sessionless exists and
                // ActionState can reflect it.
                RaiseFundamentalStateChanged();
                
                // Built once and reused on every pass. The end event comes first in the array.
                var waitHandles = new WaitHandle[2] { this.endRequestedEvent, this.sessionWorkQueue.NotEmptyWaitHandle };
                while (true) {
                    WaitHandle.WaitAny(waitHandles);
                    // Rechecked without waiting so the end request wins even when work is also
                    // pending and WaitAny reported the queue's handle.
                    if (this.endRequestedEvent.WaitOne(0)) {
                        break;
                    }

                    // Dequeue can return null, for example if the item was taken between the
                    // wake-up and this call; the loop then simply waits again.
                    IWork work = this.sessionWorkQueue.Dequeue(this);
                    if (work != null) {
                        if (work is ConnectNSignInWork) {
                            // Clears any stale abort request so it cannot immediately end the
                            // session that is about to start.
                            this.abortSessionRequestedEvent.Reset();
                            // Assigning through the property raises the fundamental state events
                            // for the new session before it has started.
                            this.Session = new Session(this.endRequestedEvent, this.sessionWorkQueue, this);
                            this.Session.StateChanged += this.SessionOrSessionless_StateChanged;
                            this.Session.Error += this.SessionOrSessionless_Error;
                            // The sign-in work is handed to the session rather than completed
                            // here, so its callback is the session's responsibility.
                            this.Session.StartAsync(work as ConnectNSignInWork);

                            // Blocks this thread until the session ends on its own or an abort is
                            // requested. The end event is not in this set, so Dispose alone does
                            // not wake this wait.
                            WaitHandle.WaitAny(new WaitHandle[2] { this.abortSessionRequestedEvent, this.Session.EndedWaitHandle });

                            // Handlers are detached before Dispose, so events raised during
                            // teardown are not forwarded to the engine's listeners.
                            this.Session.StateChanged -= this.SessionOrSessionless_StateChanged;
                            this.Session.Error -= this.SessionOrSessionless_Error;
                            this.Session.Dispose();
                            // A bounded wait of at most 500 ms, so a session that is slow to
                            // finish cannot block the loop indefinitely.
                            this.Session.EndedWaitHandle.WaitOne(500);
                            // Clearing through the property raises the events with a SignedOutTag
                            // carrying the identity the session had.
                            this.Session = null;
                            continue;
                        }

                        // Sign-out with no session running has nothing to do, so it completes with
                        // success.
                        if (work is SignOutWork) {
                            (work as SignOutWork).InvokeCallback(AsyncEndedEventArgs.Success);
                            continue;
                        }

                        // Any other session work arriving while no session runs fails at once with
                        // the shared NotAuthenticatedException instance.
                        work.InvokeCallback(NotAuthenticatedException.Instance);
                    }
                }
            }
            catch (Exception e) {
                // Any exception escaping setup or the loop is reported once through Error, and the
                // thread method then returns. The loop is not restarted.
                OnError(new ErrorEventArgs(e));
            }
        }

        /// <summary>
        /// Base disposal runs first. The end event is set only on explicit disposal, not from a
        /// finalizer, which releases the loop's main wait and the Sessionless and Session objects
        /// that were given the same event.
        /// </summary>
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
            if (disposing) {
                this.endRequestedEvent.Set();
            }
        }
    }
}
