/*
 * Runs the data requests that need no user session against two remote services, one for public
 * calendar data and one for notices. Each service is reached through a client object that a
 * connect work creates and keeps in a field until CloseAsync detaches it. Every DoWork overload
 * checks its work, runs its body through DoWorkAction and reports through the work's callback;
 * DoWorkAction keeps a connection-class exception as a stored fatal error that cuts short every
 * later work. The data overloads read and fill caches held by the cache manager: counts are keyed
 * by the processed filter, lists by filter and sort, and items fetched by the culture, calendar,
 * schedule and notice works are also stored by key, so list works and key works share entries.
 * When a service call fails inside a data body, the body falls back to whatever the cache holds,
 * or else to 0 or an empty list, and hands that to the same callback as a fresh result.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.ServiceModel;
using Weldefen.Coolendar2Api.Client.Caches;
using Weldefen.Coolendar2Api.WcfProxies;
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.CoolendarCommonApi.Collections;
using Weldefen.CoolendarCommonApi.DataContracts;
using CoolendarCommon = Weldefen.CoolendarCommonApi.DataContracts;
using CoolendarPublic = Weldefen.CoolendarPublicApi.DataContracts;
using CoolendarNotice = Weldefen.CoolendarNoticeApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client
{
    /// <summary>
    /// Takes from WorkHandler the work-state, web-service, copy and cache helpers it calls; the
    /// sessionless object goes both to the base constructor and to a field here.
    /// </summary>
    internal class SessionlessWorkHandler : WorkHandler
    {
        /// <summary>
        /// Only stores its collaborators; no connection is made until a ConnectToPublicWork or
        /// ConnectToNoticeWork runs.
        /// </summary>
        public SessionlessWorkHandler(Sessionless sessionless, SessionlessCacheManager cacheManager, IPreferredCultureProvider preferredCultureProvider)
            : base(sessionless) {
            this.sessionless = sessionless;
            this.cacheManager = cacheManager;
            this.preferredCultureProvider = preferredCultureProvider;
        }

        private Sessionless sessionless;
        /// <summary>
        /// Holds every cache the data works read and fill. Each work kind has its own list or count
        /// cache, while the by-key caches are shared between the list works and the key works of
        /// the same item type.
        /// </summary>
        private SessionlessCacheManager cacheManager;
        /// <summary>
        /// Read only when a connect work creates a client, so a later change in preferred culture
        /// reaches a service only after its client has been created again.
        /// </summary>
        private IPreferredCultureProvider preferredCultureProvider;

        /// <summary>
        /// Null until ConnectToPublicWork succeeds and again after CloseAsync; whether it is null
        /// is all that IsConnectedToCoolendarPublic reports.
        /// </summary>
        private PublicCoreClientEx publicCoreClientEx;

        /// <summary>
        /// Gives a data body the public client, or throws NotConnectedException when there is none.
        /// Inside the data bodies that throw lands in their bare catch, so a handler without a
        /// connection yields cached or default results rather than an error. The work argument is
        /// used only for the null check.
        /// </summary>
        private PublicCoreClientEx GetPublicCoreClientEx(ISessionlessWork work) {
            if (work == null) {
                throw new ArgumentNullException("work");
            }

            if (!this.IsConnectedToCoolendarPublic) {
                throw NotConnectedException.Instance;
            }
            return this.publicCoreClientEx;
        }

        /// <summary>
        /// Counterpart of publicCoreClientEx for the notice service, set by ConnectToNoticeWork and
        /// cleared by CloseAsync.
        /// </summary>
        private NoticeCoreClientEx noticeCoreClientEx;

        /// <summary>
        /// Same contract as GetPublicCoreClientEx, for the client used by the notice count, list,
        /// key and then-notice-key works.
        /// </summary>
        private NoticeCoreClientEx GetNoticeCoreClientEx(ISessionlessWork work) {
            if (work == null) {
                throw new ArgumentNullException("work");
            }

            if (!this.IsConnectedToCoolendarNotice) {
                throw NotConnectedException.Instance;
            }
            return this.noticeCoreClientEx;
        }

        /// <summary>
        /// Fatal error shared by all works on this handler. Only DoWorkAction sets it and nothing
        /// in this class clears it, so once it is set every later work is answered with it without
        /// running its body.
        /// </summary>
        private Exception Exception { get; set; }

        /// <summary>
        /// Wraps each work body so that every work ends with its callback cleared and, when its
        /// body ran, its action state put back to Ready. Exceptions from the body are split in two:
        /// the connection-class ones become the handler-wide fatal error, the rest go only to this
        /// work. Example: a body throwing TimeoutException stores it in Exception, skips the else
        /// branch and is reported by the check after the inner block; the next work then skips its
        /// body and receives the same TimeoutException.
        /// </summary>
        private void DoWorkAction(ISessionlessWork work, Action action) {
            try {
                //다른 스레드에서 치명적 에러가 발생한 경우 무시
                if (this.Exception == null) {
                    // Each body reports its own result through the callback, so only an exception
                    // needs handling on the way out.
                    try {
                        action();
                    } catch (Exception ex) {
                        // The four types listed are the ones treated as leaving the connection
                        // unusable. Any other type, including the ArgumentNullException the bodies
                        // throw for a missing filter or key list, goes only to this work's
                        // callback and leaves the handler usable.
                        if (ex is TimeoutException || ex is CommunicationException || ex is FailedToConnectException || ex is StatedThreaderEndRequestedException) {
                            //Connection과 관련된 에러가 난 경우면 연결을 재활용할 수 없으니 치명적 에러로 저장
                            this.Exception = ex;
                        } else {
                            work.InvokeCallback(ex);
                        }
                    } finally {
                        // Resetting the state is guarded on its own so that a failure there is
                        // reported to the work instead of propagating out of DoWorkAction to its
                        // caller.
                        try {
                            this.SetWorkActionState(work.IsBackground, ActionState.Ready);
                        } catch (Exception ex) {
                            work.InvokeCallback(ex);
                        }
                    }
                }

                // Checked after the inner block rather than inside the catch, so that a fatal
                // error stored just now and one stored by an earlier work are reported in the same
                // way.
                if (this.Exception != null) {
                    work.InvokeCallback(this.Exception);
                }
            } finally {
                // Runs on every path, including an exception thrown by InvokeCallback itself, so
                // the work holds no callback once DoWorkAction returns.
                work.ClearCallback();
            }
        }

        /// <summary>
        /// The services' fixed addresses, or, when the appSettings key
        /// CoolendarSessionlessServicesBaseAddress is set (e.g. "http://127.0.0.1:8790/"), that base
        /// address followed by "public/core.svc" or "notice/core.svc".
        /// </summary>
        private static string GetSessionlessServiceAddress(string name) {
            // A null or empty setting selects the fixed address in the first branch below.
            string baseAddress = ConfigurationManager.AppSettings["CoolendarSessionlessServicesBaseAddress"];
            // TrimEnd strips every trailing slash before exactly one is added back, so a base of
            // "B", "B/" or "B//" gives "B/public/core.svc" for the name "public".
            return string.IsNullOrEmpty(baseAddress) ? "http://" + name + ".calendar.example/core.svc" : baseAddress.TrimEnd('/') + "/" + name + "/core.svc";
        }

        /// <summary>
        /// Reflects only whether the field is set; it does not contact the service or look at the
        /// state of the client's channel.
        /// </summary>
        public bool IsConnectedToCoolendarPublic {
            get { return this.publicCoreClientEx != null; }
        }

        /// <summary>
        /// Creates the public client if none exists and reports success, or the creation error,
        /// through the callback. Repeating the work on a connected handler reports success again
        /// without making a second client.
        /// </summary>
        public void DoWork(ConnectToPublicWork work) {
            if (work == null) {
                throw new ArgumentNullException("work");
            }

            this.DoWorkAction(
                work,
                delegate {
                    // The state is set before the connection check, so even a repeat that does
                    // nothing shows the ConnectToPublic state until DoWorkAction puts it back to
                    // Ready.
                    this.SetWorkActionState(work.IsBackground, ActionState.ConnectToPublic);
                    if (!this.IsConnectedToCoolendarPublic) {
                        // Failures are caught here rather than left to DoWorkAction, so a failed
                        // connect is reported to this work only and is not stored as the
                        // handler-wide fatal error, even when it is a timeout or communication
                        // exception.
                        try {
                            this.DoWebServiceAction(
                                delegate {
                                    // The field is assigned before SetPreferredCulture runs, which
                                    // is why the catch must null it again: otherwise a client
                                    // whose culture setup threw would count as connected.
                                    this.publicCoreClientEx = new PublicCoreClientEx(GetSessionlessServiceAddress("public"));
                                    this.publicCoreClientEx.SetPreferredCulture(this.preferredCultureProvider.ActualPreferredCulture);
                                },
                                6000
                            );
                        } catch (Exception ex) {
                            this.publicCoreClientEx = null;
                            work.InvokeCallback(ex);
                            // Returning here skips the success callback below, so a failed connect
                            // produces a single outcome.
                            return;
                        }
                    }
                    // Reached both after a fresh connection and when a client already existed.
                    work.InvokeCallback(AsyncEndedEventArgs.Success);
                }
            );
        }

        /// <summary>
        /// Same field test as IsConnectedToCoolendarPublic, applied to the notice client.
        /// </summary>
        public bool IsConnectedToCoolendarNotice {
            get { return this.noticeCoreClientEx != null; }
        }

        /// <summary>
        /// Mirrors the public connect work for the notice service, with the same catch-and-null
        /// handling, the same 6000 passed to DoWebServiceAction and its own ConnectToNotice state.
        /// </summary>
        public void DoWork(ConnectToNoticeWork work) {
            if (work == null) {
                throw new ArgumentNullException("work");
            }

            this.DoWorkAction(
                work,
                delegate {
                    this.SetWorkActionState(work.IsBackground, ActionState.ConnectToNotice);
                    if (!this.IsConnectedToCoolendarNotice) {
                        try {
                            this.DoWebServiceAction(
                                delegate {
                                    // With the base address setting present this targets the base
                                    // followed by "/notice/core.svc".
                                    this.noticeCoreClientEx = new NoticeCoreClientEx(GetSessionlessServiceAddress("notice"));
                                    this.noticeCoreClientEx.SetPreferredCulture(this.preferredCultureProvider.ActualPreferredCulture);
                                },
                                6000
                            );
                        } catch (Exception ex) {
                            // Cleared for the same reason as in the public connect: the field may
                            // already hold a client whose culture setup threw.
                            this.noticeCoreClientEx = null;
                            work.InvokeCallback(ex);
                            return;
                        }
                    }
                    work.InvokeCallback(AsyncEndedEventArgs.Success);
                }
            );
        }

        /// <summary>
        /// Returns the number of cultures matching a filter, preferring the count cache unless
        /// ForceRefresh is set, and caching each fresh count under the processed filter.
        /// </summary>
        public void DoWork(GetCultureCountWork work) {
            if (work == null) {
                throw new ArgumentNullException("work");
            }

            this.DoWorkAction(
                work,
                delegate {
                    // Thrown inside the body so that DoWorkAction hands it to this work's
                    // callback; ArgumentNullException is not one of the fatal types.
                    if (work.Filter == null) {
                        throw new ArgumentNullException("GetCultureCountWork.Filter");
                    }

                    // Set only after the filter check, so a work with a missing filter never shows
                    // this state.
                    this.SetWorkActionState(work.IsBackground, ActionState.GetCultureCount);

                    //작업 도중 입력값이 변경되지 않도록 보호하고, 정규화한 후 검사한다.
                    CoolendarPublic.CultureFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);

                    // Null means no value yet; using a nullable lets a cached count of 0 count as
                    // a hit rather than as a miss.
                    int? res = null;
                    try {
                        //캐시 사용
                        if (!work.ForceRefresh) {
                            // Looked up with the object returned by
                            // CopyNNormalizeNValidateNFreeze, the same one the service call and
                            // the cache add use, so lookups and stores agree on the key.
                            KeyValue<CoolendarPublic.CultureFilter, int> cache = this.cacheManager.GetCultureCountCache.Find(filter);
                            if (cache != null) {
                                res = cache.Value;
                            }
                        }

                        // Also reached under ForceRefresh, because res is still null then; the
                        // fresh count is then stored under the same filter.
                        if (res == null) {
                            //웹서비스 사용
                            res = this.DoWebServiceFunc(
                                ()
                                    => this.GetPublicCoreClientEx(work).GetCultureCount(filter)
                            );
                            //캐시에 저장
                            this.cacheManager.GetCultureCountCache.Add(filter, (int)res);
                        }
                    } catch {
                        //예외가 발생한 경우 캐시 사용
                        KeyValue<CoolendarPublic.CultureFilter, int> cache = this.cacheManager.GetCultureCountCache.Find(filter);
                        // This fallback runs even when ForceRefresh was set, so a forced refresh
                        // that fails still returns the last cached count.
                        if (cache != null) {
                            res = cache.Value;
                        }
                        //캐시에도 없으면 0
                        if (res == null) {
                            // With no cache entry the callback gets 0 and no error, which a caller
                            // cannot tell apart from a real count of zero.
                            res = 0;
                        }
                    }
                    // Every path above has set res by this point, so the cast to int never meets a
                    // null.
                    work.InvokeCallback(new AsyncEndedEventArgs<int>(null, (int)res));
                }
            );
        }

        /// <summary>
        /// Returns a page or a whole list of cultures for a filter and sort. Only whole lists, with
        /// no Range, are cached, under a key built from filter and sort; ranged requests always go
        /// to the service and get no cache fallback when it fails.
        /// </summary>
        public void DoWork(GetCultureWork work) {
            if (work == null) {
                throw new ArgumentNullException("work");
            }

            this.DoWorkAction(
                work,
                delegate {
                    if (work.Filter == null) {
                        throw new ArgumentNullException("GetCultureWork.Filter");
                    }

                    this.SetWorkActionState(work.IsBackground, ActionState.GetCulture);

                    //작업 도중 입력값이 변경되지 않도록 보호하고, 정규화한 후 검사한다.
                    CoolendarPublic.CultureFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                    // Range and Sort are not checked for null as the filter is; they go through
                    // the same copy step, and the copied range being null is what selects the
                    // cached path.
                    CoolendarCommon.Range range = CopyNNormalizeNValidateNFreeze(work.Range);
                    CoolendarCommon.Sort<CoolendarPublic.CultureSortTarget> sort = CopyNNormalizeNValidateNFreeze(work.Sort);

                    IList<CoolendarPublic.Culture> res = null;

                    // Built before the try so the catch reuses the same key. The range is left out
                    // of it because only range-less lists are stored.
                    CacheKey<CoolendarPublic.CultureFilter, CoolendarCommon.Sort<CoolendarPublic.CultureSortTarget>> cacheKey = CacheKey.Create(filter, sort);

                    try {
                        //캐시가 유효하고, Range를 지정하지 않았으면 캐시 사용
                        if (!work.ForceRefresh && range == null) {
                            KeyValue<CacheKey<CoolendarPublic.CultureFilter, CoolendarCommon.Sort<CoolendarPublic.CultureSortTarget>>, IList<CoolendarPublic.Culture>> cache = this.cacheManager.GetCultureCache.Find(cacheKey);
                            if (cache != null) {
                                // The cached list is not returned as stored: it is passed with its
                                // items' codes and the shared by-key cache to ReplaceWithCache,
                                // and that call's result is what the callback receives.
                                res = cache.Value;
                                //공용 캐시 사용
                                res = ReplaceWithCache(res.Select(p => p.Code), res, this.cacheManager.GetCultureByKeyCache);
                            }
                        }

                        // Reached on a cache miss, under ForceRefresh, or whenever a range was
                        // given.
                        if (res == null) {
                            //웹서비스 사용
                            res = this.DoWebServiceFunc(
                                ()
                                    => this.GetPublicCoreClientEx(work).GetCulture(filter, range, sort)
                            );
                            //Range를 지정하지 않았으면 캐시에 저장
                            if (work.Range == null) {
                                // The list object returned by the service is both stored here and
                                // sent to this caller.
                                this.cacheManager.GetCultureCache.Add(cacheKey, res);
                            }
                            //공용 캐시에 저장
                            foreach (CoolendarPublic.Culture item in res) {
                                // Each item is frozen before it enters the by-key cache, because
                                // the same instances are held by the list cache, the by-key cache
                                // and the callback's result.
                                item.Freeze();
                                // Ranged results feed this cache too, so a later
                                // GetCultureByKeyWork can be answered from items first fetched as
                                // part of a page.
                                this.cacheManager.GetCultureByKeyCache.Add(item.Code, item);
                            }
                        }
                    } catch {
                        //Range를 지정하지 않았으면 캐시 사용
                        if (range == null) {
                            // On failure only a range-less request falls back to the list cache,
                            // and unlike the try path this ignores ForceRefresh.
                            KeyValue<CacheKey<CoolendarPublic.CultureFilter, CoolendarCommon.Sort<CoolendarPublic.CultureSortTarget>>, IList<CoolendarPublic.Culture>> cache = this.cacheManager.GetCultureCache.Find(cacheKey);
                            if (cache != null) {
                                res = cache.Value;
                                //공용 캐시 사용
                                res = ReplaceWithCache(res.Select(p => p.Code), res, this.cacheManager.GetCultureByKeyCache);
                            }
                        }
                        //캐시에도 없으면 []
                        if (res == null) {
                            // If the failure came after the service had returned, for example
                            // while caching, res already holds the fresh list and is kept;
                            // otherwise a ranged request, or one with nothing cached, gets an
                            // empty list.
                            res = EmptyArray<CoolendarPublic.Culture>.Value;
                        }
                    }
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<CoolendarPublic.Culture>>(null, res));
                }
            );
        }

        /// <summary>
        /// Looks up cultures by code, answering from the by-key cache where it can and asking the
        /// service only for the codes the cache lacks.
        /// </summary>
        public void DoWork(GetCultureByKeyWork work) {
            if (work == null) {
                throw new ArgumentNullException("work");
            }

            this.DoWorkAction(
                work,
                delegate {
                    if (work.CultureCodes == null) {
                        throw new ArgumentNullException("GetCultureByKeyWork.CultureCodes");
                    }

                    //string.Empty key는 무시하고 정규화된 key만 작업 대상(중복 제거)
                    string[] getKeys = work.CultureCodes.Select(p => CoolendarPublic.Culture.NormalizeCode(p)).Where(p => !string.IsNullOrWhiteSpace(p)).Distinct().ToArray();
                    // With no usable code left the work answers at once with an empty array,
                    // before any state change or service call; the return still passes through
                    // DoWorkAction's reset to Ready.
                    if (!getKeys.Any()) {
                        work.InvokeCallback(new AsyncEndedEventArgs<IList<CoolendarPublic.Culture>>(null, EmptyArray<CoolendarPublic.Culture>.Value));
                        return;
                    }

                    this.SetWorkActionState(work.IsBackground, ActionState.GetCulture);

                    // Starts as an empty array so that under ForceRefresh the Concat below yields
                    // exactly the fetched items.
                    IEnumerable<CoolendarPublic.Culture> res = EmptyArray<CoolendarPublic.Culture>.Value;

                    try {
                        //캐시가 유효하면 캐시 사용
                        string[] uncachedCodes = EmptyArray<string>.Value;
                        if (!work.ForceRefresh) {
                            // Fills res and uncachedCodes from the by-key cache for the normalized
                            // codes.
                            GetFromCache(getKeys, this.cacheManager.GetCultureByKeyCache, out res, out uncachedCodes);
                        } else {
                            // A forced refresh treats every requested code as missing and leaves
                            // res empty, so no cached item is mixed into the answer.
                            uncachedCodes = getKeys;
                        }

                        // When the cache covered every code the service is not called at all.
                        if (0 < uncachedCodes.Length) {
                            //웹서비스 사용
                            IList<CoolendarPublic.Culture> tmp = this.DoWebServiceFunc(
                                ()
                                    => this.GetPublicCoreClientEx(work).GetCultureByKey(uncachedCodes)
                            );
                            //캐시에 저장
                            foreach (CoolendarPublic.Culture item in tmp) {
                                item.Freeze();
                            }
                            foreach (string key in uncachedCodes) {
                                string uncachedCode = key;
                                // Every requested code is stored, including ones the service did
                                // not return: FirstOrDefault then yields null. Example:
                                // uncachedCodes {x, y} and a reply holding only x store x with its
                                // item and y with null.
                                this.cacheManager.GetCultureByKeyCache.Add(uncachedCode, tmp.FirstOrDefault(p => p.Code == uncachedCode));
                            }

                            // Concat is lazy; the ToArray in the callback line materializes the
                            // cached items followed by the fetched ones, not the order of
                            // CultureCodes.
                            res = res.Concat(tmp);
                        }
                    } catch {
                        //예외가 발생한 경우 캐시 사용
                        GetFromCache(getKeys, this.cacheManager.GetCultureByKeyCache, out res, out string[] _);
                    }
                    // After a failure res holds only what the by-key cache had for getKeys,
                    // including anything this work stored before the failure; codes still missing
                    // are simply absent from the array.
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<CoolendarPublic.Culture>>(null, res.ToArray()));
                }
            );
        }

        /// <summary>
        /// Same cache-first count flow as GetCultureCountWork, against the public calendar count
        /// cache and service call.
        /// </summary>
        public void DoWork(GetPublicCalendarCountWork work) {
            if (work == null) {
                throw new ArgumentNullException("work");
            }

            this.DoWorkAction(
                work,
                delegate {
                    if (work.Filter == null) {
                        throw new ArgumentNullException("GetPublicCalendarCountWork.Filter");
                    }

                    this.SetWorkActionState(work.IsBackground, ActionState.GetPublicCalendarCount);

                    //작업 도중 입력값이 변경되지 않도록 보호하고, 정규화한 후 검사한다.
                    CoolendarPublic.PublicCalendarFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);

                    // Nullable for the same reason as in the culture count: a cached 0 must count
                    // as a hit.
                    int? res = null;
                    try {
                        //캐시 사용
                        if (!work.ForceRefresh) {
                            KeyValue<CoolendarPublic.PublicCalendarFilter, int> cache = this.cacheManager.GetPublicCalendarCountCache.Find(filter);
                            if (cache != null) {
                                res = cache.Value;
                            }
                        }

                        if (res == null) {
                            //웹서비스 사용
                            res = this.DoWebServiceFunc(
                                ()
                                    => this.GetPublicCoreClientEx(work).GetPublicCalendarCount(filter)
                            );
                            //캐시에 저장
                            this.cacheManager.GetPublicCalendarCountCache.Add(filter, (int)res);
                        }
                    } catch {
                        //예외가 발생한 경우 캐시 사용
                        KeyValue<CoolendarPublic.PublicCalendarFilter, int> cache = this.cacheManager.GetPublicCalendarCountCache.Find(filter);
                        // Reached for any exception in the try, including NotConnectedException
                        // when no public client exists, and under ForceRefresh as well.
                        if (cache != null) {
                            res = cache.Value;
                        }
                        //캐시에도 없으면 0
                        if (res == null) {
                            // Zero with no error is the final fallback here too.
                            res = 0;
                        }
                    }
                    work.InvokeCallback(new AsyncEndedEventArgs<int>(null, (int)res));
                }
            );
        }

        /// <summary>
        /// Same list flow as GetCultureWork for public calendars, with items identified by Key
        /// instead of Code and cached whole only when no Range is given.
        /// </summary>
        public void DoWork(GetPublicCalendarWork work) {
            if (work == null) {
                throw new ArgumentNullException("work");
            }

            this.DoWorkAction(
                work,
                delegate {
                    if (work.Filter == null) {
                        throw new ArgumentNullException("GetPublicCalendarWork.Filter");
                    }

                    this.SetWorkActionState(work.IsBackground, ActionState.GetPublicCalendar);

                    //작업 도중 입력값이 변경되지 않도록 보호하고, 정규화한 후 검사한다.
                    CoolendarPublic.PublicCalendarFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                    CoolendarCommon.Range range = CopyNNormalizeNValidateNFreeze(work.Range);
                    CoolendarCommon.Sort<CoolendarPublic.PublicCalendarSortTarget> sort = CopyNNormalizeNValidateNFreeze(work.Sort);

                    IList<CoolendarPublic.PublicCalendar> res = null;

                    // Filter and sort together form the key, so the same filter under two sorts is
                    // cached as two separate lists.
                    CacheKey<CoolendarPublic.PublicCalendarFilter, CoolendarCommon.Sort<CoolendarPublic.PublicCalendarSortTarget>> cacheKey = CacheKey.Create(filter, sort);

                    try {
                        //캐시가 유효하고, Range를 지정하지 않았으면 캐시 사용
                        if (!work.ForceRefresh && range == null) {
                            KeyValue<CacheKey<CoolendarPublic.PublicCalendarFilter, CoolendarCommon.Sort<CoolendarPublic.PublicCalendarSortTarget>>, IList<CoolendarPublic.PublicCalendar>> cache = this.cacheManager.GetPublicCalendarCache.Find(cacheKey);
                            if (cache != null) {
                                // As with cultures, the stored list is passed with its keys
                                // through ReplaceWithCache and the calendar by-key cache before
                                // being returned.
                                res = cache.Value;
                                //공용 캐시 사용
                                res = ReplaceWithCache(res.Select(p => p.Key), res, this.cacheManager.GetPublicCalendarByKeyCache);
                            }
                        }

                        if (res == null) {
                            //웹서비스 사용
                            res = this.DoWebServiceFunc(
                                ()
                                    => this.GetPublicCoreClientEx(work).GetPublicCalendar(filter, range, sort)
                            );
                            //Range를 지정하지 않았으면 캐시에 저장
                            if (work.Range == null) {
                                // Only range-less results are stored, since a page cannot stand in
                                // for the whole list under this key.
                                this.cacheManager.GetPublicCalendarCache.Add(cacheKey, res);
                            }
                            //공용 캐시에 저장
                            foreach (CoolendarPublic.PublicCalendar item in res) {
                                item.Freeze();
                                // Feeds the by-key cache that GetPublicCalendarByKeyWork reads, so
                                // a later key lookup can find these items without a service call.
                                this.cacheManager.GetPublicCalendarByKeyCache.Add(item.Key, item);
                            }
                        }
                    } catch {
                        //Range를 지정하지 않았으면 캐시 사용
                        if (range == null) {
                            // Same failure rule as the culture list: only range-less requests
                            // consult the list cache, whatever ForceRefresh said.
                            KeyValue<CacheKey<CoolendarPublic.PublicCalendarFilter, CoolendarCommon.Sort<CoolendarPublic.PublicCalendarSortTarget>>, IList<CoolendarPublic.PublicCalendar>> cache = this.cacheManager.GetPublicCalendarCache.Find(cacheKey);
                            if (cache != null) {
                                res = cache.Value;
                                //공용 캐시 사용
                                res = ReplaceWithCache(res.Select(p => p.Key), res, this.cacheManager.GetPublicCalendarByKeyCache);
                            }
                        }
                        //캐시에도 없으면 []
                        if (res == null) {
                            // An empty list with no error, as for cultures, unless the service had
                            // already returned before the failure.
                            res = EmptyArray<CoolendarPublic.PublicCalendar>.Value;
                        }
                    }
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<CoolendarPublic.PublicCalendar>>(null, res));
                }
            );
        }

        /// <summary>
        /// Key lookup for public calendars; unlike the culture version the integer keys are used as
        /// given, with no normalization and no removal of duplicates.
        /// </summary>
        public void DoWork(GetPublicCalendarByKeyWork work) {
            if (work == null) {
                throw new ArgumentNullException("work");
            }

            this.DoWorkAction(
                work,
                delegate {
                    if (work.PublicCalendarKeys == null) {
                        throw new ArgumentNullException("GetPublicCalendarByKeyWork.PublicCalendarKeys");
                    }

                    // An empty key list is answered with an empty array before any state change or
                    // service call.
                    if (!work.PublicCalendarKeys.Any()) {
                        work.InvokeCallback(new AsyncEndedEventArgs<IList<CoolendarPublic.PublicCalendar>>(null, EmptyArray<CoolendarPublic.PublicCalendar>.Value));
                        return;
                    }

                    this.SetWorkActionState(work.IsBackground, ActionState.GetPublicCalendar);

                    IEnumerable<CoolendarPublic.PublicCalendar> res = EmptyArray<CoolendarPublic.PublicCalendar>.Value;

                    try {
                        //캐시가 유효하면 캐시 사용
                        int[] uncachedKeys = EmptyArray<int>.Value;
                        if (!work.ForceRefresh) {
                            // Fills res with the calendars the by-key cache holds and uncachedKeys
                            // with the keys left to fetch.
                            GetFromCache(work.PublicCalendarKeys, this.cacheManager.GetPublicCalendarByKeyCache, out res, out uncachedKeys);
                        } else {
                            // Under ForceRefresh every key, duplicates included, is sent to the
                            // service and res stays empty.
                            uncachedKeys = work.PublicCalendarKeys.ToArray();
                        }

                        if (0 < uncachedKeys.Length) {
                            //웹서비스 사용
                            IList<CoolendarPublic.PublicCalendar> tmp = this.DoWebServiceFunc(
                                ()
                                    => this.GetPublicCoreClientEx(work).GetPublicCalendarByKey(uncachedKeys)
                            );
                            //캐시에 저장
                            foreach (CoolendarPublic.PublicCalendar item in tmp) {
                                item.Freeze();
                            }
                            foreach (int key in uncachedKeys) {
                                int uncachedKey = key;
                                // A key missing from the reply is cached with null, and a key that
                                // occurs twice in uncachedKeys is written twice.
                                this.cacheManager.GetPublicCalendarByKeyCache.Add(uncachedKey, tmp.FirstOrDefault(p => p.Key == uncachedKey));
                            }

                            // Cached calendars come first in the result, then fetched ones in the
                            // order the service returned them.
                            res = res.Concat(tmp);
                        }
                    } catch {
                        //예외가 발생한 경우 캐시 사용
                        GetFromCache(work.PublicCalendarKeys, this.cacheManager.GetPublicCalendarByKeyCache, out res, out int[] _);
                    }
                    // ToArray runs the deferred Concat here, so the callback gets a fixed array.
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<CoolendarPublic.PublicCalendar>>(null, res.ToArray()));
                }
            );
        }

        /// <summary>
        /// Count flow as for cultures and calendars, over the public schedule count cache.
        /// </summary>
        public void DoWork(GetPublicScheduleCountWork work) {
            if (work == null) {
                throw new ArgumentNullException("work");
            }

            this.DoWorkAction(
                work,
                delegate {
                    if (work.Filter == null) {
                        throw new ArgumentNullException("GetPublicScheduleCountWork.Filter");
                    }

                    this.SetWorkActionState(work.IsBackground, ActionState.GetPublicScheduleCount);

                    //작업 도중 입력값이 변경되지 않도록 보호하고, 정규화한 후 검사한다.
                    CoolendarPublic.PublicScheduleFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);

                    // Null marks a miss; a cached 0 is a valid hit.
                    int? res = null;
                    try {
                        //캐시 사용
                        if (!work.ForceRefresh) {
                            KeyValue<CoolendarPublic.PublicScheduleFilter, int> cache = this.cacheManager.GetPublicScheduleCountCache.Find(filter);
                            if (cache != null) {
                                res = cache.Value;
                            }
                        }

                        if (res == null) {
                            //웹서비스 사용
                            res = this.DoWebServiceFunc(
                                ()
                                    => this.GetPublicCoreClientEx(work).GetPublicScheduleCount(filter)
                            );
                            //캐시에 저장
                            this.cacheManager.GetPublicScheduleCountCache.Add(filter, (int)res);
                        }
                    } catch {
                        //예외가 발생한 경우 캐시 사용
                        KeyValue<CoolendarPublic.PublicScheduleFilter, int> cache = this.cacheManager.GetPublicScheduleCountCache.Find(filter);
                        // Covers every failure in the try, including a missing public client.
                        if (cache != null) {
                            res = cache.Value;
                        }
                        //캐시에도 없으면 0
                        if (res == null) {
                            // With nothing cached the count reported is 0 with no error.
                            res = 0;
                        }
                    }
                    work.InvokeCallback(new AsyncEndedEventArgs<int>(null, (int)res));
                }
            );
        }

        /// <summary>
        /// List flow shared with the culture and calendar works, for public schedules; its items
        /// feed the schedule by-key cache that GetRealPublicScheduleWork also fills.
        /// </summary>
        public void DoWork(GetPublicScheduleWork work) {
            if (work == null) {
                throw new ArgumentNullException("work");
            }

            this.DoWorkAction(
                work,
                delegate {
                    if (work.Filter == null) {
                        throw new ArgumentNullException("GetPublicScheduleWork.Filter");
                    }

                    this.SetWorkActionState(work.IsBackground, ActionState.GetPublicSchedule);

                    //작업 도중 입력값이 변경되지 않도록 보호하고, 정규화한 후 검사한다.
                    CoolendarPublic.PublicScheduleFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                    CoolendarCommon.Range range = CopyNNormalizeNValidateNFreeze(work.Range);
                    CoolendarCommon.Sort<CoolendarPublic.PublicScheduleSortTarget> sort = CopyNNormalizeNValidateNFreeze(work.Sort);

                    IList<CoolendarPublic.PublicSchedule> res = null;

                    // Created before the try so both the lookup and the fallback use the same
                    // filter-and-sort key.
                    CacheKey<CoolendarPublic.PublicScheduleFilter, CoolendarCommon.Sort<CoolendarPublic.PublicScheduleSortTarget>> cacheKey = CacheKey.Create(filter, sort);

                    try {
                        //캐시가 유효하고, Range를 지정하지 않았으면 캐시 사용
                        if (!work.ForceRefresh && range == null) {
                            KeyValue<CacheKey<CoolendarPublic.PublicScheduleFilter, CoolendarCommon.Sort<CoolendarPublic.PublicScheduleSortTarget>>, IList<CoolendarPublic.PublicSchedule>> cache = this.cacheManager.GetPublicScheduleCache.Find(cacheKey);
                            if (cache != null) {
                                // The cached list is passed with its keys through the schedule
                                // by-key cache before it is returned.
                                res = cache.Value;
                                //공용 캐시 사용
                                res = ReplaceWithCache(res.Select(p => p.Key), res, this.cacheManager.GetPublicScheduleByKeyCache);
                            }
                        }

                        if (res == null) {
                            //웹서비스 사용
                            res = this.DoWebServiceFunc(
                                ()
                                    => this.GetPublicCoreClientEx(work).GetPublicSchedule(filter, range, sort)
                            );
                            //Range를 지정하지 않았으면 캐시에 저장
                            if (work.Range == null) {
                                // A ranged result is never stored here, but its items still go to
                                // the by-key cache below.
                                this.cacheManager.GetPublicScheduleCache.Add(cacheKey, res);
                            }
                            //공용 캐시에 저장
                            foreach (CoolendarPublic.PublicSchedule item in res) {
                                // Frozen before sharing, since the same schedule objects end up in
                                // the list cache, the by-key cache and the callback.
                                item.Freeze();
                                this.cacheManager.GetPublicScheduleByKeyCache.Add(item.Key, item);
                            }
                        }
                    } catch {
                        //Range를 지정하지 않았으면 캐시 사용
                        if (range == null) {
                            // Failure fallback for range-less requests only, regardless of
                            // ForceRefresh.
                            KeyValue<CacheKey<CoolendarPublic.PublicScheduleFilter, CoolendarCommon.Sort<CoolendarPublic.PublicScheduleSortTarget>>, IList<CoolendarPublic.PublicSchedule>> cache = this.cacheManager.GetPublicScheduleCache.Find(cacheKey);
                            if (cache != null) {
                                res = cache.Value;
                                //공용 캐시 사용
                                res = ReplaceWithCache(res.Select(p => p.Key), res, this.cacheManager.GetPublicScheduleByKeyCache);
                            }
                        }
                        //캐시에도 없으면 []
                        if (res == null) {
                            // Empty list with no error when nothing else applies.
                            res = EmptyArray<CoolendarPublic.PublicSchedule>.Value;
                        }
                    }
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<CoolendarPublic.PublicSchedule>>(null, res));
                }
            );
        }

        /// <summary>
        /// Key lookup for public schedules, answered from the by-key cache shared with the schedule
        /// list works and GetRealPublicScheduleWork.
        /// </summary>
        public void DoWork(GetPublicScheduleByKeyWork work) {
            if (work == null) {
                throw new ArgumentNullException("work");
            }

            this.DoWorkAction(
                work,
                delegate {
                    if (work.PublicScheduleKeys == null) {
                        throw new ArgumentNullException("GetPublicScheduleByKeyWork.PublicScheduleKeys");
                    }

                    // Nothing requested means an immediate empty result without touching state or
                    // the service.
                    if (!work.PublicScheduleKeys.Any()) {
                        work.InvokeCallback(new AsyncEndedEventArgs<IList<CoolendarPublic.PublicSchedule>>(null, EmptyArray<CoolendarPublic.PublicSchedule>.Value));
                        return;
                    }

                    this.SetWorkActionState(work.IsBackground, ActionState.GetPublicSchedule);

                    IEnumerable<CoolendarPublic.PublicSchedule> res = EmptyArray<CoolendarPublic.PublicSchedule>.Value;

                    try {
                        //캐시가 유효하면 캐시 사용
                        int[] uncachedKeys = EmptyArray<int>.Value;
                        if (!work.ForceRefresh) {
                            // Splits the keys into schedules found in the cache and keys still to
                            // fetch.
                            GetFromCache(work.PublicScheduleKeys, this.cacheManager.GetPublicScheduleByKeyCache, out res, out uncachedKeys);
                        } else {
                            // A forced refresh fetches every key, leaving res empty so only fresh
                            // items are returned.
                            uncachedKeys = work.PublicScheduleKeys.ToArray();
                        }

                        if (0 < uncachedKeys.Length) {
                            //웹서비스 사용
                            IList<CoolendarPublic.PublicSchedule> tmp = this.DoWebServiceFunc(
                                ()
                                    => this.GetPublicCoreClientEx(work).GetPublicScheduleByKey(uncachedKeys)
                            );
                            //캐시에 저장
                            foreach (CoolendarPublic.PublicSchedule item in tmp) {
                                item.Freeze();
                            }
                            foreach (int key in uncachedKeys) {
                                int uncachedKey = key;
                                // Keys the service did not return are stored with null, as in the
                                // other key works.
                                this.cacheManager.GetPublicScheduleByKeyCache.Add(uncachedKey, tmp.FirstOrDefault(p => p.Key == uncachedKey));
                            }


                            // The result lists cached schedules first, then fetched ones.
                            res = res.Concat(tmp);
                        }
                    } catch {
                        //예외가 발생한 경우 캐시 사용
                        GetFromCache(work.PublicScheduleKeys, this.cacheManager.GetPublicScheduleByKeyCache, out res, out int[] _);
                    }
                    // After a failure the array holds only what the by-key cache had for
                    // PublicScheduleKeys.
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<CoolendarPublic.PublicSchedule>>(null, res.ToArray()));
                }
            );
        }

        /// <summary>
        /// Fetches schedules for a RealPublicScheduleFilter, with no range or sort, so every result
        /// list is cached under the filter alone and the failure fallback always consults that
        /// cache.
        /// </summary>
        public void DoWork(GetRealPublicScheduleWork work) {
            if (work == null) {
                throw new ArgumentNullException("work");
            }

            this.DoWorkAction(
                work,
                delegate {
                    if (work.Filter == null) {
                        throw new ArgumentNullException("GetRealPublicScheduleWork.Filter");
                    }

                    this.SetWorkActionState(work.IsBackground, ActionState.GetRealPublicSchedule);

                    //작업 도중 입력값이 변경되지 않도록 보호하고, 정규화한 후 검사한다.
                    CoolendarPublic.RealPublicScheduleFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);

                    // Stays null until the cache or the service supplies a list.
                    IList<CoolendarPublic.PublicSchedule> res = null;

                    try {
                        //캐시 사용
                        if (!work.ForceRefresh) {
                            // There is no range to check, so the list cache is used whenever
                            // ForceRefresh is off.
                            KeyValue<CoolendarPublic.RealPublicScheduleFilter, IList<CoolendarPublic.PublicSchedule>> cache = this.cacheManager.GetRealPublicScheduleCache.Find(filter);
                            if (cache != null) {
                                res = cache.Value;
                                //공용 캐시 사용
                                res = ReplaceWithCache(res.Select(p => p.Key), res, this.cacheManager.GetPublicScheduleByKeyCache);
                            }
                        }

                        // Reached on a miss or under ForceRefresh; the fresh list is stored under
                        // the filter and its items in the schedule by-key cache.
                        if (res == null) {
                            //웹서비스 사용
                            res = this.DoWebServiceFunc(
                                ()
                                    => this.GetPublicCoreClientEx(work).GetRealPublicSchedule(filter)
                            );
                            //캐시에 저장
                            this.cacheManager.GetRealPublicScheduleCache.Add(filter, res);
                            //공용 캐시에 저장
                            foreach (CoolendarPublic.PublicSchedule item in res) {
                                item.Freeze();
                                // Shares items with the key and list schedule works through the
                                // same by-key cache.
                                this.cacheManager.GetPublicScheduleByKeyCache.Add(item.Key, item);
                            }
                        }
                    } catch {
                        //예외가 발생한 경우 캐시 사용
                        KeyValue<CoolendarPublic.RealPublicScheduleFilter, IList<CoolendarPublic.PublicSchedule>> cache = this.cacheManager.GetRealPublicScheduleCache.Find(filter);
                        // Unlike the ranged list works, this fallback applies to every request,
                        // since every result is cached.
                        if (cache != null) {
                            res = cache.Value;
                            //공용 캐시 사용
                            res = ReplaceWithCache(res.Select(p => p.Key), res, this.cacheManager.GetPublicScheduleByKeyCache);
                        }
                        //캐시에도 없으면 []
                        if (res == null) {
                            // Empty list with no error when no cached list exists.
                            res = EmptyArray<CoolendarPublic.PublicSchedule>.Value;
                        }
                    }
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<CoolendarPublic.PublicSchedule>>(null, res));
                }
            );
        }

        /// <summary>
        /// Count flow as for the public counts but through the notice client, so a handler
        /// connected only to the public service falls back to the notice count cache or 0 here.
        /// </summary>
        public void DoWork(GetNoticeCountWork work) {
            if (work == null) {
                throw new ArgumentNullException("work");
            }

            this.DoWorkAction(
                work,
                delegate {
                    if (work.Filter == null) {
                        throw new ArgumentNullException("GetNoticeCountWork.Filter");
                    }

                    this.SetWorkActionState(work.IsBackground, ActionState.GetNoticeCount);

                    //작업 도중 입력값이 변경되지 않도록 보호하고, 정규화한 후 검사한다.
                    CoolendarNotice.NoticeFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);

                    // Null marks a miss; a cached 0 still counts as a hit.
                    int? res = null;
                    try {
                        //캐시 사용
                        if (!work.ForceRefresh) {
                            // Keyed by the processed notice filter, the same object later passed
                            // to the service and to the cache add.
                            KeyValue<CoolendarNotice.NoticeFilter, int> cache = this.cacheManager.GetNoticeCountCache.Find(filter);
                            if (cache != null) {
                                res = cache.Value;
                            }
                        }

                        if (res == null) {
                            //웹서비스 사용
                            res = this.DoWebServiceFunc(
                                ()
                                    => this.GetNoticeCoreClientEx(work).GetNoticeCount(filter)
                            );
                            //캐시에 저장
                            this.cacheManager.GetNoticeCountCache.Add(filter, (int)res);
                        }
                    } catch {
                        //예외가 발생한 경우 캐시 사용
                        KeyValue<CoolendarNotice.NoticeFilter, int> cache = this.cacheManager.GetNoticeCountCache.Find(filter);
                        // Any failure in the try, including a missing notice client, lands here.
                        if (cache != null) {
                            res = cache.Value;
                        }
                        //캐시에도 없으면 0
                        if (res == null) {
                            // 0 with no error when neither the service nor the cache produced a
                            // count.
                            res = 0;
                        }
                    }
                    // res is set on every path above, so the cast never meets a null.
                    work.InvokeCallback(new AsyncEndedEventArgs<int>(null, (int)res));
                }
            );
        }

        /// <summary>
        /// List flow for notices through the notice client, with the same rule that only range-less
        /// lists are cached under filter and sort.
        /// </summary>
        public void DoWork(GetNoticeWork work) {
            if (work == null) {
                throw new ArgumentNullException("work");
            }

            this.DoWorkAction(
                work,
                delegate {
                    if (work.Filter == null) {
                        throw new ArgumentNullException("GetNoticeWork.Filter");
                    }

                    this.SetWorkActionState(work.IsBackground, ActionState.GetNotice);

                    //작업 도중 입력값이 변경되지 않도록 보호하고, 정규화한 후 검사한다.
                    CoolendarNotice.NoticeFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);
                    CoolendarCommon.Range range = CopyNNormalizeNValidateNFreeze(work.Range);
                    CoolendarCommon.Sort<CoolendarNotice.NoticeSortTarget> sort = CopyNNormalizeNValidateNFreeze(work.Sort);

                    IList<CoolendarNotice.Notice> res = null;

                    // The range is not part of the key; a ranged request never reads or writes
                    // this list cache.
                    CacheKey<CoolendarNotice.NoticeFilter, CoolendarCommon.Sort<CoolendarNotice.NoticeSortTarget>> cacheKey = CacheKey.Create(filter, sort);

                    try {
                        //캐시가 유효하고, Range를 지정하지 않았으면 캐시 사용
                        if (!work.ForceRefresh && range == null) {
                            KeyValue<CacheKey<CoolendarNotice.NoticeFilter, CoolendarCommon.Sort<CoolendarNotice.NoticeSortTarget>>, IList<CoolendarNotice.Notice>> cache = this.cacheManager.GetNoticeCache.Find(cacheKey);
                            if (cache != null) {
                                // Cached notices are passed with their keys through the notice
                                // by-key cache before being returned.
                                res = cache.Value;
                                //공용 캐시 사용
                                res = ReplaceWithCache(res.Select(p => p.Key), res, this.cacheManager.GetNoticeByKeyCache);
                            }
                        }

                        // Reached on a miss, under ForceRefresh, or whenever a range was given.
                        if (res == null) {
                            //웹서비스 사용
                            res = this.DoWebServiceFunc(
                                ()
                                    => this.GetNoticeCoreClientEx(work).GetNotice(filter, range, sort)
                            );
                            //Range를 지정하지 않았으면 캐시에 저장
                            if (work.Range == null) {
                                // Stores the service's list as returned; the same list object goes
                                // to the callback.
                                this.cacheManager.GetNoticeCache.Add(cacheKey, res);
                            }
                            //공용 캐시에 저장
                            foreach (CoolendarNotice.Notice item in res) {
                                // Frozen before sharing with the by-key cache that
                                // GetNoticeByKeyWork reads.
                                item.Freeze();
                                this.cacheManager.GetNoticeByKeyCache.Add(item.Key, item);
                            }
                        }
                    } catch {
                        //Range를 지정하지 않았으면 캐시 사용
                        if (range == null) {
                            // Only range-less requests fall back to the list cache, whatever
                            // ForceRefresh said.
                            KeyValue<CacheKey<CoolendarNotice.NoticeFilter, CoolendarCommon.Sort<CoolendarNotice.NoticeSortTarget>>, IList<CoolendarNotice.Notice>> cache = this.cacheManager.GetNoticeCache.Find(cacheKey);
                            if (cache != null) {
                                res = cache.Value;
                                //공용 캐시 사용
                                res = ReplaceWithCache(res.Select(p => p.Key), res, this.cacheManager.GetNoticeByKeyCache);
                            }
                        }
                        //캐시에도 없으면 []
                        if (res == null) {
                            // Empty list with no error, unless the service had already returned
                            // before the failure.
                            res = EmptyArray<CoolendarNotice.Notice>.Value;
                        }
                    }
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<CoolendarNotice.Notice>>(null, res));
                }
            );
        }

        /// <summary>
        /// Key lookup for notices, using the by-key cache filled by GetNoticeWork and by earlier
        /// key lookups; keys are used as given.
        /// </summary>
        public void DoWork(GetNoticeByKeyWork work) {
            if (work == null) {
                throw new ArgumentNullException("work");
            }

            this.DoWorkAction(
                work,
                delegate {
                    if (work.NoticeKeys == null) {
                        throw new ArgumentNullException("GetNoticeByKeyWork.NoticeKeys");
                    }

                    // No keys means an immediate empty array, with no state change or service
                    // call.
                    if (!work.NoticeKeys.Any()) {
                        work.InvokeCallback(new AsyncEndedEventArgs<IList<CoolendarNotice.Notice>>(null, EmptyArray<CoolendarNotice.Notice>.Value));
                        return;
                    }

                    this.SetWorkActionState(work.IsBackground, ActionState.GetNotice);

                    IEnumerable<CoolendarNotice.Notice> res = EmptyArray<CoolendarNotice.Notice>.Value;

                    try {
                        //캐시가 유효하면 캐시 사용
                        int[] uncachedKeys = EmptyArray<int>.Value;
                        if (!work.ForceRefresh) {
                            // Splits NoticeKeys into notices found in the cache and keys still to
                            // fetch.
                            GetFromCache(work.NoticeKeys, this.cacheManager.GetNoticeByKeyCache, out res, out uncachedKeys);
                        } else {
                            // A forced refresh asks the service for every key and keeps no cached
                            // notice in the answer.
                            uncachedKeys = work.NoticeKeys.ToArray();
                        }

                        if (0 < uncachedKeys.Length) {
                            //웹서비스 사용
                            IList<CoolendarNotice.Notice> tmp = this.DoWebServiceFunc(
                                ()
                                    => this.GetNoticeCoreClientEx(work).GetNoticeByKey(uncachedKeys)
                            );
                            //캐시에 저장
                            foreach (CoolendarNotice.Notice item in tmp) {
                                item.Freeze();
                            }
                            foreach (int key in uncachedKeys) {
                                int uncachedKey = key;
                                // A key the service did not return is cached with null.
                                this.cacheManager.GetNoticeByKeyCache.Add(uncachedKey, tmp.FirstOrDefault(p => p.Key == uncachedKey));
                            }


                            // Cached notices come first in the result, then the fetched ones.
                            res = res.Concat(tmp);
                        }
                    } catch {
                        //예외가 발생한 경우 캐시 사용
                        GetFromCache(work.NoticeKeys, this.cacheManager.GetNoticeByKeyCache, out res, out int[] _);
                    }
                    // After a failure the array holds only what the cache had for NoticeKeys,
                    // including anything stored by this work before the failure.
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<CoolendarNotice.Notice>>(null, res.ToArray()));
                }
            );
        }

        /// <summary>
        /// Fetches ThenNoticeKey items for a filter; each list is cached under the filter alone,
        /// and its items are frozen but not put in any by-key cache.
        /// </summary>
        public void DoWork(GetThenNoticeKeyWork work) {
            if (work == null) {
                throw new ArgumentNullException("work");
            }

            this.DoWorkAction(
                work,
                delegate {
                    if (work.Filter == null) {
                        throw new ArgumentNullException("GetThenNoticeKeyWork.Filter");
                    }

                    this.SetWorkActionState(work.IsBackground, ActionState.GetThenNoticeKey);

                    //작업 도중 입력값이 변경되지 않도록 보호하고, 정규화한 후 검사한다.
                    CoolendarNotice.ThenNoticeFilter filter = CopyNNormalizeNValidateNFreeze(work.Filter);

                    // Stays null until the cache or the service supplies a list.
                    IList<CoolendarNotice.ThenNoticeKey> res = null;

                    try {
                        //캐시 사용
                        if (!work.ForceRefresh) {
                            KeyValue<CoolendarNotice.ThenNoticeFilter, IList<Weldefen.CoolendarNoticeApi.DataContracts.ThenNoticeKey>> cache = this.cacheManager.GetThenNoticeKeyCache.Find(filter);
                            if (cache != null) {
                                // A cached list is returned as stored, with no ReplaceWithCache
                                // step, since there is no by-key cache for these items.
                                res = cache.Value;
                            }
                        }

                        // Reached on a cache miss or under ForceRefresh.
                        if (res == null) {
                            //웹서비스 사용
                            res = this.DoWebServiceFunc(
                                ()
                                    => this.GetNoticeCoreClientEx(work).GetThenNoticeKey(filter)
                            );
                            //캐시에 저장
                            foreach (CoolendarNotice.ThenNoticeKey item in res) {
                                // Items are frozen before the list is cached, and the same list
                                // then goes to the callback.
                                item.Freeze();
                            }
                            this.cacheManager.GetThenNoticeKeyCache.Add(filter, res);
                        }
                    } catch {
                        //예외가 발생한 경우 캐시 사용
                        KeyValue<CoolendarNotice.ThenNoticeFilter, IList<Weldefen.CoolendarNoticeApi.DataContracts.ThenNoticeKey>> cache = this.cacheManager.GetThenNoticeKeyCache.Find(filter);
                        // Used after any failure, including a missing notice client, and under
                        // ForceRefresh as well.
                        if (cache != null) {
                            res = cache.Value;
                        }
                        //캐시에도 없으면 []
                        if (res == null) {
                            // Empty list with no error when nothing is cached for this filter.
                            res = EmptyArray<CoolendarNotice.ThenNoticeKey>.Value;
                        }
                    }
                    work.InvokeCallback(new AsyncEndedEventArgs<IList<CoolendarNotice.ThenNoticeKey>>(null, res));
                }
            );
        }

        /// <summary>
        /// Detaches both clients at once and closes them on a thread-pool thread, so the caller
        /// does not wait for channel shutdown. The stored fatal Exception is left as it is, so a
        /// handler that failed fatally keeps answering works with that error after closing.
        /// </summary>
        public override void CloseAsync() {
            PublicCoreClientEx prevPublicCoreClientEx = this.publicCoreClientEx;
            // Clearing the field before closing makes IsConnectedToCoolendarPublic false at once;
            // data works that run afterwards get NotConnectedException and fall back to their
            // caches.
            this.publicCoreClientEx = null;

            NoticeCoreClientEx prevNoticeCoreClientEx = this.noticeCoreClientEx;
            this.noticeCoreClientEx = null;

            // With neither client set there is nothing to close and no thread-pool item is queued.
            if (prevPublicCoreClientEx != null || prevNoticeCoreClientEx != null) {
                ThreadPool.QueueUserWorkItem(
                    delegate (object state) {
                        if (prevPublicCoreClientEx != null) {
                            try {
                                // Close is tried first; if it throws, Abort tears the client down,
                                // and any error from Abort is dropped because no caller waits on
                                // this thread.
                                prevPublicCoreClientEx.Close();
                            } catch {
                                try {
                                    prevPublicCoreClientEx.Abort();
                                } catch {
                                }
                            }
                        }

                        // The notice client is closed after the public one on the same thread, and
                        // a failure closing one does not stop the other.
                        if (prevNoticeCoreClientEx != null) {
                            try {
                                prevNoticeCoreClientEx.Close();
                            } catch {
                                try {
                                    prevNoticeCoreClientEx.Abort();
                                } catch {
                                }
                            }
                        }
                    }
                );
            }
        }
    }
}
