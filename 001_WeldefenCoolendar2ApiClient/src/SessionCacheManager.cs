/*
 * Keeps a session's client-side caches and refreshes them on a background thread. The constructor
 * builds two groups: caches that synchronize themselves through the session, and keyed caches that
 * this class only ages out. All caches are exposed as properties, and the Clear…ListRelatedCache
 * methods empty every count and list cache for one kind of data in a single call. After
 * StartAsync, ThreadProcCore loops until the session's ended handle is signaled. While connected,
 * each round applies the server's sync interval, synchronizes every sync cache, then sweeps every
 * expiry cache, and waits one minute before the next round; while disconnected it only waits ten
 * seconds.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Client.Caches;

namespace Weldefen.Coolendar2Api.Client
{
    /// <summary>
    /// ThreadProcCore overrides the base class's thread procedure, and StartAsync launches it
    /// through StartThread. So the refresh loop runs off the caller's thread, while callers read
    /// and clear the caches through the properties below.
    /// </summary>
    internal class SessionCacheManager : BackgroundThreader
    {
        /// <summary>
        /// This is the pause after a connected round: 60 * 1000 = 60000 ms. It is counted from the
        /// end of a round, so a round that takes 5 s starts the next one about 65 s after the
        /// previous one began.
        /// </summary>
        const int CacheCheckIntervalMilliseconds = 60 * 1000;
        /// <summary>
        /// This is the pause while disconnected: 10 * 1000 = 10000 ms. A restored connection is
        /// noticed within about ten seconds instead of a minute, and no cache is touched during
        /// that wait.
        /// </summary>
        const int CacheCheckIntervalMillisecondsForDisconnectedState = 10 * 1000;

        /// <summary>
        /// Metadata lifetime is 30 * 60 * 1000 = 1800000 ms, or thirty minutes, the longest fixed
        /// lifetime here.
        /// </summary>
        const int MetadataCacheExpiryMilliseconds = 30 * 60 * 1000;
        /// <summary>
        /// This 15-minute lifetime (900000 ms) is shared by every server and user configuration
        /// cache, both in the sync group and in the expiry group.
        /// </summary>
        const int ServerUserConfigCacheExpiryMilliseconds = 15 * 60 * 1000;
        /// <summary>
        /// Group, rank and user lookups use the same 15-minute lifetime as the configuration
        /// caches, so these four constants can be changed independently.
        /// </summary>
        const int GroupCacheExpiryMilliseconds = 15 * 60 * 1000;
        const int RankCacheExpiryMilliseconds = 15 * 60 * 1000;
        const int UserCacheExpiryMilliseconds = 15 * 60 * 1000;
        /// <summary>
        /// Topic, calendar, schedule, task, folder, file info and file link results expire after 4
        /// * 60 * 1000 = 240000 ms, or four minutes, because they are keyed by filters and may
        /// change more often.
        /// </summary>
        const int TopicCacheExpiryMilliseconds = 4 * 60 * 1000;
        const int CalendarCacheExpiryMilliseconds = 4 * 60 * 1000;
        const int ScheduleCacheExpiryMilliseconds = 4 * 60 * 1000;
        const int TaskCacheExpiryMilliseconds = 4 * 60 * 1000;
        const int FolderCacheExpiryMilliseconds = 4 * 60 * 1000;
        const int FileInfoCacheExpiryMilliseconds = 4 * 60 * 1000;
        const int FileLinkCacheExpiryMilliseconds = 4 * 60 * 1000;

        /// <summary>
        /// The session supplies the ended wait handle and the connection state read by the loop. It
        /// is also handed to every sync cache so that cache can fetch its own data.
        /// </summary>
        Session session;

        /// <summary>
        /// These caches have Synchronize called on them each connected round, in the order they
        /// were added.
        /// </summary>
        List<SingleCache> syncCaches = new List<SingleCache>();

        /// <summary>
        /// This is a subset of syncCaches whose ExpiryMilliseconds is overwritten with the server's
        /// sync interval each connected round. The configuration caches are not in it, so they keep
        /// their fixed lifetimes.
        /// </summary>
        List<SingleCache> syncDataCaches = new List<SingleCache>();

        /// <summary>
        /// These caches receive no session and are never synchronized here; each connected round
        /// only sweeps them.
        /// </summary>
        List<ExpiryCache> expiryCaches = new List<ExpiryCache>();

        /// <summary>
        /// Construction builds and registers every cache but starts no thread, so nothing refreshes
        /// until StartAsync is called.
        /// </summary>
        public SessionCacheManager(Session session)
        {
            this.session = session;

            // Sync caches are built before expiry caches only by call order; neither method reads
            // the other's caches.
            InitializeSyncCaches();

            InitializeExpiryCaches();
        }

        /// <summary>
        /// The order of the Add calls sets the order Synchronize runs in, and that order is relied
        /// on by the comment in ThreadProcCore. Insert any new cache at the position where it
        /// should be refreshed.
        /// </summary>
        private void InitializeSyncCaches()
        {
            // Unlike the data caches further down, each configuration cache gets a fixed lifetime
            // at construction, and the loop never overrides it.
            this.MetadataCache = new MetadataCache(this.session, MetadataCacheExpiryMilliseconds);
            this.syncCaches.Add(this.MetadataCache);

            this.RemindConfigCache = new RemindConfigCache(this.session, ServerUserConfigCacheExpiryMilliseconds);
            this.syncCaches.Add(this.RemindConfigCache);

            this.SyncConfigCache = new SyncConfigCache(this.session, ServerUserConfigCacheExpiryMilliseconds);
            this.syncCaches.Add(this.SyncConfigCache);

            this.DataDisplayConfigCache = new DataDisplayConfigCache(this.session, ServerUserConfigCacheExpiryMilliseconds);
            this.syncCaches.Add(this.DataDisplayConfigCache);

            this.DefaultColorConfigCache = new DefaultColorConfigCache(this.session, ServerUserConfigCacheExpiryMilliseconds);
            this.syncCaches.Add(this.DefaultColorConfigCache);

            this.PublicScheduleConfigCache = new PublicScheduleConfigCache(this.session, ServerUserConfigCacheExpiryMilliseconds);
            this.syncCaches.Add(this.PublicScheduleConfigCache);

            // From here on, each cache is added to both lists. These data caches are built without
            // a lifetime argument, so until a SyncConfig is available they keep whatever expiry
            // their own constructors set.
            this.SyncRealTopicCache = new SyncRealTopicCache(this.session);
            this.syncCaches.Add(this.SyncRealTopicCache);
            this.syncDataCaches.Add(this.SyncRealTopicCache);

            this.SyncCalendarCache = new SyncCalendarCache(this.session);
            this.syncCaches.Add(this.SyncCalendarCache);
            this.syncDataCaches.Add(this.SyncCalendarCache);

            this.SyncCalendarUserSettingCache = new SyncCalendarUserSettingCache(this.session);
            this.syncCaches.Add(this.SyncCalendarUserSettingCache);
            this.syncDataCaches.Add(this.SyncCalendarUserSettingCache);

            this.SyncRealScheduleCache = new SyncRealScheduleCache(this.session);
            this.syncCaches.Add(this.SyncRealScheduleCache);
            this.syncDataCaches.Add(this.SyncRealScheduleCache);

            this.SyncRealScheduleUserSettingCache = new SyncRealScheduleUserSettingCache(this.session);
            this.syncCaches.Add(this.SyncRealScheduleUserSettingCache);
            this.syncDataCaches.Add(this.SyncRealScheduleUserSettingCache);

            this.SyncTaskCache = new SyncTaskCache(this.session);
            this.syncCaches.Add(this.SyncTaskCache);
            this.syncDataCaches.Add(this.SyncTaskCache);

            this.SyncFileLinkCache = new SyncFileLinkCache(this.session);
            this.syncCaches.Add(this.SyncFileLinkCache);
            this.syncDataCaches.Add(this.SyncFileLinkCache);
        }

        /// <summary>
        /// Each property is assigned once during construction and has a private setter, so callers
        /// share these exact instances.
        /// </summary>
        public MetadataCache MetadataCache { get; private set; }

        public RemindConfigCache RemindConfigCache { get; private set; }

        public SyncConfigCache SyncConfigCache { get; private set; }

        public DataDisplayConfigCache DataDisplayConfigCache { get; private set; }

        public DefaultColorConfigCache DefaultColorConfigCache { get; private set; }

        public PublicScheduleConfigCache PublicScheduleConfigCache { get; private set; }

        public SyncRealTopicCache SyncRealTopicCache { get; private set; }

        public SyncCalendarCache SyncCalendarCache { get; private set; }

        public SyncCalendarUserSettingCache SyncCalendarUserSettingCache { get; private set; }

        public SyncRealScheduleCache SyncRealScheduleCache { get; private set; }

        public SyncRealScheduleUserSettingCache SyncRealScheduleUserSettingCache { get; private set; }

        public SyncTaskCache SyncTaskCache { get; private set; }

        public SyncFileLinkCache SyncFileLinkCache { get; private set; }

        /// <summary>
        /// Registration order here only sets the sweep order; these caches never fetch anything
        /// from the session in this class.
        /// </summary>
        private void InitializeExpiryCaches()
        {
            // The two configuration expiry caches reuse the 15-minute server/user configuration
            // lifetime.
            this.InitializationConfigCache = new InitializationConfigCache(ServerUserConfigCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.InitializationConfigCache);

            this.ScheduleEditorConfigCache = new ScheduleEditorConfigCache(ServerUserConfigCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.ScheduleEditorConfigCache);

            // Count caches are keyed by the filter alone. List caches are keyed by a CacheKey that
            // pairs the filter with a sort, so the same filter with two different sorts is stored
            // as two entries.
            this.GetGroupCountCache = new KeyedCache<GroupFilter, int>(GroupCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetGroupCountCache);

            this.GetGroupCache = new KeyedCache<CacheKey<GroupFilter, Sort<GroupSortTarget>>, IList<Group>>(GroupCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetGroupCache);

            // By-key caches hold one item per integer key, separately from any list that contains
            // the same item. Clearing a list cache therefore leaves these entries in place.
            this.GetGroupByKeyCache = new KeyedCache<int, Group>(GroupCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetGroupByKeyCache);

            this.GetGroupPathCache = new KeyedCache<int, GroupPath>(GroupCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetGroupPathCache);

            this.GetRankCountCache = new KeyedCache<RankFilter, int>(RankCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetRankCountCache);

            this.GetRankCache = new KeyedCache<CacheKey<RankFilter, Sort<RankSortTarget>>, IList<Rank>>(RankCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetRankCache);

            this.GetRankByKeyCache = new KeyedCache<int, Rank>(RankCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetRankByKeyCache);

            this.GetRankPathCache = new KeyedCache<int, RankPath>(RankCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetRankPathCache);

            this.GetUserCountCache = new KeyedCache<UserFilter, int>(UserCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetUserCountCache);

            this.GetUserCache = new KeyedCache<CacheKey<UserFilter, Sort<UserSortTarget>>, IList<User>>(UserCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetUserCache);

            this.GetUserByKeyCache = new KeyedCache<int, User>(UserCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetUserByKeyCache);

            // Standing and expanded standing for a user are stored in separate caches, each keyed
            // by an integer and using the user lifetime.
            this.GetUserStandingCache = new KeyedCache<int, UserStanding>(UserCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetUserStandingCache);

            this.GetUserExpandedStandingCache = new KeyedCache<int, UserExpandedStanding>(UserCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetUserExpandedStandingCache);

            // Real topic results are keyed by RealTopicFilter alone, with no sort or security
            // filter.
            this.GetRealTopicCache = new KeyedCache<RealTopicFilter, IList<Topic>>(TopicCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetRealTopicCache);

            // The Ex variants add a security filter to the key. The Ex and plain results for an
            // equal filter are held apart, and each has its own clear in the matching
            // Clear…ListRelatedCache method.
            this.GetCalendarCountExCache = new KeyedCache<CacheKey<CalendarFilter, CalendarSecurityFilter>, int>(CalendarCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetCalendarCountExCache);

            this.GetCalendarExCache = new KeyedCache<CacheKey<CalendarFilter, CalendarSecurityFilter, Sort<CalendarSortTarget>>, IList<Calendar>>(CalendarCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetCalendarExCache);

            this.GetCalendarCountCache = new KeyedCache<CalendarFilter, int>(CalendarCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetCalendarCountCache);

            this.GetCalendarCache = new KeyedCache<CacheKey<CalendarFilter, Sort<CalendarSortTarget>>, IList<Calendar>>(CalendarCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetCalendarCache);

            this.GetCalendarByKeyCache = new KeyedCache<int, Calendar>(CalendarCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetCalendarByKeyCache);

            // The per-user calendar setting is keyed by an integer and is left alone by
            // ClearCalendarListRelatedCache.
            this.GetCalendarUserSettingCache = new KeyedCache<int, CalendarUserSetting>(CalendarCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetCalendarUserSettingCache);


            this.GetScheduleCountExCache = new KeyedCache<CacheKey<ScheduleFilter, ScheduleSecurityFilter>, int>(TaskCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetScheduleCountExCache);

            this.GetScheduleExCache = new KeyedCache<CacheKey<ScheduleFilter, ScheduleSecurityFilter, Sort<ScheduleSortTarget>>, IList<Schedule>>(ScheduleCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetScheduleExCache);

            this.GetScheduleCountCache = new KeyedCache<ScheduleFilter, int>(ScheduleCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetScheduleCountCache);

            this.GetScheduleCache = new KeyedCache<CacheKey<ScheduleFilter, Sort<ScheduleSortTarget>>, IList<Schedule>>(ScheduleCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetScheduleCache);

            this.GetScheduleByKeyCache = new KeyedCache<int, Schedule>(ScheduleCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetScheduleByKeyCache);

            this.GetScheduleUserSettingCache = new KeyedCache<int, ScheduleUserSetting>(ScheduleCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetScheduleUserSettingCache);

            // Real schedule results come in an Ex form keyed with a ScheduleSecurityFilter and a
            // plain form. Both are emptied by ClearScheduleListRelatedCache.
            this.GetRealScheduleExCache = new KeyedCache<CacheKey<RealScheduleFilter, ScheduleSecurityFilter>, IList<Schedule>>(ScheduleCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetRealScheduleExCache);

            this.GetRealScheduleCache = new KeyedCache<RealScheduleFilter, IList<Schedule>>(ScheduleCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetRealScheduleCache);

            this.GetTaskCountExCache = new KeyedCache<CacheKey<TaskFilter, TaskSecurityFilter>, int>(TaskCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetTaskCountExCache);

            this.GetTaskExCache = new KeyedCache<CacheKey<TaskFilter, TaskSecurityFilter, Sort<TaskSortTarget>>, IList<Task>>(TaskCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetTaskExCache);

            this.GetTaskCountCache = new KeyedCache<TaskFilter, int>(TaskCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetTaskCountCache);

            this.GetTaskCache = new KeyedCache<CacheKey<TaskFilter, Sort<TaskSortTarget>>, IList<Task>>(TaskCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetTaskCache);

            this.GetTaskByKeyCache = new KeyedCache<int, Task>(TaskCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetTaskByKeyCache);

            this.GetFolderCountExCache = new KeyedCache<CacheKey<FolderFilter, FolderSecurityFilter>, int>(FolderCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetFolderCountExCache);

            this.GetFolderExCache = new KeyedCache<CacheKey<FolderFilter, FolderSecurityFilter, Sort<FolderSortTarget>>, IList<Folder>>(FolderCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetFolderExCache);

            this.GetFolderCountCache = new KeyedCache<FolderFilter, int>(FolderCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetFolderCountCache);

            this.GetFolderCache = new KeyedCache<CacheKey<FolderFilter, Sort<FolderSortTarget>>, IList<Folder>>(FolderCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetFolderCache);

            this.GetFolderByKeyCache = new KeyedCache<int, Folder>(FolderCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetFolderByKeyCache);

            this.GetFileInfoCountExCache = new KeyedCache<CacheKey<FileInfoFilter, FileInfoSecurityFilter>, int>(FileInfoCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetFileInfoCountExCache);

            this.GetFileInfoExCache = new KeyedCache<CacheKey<FileInfoFilter, FileInfoSecurityFilter, Sort<FileInfoSortTarget>>, IList<FileInfo>>(FileInfoCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetFileInfoExCache);

            this.GetFileInfoCountCache = new KeyedCache<FileInfoFilter, int>(FileInfoCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetFileInfoCountCache);

            this.GetFileInfoCache = new KeyedCache<CacheKey<FileInfoFilter, Sort<FileInfoSortTarget>>, IList<FileInfo>>(FileInfoCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetFileInfoCache);

            this.GetFileInfoByKeyCache = new KeyedCache<int, FileInfo>(FileInfoCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetFileInfoByKeyCache);

            // File links are cached three ways: a single link by FileLinkKey, lists by
            // FileLinkTarget, and lists by integer key. This keeps the same link possibly present
            // in all three.
            this.GetFileLinkCache = new KeyedCache<FileLinkKey, FileLink>(FileLinkCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetFileLinkCache);

            this.GetFileLinkByTargetCache = new KeyedCache<FileLinkTarget, IList<FileLink>>(FileLinkCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetFileLinkByTargetCache);

            this.GetFileLinkByFileInfoKeyCache = new KeyedCache<int, IList<FileLink>>(FileLinkCacheExpiryMilliseconds);
            this.expiryCaches.Add(this.GetFileLinkByFileInfoKeyCache);

        }

        public InitializationConfigCache InitializationConfigCache { get; private set; }

        public ScheduleEditorConfigCache ScheduleEditorConfigCache { get; private set; }

        public KeyedCache<GroupFilter, int> GetGroupCountCache { get; private set; }

        public KeyedCache<CacheKey<GroupFilter, Sort<GroupSortTarget>>, IList<Group>> GetGroupCache { get; private set; }

        public KeyedCache<int, Group> GetGroupByKeyCache { get; private set; }

        public KeyedCache<int, GroupPath> GetGroupPathCache { get; private set; }

        public KeyedCache<RankFilter, int> GetRankCountCache { get; private set; }

        public KeyedCache<CacheKey<RankFilter, Sort<RankSortTarget>>, IList<Rank>> GetRankCache { get; private set; }

        public KeyedCache<int, Rank> GetRankByKeyCache { get; private set; }

        public KeyedCache<int, RankPath> GetRankPathCache { get; private set; }

        public KeyedCache<UserFilter, int> GetUserCountCache { get; private set; }

        public KeyedCache<CacheKey<UserFilter, Sort<UserSortTarget>>, IList<User>> GetUserCache { get; private set; }

        public KeyedCache<int, User> GetUserByKeyCache { get; private set; }

        public KeyedCache<int, UserStanding> GetUserStandingCache { get; private set; }

        public KeyedCache<int, UserExpandedStanding> GetUserExpandedStandingCache { get; private set; }

        public KeyedCache<RealTopicFilter, IList<Topic>> GetRealTopicCache { get; private set; }

        public KeyedCache<CacheKey<CalendarFilter, CalendarSecurityFilter>, int> GetCalendarCountExCache { get; private set; }

        public KeyedCache<CacheKey<CalendarFilter, CalendarSecurityFilter, Sort<CalendarSortTarget>>, IList<Calendar>> GetCalendarExCache { get; private set; }

        public KeyedCache<CalendarFilter, int> GetCalendarCountCache { get; private set; }

        public KeyedCache<CacheKey<CalendarFilter, Sort<CalendarSortTarget>>, IList<Calendar>> GetCalendarCache { get; private set; }

        public KeyedCache<int, Calendar> GetCalendarByKeyCache { get; private set; }

        public KeyedCache<int, CalendarUserSetting> GetCalendarUserSettingCache { get; private set; }

        /// <summary>
        /// This empties the two count caches and the two list caches for calendars.
        /// GetCalendarByKeyCache and GetCalendarUserSettingCache keep their entries until they
        /// expire or are swept.
        /// </summary>
        public void ClearCalendarListRelatedCache()
        {
            GetCalendarCountExCache.Clear();
            GetCalendarExCache.Clear();
            GetCalendarCountCache.Clear();
            GetCalendarCache.Clear();
        }

        public KeyedCache<CacheKey<ScheduleFilter, ScheduleSecurityFilter>, int> GetScheduleCountExCache { get; private set; }

        public KeyedCache<CacheKey<ScheduleFilter, ScheduleSecurityFilter, Sort<ScheduleSortTarget>>, IList<Schedule>> GetScheduleExCache { get; private set; }

        public KeyedCache<ScheduleFilter, int> GetScheduleCountCache { get; private set; }

        public KeyedCache<CacheKey<ScheduleFilter, Sort<ScheduleSortTarget>>, IList<Schedule>> GetScheduleCache { get; private set; }

        public KeyedCache<int, Schedule> GetScheduleByKeyCache { get; private set; }

        public KeyedCache<int, ScheduleUserSetting> GetScheduleUserSettingCache { get; private set; }

        public KeyedCache<CacheKey<RealScheduleFilter, ScheduleSecurityFilter>, IList<Schedule>> GetRealScheduleExCache { get; private set; }

        public KeyedCache<RealScheduleFilter, IList<Schedule>> GetRealScheduleCache { get; private set; }

        /// <summary>
        /// This empties six caches, adding both real schedule caches to the four count and list
        /// caches. By-key and user setting entries are not touched.
        /// </summary>
        public void ClearScheduleListRelatedCache()
        {
            GetScheduleCountExCache.Clear();
            GetScheduleExCache.Clear();
            GetScheduleCountCache.Clear();
            GetScheduleCache.Clear();
            GetRealScheduleExCache.Clear();
            GetRealScheduleCache.Clear();
        }

        public KeyedCache<CacheKey<TaskFilter, TaskSecurityFilter>, int> GetTaskCountExCache { get; private set; }

        public KeyedCache<CacheKey<TaskFilter, TaskSecurityFilter, Sort<TaskSortTarget>>, IList<Task>> GetTaskExCache { get; private set; }

        public KeyedCache<TaskFilter, int> GetTaskCountCache { get; private set; }

        public KeyedCache<CacheKey<TaskFilter, Sort<TaskSortTarget>>, IList<Task>> GetTaskCache { get; private set; }

        public KeyedCache<int, Task> GetTaskByKeyCache { get; private set; }

        /// <summary>
        /// This empties the task count and list caches, both Ex and plain. GetTaskByKeyCache
        /// entries stay until they expire.
        /// </summary>
        public void ClearTaskListRelatedCache()
        {
            GetTaskCountExCache.Clear();
            GetTaskExCache.Clear();
            GetTaskCountCache.Clear();
            GetTaskCache.Clear();
        }

        public KeyedCache<CacheKey<FolderFilter, FolderSecurityFilter>, int> GetFolderCountExCache { get; private set; }

        public KeyedCache<CacheKey<FolderFilter, FolderSecurityFilter, Sort<FolderSortTarget>>, IList<Folder>> GetFolderExCache { get; private set; }

        public KeyedCache<FolderFilter, int> GetFolderCountCache { get; private set; }

        public KeyedCache<CacheKey<FolderFilter, Sort<FolderSortTarget>>, IList<Folder>> GetFolderCache { get; private set; }

        public KeyedCache<int, Folder> GetFolderByKeyCache { get; private set; }

        /// <summary>
        /// This follows the same pattern for folders: four count and list caches are cleared, and
        /// GetFolderByKeyCache is kept.
        /// </summary>
        public void ClearFolderListRelatedCache()
        {
            GetFolderCountExCache.Clear();
            GetFolderExCache.Clear();
            GetFolderCountCache.Clear();
            GetFolderCache.Clear();
        }

        public KeyedCache<CacheKey<FileInfoFilter, FileInfoSecurityFilter>, int> GetFileInfoCountExCache { get; private set; }

        public KeyedCache<CacheKey<FileInfoFilter, FileInfoSecurityFilter, Sort<FileInfoSortTarget>>, IList<FileInfo>> GetFileInfoExCache { get; private set; }

        public KeyedCache<FileInfoFilter, int> GetFileInfoCountCache { get; private set; }

        public KeyedCache<CacheKey<FileInfoFilter, Sort<FileInfoSortTarget>>, IList<FileInfo>> GetFileInfoCache { get; private set; }

        public KeyedCache<int, FileInfo> GetFileInfoByKeyCache { get; private set; }

        /// <summary>
        /// This follows the same pattern for file info: four count and list caches are cleared, and
        /// GetFileInfoByKeyCache is kept.
        /// </summary>
        public void ClearFileInfoListRelatedCache()
        {
            GetFileInfoCountExCache.Clear();
            GetFileInfoExCache.Clear();
            GetFileInfoCountCache.Clear();
            GetFileInfoCache.Clear();
        }

        public KeyedCache<FileLinkKey, FileLink> GetFileLinkCache { get; private set; }

        public KeyedCache<FileLinkTarget, IList<FileLink>> GetFileLinkByTargetCache { get; private set; }

        public KeyedCache<int, IList<FileLink>> GetFileLinkByFileInfoKeyCache { get; private set; }

        /// <summary>
        /// This clears only the two list-shaped file link caches. Single links cached by
        /// FileLinkKey remain.
        /// </summary>
        public void ClearFileLinkListRelatedCache()
        {
            this.GetFileLinkByTargetCache.Clear();
            this.GetFileLinkByFileInfoKeyCache.Clear();
        }

        /// <summary>
        /// This clears all three file link expiry caches by reusing the list clear and then
        /// emptying the single-link cache. SyncFileLinkCache is a sync cache and is not affected.
        /// </summary>
        public void ClearFileLinkExpiryCache()
        {
            this.ClearFileLinkListRelatedCache();
            this.GetFileLinkCache.Clear();
        }

        /// <summary>
        /// StartThread receives a null parameter, which ThreadProcCore ignores. The loop then runs
        /// until the session's EndedWaitHandle is signaled.
        /// </summary>
        public void StartAsync()
        {
            this.StartThread(null);
        }

        /// <summary>
        /// WaitOne(0) polls the ended handle without blocking. The loop checks it at the top of
        /// each round, after every single cache, and in the final timed wait, so shutdown is
        /// noticed within one cache operation.
        /// </summary>
        protected override void ThreadProcCore(object parameter)
        {
            int waitMilliseconds;
            while (true)
            {
                // If the session has ended, the loop stops before any work, including on the first
                // pass.
                if (session.EndedWaitHandle.WaitOne(0))
                    break;

                // When disconnected, nothing is synchronized or swept in that round; the loop only
                // waits the shorter interval.
                if (session.ConnectionInfo.IsConnected)
                {
                    // The interval is read before this round's Synchronize calls, so it comes from
                    // the config as of the previous round, or from the cache's own load. If it is
                    // null, the data caches keep their previous expiry. For example, an
                    // IntervalMilliseconds of 300000 makes all seven data caches expire after five
                    // minutes.
                    SyncConfig syncConfig = this.SyncConfigCache.Value;
                    if (syncConfig != null)
                    {
                        foreach (SingleCache cache in this.syncDataCaches)
                            cache.ExpiryMilliseconds = syncConfig.IntervalMilliseconds;
                    }
                    // The one-minute wait is chosen here, but it only starts after every cache
                    // below has been synchronized and swept.
                    waitMilliseconds = SessionCacheManager.CacheCheckIntervalMilliseconds;

                    // Caches are synchronized in the order they were added in InitializeSyncCaches,
                    // so settings are fetched before topic, calendar, schedule, task and file link
                    // data.
                    foreach (SyncCache cache in this.syncCaches)
                    {
                        // Checking the ended handle after each cache lets shutdown stop mid-round
                        // instead of running the remaining synchronizations; return and break both
                        // leave the method here.
                        cache.Synchronize();
                        if (session.EndedWaitHandle.WaitOne(0))
                            return;
                    }

                    foreach (ExpiryCache cache in this.expiryCaches)
                    {
                        // Sweeps run after all synchronizations, and each expiry cache receives
                        // int.MaxValue as its argument. A slow synchronization therefore delays
                        // every sweep in that round.
                        cache.Sweep(int.MaxValue);
                        if (session.EndedWaitHandle.WaitOne(0))
                            return;
                    }
                }
                else
                {
                    // While disconnected, the ten-second wait replaces the one-minute wait, and
                    // the loop retries the connection check sooner.
                    waitMilliseconds = SessionCacheManager.CacheCheckIntervalMillisecondsForDisconnectedState;
                }

                // wait for next check interval
                if (session.EndedWaitHandle.WaitOne(waitMilliseconds))
                    break;
            }
        }
    }
}
