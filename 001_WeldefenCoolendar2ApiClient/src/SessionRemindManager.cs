/*
 * Runs a background loop that every 30 seconds fetches the remind configuration, schedules,
 * schedule user settings, topics and tasks through a chain of enqueued works, each one enqueued
 * from the previous one's callback. The final callback passes all five results to Remind. For each
 * important, non-ignored item, Remind finds its next occurrence within 36 days and the smallest
 * active remind timing whose lead time already covers the start, then raises one Reminding state
 * event listing the new items. Each (period, timing, key) triple that has been reminded is stored,
 * so it is not raised again. Triples whose period has ended are swept out on every cycle. A shared
 * isInProgress flag, captured by the callbacks, stops a new chain from starting while one is still
 * running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weldefen.Coolendar2Api.Client.Tags;
using Weldefen.Coolendar2Api.Client.Works;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client
{
    internal class SessionRemindManager : BackgroundThreader
    {
        /// <summary>
        /// Time between cycles; a cycle whose previous chain is still running only sweeps.
        /// </summary>
        const int RemindCheckIntervalMilliseconds = 30 * 1000;

        Session session;

        /// <summary>
        /// Identifies one reminder by value, so the collection's Contains matches a freshly built
        /// item against stored ones.
        /// </summary>
        class RemindedItem<T>
        {
            public RemindedItem(
                Period period,
                int timingInMinute,
                T key)
            {
                Period = period;
                TimingInMinute = timingInMinute;
                Key = key;
            }

            public Period Period { get; private set; }
            public int TimingInMinute { get; private set; }
            public T Key { get; private set; }

            public override int GetHashCode()
            {
                // XOR keeps equal items on equal hashes; LinkedList.Contains itself compares
                // through Equals, not through the hash.
                return Period.GetHashCode()
                    ^ TimingInMinute
                    ^ Key.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                // The as-cast gives null both for a null argument and for any other type, and both
                // cases return false.
                var rhs = obj as RemindedItem<T>;
                if (rhs == null)
                {
                    return false;
                }
                return Period.Equals(rhs.Period)
                    && TimingInMinute == rhs.TimingInMinute
                    && Key.Equals(rhs.Key);
            }
        }

        /// <summary>
        /// Non-generic base that lets collections with different key types share one array for
        /// sweeping.
        /// </summary>
        abstract class RemindedItemCollection
        {
            public abstract void Sweep();
        }

        class RemindedItemCollection<T> : RemindedItemCollection
        {
            /// <summary>
            /// Contains and Add run inside the work callbacks while Sweep runs on this manager's
            /// loop; the lock serialises them.
            /// </summary>
            object syncRoot = new object();
            LinkedList<RemindedItem<T>> items = new LinkedList<RemindedItem<T>>();

            public bool Contains(
                Period period,
                int timingInMinute,
                T key)
            {
                lock (syncRoot)
                {
                    // Linear scan that compares with RemindedItem.Equals against a temporary item
                    // built from the arguments.
                    return items.Contains(
                        new RemindedItem<T>(
                            period,
                            timingInMinute,
                            key));
                }
            }

            public void Add(
                Period period,
                int timingInMinute,
                T key)
            {
                lock (syncRoot)
                {
                    // Add does not check for duplicates; Remind always calls Contains before it
                    // calls Add.
                    items.AddLast(
                        new RemindedItem<T>(
                            period,
                            timingInMinute,
                            key));
                }
            }

            public override void Sweep()
            {
                lock (syncRoot)
                {
                    // Returning early when the list is empty avoids reading the clock when there
                    // is nothing to sweep.
                    if (items.Count == 0)
                    {
                        return;
                    }

                    var now = DateTime.Now;
                    var node = items.First;
                    while (node != null)
                    {
                        LinkedListNode<RemindedItem<T>> nodeToRemove = null;
                        // Ended periods can never be reminded again, because FindTiming returns
                        // null for them, so their entries are dead weight.
                        if (node.Value.Period.EndDate <= now)
                        {
                            nodeToRemove = node;
                        }
                        // The next node is taken before removal, because a removed node is
                        // detached and its Next can no longer continue the walk.
                        node = node.Next;
                        if (nodeToRemove != null)
                        {
                            items.Remove(nodeToRemove);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The fixed array is used only to sweep all three collections in one loop.
        /// </summary>
        RemindedItemCollection[] remindedItemCollections;
        /// <summary>
        /// Schedules and tasks are keyed by their integer Key; topics are keyed by the Topic object
        /// and compared with Topic's own Equals.
        /// </summary>
        RemindedItemCollection<int> remindedSchedules =
            new RemindedItemCollection<int>();
        RemindedItemCollection<Topic> remindedTopics =
            new RemindedItemCollection<Topic>();
        RemindedItemCollection<int> remindedTasks =
            new RemindedItemCollection<int>();

        public SessionRemindManager(Session session)
        {
            this.session = session;

            remindedItemCollections = new RemindedItemCollection[]
            {
                remindedSchedules,
                remindedTopics,
                remindedTasks,
            };
        }

        public void StartAsync()
        {
            StartThread(null);
        }

        Period GetPeriod(
            ISchedulable schedulable,
            DateTime startDateForRemind,
            DateTime endDateForRemind)
        {
            // ExpandRepeat is asked for the occurrences inside the window from now to 36 days
            // ahead; the first result is taken.
            var result = schedulable.ExpandRepeat(
                startDateForRemind,
                endDateForRemind);
            if (result.Any())
            {
                return result[0];
            }
            else
            {
                // Null tells the caller that no occurrence falls inside the window, and the item
                // is skipped.
                return null;
            }
        }

        RemindTiming FindTiming(
            IEnumerable<RemindTiming> remindTimings,
            DateTime now,
            Period period)
        {
            // An occurrence that has already ended gets no reminder, even if timings are active.
            if (period.EndDate <= now)
            {
                return null;
            }
            // The span is negative once the period has started but not ended; every active timing
            // then qualifies.
            var span = period.StartDate.Value - now;

            RemindTiming result = null;
            foreach (var remindTiming in remindTimings)
            {
                if (remindTiming.IsInUse)
                {
                    var timeInMinute = remindTiming.GetTimeInMinute();
                    // A timing qualifies only once the time left has dropped to its lead time or
                    // below. Example: with a start 25 minutes away and active timings of 10, 30
                    // and 60 minutes, 10 is skipped and 30 and 60 qualify.
                    if (span.TotalMinutes > timeInMinute)
                    {
                        continue;
                    }
                    // The smallest qualifying lead time wins (30 in the example above). As the
                    // start approaches, the choice moves from 60 to 30 to 10, and each change
                    // forms a new triple that is reminded again.
                    if (result == null
                        || timeInMinute < result.GetTimeInMinute())
                    {
                        result = remindTiming;
                    }
                }
            }
            return result;
        }

        void Remind(
            RemindConfig remindConfig,
            IList<Schedule> schedules,
            IList<ScheduleUserSetting> scheduleUserSettings,
            IList<Topic> topics,
            IList<Task> tasks)
        {
            var now = DateTime.Now;
            // The look-ahead window for repeat expansion is 36 days from now.
            var endDateForRemind = now.AddDays(36);

            var remindingTagSchedules = new List<RemindingTagSchedule>();
            var remindingTagTopics = new List<RemindingTagTopic>();
            var remindingTagTasks = new List<RemindingTagTask>();

            if (!remindConfig.IsScheduleIgnored)
            {
                foreach (var schedule in schedules)
                {
                    // A schedule with no user setting is skipped; if several settings match, the
                    // first one is used.
                    var scheduleUserSetting = scheduleUserSettings
                        .FirstOrDefault(p => p.ScheduleKey == schedule.Key);
                    if (scheduleUserSetting == null)
                    {
                        continue;
                    }
                    if (!scheduleUserSetting.GetIsImportant(schedule))
                    {
                        continue;
                    }
                    // A schedule is ignored only when all of its calendars are ignored. A schedule
                    // without calendars is governed by the calendarless flag instead.
                    if (schedule.CalendarKeys.Any())
                    {
                        if (schedule.CalendarKeys.All(
                            p => remindConfig.IgnoredCalendarKeys.Contains(p)))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (remindConfig.IsCalendarlessScheduleIgnored)
                        {
                            continue;
                        }
                    }
                    var period = GetPeriod(schedule, now, endDateForRemind);
                    if (period == null)
                    {
                        continue;
                    }
                    var timing = FindTiming(remindConfig.RemindTimings, now, period);
                    if (timing == null)
                    {
                        continue;
                    }
                    var timingInMinute = timing.GetTimeInMinute();
                    // Contains followed by Add records the triple as soon as it is queued, so
                    // later cycles skip it.
                    if (remindedSchedules.Contains(period, timingInMinute, schedule.Key))
                    {
                        continue;
                    }
                    remindingTagSchedules.Add(
                        new RemindingTagSchedule(
                            period,
                            timing,
                            schedule,
                            scheduleUserSetting));
                    remindedSchedules.Add(period, timingInMinute, schedule.Key);
                }
            }

            if (!remindConfig.IsTopicIgnored)
            {
                foreach (var topic in topics)
                {
                    if (!topic.IsImportant)
                    {
                        continue;
                    }
                    // Inside this switch, continue moves to the next topic, while break only
                    // leaves the switch and goes on to the period check.
                    switch (topic.Type)
                    {
                        case TopicType.Birthday:
                            if (remindConfig.IsBirthdayTopicIgnored)
                            {
                                continue;
                            }
                            break;
                        case TopicType.BusinessTrip:
                            if (remindConfig.IsBusinessTripTopicIgnored)
                            {
                                continue;
                            }
                            break;
                        case TopicType.Leave:
                            if (remindConfig.IsLeaveTopicIgnored)
                            {
                                continue;
                            }
                            break;
                        case TopicType.LongService:
                            if (remindConfig.IsLongServiceTopicIgnored)
                            {
                                continue;
                            }
                            break;
                        case TopicType.Resource:
                            if (remindConfig.IsResourceTopicIgnored)
                            {
                                continue;
                            }
                            break;
                        case TopicType.Custom:
                            if (remindConfig.IsCustomTopicIgnored)
                            {
                                continue;
                            }
                            break;
                        default:
                            // An unknown type aborts the whole Remind call, including the
                            // schedules already collected; the finally block in the last callback
                            // still clears isInProgress.
                            throw new InvalidOperationException(
                                string.Format("The TopicType '{0}' is not known.", topic.Type));
                    }
                    var period = GetPeriod(topic, now, endDateForRemind);
                    if (period == null)
                    {
                        continue;
                    }
                    var timing = FindTiming(remindConfig.RemindTimings, now, period);
                    if (timing == null)
                    {
                        continue;
                    }
                    var timingInMinute = timing.GetTimeInMinute();
                    // Topics are deduplicated on the Topic object itself, so its Equals decides
                    // whether a topic has already been reminded.
                    if (remindedTopics.Contains(period, timingInMinute, topic))
                    {
                        continue;
                    }
                    remindingTagTopics.Add(
                        new RemindingTagTopic(
                            period, timing, topic));
                    remindedTopics.Add(period, timingInMinute, topic);
                }
            }

            if (!remindConfig.IsTaskIgnored)
            {
                foreach (var task in tasks)
                {
                    if (!task.IsImportant)
                    {
                        continue;
                    }
                    if (!task.DueDate.HasValue)
                    {
                        continue;
                    }
                    if (task.IsCompleted)
                    {
                        if (remindConfig.IsCompleteTaskIgnored)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (remindConfig.IsIncompleteTaskIgnored)
                        {
                            continue;
                        }
                    }
                    // Tasks are not expanded. Their period is built from the due date so that
                    // FindTiming and deduplication can treat them like the other items.
                    var period = new Period(true);
                    period.StartDate =
                        RawTask.GetLocalUserFriendlyDueDate(task.LocalDueDate);
                    // The period ends one day after its start. The task therefore stays remindable
                    // until 24 hours after the derived start and is swept after that.
                    period.EndDate = period.StartDate.Value.AddDays(1.0);
                    var timing = FindTiming(remindConfig.RemindTimings, now, period);
                    if (timing == null)
                    {
                        continue;
                    }
                    var timingInMinute = timing.GetTimeInMinute();
                    if (remindedTasks.Contains(period, timingInMinute, task.Key))
                    {
                        continue;
                    }
                    remindingTagTasks.Add(
                        new RemindingTagTask(
                            period, timing, task));
                    remindedTasks.Add(period, timingInMinute, task.Key);
                }
            }

            // One event carries all three lists, and nothing is raised in a cycle that found no
            // new reminders.
            if (remindingTagSchedules.Any()
                || remindingTagTopics.Any()
                || remindingTagTasks.Any())
            {
                session.Raise(
                    new StateChangedEventArgs(
                        StateType.Remind,
                        TagType.Reminding,
                        new RemindingTag(
                            remindConfig,
                            remindingTagSchedules,
                            remindingTagTopics,
                            remindingTagTasks)));
            }
        }

        protected override void ThreadProcCore(object parameter)
        {
            // This flag is captured by every callback. Each failure path resets it so that the
            // next cycle retries. Paths that return because the session ended leave it set, but
            // the loop also exits then.
            var isInProgress = false;
            do
            {
                if (session.EndedWaitHandle.WaitOne(0))
                {
                    return;
                }
                if (!isInProgress)
                {
                    isInProgress = true;
                    // Each fetch is enqueued from the previous fetch's callback, so the fetches
                    // run one after another. The results e to e5 are kept as closures for the
                    // final Remind call.
                    session.Enqueue(
                        new GetRemindConfigWork(
                            e =>
                            {
                                if (session.EndedWaitHandle.WaitOne(0))
                                {
                                    return;
                                }
                                // The cycle stops early if the configuration fetch failed,
                                // reminders are turned off, or no remind timing is in use.
                                if (!e.IsSuccess
                                    || !e.Result.IsInUse
                                    || !e.Result.RemindTimings.Any(p => p.IsInUse))
                                {
                                    isInProgress = false;
                                    return;
                                }
                                session.Enqueue(
                                    new GetSyncRealScheduleWork(
                                        e2 =>
                                        {
                                            if (session.EndedWaitHandle.WaitOne(0))
                                            {
                                                return;
                                            }
                                            if (!e2.IsSuccess)
                                            {
                                                isInProgress = false;
                                                return;
                                            }
                                            session.Enqueue(
                                                new GetSyncRealScheduleUserSettingWork(
                                                    e3 =>
                                                    {
                                                        if (session.EndedWaitHandle.WaitOne(0))
                                                        {
                                                            return;
                                                        }
                                                        if (!e3.IsSuccess)
                                                        {
                                                            isInProgress = false;
                                                            return;
                                                        }
                                                        session.Enqueue(
                                                            new GetSyncRealTopicWork(
                                                                e4 =>
                                                                {
                                                                    if (session.EndedWaitHandle.WaitOne(0))
                                                                    {
                                                                        return;
                                                                    }
                                                                    if (!e4.IsSuccess)
                                                                    {
                                                                        isInProgress = false;
                                                                        return;
                                                                    }
                                                                    session.Enqueue(
                                                                        new GetSyncTaskWork(
                                                                            e5 =>
                                                                            {
                                                                                // The try/finally clears the flag even when the
                                                                                // session ended, the fetch failed, or Remind threw
                                                                                // an exception.
                                                                                try
                                                                                {
                                                                                    if (session.EndedWaitHandle.WaitOne(0))
                                                                                    {
                                                                                        return;
                                                                                    }
                                                                                    if (!e5.IsSuccess)
                                                                                    {
                                                                                        return;
                                                                                    }
                                                                                    Remind(
                                                                                        e.Result,
                                                                                        e2.Result,
                                                                                        e3.Result,
                                                                                        e4.Result,
                                                                                        e5.Result);
                                                                                }
                                                                                finally
                                                                                {
                                                                                    isInProgress = false;
                                                                                }
                                                                            },
                                                                            isBackground: true,
                                                                            forceRefresh: false));
                                                                },
                                                                isBackground: true,
                                                                forceRefresh: false));
                                                    },
                                                    isBackground: true,
                                                    forceRefresh: false));
                                        },
                                        isBackground: true,
                                        forceRefresh: false));
                            },
                            isBackground: true,
                            forceRefresh: false));
                }

                // Sweeping happens on every cycle, even when a chain is still running, and the end
                // signal is checked between collections.
                foreach (var remindedItemCollection in remindedItemCollections)
                {
                    remindedItemCollection.Sweep();
                    if (session.EndedWaitHandle.WaitOne(0))
                    {
                        return;
                    }
                }
            } while (!session.EndedWaitHandle.WaitOne(RemindCheckIntervalMilliseconds));
        }
    }
}
