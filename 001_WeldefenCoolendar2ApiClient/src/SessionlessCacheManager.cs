/*
 * Holds the expiring keyed caches that sessionless work uses, and runs a background thread that
 * sweeps them about once a minute until the owning Sessionless has ended. The constructor builds
 * all fourteen caches and registers each one in expiryCaches. That list is what the sweep loop
 * walks, so a cache that is created but not registered would never be swept. Culture, public
 * calendar and public schedule caches use a 24 hour expiry, and notice-related caches use 6 hours.
 */
namespace Weldefen.Coolendar2Api.Client
{
    using System.Collections.Generic;

    using Weldefen.CoolendarCommonApi.DataContracts;
    using Weldefen.CoolendarPublicApi.DataContracts;
    using Weldefen.CoolendarNoticeApi.DataContracts;
    
    using Weldefen.Coolendar2Api.Client.Caches;

    internal class SessionlessCacheManager : BackgroundThreader
    {
        /// <summary>
        /// 60 * 1000 = 60,000 ms, the longest wait between sweep passes.
        /// </summary>
        private const int CacheCheckIntervalMilliseconds = 60 * 1000;

        /// <summary>
        /// 24 * 60 * 60 * 1000 = 86,400,000 ms, which still fits in an int (maximum about 2.1
        /// billion).
        /// </summary>
        private const int CultureCacheExpiryMilliseconds = 24 * 60 * 60 * 1000;

        private const int PublicCalendarCacheExpiryMilliseconds = 24 * 60 * 60 * 1000;

        private const int PublicScheduleCacheExpiryMilliseconds = 24 * 60 * 60 * 1000;

        /// <summary>
        /// 6 * 60 * 60 * 1000 = 21,600,000 ms, a quarter of the other expiries.
        /// </summary>
        private const int NoticeRelatedCacheExpiryMilliseconds = 6 * 60 * 60 * 1000;

        /// <summary>
        /// The owner's ended state and EndedWaitHandle decide how long the sweep thread lives.
        /// </summary>
        private Sessionless sessionless;
        
        /// <summary>
        /// Every cache in this list is swept on each pass.
        /// </summary>
        private List<ExpiryCache> expiryCaches = new List<ExpiryCache>();

        public SessionlessCacheManager(Sessionless sessionless)
        {
            this.sessionless = sessionless;
            // The caches are built in the constructor, so every property is non-null before
            // StartAsync runs or any handler reads them.
            this.InitializeExpiryCaches();
        }

        private void InitializeExpiryCaches()
        {
            this.GetCultureCountCache = new KeyedCache<CultureFilter, int>(CultureCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetCultureCountCache);

            // List results are keyed by both filter and sort, while the count cache above is keyed
            // by filter alone, because the count does not depend on order.
            this.GetCultureCache = new KeyedCache<CacheKey<CultureFilter, Sort<CultureSortTarget>>, IList<Culture>>(CultureCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetCultureCache);

            this.GetCultureByKeyCache = new KeyedCache<string, Culture>(CultureCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetCultureByKeyCache);

            this.GetPublicCalendarCountCache = new KeyedCache<PublicCalendarFilter, int>(PublicCalendarCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetPublicCalendarCountCache);

            this.GetPublicCalendarCache = new KeyedCache<CacheKey<PublicCalendarFilter, Sort<PublicCalendarSortTarget>>, IList<PublicCalendar>>(PublicCalendarCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetPublicCalendarCache);

            this.GetPublicCalendarByKeyCache = new KeyedCache<int, PublicCalendar>(PublicCalendarCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetPublicCalendarByKeyCache);

            this.GetPublicScheduleCountCache = new KeyedCache<PublicScheduleFilter, int>(PublicScheduleCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetPublicScheduleCountCache);

            this.GetPublicScheduleCache = new KeyedCache<CacheKey<PublicScheduleFilter, Sort<PublicScheduleSortTarget>>, IList<PublicSchedule>>(PublicScheduleCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetPublicScheduleCache);

            this.GetPublicScheduleByKeyCache = new KeyedCache<int, PublicSchedule>(PublicScheduleCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetPublicScheduleByKeyCache);

            // This cache shares the 24 hour schedule expiry but is keyed by its own filter type.
            this.GetRealPublicScheduleCache = new KeyedCache<RealPublicScheduleFilter, IList<PublicSchedule>>(PublicScheduleCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetRealPublicScheduleCache);

            this.GetNoticeCountCache = new KeyedCache<NoticeFilter, int>(NoticeRelatedCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetNoticeCountCache);

            this.GetNoticeCache = new KeyedCache<CacheKey<NoticeFilter, Sort<NoticeSortTarget>>, IList<Notice>>(NoticeRelatedCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetNoticeCache);

            this.GetNoticeByKeyCache = new KeyedCache<int, Notice>(NoticeRelatedCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetNoticeByKeyCache);

            this.GetThenNoticeKeyCache = new KeyedCache<ThenNoticeFilter, IList<ThenNoticeKey>>(NoticeRelatedCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetThenNoticeKeyCache);
        }
        
