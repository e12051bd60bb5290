/*
 * Carries out each kind of session work against the core web service: connecting, signing in and
 * out, and reading or writing metadata and per-user server configurations. Every public DoWork
 * overload runs its steps through DoWorkAction. DoWorkAction reports results and errors through
 * the work's callback and puts the action state back to Ready. It also records a disconnection or
 * abort, after which later works fail at once. Server calls made after connecting go through
 * GetCoreClientEx, which requires a connection and, where the work needs it, a completed sign-in.
 * Fetched metadata and configurations are frozen and kept in the session cache manager, and a
 * state-changed event is raised on the session only when the new value differs from the cached
 * one.
 */
using Weldefen.Coolendar2Api.Client.Tags;
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.Coolendar2Api.WcfProxies;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.CoolendarCommonApi.Security;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Weldefen.Coolendar2Api.Client
{
    internal partial class SessionWorkHandler : WorkHandler
    {
        #region Fields

        /// <summary>
        /// The session this handler works for. Sign-in and disconnection write its ConnectionInfo
        /// and Identity, sign-in failure and sign-out close it, and change events are raised on it.
        /// </summary>
        private Session session;

        /// <summary>
        /// Holds cached metadata and server user configurations. Each Get work reads it first
        /// unless ForceRefresh is set, and each fetch or Set work replaces the entry.
        /// </summary>
        private SessionCacheManager cacheManager;

        /// <summary>
        /// Supplies the culture handed to the service client when the connect work creates it.
        /// </summary>
        private IPreferredCultureProvider preferredCultureProvider;

        /// <summary>
        /// Service client created by the connect work. It stays null until then, and IsConnected is
        /// defined by whether it is set.
        /// </summary>
        private Weldefen.Coolendar2Api.WcfProxies.CoreClientEx coreClientEx;

        #endregion

        #region Constructors

        public SessionWorkHandler(Session session, SessionCacheManager cacheManager, IPreferredCultureProvider preferredCultureProvider)
            : base(session)
        {
            this.session = session;
            this.cacheManager = cacheManager;
            this.preferredCultureProvider = preferredCultureProvider;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Returns the shared client only when the handler is connected and, for works that require
        /// authentication, signed in. The checks run in that order, so an unconnected handler
        /// reports not-connected even for an authenticated work. It is called inside each web
        /// service lambda, so the checks repeat on every server call.
        /// </summary>
        private Weldefen.Coolendar2Api.WcfProxies.CoreClientEx GetCoreClientEx(ISessionWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            if (!IsConnected)
            {
                throw NotConnectedException.Instance;
            }

            if (work.IsAuthenticationRequired && !isSignedIn)
            {
                throw NotAuthenticatedException.Instance;
            }

            return coreClientEx;
        }

        /// <summary>
        /// Sticky failure. Once a disconnection or abort is stored here, DoWorkAction skips the
        /// action of every later work and hands that work this exception instead.
        /// </summary>
        private Exception Exception { get; set; }

        /// <summary>
        /// Runs a work's action and releases the work's callback afterwards. Errors are handled in
        /// three ways. A disconnection error updates the session's connection info and becomes the
        /// sticky Exception. A thread end request becomes the sticky SessionAbortedException. Any
        /// other error goes straight to the callback without affecting later works.
        /// </summary>
        private void DoWorkAction(ISessionWork work, Action action)
        {
            try
            {
                // When an earlier work already stored a failure, the action does not run and the
                // state is not reset; the work only receives that failure below.
                if (this.Exception == null)
                {
                    try
                    {
                        action();
                    }
                    catch (Exception exception)
                    {
                        if (IsDisconnectionRelatedException(exception))
                        {
                            session.ConnectionInfo = GetDisconnectedConnectionInfoFrom(exception);
                            this.Exception = exception;
                        }
                        else if (exception is StatedThreaderEndRequestedException)
                        {
                            this.Exception = SessionAbortedException.Instance;
                        }
                        else
                        {
                            work.InvokeCallback(exception);
                        }
                    }
                    finally
                    {
                        // The state returns to Ready whether the action succeeded or failed, so
                        // the state each action sets at its start does not outlast it.
                        try
                        {
                            SetWorkActionState(work.IsBackground, ActionState.Ready);
                        }
                        catch (Exception exception)
                        {
                            work.InvokeCallback(exception);
                        }
                    }
                }

                // Covers both a failure stored just now and one left by an earlier work, so a
                // disconnection reaches the current callback here and not inside the catch.
                if (this.Exception != null)
                {
                    work.InvokeCallback(this.Exception);
                }
            }
            finally
            {
                // Runs even if a callback throws, so the work never keeps its callback after this
                // call.
                work.ClearCallback();
            }
        }

        /// <summary>
        /// Spans 70 days around today's local midnight. With today as day D, the window runs from
        /// D-33 to D+37.
        /// </summary>
        private static PeriodOffset GetSyncPeriod()
        {
            var date = (DateTimeOffset)DateTimeOffset.Now.Date;
            return new PeriodOffset
            {
                StartDate = date.AddDays(-33),
                EndDate = date.AddDays(37)
            };
        }

        /// <summary>
        /// True only when the period lies inside the sync window with a one-day margin at each end.
        /// With today as day D, a period must start on or after D-32 and end on or before D+36, so
        /// a period from D-33 to D+10 is rejected. The window is recomputed on each call, so the
        /// answer for a fixed period shifts as days pass.
        /// </summary>
        public static bool IsInSyncPeriod(PeriodOffset period)
        {
            if (period == null)
            {
                throw new ArgumentNullException("period");
            }

            if (period.StartDate == null)
            {
                throw new ArgumentNullException("period.StartDate");
            }

            if (period.EndDate == null)
            {
                throw new ArgumentNullException("period.EndDate");
            }

            var syncPeriod = GetSyncPeriod();
            return period.StartDate.Value >= syncPeriod.StartDate.Value.AddDays(1)
                && period.EndDate.Value <= syncPeriod.EndDate.Value.AddDays(-1);
        }

        /// <summary>
        /// Compares a new item list with a previous one and reports additions, changes and
        /// deletions through callbacks; a null callback skips that kind. Items match when
        /// keyComparer says so, and a matched pair counts as changed only when itemComparer is
        /// given and returns false. For previous {A1, B1} and new {A2, C1} keyed by letter, A2 is
        /// changed if the versions differ, B1 is deleted and C1 is added. Lookups are linear, so
        /// cost grows with the product of both sizes.
        /// </summary>
        private static void FindDifference<T>(IEnumerable<T> items,
            IEnumerable<T> previousItems,
            Func<T, T, bool> keyComparer,
            Func<T, T, bool> itemComparer,
            Action<T> onItemAdded,
            Action<T> onItemChanged,
            Action<T> onItemDeleted)
        {
            // With no previous list, every current item counts as added and nothing is changed or
            // deleted.
            if (previousItems == null)
            {
                if (onItemAdded != null)
                {
                    foreach (var item in items)
                    {
                        onItemAdded(item);
                    }
                }

                return;
            }

            foreach (var previousItem in previousItems)
            {
                // Absence of a match is detected by FirstOrDefault returning null.
                var item = items.FirstOrDefault(p => keyComparer(p, previousItem));
                if (item != null)
                {
                    if (onItemChanged != null && itemComparer != null && !itemComparer(item, previousItem))
                    {
                        onItemChanged(item);
                    }
                }
                else
                {
                    if (onItemDeleted != null)
                    {
                        onItemDeleted(previousItem);
                    }
                }
            }

            // This second pass finds only additions, because the first pass already reported
            // changes and deletions.
            foreach (var item in items)
            {
                var previousItem = previousItems.FirstOrDefault(p => keyComparer(p, item));
                if (previousItem == null)
                {
                    if (onItemAdded != null)
                    {
                        onItemAdded(item);
                    }
                }
            }
        }

        #endregion
        
        #region Connect
      
        /// <summary>
        /// Connected only means a service client exists; sign-in is tracked separately by
        /// isSignedIn.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return this.coreClientEx != null;
            }
        }

        /// <summary>
        /// Sends a GET on a pool thread and waits at most waitMilliseconds for it. The result is
        /// true only when the response status is one of statusCodes, including error statuses
        /// carried by a protocol WebException. A timeout, a network failure or an unlisted status
        /// gives false. A request still running after the wait goes on in the background, and its
        /// result is discarded.
        /// </summary>
        private static bool IsHttpStatusCodeReturnedInShortPeriod(string uri, int waitMilliseconds, params HttpStatusCode[] statusCodes)
        {
            var isHttpStatusCodeReturned = false;
            // Set from the worker's finally, so the wait ends as soon as the request finishes,
            // whether it succeeded or failed.
            var waitEvent = new ManualResetEvent(false);
            ThreadPool.QueueUserWorkItem(s =>
                {
                    var httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
                    // No proxy is used and the connection is not kept alive, so each probe opens
                    // its own connection.
                    httpWebRequest.Proxy = null;
                    httpWebRequest.KeepAlive = false;

                    HttpWebResponse httpWebResponse = null;
                    try
                    {
                        try
                        {
                            httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                            isHttpStatusCodeReturned = statusCodes.Contains(httpWebResponse.StatusCode);
                        }
                        catch (Exception exception)
                        {
                            if (exception is WebException)
                            {
                                var webException = (WebException)exception;
                                // Statuses of 400 and above arrive as a ProtocolError WebException
                                // that still carries the response, so the status is read from
                                // there. Other exceptions leave the result false.
                                if (webException.Status == WebExceptionStatus.ProtocolError)
                                {
                                    httpWebResponse = (HttpWebResponse)webException.Response;
                                    isHttpStatusCodeReturned = statusCodes.Contains(httpWebResponse.StatusCode);
                                    return;
                                }
                            }
                        }
                    }
                    finally
                    {
                        try
                        {
                            // httpWebResponse is null when GetResponse threw without a response, so
                            // Close throws here and the empty catch absorbs it; the event must
                            // still be set below.
                            httpWebResponse.Close();
                        }
                        catch
                        {
                        }

                        try
                        {
                            waitEvent.Set();
                        }
                        catch
                        {
                        }
                    }
                });

            // Returns whatever the worker has set by now; on a timeout that is false.
            waitEvent.WaitOne(waitMilliseconds);
            return isHttpStatusCodeReturned;
        }

        /// <summary>
        /// Picks the first address whose server answers. A single address is returned without
        /// probing. Otherwise each distinct scheme, host and port is probed for a random file name
        /// and must answer 404 or 400. For an authority that answers, its addresses are tried in
        /// list order against their normalized core service URI, allowing 20000 ms for a 200 or
        /// 400. The first address that passes is returned as given.
        /// </summary>
        private static string FindAddressToConnect(IList<string> addresses)
        {
            if (addresses.Count == 1)
            {
                return addresses[0];
            }

            var uris = new Uri[addresses.Count];
            for (var i = 0; i < uris.Length; i++)
            {
                uris[i] = new Uri(addresses[i]);
            }

            // Addresses that share scheme, host and port are probed once, in order of first
            // appearance.
            var distinctLefts = new List<string>();
            foreach (var uri in uris)
            {
                var left = uri.GetLeftPart(UriPartial.Authority);
                if (!distinctLefts.Contains(left))
                {
                    distinctLefts.Add(left);
                }
            }

            const string blankFilePath = "/";
            // A fresh random name for each call, so the file is not expected to exist and a
            // responding web server answers 404 or 400. All probes within one call share this
            // name.
            var blankFileRelativeUri = blankFilePath + Guid.NewGuid().ToString("N") + ".txt";
            
            // In the first round each authority gets 1300 ms. The second round retries all of them
            // with 7000 ms, and it runs only if no address qualified in the first round.
            var timeouts = new[] { 1300, 7000 };
            for (var i = 0; i < timeouts.Length; i++)
            {
                foreach (var distinctLeft in distinctLefts)
                {
                    var checkServerUri = distinctLeft + blankFileRelativeUri;
                    if (IsHttpStatusCodeReturnedInShortPeriod(checkServerUri, timeouts[i], HttpStatusCode.NotFound, HttpStatusCode.BadRequest))
                    {
                        // Only addresses on the responding authority are checked. If none of them
                        // has a working service, the search moves on to the next authority.
                        foreach (var uri in uris)
                        {
                            if (uri.GetLeftPart(UriPartial.Authority) != distinctLeft)
                            {
                                continue;
                            }

                            var serviceUri = ClientExHelper.ValidateNNormalizeServiceUri(uri, KnownWcfServiceHost.Core);
                            if (!IsHttpStatusCodeReturnedInShortPeriod(serviceUri.OriginalString, 20000, HttpStatusCode.OK, HttpStatusCode.BadRequest))
                            {
                                continue;
                            }

                            return uri.OriginalString;
                        }
                    }
                }
            }

            // Reached when no address passes in either round.
            throw FailedToConnectException.Instance;
        }

        /// <summary>
        /// Connects to the first reachable address among those given, or confirms an existing
        /// connection, and passes the connected address to the callback.
        /// </summary>
        public void DoWork(ConnectWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            {
                SetWorkActionState(work.IsBackground, ActionState.Connect);

                if (work.Addresses == null)
                {
                    throw new ArgumentNullException("ConnectWork.Addresses");
                }

                if (!work.Addresses.Any())
                {
                    throw new ArgumentException(Resources.S_NoAddressesToConnect);
                }

                // Each address is normalized before validation, and the normalized forms, not the
                // originals, are used for matching and connecting.
                var normalizedAddresses = work.Addresses.ToArray();
                for (var i = 0; i < normalizedAddresses.Length; i++)
                {
                    normalizedAddresses[i] = Address.NormalizeValue(normalizedAddresses[i]);
                    Address.ValidateValue(normalizedAddresses[i]);
                }

                // An already connected handler never reconnects. The call succeeds only if the
                // current address is among the given ones, compared case-insensitively, and fails
                // otherwise.
                if (this.IsConnected)
                {
                    if (!normalizedAddresses.Any(p => string.Compare(this.coreClientExAddress, p, true) == 0))
                    {
                        throw new InvalidOperationException(string.Format(Resources.S_AleadyConnectedToTheAddress, this.coreClientExAddress));
                    }
                }
                else
                {
                    // The fields are set only after a client is built for the chosen address, so a
                    // failed search leaves the handler unconnected.
                    DoWebServiceAction(() =>
                    {
                        var connectAddress = FindAddressToConnect(normalizedAddresses);
                        var coreClientEx = new CoreClientEx(connectAddress);
                        coreClientEx.SetPreferredCulture(this.preferredCultureProvider.ActualPreferredCulture);
                        this.coreClientEx = coreClientEx;
                        this.coreClientExAddress = connectAddress;
                    });

                }

                // The callback receives the stored address, which may differ in case from the
                // matching address given on the work.
                work.InvokeCallback(new AsyncEndedEventArgs<string>(null, coreClientExAddress));
            });
        }

        #endregion

        #region SignIn/SignOut

        /// <summary>
        /// Address chosen by FindAddressToConnect for the current connection, and the address later
        /// connect works are checked against.
        /// </summary>
        private string coreClientExAddress;

        /// <summary>
        /// Set only after a successful sign-in; GetCoreClientEx checks it for works that require
        /// authentication.
        /// </summary>
        private bool isSignedIn;

        public bool IsSignedIn
        {
            get
            {
                return this.isSignedIn;
            }
        }

        /// <summary>
        /// Password mode reported by the server. Value 1 makes sign-in hash the password before
        /// encrypting it, and a failed query leaves 0.
        /// </summary>
        private int cryptType;

        public int CryptType
        {
            get
            {
                return this.cryptType;
            }
        }

        /// <summary>
        /// Signs in by ticket when one is given and, if that yields no result, by user id and
        /// password. A null result from the path that ran last closes the session and throws.
        /// Success stores the identity, marks the handler signed in and passes the new ticket to
        /// the callback.
        /// </summary>
        public void DoWork(SignInWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, delegate
            {
                SetWorkActionState(work.IsBackground, ActionState.SignIn);

                SignInResult signInResult = null;

                try
                {
                    // Any error from this query is swallowed and treated as mode 0, so sign-in
                    // goes on with the unhashed password.
                    this.cryptType = this.DoWebServiceFunc<int>(() => GetCoreClientEx(work).GetCryptType());
                }
                catch (Exception)
                {
                    this.cryptType = 0;
                }

                // Ticket sign-in goes first, and the password path below runs only when it gives
                // no result.
                if (work.Ticket != null)
                {
                    var normalizedTicket = Ticket.NormalizeValue(work.Ticket);
                    Ticket.ValidateValue(normalizedTicket);
                    signInResult = this.DoWebServiceFunc<SignInResult>(() => GetCoreClientEx(work).SignInByTicket(normalizedTicket, work.IsLong));
                }

                var isSignedInByPassword = false;
                if (signInResult == null && work.UserId != null && work.Password != null)
                {
                    var idPassword = new IdPassword { Id = work.UserId, Password = work.Password };
                    idPassword.Normalize();
                    idPassword.Validate();

                    // A public key is fetched from the server on each password sign-in, and the
                    // password is sent only in encrypted form.
                    string publicKey = this.DoWebServiceFunc<string>(() => GetCoreClientEx(work).GetPublicKey());
                    RsaStringEncrypter rsaStringEncrypter = new RsaStringEncrypter(publicKey);

                    // In mode 1 the text that gets encrypted is the base64 of the SHA-256 of the
                    // password's UTF-8 bytes. A 32-byte hash always gives a 44-character string,
                    // whatever the password length.
                    if (this.cryptType == 1)
                    {
                        System.Security.Cryptography.SHA256Managed SHA256Managed = new SHA256Managed();
                        idPassword.Password =  Convert.ToBase64String(SHA256Managed.ComputeHash(System.Text.Encoding.UTF8.GetBytes(idPassword.Password)));
                    }

                    signInResult = this.DoWebServiceFunc<SignInResult>(() => GetCoreClientEx(work).SignInByPki(idPassword.Id,
                        rsaStringEncrypter.Encrypt(idPassword.Password), work.IsLong));
                    // Records that the password path ran, which selects the failure message below.
                    isSignedInByPassword = true;
                }

                // With no ticket and not both id and password, signInResult also stays null, and
                // that case gets the ticket failure message.
                if (signInResult == null)
                {
                    session.CloseAsync();
                    // The session is closed before throwing, and DoWorkAction passes this
                    // exception to the callback.
                    throw new FailedToAuthenticateException(isSignedInByPassword ? Resources.S_AuthenticationFailedByIdPassword : Resources.S_AuthenticationFailedByTicket);
                }

                session.ConnectionInfo = ConnectionInfo.Connected;
                // The identity keeps the password exactly as given on the work, not the normalized
                // or hashed copy that was sent.
                session.Identity = new Identity(GetCoreClientEx(work).Endpoint.Address.Uri, signInResult, work.Password);
                // Set only after the identity is stored, so an exception above leaves the handler
                // not signed in.
                isSignedIn = true;
                work.InvokeCallback(new AsyncEndedEventArgs<string>(null, signInResult.Ticket));
            });
        }

        /// <summary>
        /// Signs out and closes the session. Any error from the server sign-out is ignored, so the
        /// session is still closed and success is still reported.
        /// </summary>
        public void DoWork(SignOutWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, delegate
            {
                SetWorkActionState(work.IsBackground, ActionState.SignOut);

                try
                {
                    DoWebServiceAction(() => GetCoreClientEx(work).SignOut());
                }
                catch
                {
                }

                session.CloseAsync();
                work.InvokeCallback(AsyncEndedEventArgs.Success);
            });
        }
        
        #endregion

        #region RecoverConnection

        /// <summary>
        /// Only sets the recover state and reports success, with no server call of its own. Because
        /// DoWorkAction skips the action after a stored failure, such a failure still reaches this
        /// callback.
        /// </summary>
        public void DoWork(RecoverConnectionWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            {
                SetWorkActionState(work.IsBackground, ActionState.RecoverConnection);
                work.InvokeCallback(new AsyncEndedEventArgs());
            });
        }

        #endregion

        #region Metadata

        /// <summary>
        /// Returns cached metadata unless ForceRefresh is set or nothing is cached; in either of
        /// those cases it fetches metadata from the server.
        /// </summary>
        public void DoWork(GetMetadataWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, delegate
            {
                SetWorkActionState(work.IsBackground, ActionState.GetMetadata);

                var metadata = default(CoreMetadata);
                if (!work.ForceRefresh)
                {
                    metadata = cacheManager.MetadataCache.Value;
                }

                if (metadata == null)
                {
                    metadata = DoWebServiceFunc<CoreMetadata>(() => GetCoreClientEx(work).GetMetadata());
                    // The fetched metadata is normalized, validated and frozen before it is
                    // cached.
                    metadata.NormalizeNValidate();
                    metadata.Freeze();
                    // The previous entry is read just before it is replaced, so a change event
                    // fires only when the fetched metadata differs from it. On a first fetch the
                    // comparison is against null.
                    var previousMetadata = cacheManager.MetadataCache.Value;
                    cacheManager.MetadataCache.Value = metadata;

                    if (!metadata.Equals(previousMetadata))
                    {
                        session.Raise(new StateChangedEventArgs(StateType.Metadata, TagType.MetadataChanged, new MetadataChangedTag(metadata)));
                    }
                }

                work.InvokeCallback(new AsyncEndedEventArgs<CoreMetadata>(null, metadata));
            });
        }
        #endregion

        #region ServerUserConfig

        /// <summary>
        /// Reads one named configuration. When the server returns no entry, a new T is built
        /// through its constructor that takes a single bool, passing true. Otherwise the first
        /// returned value is parsed as T. A T without such a constructor makes Activator throw when
        /// the entry is missing.
        /// </summary>
        private T DoGetServerUserConfigWebServiceAction<T>(ISessionWork work, string configName)
            where T : ServerUserConfig
        {
            var configs = DoWebServiceFunc<NameValue[]>(() =>
                GetCoreClientEx(work).GetServerUserConfigByKey(new[] { configName }));

            if (configs.Length == 0)
            {
                return (T)Activator.CreateInstance(typeof(T), new object[] { true });
            }
            else
            {
                return DataContractBase.Parse<T>(configs[0].Value);
            }
        }

        /// <summary>
        /// Normalizes and validates the configuration, then stores its serialized form under its
        /// ConfigName. A validation failure throws before any server call.
        /// </summary>
        private void DoSetServerUserConfigWebServiceAction(ISessionWork work, ServerUserConfig serverUserConfig)
        {
            serverUserConfig.NormalizeNValidate();

            DoWebServiceAction(() =>
                GetCoreClientEx(work).SetServerUserConfig(new[] { new NameValue { Name = serverUserConfig.ConfigName, Value = serverUserConfig.Serialize() } }));
        }

        private void RaiseServerUserConfigChanged(TagType tagType, object tag)
        {
            session.Raise(new StateChangedEventArgs(StateType.ServerUserConfig, tagType, tag));
        }
        #endregion

        #region RemindConfig

        /// <summary>
        /// Freezes the reminder configuration, caches it and raises a change event only when it
        /// differs from the previous entry. Both the Get work after a fetch and the Set work after
        /// a server write use it.
        /// </summary>
        private void SetRemindConfigCache(RemindConfig remindConfig)
        {
            var previousRemindConfig = cacheManager.RemindConfigCache.Value;

            remindConfig.Freeze();
            cacheManager.RemindConfigCache.Value = remindConfig;
            if (!remindConfig.Equals(previousRemindConfig))
            {
                RaiseServerUserConfigChanged(TagType.RemindConfigChanged, new RemindConfigChangedTag(remindConfig));
            }
        }

        /// <summary>
        /// Returns the cached reminder configuration. It fetches the configuration under its fixed
        /// key when ForceRefresh is set or the cache is empty, and each fetch passes through
        /// SetRemindConfigCache, which raises the change event.
        /// </summary>
        public void DoWork(GetRemindConfigWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            {
                SetWorkActionState(work.IsBackground, ActionState.GetRemindConfig);

                var remindConfig = default(RemindConfig);
                if (!work.ForceRefresh)
                {
                    remindConfig = cacheManager.RemindConfigCache.Value;
                }

                if (remindConfig == null)
                {
                    remindConfig = DoGetServerUserConfigWebServiceAction<RemindConfig>(work, "Coolendar RemindConfig");
                    SetRemindConfigCache(remindConfig);
                }

                work.InvokeCallback(new AsyncEndedEventArgs<RemindConfig>(null, remindConfig));
            });
        }

        /// <summary>
        /// Writes to the server first and caches afterwards, so a failed write leaves the cache
        /// untouched and the error reaches the callback.
        /// </summary>
        public void DoWork(SetRemindConfigWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            {
                // The null check comes before the state change, so a missing configuration fails
                // without entering the set state.
                if (work.RemindConfig == null)
                {
                    throw new ArgumentNullException("work.RemindConfig");
                }

                SetWorkActionState(work.IsBackground, ActionState.SetRemindConfig);
                DoSetServerUserConfigWebServiceAction(work, work.RemindConfig);
                SetRemindConfigCache(work.RemindConfig);
                work.InvokeCallback(AsyncEndedEventArgs.Success);
            });
        }

        #endregion
        #region SyncConfig

        /// <summary>
        /// Same freeze, cache and change-event steps as SetRemindConfigCache, applied to the sync
        /// configuration.
        /// </summary>
        private void SetSyncConfigCache(SyncConfig syncConfig)
        {
            var previousSyncConfig = cacheManager.SyncConfigCache.Value;

            syncConfig.Freeze();
            cacheManager.SyncConfigCache.Value = syncConfig;
            if (!syncConfig.Equals(previousSyncConfig))
            {
                RaiseServerUserConfigChanged(TagType.SyncConfigChanged, new SyncConfigChangedTag(syncConfig));
            }
        }

        /// <summary>
        /// Same cache-or-fetch flow as the reminder configuration, using the sync configuration's
        /// own key and cache entry.
        /// </summary>
        public void DoWork(GetSyncConfigWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            {
                SetWorkActionState(work.IsBackground, ActionState.GetSyncConfig);

                var syncConfig = default(SyncConfig);
                if (!work.ForceRefresh)
                {
                    syncConfig = cacheManager.SyncConfigCache.Value;
                }

                if (syncConfig == null)
                {
                    syncConfig = DoGetServerUserConfigWebServiceAction<SyncConfig>(work, "Coolendar SyncConfig");
                    SetSyncConfigCache(syncConfig);
                }

                work.InvokeCallback(new AsyncEndedEventArgs<SyncConfig>(null, syncConfig));
            });
        }

        /// <summary>
        /// Server write first, then cache, so a failed write leaves the cached sync configuration
        /// unchanged.
        /// </summary>
        public void DoWork(SetSyncConfigWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            {
                if (work.SyncConfig == null)
                {
                    throw new ArgumentNullException("work.SyncConfig");
                }

                SetWorkActionState(work.IsBackground, ActionState.SetSyncConfig);
                DoSetServerUserConfigWebServiceAction(work, work.SyncConfig);
                SetSyncConfigCache(work.SyncConfig);
                work.InvokeCallback(AsyncEndedEventArgs.Success);
            });
        }

        #endregion

        #region DataDisplayConfig

        /// <summary>
        /// Same freeze, cache and change-event steps, applied to the data display configuration.
        /// </summary>
        private void SetDataDisplayConfigCache(DataDisplayConfig dataDisplayConfig)
        {
            var previousDataDisplayConfig = cacheManager.DataDisplayConfigCache.Value;

            dataDisplayConfig.Freeze();
            cacheManager.DataDisplayConfigCache.Value = dataDisplayConfig;
            if (!dataDisplayConfig.Equals(previousDataDisplayConfig))
            {
                RaiseServerUserConfigChanged(TagType.DataDisplayConfigChanged, new DataDisplayConfigChangedTag(dataDisplayConfig));
            }
        }

        /// <summary>
        /// Cache-or-fetch flow for the data display configuration; a fetch goes through
        /// SetDataDisplayConfigCache.
        /// </summary>
        public void DoWork(GetDataDisplayConfigWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            {
                SetWorkActionState(work.IsBackground, ActionState.GetDataDisplayConfig);

                var dataDisplayConfig = default(DataDisplayConfig);
                if (!work.ForceRefresh)
                {
                    dataDisplayConfig = cacheManager.DataDisplayConfigCache.Value;
                }

                if (dataDisplayConfig == null)
                {
                    dataDisplayConfig = DoGetServerUserConfigWebServiceAction<DataDisplayConfig>(work, "Coolendar DataDisplayConfig");
                    SetDataDisplayConfigCache(dataDisplayConfig);
                }

                work.InvokeCallback(new AsyncEndedEventArgs<DataDisplayConfig>(null, dataDisplayConfig));
            });
        }

        /// <summary>
        /// Server write first, then cache, so a failed write leaves the cached data display
        /// configuration unchanged.
        /// </summary>
        public void DoWork(SetDataDisplayConfigWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            {
                if (work.DataDisplayConfig == null)
                {
                    throw new ArgumentNullException("work.DataDisplayConfig");
                }

                SetWorkActionState(work.IsBackground, ActionState.SetDataDisplayConfig);
                DoSetServerUserConfigWebServiceAction(work, work.DataDisplayConfig);
                SetDataDisplayConfigCache(work.DataDisplayConfig);
                work.InvokeCallback(AsyncEndedEventArgs.Success);
            });
        }

        #endregion

        #region DefaultColorConfig

        /// <summary>
        /// Same freeze, cache and change-event steps, applied to the default color configuration.
        /// </summary>
        private void SetDefaultColorConfigCache(DefaultColorConfig defaultColorConfig)
        {
            var previousDefaultColorConfig = cacheManager.DefaultColorConfigCache.Value;

            defaultColorConfig.Freeze();
            cacheManager.DefaultColorConfigCache.Value = defaultColorConfig;
            if (!defaultColorConfig.Equals(previousDefaultColorConfig))
            {
                RaiseServerUserConfigChanged(TagType.DefaultColorConfigChanged, new DefaultColorConfigChangedTag(defaultColorConfig));
            }
        }

        /// <summary>
        /// Cache-or-fetch flow for the default color configuration; a fetch goes through
        /// SetDefaultColorConfigCache.
        /// </summary>
        public void DoWork(GetDefaultColorConfigWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            {
                SetWorkActionState(work.IsBackground, ActionState.GetDefaultColorConfig);

                var defaultColorConfig = default(DefaultColorConfig);
                if (!work.ForceRefresh)
                {
                    defaultColorConfig = cacheManager.DefaultColorConfigCache.Value;
                }

                if (defaultColorConfig == null)
                {
                    defaultColorConfig = DoGetServerUserConfigWebServiceAction<DefaultColorConfig>(work, "Coolendar DefaultColorConfig");
                    SetDefaultColorConfigCache(defaultColorConfig);
                }

                work.InvokeCallback(new AsyncEndedEventArgs<DefaultColorConfig>(null, defaultColorConfig));
            });
        }

        /// <summary>
        /// Server write first, then cache, so a failed write leaves the cached default color
        /// configuration unchanged.
        /// </summary>
        public void DoWork(SetDefaultColorConfigWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            {
                if (work.DefaultColorConfig == null)
                {
                    throw new ArgumentNullException("work.DefaultColorConfig");
                }

                SetWorkActionState(work.IsBackground, ActionState.SetDefaultColorConfig);
                DoSetServerUserConfigWebServiceAction(work, work.DefaultColorConfig);
                SetDefaultColorConfigCache(work.DefaultColorConfig);
                work.InvokeCallback(AsyncEndedEventArgs.Success);
            });
        }

        #endregion
        #region PublicScheduleConfig

        /// <summary>
        /// Same freeze, cache and change-event steps, applied to the public schedule configuration.
        /// </summary>
        private void SetPublicScheduleConfigCache(PublicScheduleConfig publicScheduleConfig)
        {
            var previousPublicScheduleConfig = cacheManager.PublicScheduleConfigCache.Value;

            publicScheduleConfig.Freeze();
            cacheManager.PublicScheduleConfigCache.Value = publicScheduleConfig;
            if (!publicScheduleConfig.Equals(previousPublicScheduleConfig))
            {
                RaiseServerUserConfigChanged(TagType.PublicScheduleConfigChanged, new PublicScheduleConfigChangedTag(publicScheduleConfig));
            }
        }

        /// <summary>
        /// Cache-or-fetch flow for the public schedule configuration; a fetch goes through
        /// SetPublicScheduleConfigCache, which raises the change event.
        /// </summary>
        public void DoWork(GetPublicScheduleConfigWork work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }

            DoWorkAction(work, () =>
            {
                SetWorkActionState(work.IsBackground, ActionState.GetPublicScheduleConfig);

                var publicScheduleConfig = default(PublicScheduleConfig);
                if (!work.ForceRefresh)
                {
                    publicScheduleConfig = cacheManager.PublicScheduleConfigCache.Value;
                }

                if (publicScheduleConfig == null)
                {
                    publicScheduleConfig = DoGetServerUserConfigWebServiceAction<PublicScheduleConfig>(work, "Coolendar PublicScheduleConfig");
                    SetPublicScheduleConfigCache(publicScheduleConfig);
                }

                work.InvokeCallback(new AsyncEndedEventArgs<PublicScheduleConfig>(null, publicScheduleConfig));
            });
        }
        #endregion
    }
}
