using System;
using System.Collections.Generic;
using System.Linq;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarNoticeApi.DataContracts;
using Weldefen.CoolendarPublicApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
    /// <summary>
    /// Noticeserver: Gets notice count of the specified notice filter satisfying certain conditions.
    /// </summary>
    internal class GetNoticeCountWork : NoticeCoreGetWork<int>
    {
        /// <summary>
        /// Constructs a new NoticeCommand.GetNoticeCount work.
        /// </summary>
        /// <param name="filter">The filter criteria to be used for retrieving the data.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetNoticeCountWork(NoticeFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
            // The filter is stored as passed, with no null check. The base constructor call runs
            // before this body, so ForceRefresh is already set by the time the filter is assigned.
            Filter = filter;
        }

        /// <summary>
        /// Gets the filter.
        /// </summary>
        public NoticeFilter Filter { get; private set; }
    }

    /// <summary>
    /// Coolserver: Gets schedule editor config of the user.
    /// </summary>
    internal class GetScheduleEditorConfigWork : CoreAuthenticationRequiredGetWork<ScheduleEditorConfig>
    {
        /// <summary>
        /// Constructs a new GetScheduleEditorConfig work.
        /// </summary>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetScheduleEditorConfigWork(Action<AsyncEndedEventArgs<ScheduleEditorConfig>> callback = null, bool isBackground = false, bool forceRefresh = false) : base(callback, isBackground, forceRefresh) { }
    }

    /// <summary>
    /// Coolserver: Gets public schedule config of the user.
    /// </summary>
    internal class GetPublicScheduleConfigWork : CoreAuthenticationRequiredGetWork<PublicScheduleConfig>
    {
        /// <summary>
        /// Constructs a new GetPublicScheduleConfig work.
        /// </summary>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetPublicScheduleConfigWork(Action<AsyncEndedEventArgs<PublicScheduleConfig>> callback = null, bool isBackground = false, bool forceRefresh = false) : base(callback, isBackground, forceRefresh) { }
    }

    /// <summary>
    /// Publicserver: Gets real schedules of a user filtered by the specified filter.
    /// </summary>
    internal class GetRealPublicScheduleWork : PublicCoreGetWork<IList<PublicSchedule>>
    {
        /// <summary>
        /// Constructs a new GetRealPublicSchedules work.
        /// </summary>
        /// <param name="filter">The filter criteria. Although its type is RealPublicScheduleFilter, only UserKeys and DateTimes are used in this commands</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetRealPublicScheduleWork(RealPublicScheduleFilter filter, Action<AsyncEndedEventArgs<IList<PublicSchedule>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
            // Per the parameter doc only UserKeys and DateTimes of this filter are used. Any other
            // fields the caller set stay on the stored object, because this constructor neither
            // reads nor clears them.
            Filter = filter;
        }

        /// <summary>
        /// The filter criteria to be used for retrieving the data.
        /// </summary>
        public RealPublicScheduleFilter Filter { get; private set; }
    }

    /// <summary>
    /// Publicserver: Gets public schedules satisfying certain conditions.
    /// </summary>
    internal class GetPublicScheduleWork : PublicCoreGetWork<IList<PublicSchedule>>
    {
        /// <summary>
        /// Constructs a new GetPublicSchedules work.
        /// </summary>
        /// <param name="filter">The filter criteria to be used for retrieving the data.</param>
        /// <param name="range">The range of the data to be retrieved. A null value means that all data should be retrieved.</param>
        /// <param name="sort">The conditions to be used when sorting the data. A null value means that the data should be retrieved in no particular order.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetPublicScheduleWork(PublicScheduleFilter filter, Range range = null, Sort<PublicScheduleSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<PublicSchedule>>> callback = null, bool isBackground = false, bool forceRefresh = false) 
            : base(callback, isBackground, forceRefresh)
        {
            // Filter gets no null check here and is passed on as given. The private setter means
            // only this constructor assigns it.
            Filter = filter;
            // Range and sort come before callback in the parameter list. A caller who wants only a
            // callback must pass them as null or name the callback argument.
            Range = range;
            // A null Sort is stored as is, so code reading this property must allow for null.
            Sort = sort;
        }

        /// <summary>
        /// The filter criteria to be used for retrieving the data.
        /// </summary>
        public PublicScheduleFilter Filter { get; private set; }

        /// <summary>
        /// The range of the data to be retrieved. A null value means that all data should be retrieved.
        /// </summary>
        public Range Range { get; private set; }

        /// <summary>
        /// A sorter instance that indicates how the data should be sorted. A null value means that the data should be retrieved in no particular order.
        /// </summary>
        public Sort<PublicScheduleSortTarget> Sort { get; private set; }
    }

    /// <summary>
    /// Publicserver: Gets public calendars satisfying certain conditions.
    /// </summary>
    internal class GetPublicCalendarWork : PublicCoreGetWork<IList<PublicCalendar>>
    {
        /// <summary>
        /// Constructs a new GetPublicCalendars work.
        /// </summary>
        /// <param name="filter">The filter criteria to be used for retrieving the data.</param>
        /// <param name="range">The range of the data to be retrieved. A null value means that all data should be retrieved.</param>
        /// <param name="sort">The conditions to be used when sorting the data. A null value means that the data should be retrieved in no particular order.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetPublicCalendarWork(PublicCalendarFilter filter, Range range = null, Sort<PublicCalendarSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<PublicCalendar>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
            // Stored as passed with no null check. This class shares PublicCalendarFilter with
            // GetPublicCalendarCountWork, so the same filter object can drive both the count and
            // the list.
            Filter = filter;
            // A null Range is kept rather than replaced with a default. Null is the documented
            // "all data" case, so readers must test for it.
            Range = range;
            // Sort must be typed on PublicCalendarSortTarget. A sorter built for another target
            // type does not compile here.
            Sort = sort;
        }

        /// <summary>
        /// The filter criteria to be used for retrieving the data.
        /// </summary>
        public PublicCalendarFilter Filter { get; private set; }

        /// <summary>
        /// The range of the data to be retrieved. A null value means that all data should be retrieved.
        /// </summary>
        public Range Range { get; private set; }

        /// <summary>
        /// A sorter instance that indicates how the data should be sorted. A null value means that the data should be retrieved in no particular order.
        /// </summary>
        public Sort<PublicCalendarSortTarget> Sort { get; private set; }
    }

    /// <summary>
    /// Publicserver: Gets the public schedule count satisfying certain conditions.
    /// </summary>
    internal class GetPublicScheduleCountWork : PublicCoreGetWork<int>
    {
        /// <summary>
        /// Constructs a new GetPublicScheduleCount work.
        /// </summary>
        /// <param name="filter">The filter criteria to be used for retrieving the data.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetPublicScheduleCountWork(PublicScheduleFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
            // Takes the same PublicScheduleFilter type as GetPublicScheduleWork but carries no
            // Range or Sort, since the result is a single int.
            Filter = filter;
        }

        /// <summary>
        /// The filter criteria to be used for retrieving the data.
        /// </summary>
        public PublicScheduleFilter Filter { get; private set; }
    }

    /// <summary>
    /// Publicserver: Gets the public calendar count satisfying certain conditions.
    /// </summary>
    internal class GetPublicCalendarCountWork : PublicCoreGetWork<int>
    {
        /// <summary>
        /// Constructs a new GetPublicCalendarCount work.
        /// </summary>
        /// <param name="filter">The filter criteria to be used for retrieving the data.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetPublicCalendarCountWork(PublicCalendarFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
            // Same filter type as GetPublicCalendarWork, with no paging or sorting because only a
            // count comes back.
            Filter = filter;
        }

        /// <summary>
        /// The filter criteria to be used for retrieving the data.
        /// </summary>
        public PublicCalendarFilter Filter { get; private set; }
    }


    /// <summary>
    /// Publicserver: Gets public schedules of the given public schedule keys.
    /// </summary>
    internal class GetPublicScheduleByKeyWork : PublicCoreGetWork<IList<PublicSchedule>>
    {
        /// <summary>
        /// Constructs a new GetPublicScheduleByKey work. 
        /// </summary>
        /// <param name="publicScheduleKeys">The keys of the public schedules.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetPublicScheduleByKeyWork(IList<int> publicScheduleKeys, Action<AsyncEndedEventArgs<IList<PublicSchedule>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
            // The list is kept by reference, so changes the caller makes to it after construction
            // are seen through this property. A null or empty list is accepted without a check.
            PublicScheduleKeys = publicScheduleKeys;
        }

        /// <summary>
        /// The key of the public schedule to be retrieved.
        /// </summary>
        public IList<int> PublicScheduleKeys { get; private set; }
    }

    /// <summary>
    /// Publicserver: Gets public calendars of the given public calendar keys.
    /// </summary>
    internal class GetPublicCalendarByKeyWork : PublicCoreGetWork<IList<PublicCalendar>>
    {
        /// <summary>
        /// Constructs a new GetPublicCalendarByKey work.
        /// </summary>
        /// <param name="publicCalendarKeys">The keys of the public calendars.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetPublicCalendarByKeyWork(IList<int> publicCalendarKeys, Action<AsyncEndedEventArgs<IList<PublicCalendar>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
            // Stored by reference with no null or empty check. Duplicate keys are not removed
            // here.
            PublicCalendarKeys = publicCalendarKeys;
        }

        /// <summary>
        /// The key of the public calendar to be retrieved.
        /// </summary>
        public IList<int> PublicCalendarKeys { get; private set; }
    }

    /// <summary>
    /// Publicserver: Gets culture list of the appropriate culture keys.
    /// </summary>
    internal class GetCultureByKeyWork : PublicCoreGetWork<IList<Culture>>
    {
        /// <summary>
        /// Constructs a new GetCultureByKey work.
        /// </summary>
        /// <param name="cultureCodes">The codes of the cultures to retrieve.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetCultureByKeyWork(IList<String> cultureCodes, Action<AsyncEndedEventArgs<IList<Culture>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
            // The codes are strings rather than int keys. The list is kept by reference with no
            // null, empty or duplicate check.
            CultureCodes = cultureCodes;
        }

        /// <summary>
        /// The key of the cultures to retrieve.
        /// </summary>
        public IList<String> CultureCodes { get; private set; }
    }

    /// <summary>
    /// Publicserver: Gets cultures satisfying a certain conditions.
    /// </summary>
    internal class GetCultureWork : PublicCoreGetWork<IList<Culture>>
    {
        /// <summary>
        /// Constructs a new GetCulture work.
        /// </summary>
        /// <param name="filter">The filter criteria to be used for retrieving the data.</param>
        /// <param name="range">The range of the data to be retrieved. A null value means that all data should be retrieved.</param>
        /// <param name="sort">The conditions to be used when sorting the data. A null value means that the data should be retrieved in no particular order.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetCultureWork(CultureFilter filter, Range range = null, Sort<CultureSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Culture>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
            // Stored as passed. Shares CultureFilter with GetCultureCountWork, so a count and a
            // page can be taken with one filter.
            Filter = filter;
            // A null Range is kept as the documented "all data" case rather than replaced.
            Range = range;
            // Sort is typed on CultureSortTarget. A null value is stored unchanged.
            Sort = sort;
        }

        /// <summary>
        /// The filter criteria to be used for retrieving the data.
        /// </summary>
        public CultureFilter Filter { get; private set; }

        /// <summary>
        /// The range of the data to be retrieved. A null value means that all data should be retrieved.
        /// </summary>
        public Range Range { get; private set; }

        /// <summary>
        /// A sorter instance that indicates how the data should be sorted. A null value means that the data should be retrieved in no particular order.
        /// </summary>
        public Sort<CultureSortTarget> Sort { get; private set; }
    }

    /// <summary>
    /// Publicserver: Gets the culture count satisfying certain conditions.
    /// </summary>
    internal class GetCultureCountWork : PublicCoreGetWork<int>
    {
        /// <summary>
        /// Constructs a new GetCultureCount work.
        /// </summary>
        /// <param name="filter">The filter criteria to be used for retrieving the data.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetCultureCountWork(CultureFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
            // No Range or Sort here because only an int count is returned for the filter.
            Filter = filter;
        }

        /// <summary>
        /// The filter criteria to be used for retrieving the data.
        /// </summary>
        public CultureFilter Filter { get; private set; }
    }

    /// <summary>
    /// Coolserver: Gets metadata of the user.
    /// </summary>
    internal class GetMetadataWork : CoreGetWork<CoreMetadata>
    {
        /// <summary>
        /// Constructs a new GetMetadata work.
        /// </summary>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetMetadataWork(Action<AsyncEndedEventArgs<CoreMetadata>> callback = null, bool isBackground = false, bool forceRefresh = false) : base(callback, isBackground, forceRefresh) { }
    }

    /// <summary>
    /// Coolserver: Sets display options of the user.
    /// </summary>
    internal class SetDataDisplayConfigWork : CoreAuthenticationRequiredWork
    {
        /// <summary>
        /// Constructs a new SetDataDisplayConfig work.
        /// </summary>
        /// <param name="dataDisplayConfig">The data display config of the user.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        public SetDataDisplayConfigWork(DataDisplayConfig dataDisplayConfig, Action<AsyncEndedEventArgs> callback = null, bool isBackground = false)
            : base(callback, isBackground)
        {
            // The config is stored as passed, with no null check. As a write work this class takes
            // no forceRefresh, and its callback carries no typed value.
            DataDisplayConfig = dataDisplayConfig;
        }

        /// <summary>
        /// Gets the data display config of the user.
        /// </summary>
        public DataDisplayConfig DataDisplayConfig { get; private set; }
    }

    /// <summary>
    /// Coolserver: Sets default colors of the user.
    /// </summary>
    internal class SetDefaultColorConfigWork : CoreAuthenticationRequiredWork
    {
        /// <summary>
        /// Constructs a new SetDefaultColorConfig work.
        /// </summary>
        /// <param name="defaultColorConfig">The default color config of the user.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        public SetDefaultColorConfigWork(DefaultColorConfig defaultColorConfig, Action<AsyncEndedEventArgs> callback = null, bool isBackground = false)
            : base(callback, isBackground)
        {
            // Stored as passed, with no null check. It pairs with GetDefaultColorConfigWork, which
            // reads the same DefaultColorConfig type back.
            DefaultColorConfig = defaultColorConfig;
        }

        /// <summary>
        /// Gets the default color config of the user.
        /// </summary>
        public DefaultColorConfig DefaultColorConfig { get; private set; }
    }

    /// <summary>
    /// Coolserver: Sets initialization config of the user.
    /// </summary>
    internal class SetInitializationConfigWork : CoreAuthenticationRequiredWork
    {
        /// <summary>
        /// Constructs a new SetInitializationConfig work.
        /// </summary>
        /// <param name="initializationConfig">The initialization config of the user.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        public SetInitializationConfigWork(InitializationConfig initializationConfig, Action<AsyncEndedEventArgs> callback = null, bool isBackground = false)
            : base(callback, isBackground)
        {
            // Stored as passed, with no null check. It pairs with GetInitializationConfigWork,
            // which reads the same InitializationConfig type back.
            InitializationConfig = initializationConfig;
        }

        /// <summary>
        /// Gets the initialization config of the user.
        /// </summary>
        public InitializationConfig InitializationConfig { get; private set; }
    }

    /// <summary>
    /// Coolserver: Gets default colors of the user.
    /// </summary>
    internal class GetDefaultColorConfigWork : CoreAuthenticationRequiredGetWork<DefaultColorConfig>
    {
        /// <summary>
        /// Constructs a new GetDefaultColorConfig work.
        /// </summary>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetDefaultColorConfigWork(Action<AsyncEndedEventArgs<DefaultColorConfig>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
        }
    }

    /// <summary>
    /// Coolserver: Gets display options of the user.
    /// </summary>
    internal class GetDataDisplayConfigWork : CoreAuthenticationRequiredGetWork<DataDisplayConfig>
    {
        /// <summary>
        /// Constructs a new GetDataDisplayConfig work.
        /// </summary>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetDataDisplayConfigWork(Action<AsyncEndedEventArgs<DataDisplayConfig>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
        }
    }

    /// <summary>
    /// Coolserver: Gets synchronization config of the user.
    /// </summary>
    internal class GetSyncConfigWork : CoreAuthenticationRequiredGetWork<SyncConfig>
    {
        /// <summary>
        /// Constructs a new GetSyncConfig work.
        /// </summary>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetSyncConfigWork(Action<AsyncEndedEventArgs<SyncConfig>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
        }
    }

    /// <summary>
    /// Coolserver: Gets initialization config of the user.
    /// </summary>
    internal class GetInitializationConfigWork : CoreAuthenticationRequiredGetWork<InitializationConfig>
    {
        /// <summary>
        /// Constructs a new GetInitializationConfig work.
        /// </summary>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetInitializationConfigWork(Action<AsyncEndedEventArgs<InitializationConfig>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh) 
        { 
        }
    }

    /// <summary>
    /// Coolserver: Gets remind config of the user.
    /// </summary>
    internal class GetRemindConfigWork : CoreAuthenticationRequiredGetWork<RemindConfig>
    {
        /// <summary>
        /// Constructs a new GetRemindConfig work.
        /// </summary>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetRemindConfigWork(Action<AsyncEndedEventArgs<RemindConfig>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
        }
    }

    /// <summary>
    /// Coolserver: Gets user standings including sys admin (grade 2), company admin (grade 3), calendar admin (grade 4), and calendar member (grade 5), given user keys.
    /// </summary>
    internal class GetUserExpandedStandingWork : CoreAuthenticationRequiredGetWork<IList<UserExpandedStanding>>
    {
        /// <summary>
        /// Constructs a new GetUserExpandedStanding work.
        /// </summary>
        /// <param name="userKeys">The keys of the user keys to be queried.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetUserExpandedStandingWork(IList<int> userKeys, Action<AsyncEndedEventArgs<IList<UserExpandedStanding>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
            // The list is kept by reference with no null, empty or duplicate check. Later edits to
            // it by the caller show through UserKeys.
            UserKeys = userKeys;
        }

        /// <summary>
        /// The keys of the user to be queried.
        /// </summary>
        public IList<int> UserKeys { get; private set; }
    }

    /// <summary>
    /// Coolserver: Gets user standings, given user keys.
    /// </summary>
    internal class GetUserStandingWork : CoreAuthenticationRequiredGetWork<IList<UserStanding>>
    {
        /// <summary>
        /// Constructs a new GetUserStanding work.
        /// </summary>
        /// <param name="userKeys">The keys of the user keys to be queried.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetUserStandingWork(IList<int> userKeys, Action<AsyncEndedEventArgs<IList<UserStanding>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
            // Same key list shape as GetUserExpandedStandingWork, but the result is
            // IList<UserStanding>. The list is stored by reference.
            UserKeys = userKeys;
        }

        /// <summary>
        /// The keys of the user to be queried.
        /// </summary>
        public IList<int> UserKeys { get; private set; }
    }

    /// <summary>
    /// Coolserver: connectionless work that keeps connections alive.
    /// </summary>
    /// <remarks>
    /// This is useful when you call this before calling any work for display and let user interact with other window for a while. 
    /// This prevents the inactive windows from being closed due to actual socket disconnection.
    /// </remarks>
    internal class RecoverConnectionWork : CoreAuthenticationRequiredWork
    {
        /// <summary>
        /// Constructs a new RecoverConnection work.
        /// </summary>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        public RecoverConnectionWork(Action<AsyncEndedEventArgs> callback, bool isBackground = false)
            : base(callback, isBackground)
        {
        }
    }

    /// <summary>
    /// Coolserver: Gets all schedule user settings.
    /// </summary>
    internal class GetSyncRealScheduleUserSettingWork : CoreAuthenticationRequiredGetWork<IList<ScheduleUserSetting>>
    {
        /// <summary>
        /// Constructs a new GetSyncRealScheduleUserSetting work.
        /// </summary>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetSyncRealScheduleUserSettingWork(Action<AsyncEndedEventArgs<IList<ScheduleUserSetting>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
        }
    }

    /// <summary>
    /// Coolserver: Gets all calendar user settings.
    /// </summary>
    internal class GetSyncCalendarUserSettingWork : CoreAuthenticationRequiredGetWork<IList<CalendarUserSetting>>
    {
        /// <summary>
        /// Constructs a new GetSyncCalendarUserSetting work.
        /// </summary>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetSyncCalendarUserSettingWork(Action<AsyncEndedEventArgs<IList<CalendarUserSetting>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
        }
    }

    /// <summary>
    /// Coolserver: Gets schedule user settings of the specified schedule keys.
    /// </summary>
    internal class GetScheduleUserSettingWork : CoreAuthenticationRequiredGetWork<IList<ScheduleUserSetting>>
    {
        /// <summary>
        /// Constructs a new GetScheduleUserSetting work.
        /// </summary>
        /// <param name="scheduleKeys">The keys of the schedules.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetScheduleUserSettingWork(IList<int> scheduleKeys, Action<AsyncEndedEventArgs<IList<ScheduleUserSetting>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
            // The key list is stored by reference with no null or empty check.
            // GetSyncRealScheduleUserSettingWork is the variant that takes no keys.
            ScheduleKeys = scheduleKeys;
        }

        /// <summary>
        /// The keys of the schedules to be retrieved.
        /// </summary>
        public IList<int> ScheduleKeys { get; private set; }
    }

    /// <summary>
    /// Coolserver: Gets calendar user settings of the particular calendar(s).
    /// </summary>
    internal class GetCalendarUserSettingWork : CoreAuthenticationRequiredGetWork<IList<CalendarUserSetting>>
    {
        /// <summary>
        /// Constructs a new GetCalendarUserSetting work.
        /// </summary>
        /// <param name="calendarKeys">The keys of the calendars to retrieve.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetCalendarUserSettingWork(IList<int> calendarKeys, Action<AsyncEndedEventArgs<IList<CalendarUserSetting>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
            // The key list is stored by reference with no null or empty check.
            // GetSyncCalendarUserSettingWork is the variant that takes no keys.
            CalendarKeys = calendarKeys;
        }

        /// <summary>
        /// The keys of the calendars to be retrieved.
        /// </summary>
        public IList<int> CalendarKeys { get; private set; }
    }

    /// <summary>
    /// Coolserver: Gets the calendar count satisfying certain conditions.
    /// </summary>
    internal class GetCalendarCountExWork : CoreAuthenticationRequiredGetWork<int>
    {
        /// <summary>
        /// Constructs a new GetCalendarCountEx work.
        /// </summary>
        /// <param name="filter">The filter criteria to be used for retrieving the data.</param>
        /// <param name="securityFilter">The filter criteria to be used for retrieving the permissions.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetCalendarCountExWork(CalendarFilter filter, CalendarSecurityFilter securityFilter, Action<AsyncEndedEventArgs<int>> callback = null, bool isBackground = false, bool forceRefresh = false) : base(callback, isBackground, forceRefresh)
        {
            // Filter and securityFilter have no default values, so both must be supplied, though
            // either may be null. Neither is checked here.
            Filter = filter;
            // This is the security filter that GetCalendarCountWork lacks. The work returns a
            // count under both filters.
            SecurityFilter = securityFilter;
        }

        /// <summary>
        /// The filter criteria to be used for retrieving the data.
        /// </summary>
        public CalendarFilter Filter { get; private set; }

        /// <summary>
        /// The filter criteria to be used for retrieving the permissions.
        /// </summary>
        public CalendarSecurityFilter SecurityFilter { get; private set; }
    }

    /// <summary>
    /// Coolserver: Gets the calendar count satisfying certain conditions.
    /// </summary>
    internal class GetCalendarCountWork : CoreAuthenticationRequiredGetWork<int>
    {
        /// <summary>
        /// Constructs a new GetCalendarCount work.
        /// </summary>
        /// <param name="filter">The filter criteria to be used for retrieving the data.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetCalendarCountWork(CalendarFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool isBackground = false, bool forceRefresh = false) : base(callback, isBackground, forceRefresh)
        {
            // The only input of this work. It is the same CalendarFilter type as GetCalendarWork,
            // so a count and a page can share one filter.
            Filter = filter;
        }

        /// <summary>
        /// The filter criteria to be used for retrieving the data.
        /// </summary>
        public CalendarFilter Filter { get; private set; }
    }

    /// <summary>
    /// Coolserver: Gets calendars satisfying certain conditions including permission.
    /// </summary>
    internal class GetCalendarExWork : CoreAuthenticationRequiredGetWork<IList<Calendar>>
    {
        /// <summary>
        /// Constructs a new GetCalendarEx work.
        /// </summary>
        /// <param name="filter">The filter criteria to be used for retrieving the data.</param>
        /// <param name="securityFilter">The filter criteria to be used for retrieving the permissions.</param>
        /// <param name="range">The range of the data to be retrieved. A null value means that all data should be retrieved.</param>
        /// <param name="sort">The conditions to be used when sorting the data. A null value means that the data should be retrieved in no particular order.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetCalendarExWork(CalendarFilter filter, CalendarSecurityFilter securityFilter, Range range = null, Sort<CalendarSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Calendar>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
            // Filter and securityFilter are required positional parameters. Range, sort, callback
            // and the flags follow as optional ones.
            Filter = filter;
            // Stored as passed, with no null check. It adds the permission criteria that
            // GetCalendarWork does not carry.
            SecurityFilter = securityFilter;
            // A null Range is kept as the documented "all data" case.
            Range = range;
            // Sort is typed on CalendarSortTarget, the same as in GetCalendarWork, so one sorter
            // instance fits both works.
            Sort = sort;
        }

        /// <summary>
        /// The filter criteria to be used for retrieving the data.
        /// </summary>
        public CalendarFilter Filter { get; private set; }

        /// <summary>
        /// The filter criteria to be used for retrieving the permissions.
        /// </summary>
        public CalendarSecurityFilter SecurityFilter { get; private set; }

        /// <summary>
        /// The range of the data to be retrieved. A null value means that all data should be retrieved.
        /// </summary>
        public Range Range { get; private set; }

        /// <summary>
        /// A sorter instance that indicates how the data should be sorted. A null value means that the data should be retrieved in no particular order.
        /// </summary>
        public Sort<CalendarSortTarget> Sort { get; private set; }
    }

    /// <summary>
    /// Coolserver: Gets calendars satisfying certain conditions.
    /// </summary>
    internal class GetCalendarWork : CoreAuthenticationRequiredGetWork<IList<Calendar>>
    {
        /// <summary>
        /// Constructs a new GetCalendar work.
        /// </summary>
        /// <param name="filter">The filter criteria to be used for retrieving the data.</param>
        /// <param name="range">The range of the data to be retrieved. A null value means that all data should be retrieved.</param>
        /// <param name="sort">The conditions to be used when sorting the data. A null value means that the data should be retrieved in no particular order.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetCalendarWork(CalendarFilter filter, Range range = null, Sort<CalendarSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Calendar>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
            // Stored as passed, with no null check. GetCalendarExWork takes the same filter plus a
            // security filter.
            Filter = filter;
            // Range and sort sit before callback. Pass them as null or name the callback argument
            // when only a callback is wanted.
            Range = range;
            // A null Sort is stored unchanged, so code reading it must handle null.
            Sort = sort;
        }

        /// <summary>
        /// The filter criteria to be used for retrieving the data.
        /// </summary>
        public CalendarFilter Filter { get; private set; }
        /// <summary>
        /// The range of the data to be retrieved. A null value means that all data should be retrieved.
        /// </summary>
        public Range Range { get; private set; }

        /// <summary>
        /// A sorter instance that indicates how the data should be sorted. A null value means that the data should be retrieved in no particular order.
        /// </summary>
        public Sort<CalendarSortTarget> Sort { get; private set; }
    }

    /// <summary>
    /// Coolserver: Gets real schedules of a user filtered by the specified filter including permission.
    /// </summary>
    internal class GetRealScheduleExWork : CoreAuthenticationRequiredGetWork<IList<Schedule>>
    {
        /// <summary>
        /// Constructs a new GetRealScheduleEx work.
        /// </summary>
        /// <param name="filter">The filter criteria. Although its type is RealScheduleFilter, only a user key is used in this commands</param>
        /// <param name="securityFilter">The filter criteria to be used for retrieving the permissions.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetRealScheduleExWork(RealScheduleFilter filter, ScheduleSecurityFilter securityFilter, Action<AsyncEndedEventArgs<IList<Schedule>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
            // Per the parameter doc only the user key of this filter is used. Other fields stay on
            // the stored object unchanged.
            Filter = filter;
            // No default value, so it must be supplied, though null is not rejected here.
            SecurityFilter = securityFilter;
        }

        /// <summary>
        /// The filter criteria to be used for retrieving the data.
        /// </summary>
        public RealScheduleFilter Filter { get; private set; }

        /// <summary>
        /// The filter criteria to be used for retrieving the permissions.
        /// </summary>
        public ScheduleSecurityFilter SecurityFilter { get; private set; }
    }

    /// <summary>
    /// Coolserver: Gets real schedules of a user filtered by the specified filter.
    /// </summary>
    internal class GetRealScheduleWork : CoreAuthenticationRequiredGetWork<IList<Schedule>>
    {
        /// <summary>
        /// Constructs a new GetRealSchedule work.
        /// </summary>
        /// <param name="filter">The filter criteria. Although its type is RealScheduleFilter, only a user key is used in this commands</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetRealScheduleWork(RealScheduleFilter filter, Action<AsyncEndedEventArgs<IList<Schedule>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
            // Only the user key of this filter is used, per the parameter doc. This is
            // GetRealScheduleExWork without the security filter.
            Filter = filter;
        }

        /// <summary>
        /// The filter criteria to be used for retrieving the data.
        /// </summary>
        public RealScheduleFilter Filter { get; private set; }
    }

    /// <summary>
    /// Coolserver: Gets real topics of a user filtered by the specified filter.
    /// </summary>
    internal class GetRealTopicWork : CoreAuthenticationRequiredGetWork<IList<Topic>>
    {
        /// <summary>
        /// Constructs a new GetRealTopic work.
        /// </summary>
        /// <param name="filter">The filter criteria. Although its type is RealTopicFilter, only a user key is used in this commands</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetRealTopicWork(RealTopicFilter filter, Action<AsyncEndedEventArgs<IList<Topic>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
            // Only the user key of this filter is used, per the parameter doc. The filter is
            // stored as passed, with no null check.
            Filter = filter;
        }

        /// <summary>
        /// The filter criteria to be used for retrieving the data.
        /// </summary>
        public RealTopicFilter Filter { get; private set; }
    }

    /// <summary>
    /// Coolserver: Gets the schedule count satisfying certain conditions including permission.
    /// </summary>
    internal class GetScheduleCountExWork : CoreAuthenticationRequiredGetWork<int>
    {
        /// <summary>
        /// Constructs a new GetScheduleCountEx work.
        /// </summary>
        /// <param name="filter">The filter criteria to be used for retrieving the data.</param>
        /// <param name="securityFilter">The filter criteria to be used for retrieving the permissions.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetScheduleCountExWork(ScheduleFilter filter, ScheduleSecurityFilter securityFilter, Action<AsyncEndedEventArgs<int>> callback = null, bool isBackground = false, bool forceRefresh = false) : base(callback, isBackground, forceRefresh)
        {
            // Both filters are required positional parameters, with no defaults and no null
            // checks.
            Filter = filter;
            // This is the permission criteria that GetScheduleCountWork does not carry.
            SecurityFilter = securityFilter;
        }

        /// <summary>
        /// The filter criteria to be used for retrieving the data.
        /// </summary>
        public ScheduleFilter Filter { get; private set; }

        /// <summary>
        /// The filter criteria to be used for retrieving the permissions.
        /// </summary>
        public ScheduleSecurityFilter SecurityFilter { get; private set; }
    }

    /// <summary>
    /// Coolserver: Gets the schedule count satisfying certain conditions.
    /// </summary>
    internal class GetScheduleCountWork : CoreAuthenticationRequiredGetWork<int>
    {
        /// <summary>
        /// Constructs a new GetScheduleCount work.
        /// </summary>
        /// <param name="filter">The filter criteria to be used for retrieving the data.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetScheduleCountWork(ScheduleFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool isBackground = false, bool forceRefresh = false) : base(callback, isBackground, forceRefresh)
        {
            // This filter is the only input, and the same ScheduleFilter type is used by
            // GetScheduleWork. A count and a page can therefore share one filter.
            Filter = filter;
        }

        /// <summary>
        /// The filter criteria to be used for retrieving the data.
        /// </summary>
        public ScheduleFilter Filter { get; private set; }
    }

    /// <summary>
    /// Coolserver: Gets schedules satisfying certain conditions including permission.
    /// </summary>
    internal class GetScheduleExWork : CoreAuthenticationRequiredGetWork<IList<Schedule>>
    {
        /// <summary>
        /// Constructs a new GetScheduleEx work.
        /// </summary>
        /// <param name="filter">The filter criteria to be used for retrieving the data.</param>
        /// <param name="securityFilter">The filter criteria to be used for retrieving the permissions.</param>
        /// <param name="range">The range of the data to be retrieved. A null value means that all data should be retrieved.</param>
        /// <param name="sort">The conditions to be used when sorting the data. A null value means that the data should be retrieved in no particular order.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetScheduleExWork(ScheduleFilter filter, ScheduleSecurityFilter securityFilter, Range range = null, Sort<ScheduleSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Schedule>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
            // Filter and securityFilter are required. Range, sort and the callback are optional
            // and follow them in that order.
            Filter = filter;
            // Stored as passed, with no null check. It is the permission criteria added over
            // GetScheduleWork.
            SecurityFilter = securityFilter;
            // A null Range is kept as the documented "all data" case rather than replaced.
            Range = range;
            // Sort is typed on ScheduleSortTarget, so one sorter instance fits both this work and
            // GetScheduleWork.
            Sort = sort;
        }

        /// <summary>
        /// The filter criteria to be used for retrieving the data.
        /// </summary>
        public ScheduleFilter Filter { get; private set; }

        /// <summary>
        /// The filter criteria to be used for retrieving the permissions.
        /// </summary>
        public ScheduleSecurityFilter SecurityFilter { get; private set; }

        /// <summary>
        /// The range of the data to be retrieved. A null value means that all data should be retrieved.
        /// </summary>
        public Range Range { get; private set; }

        /// <summary>
        /// A sorter instance that indicates how the data should be sorted. A null value means that the data should be retrieved in no particular order.
        /// </summary>
        public Sort<ScheduleSortTarget> Sort { get; private set; }
    }

    /// <summary>
    /// Coolserver: Gets schedules satisfying certain conditions.
    /// </summary>
    internal class GetScheduleWork : CoreAuthenticationRequiredGetWork<IList<Schedule>>
    {
        /// <summary>
        /// Constructs a new GetSchedule work.
        /// </summary>
        /// <param name="filter">The filter criteria to be used for retrieving the data.</param>
        /// <param name="range">The range of the data to be retrieved. A null value means that all data should be retrieved.</param>
        /// <param name="sort">The conditions to be used when sorting the data. A null value means that the data should be retrieved in no particular order.</param>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetScheduleWork(ScheduleFilter filter, Range range = null, Sort<ScheduleSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Schedule>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
            // Stored as passed, with no null check. GetScheduleExWork takes the same filter plus a
            // security filter.
            Filter = filter;
            // Range and sort come before callback. A caller wanting only a callback must pass them
            // as null or use a named argument.
            Range = range;
            // A null Sort is stored unchanged, so code reading it must handle null.
            Sort = sort;
        }

        /// <summary>
        /// The filter criteria to be used for retrieving the data.
        /// </summary>
        public ScheduleFilter Filter { get; private set; }

        /// <summary>
        /// The range of the data to be retrieved. A null value means that all data should be retrieved.
        /// </summary>
        public Range Range { get; private set; }

        /// <summary>
        /// A sorter instance that indicates how the data should be sorted. A null value means that the data should be retrieved in no particular order.
        /// </summary>
        public Sort<ScheduleSortTarget> Sort { get; private set; }
    }

    /// <summary>
    /// Coolserver: Sync attached resources.
    /// </summary>
    internal class GetSyncCalendarWork : CoreAuthenticationRequiredGetWork<IList<Calendar>>
    {
        /// <summary>
        /// Constructs a new GetSync work.
        /// </summary>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetSyncCalendarWork(Action<AsyncEndedEventArgs<IList<Calendar>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
        }
    }

    /// <summary>
    /// Coolserver: Sync attached resources.
    /// </summary>
    internal class GetSyncRealScheduleWork : CoreAuthenticationRequiredGetWork<IList<Schedule>>
    {
        /// <summary>
        /// Constructs a new GetSync work.
        /// </summary>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetSyncRealScheduleWork(Action<AsyncEndedEventArgs<IList<Schedule>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
        }
    }

    /// <summary>
    /// Coolserver: Sync attached resources.
    /// </summary>
    internal class GetSyncRealTopicWork : CoreAuthenticationRequiredGetWork<IList<Topic>>
    {
        /// <summary>
        /// Constructs a new GetSync work.
        /// </summary>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetSyncRealTopicWork(Action<AsyncEndedEventArgs<IList<Topic>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
        }
    }

    /// <summary>
    /// Coolserver: Sync attached resources.
    /// </summary>
    internal class GetSyncTaskWork : CoreAuthenticationRequiredGetWork<IList<Task>>
    {
        /// <summary>
        /// Constructs a new GetSync work.
        /// </summary>
        /// <param name="callback">
        /// The code to execute once the command has completed. The callback handler is executed on the UI thread.
        /// If the work succeeded, AsyncEndedResult.Value holds the data.
        /// </param>
        /// <param name="isBackground">
        /// Indicates whether the work should be executed as an background task.
        /// Note that incoming requests are ignored if any nonbackground task is in progress.
        /// </param>
        /// <param name="forceRefresh">Indicates whether the existing data should be refreshed.</param>
        public GetSyncTaskWork(Action<AsyncEndedEventArgs<IList<Task>>> callback = null, bool isBackground = false, bool forceRefresh = false)
            : base(callback, isBackground, forceRefresh)
        {
        }
    }
}