        /// <summary>
        /// Each cache has a private setter and is assigned only in InitializeExpiryCaches, so the
        /// instances stay the same after construction.
        /// </summary>
        public KeyedCache<CultureFilter, int> GetCultureCountCache
        {
            get;
            
            private set;
        }

        public KeyedCache<CacheKey<CultureFilter, Sort<CultureSortTarget>>, IList<Culture>> GetCultureCache
        {
            get;
            
            private set;
        }

        public KeyedCache<string, Culture> GetCultureByKeyCache
        {
            get;
            
            private set;
        }
        
        public KeyedCache<PublicCalendarFilter, int> GetPublicCalendarCountCache
        {
            get;
            
            private set;
        }

        public KeyedCache<CacheKey<PublicCalendarFilter, Sort<PublicCalendarSortTarget>>, IList<PublicCalendar>> GetPublicCalendarCache
        {
            get;

            private set;
        }

        public KeyedCache<int, PublicCalendar> GetPublicCalendarByKeyCache
        {
            get;
            
            private set;
        }

        public KeyedCache<PublicScheduleFilter, int> GetPublicScheduleCountCache
        {
            get;
            
            private set;
        }

        public KeyedCache<CacheKey<PublicScheduleFilter, Sort<PublicScheduleSortTarget>>, IList<PublicSchedule>> GetPublicScheduleCache
        {
            get;
            
            private set;
        }

        public KeyedCache<int, PublicSchedule> GetPublicScheduleByKeyCache
        {
            get;

            private set;
        }

        public KeyedCache<RealPublicScheduleFilter, IList<PublicSchedule>> GetRealPublicScheduleCache
        {
            get;
            
            private set;
        }

        public KeyedCache<NoticeFilter, int> GetNoticeCountCache
        {
            get;
            
            private set;
        }

        public KeyedCache<CacheKey<NoticeFilter, Sort<NoticeSortTarget>>, IList<Notice>> GetNoticeCache
        {
            get;
            
            private set;
        }

        public KeyedCache<int, Notice> GetNoticeByKeyCache
        {
            get;
            
            private set;
        }

        public KeyedCache<ThenNoticeFilter, IList<ThenNoticeKey>> GetThenNoticeKeyCache
        {
            get;
            
            private set;
        }
        
        public void StartAsync()
        {
            this.StartThread(null);
        }

        /// <summary>
        /// Each pass checks whether Sessionless has ended, sweeps the caches, then waits on
        /// EndedWaitHandle. WaitOne returns true when that handle is signaled, so an end during the
        /// wait stops the thread at once instead of after a full minute.
        /// </summary>
        protected override void ThreadProcCore(object parameter)
        {
            while (true)
            {
                if (this.sessionless.IsEnded())
                {
                    break;
                }

                foreach (ExpiryCache expiryCache in this.expiryCaches)
                {
                    expiryCache.Sweep(int.MaxValue);

                    // Rechecking after each cache means shutdown does not wait for the rest of the
                    // caches to be swept.
                    if (this.sessionless.IsEnded())
                    {
                        return;
                    }
                }

                if (this.sessionless.EndedWaitHandle.WaitOne(CacheCheckIntervalMilliseconds))
                {
                    break;
                }
            }
        }
    }
}
