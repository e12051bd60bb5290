namespace Weldefen.Coolendar2Api.DataContracts
{
    using System;

    #region 검색 관련
    /// <summary>
    /// A flags for calendar search targets.
    /// </summary>
    [Flags]
    public enum CalendarSearchTargets : uint
    {
        /// <summary>
        /// The names of calendars must contain a search word.
        /// </summary>
        Name = 0x1,

        /// <summary>
        /// The descriptions of calendars must contain a search word.
        /// </summary>
        Description = 0x2,

        /// <summary>
        /// This target set contains the Name and, Description.
        /// </summary>
        All = 0xFFFFFFFF,
    }

    /// <summary>
    /// A flags for schedule search targets.
    /// </summary>
    /// <remarks>
    /// A name and a description targets can be mixed to find it.
    /// </remarks>
    [Flags]
    public enum ScheduleSearchTargets : uint
    {
        /// <summary>
        /// No target is chosen.
        /// </summary>
        None = 0,

        /// <summary>
        /// The names of schedules must contain a search word.
        /// </summary>
        Name = 0x1,

        /// <summary>
        /// The descriptions of schedules must contain a search word.
        /// </summary>
        Description = 0x2,

        /// <summary>
        /// This target set contains the Name and, Description.
        /// </summary>
        All = 0xFFFFFFFF,
    }

    /// <summary>
    /// A flags for user search targets.
    /// </summary>
    /// <remarks>
    /// An user unique id and a name targets can be mixed to find it.
    /// </remarks>
    [Flags]
    public enum UserSearchTargets : uint
    {
        /// <summary>
        /// The id of users must contain a search word.
        /// </summary>
        Id = 0x1,

        /// <summary>
        /// The names of users must contain a search word.
        /// </summary>
        Name = 0x2,

        /// <summary>
        /// This target set contains the Id and, Name.
        /// </summary>
        All = 0xFFFFFFFF,
    }
    #endregion

    #region 정렬 관련
    /// <summary>
    /// A value for sorting the collection to be obtained.
    /// </summary>
    /// <remarks>
    /// This value must be used with <see cref="SortOrder"/> that denote
    /// ordering the result data from <see cref="ServiceContext"/>.
    /// </remarks>
    public enum CalendarSortTarget
    {
        /// <summary>
        /// The key of calendars
        /// </summary>
        Key,
    }

    /// <summary>
    /// A value for sorting the collection to be obtained.
    /// </summary>
    /// <remarks>
    /// This value must be used with <see cref="SortOrder"/> that denote
    /// ordering the result data from <see cref="ServiceContext"/>.
    /// </remarks>
    public enum ScheduleSortTarget
    {
        /// <summary>
        /// The key of schedule
        /// </summary>
        Key,

        /// <summary>
        /// The start date of schedule
        /// </summary>
        StartDate,

        /// <summary>
        /// The end date of schedule
        /// </summary>
        EndDate,

        /// <summary>
        /// True if schedule is allday schedule; false, otherwise.
        /// </summary>
        IsAllDay,

        /// <summary>
        /// True if schedule is anniversary(yearly repeated) schedule; false, otherwise.
        /// </summary>
        IsAnniversary,

        /// <summary>
        /// True if schedule is holiday(anniversary repeated allday) schedule; false, otherwise.
        /// </summary>
        IsHoliday,

        /// <summary>
        /// True if default schedule is important; false, otherwise.
        /// </summary>
        DefaultIsImportant,
    }

    /// <summary>
    /// A value for sorting the collection to be obtained.
    /// </summary>
    /// <remarks>
    /// This value must be used with <see cref="SortOrder"/> that denote
    /// ordering the result data from <see cref="ServiceContext"/>.
    /// </remarks>
    public enum ScheduleRepeatSortTarget
    {
        /// <summary>
        /// The key of schedule
        /// </summary>
        Key,

        /// <summary>
        /// The start date of schedule
        /// </summary>
        StartDate,

        /// <summary>
        /// The end date of schedule
        /// </summary>
        EndDate,

        /// <summary>
        /// True if schedule is infinite; false, otherwise.
        /// </summary>
        IsInfinite,

        /// <summary>
        /// Type of interval
        /// </summary>
        IntervalType,
    }

    /// <summary>
    /// A value for sorting the collection to be obtained.
    /// </summary>
    /// <remarks>
    /// This value must be used with <see cref="SortOrder"/> that denote
    /// ordering the result data from <see cref="ServiceContext"/>.
    /// </remarks>
    public enum TaskSortTarget
    {
        /// <summary>
        /// The key of task
        /// </summary>
        Key,

        /// <summary>
        /// True if task is completed; false, otherwise.
        /// </summary>
        IsCompleted,

        /// <summary>
        /// True if task is important; false, otherwise.
        /// </summary>
        IsImportant,

        /// <summary>
        /// The due date of task
        /// </summary>
        DueDate,
    }

    /// <summary>
    /// A value for sorting the collection to be obtained.
    /// </summary>
    /// <remarks>
    /// This value must be used with <see cref="SortOrder"/> that denote
    /// ordering the result data from <see cref="ServiceContext"/>.
    /// </remarks>
    public enum FolderSortTarget
    {
        /// <summary>
        /// The key of folders
        /// </summary>
        Key,

        /// <summary>
        /// The name of folders
        /// </summary>
        Name,
    }

    /// <summary>
    /// Sort key for file listings, to be used with SortOrder like the other sort targets.
    /// </summary>
    public enum FileInfoSortTarget
    {
        /// <summary>
        /// The key of files
        /// </summary>
        Key,

        /// <summary>
        /// The name of files
        /// </summary>
        Name,
    }

    /// <summary>
    /// A value for sorting the collection to be obtained.
    /// </summary>
    /// <remarks>
    /// This value must be used with <see cref="SortOrder"/> that denote
    /// ordering the result data from <see cref="ServiceContext"/>.
    /// </remarks>
    public enum RankSortTarget
    {
        /// <summary>
        /// The name of Rank
        /// </summary>
        Name,
    }

    /// <summary>
    /// A value for sorting the collection to be obtained.
    /// </summary>
    /// <remarks>
    /// This value must be used with <see cref="SortOrder"/> that denote
    /// ordering the result data from <see cref="ServiceContext"/>.
    /// </remarks>
    public enum GroupSortTarget
    {
        /// <summary>
        /// The name of Group
        /// </summary>
        Name,
    }

    /// <summary>
    /// A value for sorting the collection to be obtained.
    /// </summary>
    /// <remarks>
    /// This value must be used with <see cref="SortOrder"/> that denote
    /// ordering the result data from <see cref="ServiceContext"/>.
    /// </remarks>
    public enum UserSortTarget
    {
        /// <summary>
        /// The id of users
        /// </summary>
        Id,

        /// <summary>
        /// The names of users
        /// </summary>
        Name,
    }
    #endregion

    #region 권한 관련
    /// <summary>
    /// User right permissions to the public calendar that it does not bind the user and relation.
    /// Right of users who is not granted is authority of Readonly.
    /// </summary>
    [Flags]
    public enum CalendarAuthority : uint
    {
        /// <summary>
        /// Login, list of calendar, view calendar
        /// </summary>
        Read = 0x1,

        /// <summary>
        /// Read and Create/Edit/Remove the calendar of the Public Calendar
        /// </summary>
        Write = 0x3,
    }

    /// <summary>
    /// User right permissions to the shared folder that it does not bind the user and relation.
    /// Right of users who is not granted is authority of Readonly.
    /// </summary>
    [Flags]
    public enum FolderAuthority : uint
    {
        /// <summary>
        /// Login, list of shared folder, file archives, check disk quota 
        /// </summary>
        Read = 0x1,

        /// <summary>
        /// Read and create/modify/delete share folder and file
        /// </summary>
        Write = 0x3,
    }

    /// <summary>
    /// Searching flags for the shared folder. The shared folder can be searched by Name or Description of the shared folder.
    /// </summary>
    [Flags]
    public enum FolderSearchTargets : uint
    {
        /// <summary>
        /// The name of folder must contain a search word
        /// </summary>
        Name = 0x1,

        /// <summary>
        /// The description of folder must contain a search word
        /// </summary>
        Description = 0x2,

        /// <summary>
        /// This flag contains the Name and, Description
        /// </summary>
        All = 0xFFFFFFFF,
    }
    #endregion

    /// <summary>
    /// The kind of item that a file is linked to.
    /// </summary>
    public enum FileLinkTargetType
    {
        /// <summary>
        /// Values run 0 to 3 in declaration order. Keep new kinds at the end so existing values
        /// stay the same.
        /// </summary>
        Calendar,
        Schedule,
        Task,
        Folder,
    }

    /// <summary>
    /// The unit for a reminder offset before the scheduled time. Resources hold a separate "can not
    /// exceed" message for each unit.
    /// </summary>
    public enum RemindTimingTimeType
    {
        /// <summary>
        /// Values run 0 to 3 in declaration order. Adding a unit anywhere but the end renumbers the
        /// others.
        /// </summary>
        Minute,
        Hour,
        Day,
        Week,
    }

    /// <summary>
    /// Chooses which sound a reminder plays.
    /// </summary>
    public enum RemindSoundType
    {
        Default,
        /// <summary>
        /// Resources hold a sound file path label alongside this choice.
        /// </summary>
        Custom,
    }

    /// <summary>
    /// Flag values for filtering by topic kind. A set of several kinds is formed by OR-ing members,
    /// so each kind needs its own bit.
    /// </summary>
    [Flags]
    public enum TopicTypes : uint
    {
        /// <summary>
        /// For Birthday through Resource, the bit equals 1 &lt;&lt; (int)TopicType. For example,
        /// Resource is 4 in TopicType and 0x10 here.
        /// </summary>
        Birthday = 0x00000001,
        LongService = 0x00000002,
        Leave = 0x00000004,
        BusinessTrip = 0x00000008,
        Resource = 0x00000010,

        /// <summary>
        /// Custom does not follow the shift rule. It is 5 in TopicType, which would give 0x20, but
        /// here it is 0x10000000. Map it explicitly when converting between the two enums.
        /// </summary>
        Custom = 0x10000000,
        /// <summary>
        /// Every bit is set, including undefined ones. A test such as (value &amp; Custom) != 0 is
        /// therefore true for All. Compare to All directly to tell "everything" apart from a chosen
        /// set.
        /// </summary>
        All = 0xFFFFFFFF,
        /// <summary>
        /// 1 &lt;&lt; (int)TopicType.ElledorSchedule.
        /// </summary>
        ElledorSchedule = 0x00000040,
    }

    /// <summary>
    /// Event-related Topics
    /// </summary>
    public enum TopicType
    {
        // Common topics
        Birthday,

        /// <summary>
        /// Values follow declaration order, starting at 0. Inserting a member shifts every later
        /// value and breaks any stored or transmitted integers.
        /// </summary>
        LongService,
        Leave,
        BusinessTrip,
        Resource,

        Custom,
        /// <summary>
        /// Added after Custom so the values above keep their numbers: 6, matching
        /// TopicTypes.ElledorSchedule.
        /// </summary>
        ElledorSchedule,
    }


    /// <summary>
    /// Window states including FullScreen, which is a separate value from Maximized.
    /// </summary>
    public enum WindowStateEx
    {
        Minimized,

        Normal,

        Maximized,

        FullScreen
    }

    /// <summary>
    /// A common shape for items placed on a calendar. The offset-typed dates are settable, and the
    /// Local* forms are read-only views of them.
    /// </summary>
    public interface ISchedulable
    {
        DateTimeOffset StartDate { get; set; }
        DateTime LocalStartDate { get; }
        DateTimeOffset EndDate { get; set; }
        DateTime LocalEndDate { get; }
        /// <summary>
        /// Resources carry the matching rule messages. An anniversary topic must be all day, and a
        /// holiday topic must be both all day and an anniversary.
        /// </summary>
        bool IsAllDay { get; set; }
        bool IsAnniversary { get; set; }
        bool IsHoliday { get; set; }
        bool IsImportant { get; set; }
        CoolendarCommonApi.DataContracts.Repeat Repeat { get; set; }
        /// <summary>
        /// Nullable, unlike the start and end views. Callers must handle the null case.
        /// </summary>
        DateTime? LocalRepeatEndDate { get; }
        /// <summary>
        /// Returns the occurrences produced by Repeat within the given startDate to endDate window.
        /// </summary>
        System.Collections.Generic.IList<CoolendarCommonApi.DataContracts.Period> ExpandRepeat(DateTime startDate, DateTime endDate);
        /// <summary>
        /// Each exception period is paired with an int key, so the result may hold the same period
        /// under several keys.
        /// </summary>
        System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<int, CoolendarCommonApi.DataContracts.Period>> ExpandRepeatExceptions();
    }

    /// <summary>
    /// Types of component in WCF service
    /// </summary>
    public enum KnownWcfServiceHost
    {
        /// <summary>
        /// The core service component
        /// </summary>
        Core,
        
        /// <summary>
        /// The file component
        /// </summary>
        FileStorage
    }
}
