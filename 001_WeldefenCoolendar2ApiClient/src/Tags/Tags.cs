/*
 * Defines the payload objects placed in StateChangedEventArgs.Tag, each matching a TagType. Added,
 * changed and deleted tags for calendars, schedules, tasks and user settings carry the item, or
 * for deletions only its int key, plus an IsSync flag. Payload-free notices are shared single
 * instances. The reminding tags group due schedules, topics and tasks with their period and
 * timing.
 */
using System;
using System.Collections.Generic;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Client.Caches;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Tags
{
    public class CalendarAddedTag : AddedTag<Calendar>
    {
        /// <summary>
        /// Calendar tags require the IsSync flag to be given by the caller.
        /// </summary>
        internal CalendarAddedTag(Calendar target, bool isSync) : base(target) { this.IsSync = isSync; }
        public bool IsSync { get; private set; }
    }

    public class CalendarChangedTag : ChangedTag<Calendar>
    {
        internal CalendarChangedTag(Calendar target, bool isSync) : base(target) { this.IsSync = isSync; }
        public bool IsSync { get; private set; }
    }

    /// <summary>
    /// A deletion carries only the int key of the removed calendar, not the calendar itself.
    /// </summary>
    public class CalendarDeletedTag : DeletedTag<int>
    {
        internal CalendarDeletedTag(int key, bool isSync) : base(key) { this.IsSync = isSync; }
        public bool IsSync { get; private set; }
    }

    public class CalendarUserSettingChangedTag : ChangedTag<CalendarUserSetting>
    {
        internal CalendarUserSettingChangedTag(CalendarUserSetting target, bool isSync) : base(target) { this.IsSync = isSync; }
        public bool IsSync { get; private set; }
    }

    public class ConnectionRecoveringTag : Tag
    {
        /// <summary>
        /// Built with how many recovery attempts have failed and a countdown value; both are stored
        /// unchecked.
        /// </summary>
        internal ConnectionRecoveringTag(int failureCount, int countDown)
        {
            this.FailureCount = failureCount;
            this.CountDown = countDown;
        }
        public int FailureCount { get; private set; }
        public int CountDown { get; private set; }
    }

    /// <summary>
    /// The connection is made again; the tag carries nothing.
    /// </summary>
    public sealed class ConnectionRecoveryEndedTag : Tag
    {
        /// <summary>
        /// Only this shared instance exists, because the constructor is private; listeners can
        /// compare by reference.
        /// </summary>
        internal static readonly ConnectionRecoveryEndedTag Instance = new ConnectionRecoveryEndedTag();
        private ConnectionRecoveryEndedTag() { }
    }

    /// <summary>
    /// ClientEngine.PreferredCulture changed; the tag carries nothing.
    /// </summary>
    public sealed class PreferredCultureChangedTag : Tag
    {
        /// <summary>
        /// Shared single instance, the same as ConnectionRecoveryEndedTag.
        /// </summary>
        internal static readonly PreferredCultureChangedTag Instance = new PreferredCultureChangedTag();
        private PreferredCultureChangedTag() { }
    }

    public class SignedOutTag : Tag
    {
        internal SignedOutTag(Identity identity)
        {
            // A null identity throws, so listeners can rely on Identity being set.
            if (identity == null) { throw new ArgumentNullException("identity"); }

            this.Identity = identity;
        }

        public Identity Identity { get; private set; }
    }

    public class SignedInTag : Tag
    {
        internal SignedInTag(Identity identity)
        {
            // The Identity setter in Session builds this tag when a previously null identity is
            // set.
            if (identity == null) { throw new ArgumentNullException("identity"); }

            this.Identity = identity;
        }

        public Identity Identity { get; private set; }
    }


    public class RemindingTagTopic
    {
        /// <summary>
        /// Values are stored as given, with no null checks.
        /// </summary>
        internal RemindingTagTopic(Period period, RemindTiming remindTiming, Topic topic)
        {
            this.Period = period;
            this.RemindTiming = remindTiming;
            this.Topic = topic;
        }
        public Period Period { get; private set; }
        public RemindTiming RemindTiming { get; private set; }
        public Topic Topic { get; private set; }
    }

    public class RemindingTagSchedule
    {
        /// <summary>
        /// Pairs a schedule with this user's setting for it and the timing that made it due.
        /// </summary>
        internal RemindingTagSchedule(Period period, RemindTiming remindTiming, Schedule schedule, ScheduleUserSetting scheduleUserSetting)
        {
            this.Period = period;
            this.RemindTiming = remindTiming;
            this.Schedule = schedule;
            this.ScheduleUserSetting = scheduleUserSetting;
        }
        public Period Period { get; private set; }
        public RemindTiming RemindTiming { get; private set; }
        public Schedule Schedule { get; private set; }
        public ScheduleUserSetting ScheduleUserSetting { get; private set; }
    }

    public class RemindingTag : Tag
    {
        /// <summary>
        /// The lists are stored by reference as given, not copied.
        /// </summary>
        internal RemindingTag(RemindConfig config, IList<RemindingTagSchedule> schedules, IList<RemindingTagTopic> topics, IList<RemindingTagTask> tasks)
        {
            this.Config = config;
            this.Schedules = schedules;
            this.Topics = topics;
            this.Tasks = tasks;
        }

        public RemindConfig Config { get; private set; }
        public IList<RemindingTagSchedule> Schedules { get; private set; }
        public IList<RemindingTagTopic> Topics { get; private set; }
        public IList<RemindingTagTask> Tasks { get; private set; }
    }

    public class ScheduleChangedTag : ChangedTag<Schedule>
    {
        /// <summary>
        /// Schedule and task tags default IsSync to false, unlike the calendar tags.
        /// </summary>
        internal ScheduleChangedTag(Schedule target, bool isSync = false) : base(target) { this.IsSync = isSync; }
        public bool IsSync { get; private set; }
    }

    public class ScheduleUserSettingChangedTag : ChangedTag<ScheduleUserSetting>
    {
        internal ScheduleUserSettingChangedTag(ScheduleUserSetting target, bool isSync = false) : base(target) { this.IsSync = isSync; }
        public bool IsSync { get; private set; }
    }

    public class TaskChangedTag : ChangedTag<Task>
    {
        internal TaskChangedTag(Task target, bool isSync = false) : base(target) { this.IsSync = isSync; }
        public bool IsSync { get; private set; }
    }

    public class TaskDeletedTag : DeletedTag<int>
    {
        internal TaskDeletedTag(int key, bool isSync = false) : base(key) { this.IsSync = isSync; }
        public bool IsSync { get; private set; }
    }

    public class TaskAddedTag : AddedTag<Task>
    {
        internal TaskAddedTag(Task target, bool isSync = false) : base(target) { this.IsSync = isSync; }
        public bool IsSync { get; private set; }
    }

    public class ScheduleDeletedTag : DeletedTag<int>
    {
        internal ScheduleDeletedTag(int key, bool isSync = false) : base(key) { this.IsSync = isSync; }
        public bool IsSync { get; private set; }
    }

    public class ScheduleAddedTag : AddedTag<Schedule>
    {
        internal ScheduleAddedTag(Schedule target, bool isSync = false) : base(target) { this.IsSync = isSync; }
        public bool IsSync { get; private set; }
    }



}
