/*
 * Checks the client engine's data calls against a live server: adding, listing, counting, editing
 * and deleting each kind of item, and the tags raised for each change. Every test signs in through
 * TestClient and turns each callback method into a result with Wait.For. Wait.Success unwraps that
 * result, and WaitTag waits for the matching state tag. AddCalendar is shared with
 * BackgroundTests. AddFile and Download hold the upload and download steps that the file tests
 * reuse. The content bytes are ten ASCII digits, so the offsets of ranged downloads can be checked
 * as plain text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Weldefen.Coolendar2Api.Client;
using Weldefen.Coolendar2Api.Client.Tags;
using Weldefen.Coolendar2Api.DataContracts;
using Xunit;
using F = Server.Tests.ServerFixture;
using FileInfo = Weldefen.Coolendar2Api.DataContracts.FileInfo;
using Task = Weldefen.Coolendar2Api.DataContracts.Task;

namespace Client.Tests
{
    /// <summary>Calendars, schedules, tasks, folders, files and file links through ClientEngine, with their state events.</summary>
    [Collection("Server")]
    public class DataTests
    {
        /// <summary>
        /// Each byte is the ASCII digit of its own position, so a slice reads as its offset. For
        /// example, offset 3 with length 4 gives "3456".
        /// </summary>
        private static readonly byte[] Content = Encoding.ASCII.GetBytes("0123456789");

        /// <summary>
        /// Adds one calendar owned by the given user key and returns its key. Wait.Success fails
        /// the test on a failed call, and Single fails it unless exactly one key came back.
        /// </summary>
        internal static int AddCalendar(ClientEngine engine, int owner, string name)
        {
            return Wait.Success(Wait.For<IList<int>>(cb => engine.AddCalendarAsync(new[] { new Calendar(true) { OwnerKey = owner, Name = name } }, cb))).Single();
        }

        [Fact]
        public void Calendar_IsAddedEditedAndDeleted_WithItsEvents()
        {
            using (var client = TestClient.SignedIn("alice"))
            {
                var engine = client.Engine;
                var key = AddCalendar(engine, F.Alice, "Team");
                // IsSync is false because this session made the change itself.
                Assert.False(client.WaitTag<CalendarAddedTag>(TagType.CalendarAdded, p => p.Target.Key == key).IsSync);
                // Copy-constructs the fetched calendar and changes only its name, so the edit
                // sends every other field back as the server returned it.
                var calendar = new Calendar(Wait.Success(Wait.For<IList<Calendar>>(cb => engine.GetCalendarByKeyAsync(new[] { key }, cb))).Single()) { Name = "Team B" };
                Assert.Contains(key, Wait.Success(Wait.For<IList<Calendar>>(cb => engine.GetCalendarAsync(new CalendarFilter(true), null, null, cb))).Select(p => p.Key));
                Assert.Contains(key, Wait.Success(Wait.For<IList<Calendar>>(cb => engine.GetCalendarExAsync(new CalendarFilter(true), new CalendarSecurityFilter(true), null, null, cb))).Select(p => p.Key));
                // Both counts use the same CalendarFilter, and the Ex form only adds a
                // CalendarSecurityFilter, so the two results are expected to agree.
                Assert.Equal(Wait.Success(Wait.For<int>(cb => engine.GetCalendarCountAsync(new CalendarFilter(true), cb))), Wait.Success(Wait.For<int>(cb => engine.GetCalendarCountExAsync(new CalendarFilter(true), new CalendarSecurityFilter(true), cb))));

                // EditCalendarAsync returns the keys it changed; editing one calendar must return
                // exactly this key.
                Assert.Equal(new[] { key }, Wait.Success(Wait.For<IList<int>>(cb => engine.EditCalendarAsync(new[] { calendar }, cb))));
                client.WaitTag<CalendarChangedTag>(TagType.CalendarChanged, p => p.Target.Name == "Team B");
                Assert.Equal("Team B", Wait.Success(Wait.For<IList<Calendar>>(cb => engine.GetCalendarByKeyAsync(new[] { key }, cb))).Single().Name);

                Wait.Success(Wait.For(cb => engine.SetCalendarUserSettingAsync(new[] { new CalendarUserSetting(true) { CalendarKey = key, IsImportant = true } }, cb)));
                client.WaitTag<CalendarUserSettingChangedTag>(TagType.CalendarUserSettingChanged, p => p.Target.CalendarKey == key);
                Assert.True(Wait.Success(Wait.For<IList<CalendarUserSetting>>(cb => engine.GetCalendarUserSettingAsync(new[] { key }, cb))).Single().IsImportant);
                // The user setting must also come back through the sync call, not only through the
                // direct lookup.
                Assert.Contains(key, Wait.Success(Wait.For<IList<CalendarUserSetting>>(cb => engine.GetSyncCalendarUserSettingAsync(cb, true))).Select(p => p.CalendarKey));

                // Delete returns how many items it removed, which is 1 for the single key.
                Assert.Equal(1, Wait.Success(Wait.For<int>(cb => engine.DeleteCalendarAsync(new[] { key }, cb))));
                client.WaitTag<CalendarDeletedTag>(TagType.CalendarDeleted, p => p.Key == key);
                // After the delete, a lookup by the old key yields an empty list rather than a
                // failed call.
                Assert.Empty(Wait.Success(Wait.For<IList<Calendar>>(cb => engine.GetCalendarByKeyAsync(new[] { key }, cb, true))));
            }
        }

        [Fact]
        public void Schedule_WithARepeat_IsExpandedIntoRealSchedules_AndEditedAndDeleted()
        {
            using (var client = TestClient.SignedIn("alice"))
            {
                var engine = client.Engine;
                var calendarKey = AddCalendar(engine, F.Alice, "Meetings");
                // A fixed future date keeps the expanded occurrences independent of the day the
                // test runs.
                var start = new DateTime(2030, 1, 7, 9, 0, 0);
                var schedule = new Schedule(true)
                {
                    OwnerKey = F.Alice, Name = "Weekly",
                    StartDate = new DateTimeOffset(start), EndDate = new DateTimeOffset(start.AddHours(1)),
                    CalendarKeys = new[] { calendarKey },
                    Repeat = new Weldefen.CoolendarCommonApi.DataContracts.Repeat(true) { IntervalType = Weldefen.CoolendarCommonApi.DataContracts.RepeatIntervalType.Week, IntervalDayOfWeeks = "0100000", Interval = 1, EndDate = new DateTimeOffset(new DateTime(2030, 2, 4)) },
                };
                // The repeat is stored with one schedule, so adding it returns a single key.
                var key = Wait.Success(Wait.For<IList<int>>(cb => engine.AddScheduleAsync(new[] { schedule }, cb))).Single();
                client.WaitTag<ScheduleAddedTag>(TagType.ScheduleAdded, p => p.Target.Key == key);

                // The window opens on the 10th, after the first occurrence on the 7th, so only
                // later occurrences fall inside it.
                var filter = new RealScheduleFilter
                {
                    CalendarFilter = new ScheduleCalendarFilter { IncludedKeys = new[] { calendarKey } },
                    StartDate = new DateTimeOffset(new DateTime(2030, 1, 10)), EndDate = new DateTimeOffset(new DateTime(2030, 3, 1)),
                };
                // The stored schedule comes back once as a RealSchedule, with its occurrences
                // inside the window listed in ExpandedPeriods.
                var real = (RealSchedule)Wait.Success(Wait.For<IList<Schedule>>(cb => engine.GetRealScheduleAsync(filter, cb))).Single();
                // Weekly from the 7th gives the 14th, 21st and 28th inside the window. The day is
                // read in local time because the start was built from a local DateTime.
                Assert.Equal(new[] { 14, 21, 28 }, real.ExpandedPeriods.Select(p => p.StartDate.Value.LocalDateTime.Day));
                Assert.Equal(key, Wait.Success(Wait.For<IList<Schedule>>(cb => engine.GetRealScheduleExAsync(filter, new ScheduleSecurityFilter(true), cb))).Single().Key);
                // The plain and Ex listings and counts all filter on this calendar alone, so each
                // must find exactly this one schedule.
                Assert.Equal(key, Wait.Success(Wait.For<IList<Schedule>>(cb => engine.GetScheduleExAsync(new ScheduleFilter(true) { CalendarFilter = new ScheduleCalendarFilter { IncludedKeys = new[] { calendarKey } } }, new ScheduleSecurityFilter(true), null, null, cb))).Single().Key);
                Assert.Equal(1, Wait.Success(Wait.For<int>(cb => engine.GetScheduleCountExAsync(new ScheduleFilter(true) { CalendarFilter = new ScheduleCalendarFilter { IncludedKeys = new[] { calendarKey } } }, new ScheduleSecurityFilter(true), cb))));
                Assert.Equal(1, Wait.Success(Wait.For<int>(cb => engine.GetScheduleCountAsync(new ScheduleFilter(true) { CalendarFilter = new ScheduleCalendarFilter { IncludedKeys = new[] { calendarKey } } }, cb))));
                Assert.Equal(key, Wait.Success(Wait.For<IList<Schedule>>(cb => engine.GetScheduleAsync(new ScheduleFilter(true) { CalendarFilter = new ScheduleCalendarFilter { IncludedKeys = new[] { calendarKey } } }, null, null, cb))).Single().Key);

                // Copied from the server's copy with only the name changed, so the edit keeps the
                // repeat and calendar keys as they are.
                var edited = new Schedule(Wait.Success(Wait.For<IList<Schedule>>(cb => engine.GetScheduleByKeyAsync(new[] { key }, cb))).Single()) { Name = "Weekly review" };
                Wait.Success(Wait.For<IList<int>>(cb => engine.EditScheduleAsync(new[] { edited }, cb)));
                client.WaitTag<ScheduleChangedTag>(TagType.ScheduleChanged, p => p.Target.Name == "Weekly review");
                // The user setting is a separate call from the edit and raises its own tag,
                // awaited next.
                Wait.Success(Wait.For(cb => engine.SetScheduleUserSettingAsync(new[] { new ScheduleUserSetting { ScheduleKey = key, IsImportant = true } }, cb)));
                client.WaitTag<ScheduleUserSettingChangedTag>(TagType.ScheduleUserSettingChanged, p => p.Target.ScheduleKey == key);
                Assert.True(Wait.Success(Wait.For<IList<ScheduleUserSetting>>(cb => engine.GetScheduleUserSettingAsync(new[] { key }, cb))).Single().IsImportant);

                Assert.Equal(1, Wait.Success(Wait.For<int>(cb => engine.DeleteScheduleAsync(new[] { key }, cb))));
                client.WaitTag<ScheduleDeletedTag>(TagType.ScheduleDeleted, p => p.Key == key);
            }
        }

        [Fact]
        public void Task_IsAddedEditedAndDeleted_WithItsEvents()
        {
            using (var client = TestClient.SignedIn("bob"))
            {
                var engine = client.Engine;
                // A task with fixed content and a due date; the returned key is used for every
                // later lookup and for matching its tags.
                var key = Wait.Success(Wait.For<IList<int>>(cb => engine.AddTaskAsync(new[] { new Task(true) { OwnerKey = F.Bob, Content = "Report", DueDate = new DateTimeOffset(new DateTime(2030, 5, 1)) } }, cb))).Single();
                client.WaitTag<TaskAddedTag>(TagType.TaskAdded, p => p.Target.Key == key);
                Assert.Contains(key, Wait.Success(Wait.For<IList<Task>>(cb => engine.GetTaskAsync(new TaskFilter(true), null, null, cb))).Select(p => p.Key));
                Assert.Contains(key, Wait.Success(Wait.For<IList<Task>>(cb => engine.GetTaskExAsync(new TaskFilter(true), new TaskSecurityFilter(true), null, null, cb))).Select(p => p.Key));
                // The Ex count adds a TaskSecurityFilter to the same TaskFilter and must match the
                // plain count.
                Assert.Equal(Wait.Success(Wait.For<int>(cb => engine.GetTaskCountAsync(new TaskFilter(true), cb))), Wait.Success(Wait.For<int>(cb => engine.GetTaskCountExAsync(new TaskFilter(true), new TaskSecurityFilter(true), cb))));

                // IsCompleted is the only field changed, and the changed tag is matched on it.
                var task = new Task(Wait.Success(Wait.For<IList<Task>>(cb => engine.GetTaskByKeyAsync(new[] { key }, cb))).Single()) { IsCompleted = true };
                Wait.Success(Wait.For<IList<int>>(cb => engine.EditTaskAsync(new[] { task }, cb)));
                client.WaitTag<TaskChangedTag>(TagType.TaskChanged, p => p.Target.IsCompleted);

                Assert.Equal(1, Wait.Success(Wait.For<int>(cb => engine.DeleteTaskAsync(new[] { key }, cb))));
                client.WaitTag<TaskDeletedTag>(TagType.TaskDeleted, p => p.Key == key);
            }
        }

        [Fact]
        public void Folder_IsAddedEditedAndDeleted_WithItsEvents()
        {
            using (var client = TestClient.SignedIn("alice"))
            {
                var engine = client.Engine;
                // The parent is created first because the child refers to it through ParentKey.
                var parent = Wait.Success(Wait.For<IList<int>>(cb => engine.AddFolderAsync(new[] { new Folder(true) { OwnerKey = F.Alice, Name = "Docs" } }, cb))).Single();
                client.WaitTag<FolderAddedTag>(TagType.FolderAdded, p => p.Target.Key == parent);
                var child = Wait.Success(Wait.For<IList<int>>(cb => engine.AddFolderAsync(new[] { new Folder(true) { OwnerKey = F.Alice, Name = "Drafts", ParentKey = parent } }, cb))).Single();
                // The child is the only folder under the parent, so each listing filtered by
                // ParentKey returns just the child and both counts are 1.
                Assert.Equal(new[] { child }, Wait.Success(Wait.For<IList<Folder>>(cb => engine.GetFolderAsync(new FolderFilter(true) { ParentKey = parent }, null, null, cb))).Select(p => p.Key));
                Assert.Equal(new[] { child }, Wait.Success(Wait.For<IList<Folder>>(cb => engine.GetFolderExAsync(new FolderFilter(true) { ParentKey = parent }, new FolderSecurityFilter(true), null, null, cb))).Select(p => p.Key));
                Assert.Equal(1, Wait.Success(Wait.For<int>(cb => engine.GetFolderCountExAsync(new FolderFilter(true) { ParentKey = parent }, new FolderSecurityFilter(true), cb))));
                Assert.Equal(1, Wait.Success(Wait.For<int>(cb => engine.GetFolderCountAsync(new FolderFilter(true) { ParentKey = parent }, cb))));

                var folder = new Folder(Wait.Success(Wait.For<IList<Folder>>(cb => engine.GetFolderByKeyAsync(new[] { child }, cb))).Single()) { Name = "Final" };
                Wait.Success(Wait.For<IList<int>>(cb => engine.EditFolderAsync(new[] { folder }, cb)));
                client.WaitTag<FolderChangedTag>(TagType.FolderChanged, p => p.Target.Name == "Final");

                // Only the child is deleted; the parent stays.
                Assert.Equal(1, Wait.Success(Wait.For<int>(cb => engine.DeleteFolderAsync(new[] { child }, cb))));
                client.WaitTag<FolderDeletedTag>(TagType.FolderDeleted, p => p.Key == child);
            }
        }

        /// <summary>
        /// Creates file info whose Size equals Content's length and waits for its added tag. It
        /// then uploads Content from memory under the new key. Callers that need the upload
        /// confirmed wait for the Uploaded tag themselves.
        /// </summary>
        private static int AddFile(TestClient client, int owner)
        {
            var engine = client.Engine;
            var key = Wait.Success(Wait.For<IList<int>>(cb => engine.AddFileInfoAsync(new[] { new FileInfo(true) { OwnerKey = owner, Name = "a.txt", Size = Content.Length } }, cb))).Single();
            client.WaitTag<FileInfoAddedTag>(TagType.FileInfoAdded, p => p.Target.Key == key);
            // The upload must run after the file info exists, since it is addressed by the key
            // that the add returned.
            Wait.Success(Wait.For(cb => engine.EnqueueStreamUpload(key, new MemoryStream(Content), null, null, cb)));
            return key;
        }

        /// <summary>
        /// Passes a progress handler to the given enqueue call, which appends BufferByteCount bytes
        /// of each buffer to a memory stream. The collected bytes are returned once the end
        /// callback succeeds.
        /// </summary>
        private static byte[] Download(ClientEngine engine, Action<Action<DownloadProgressEventArgs>, Action<AsyncEndedEventArgs>> download)
        {
            var received = new MemoryStream();
            Wait.Success(Wait.For(cb => download(p => received.Write(p.Buffer, 0, (int)p.BufferByteCount), cb)));
            return received.ToArray();
        }

        [Fact]
        public void FileInfo_IsUploaded_ThenDownloadedWholeAndInPart()
        {
            using (var client = TestClient.SignedIn("alice"))
            {
                var engine = client.Engine;
                var key = AddFile(client, F.Alice);
                // The upload queued inside AddFile must report this key in its Uploaded tag.
                Assert.Equal(key, client.WaitTag<UploadedTag>(TagType.Uploaded).FileInfoKey);
                Assert.True(Wait.Success(Wait.For<IList<FileInfo>>(cb => engine.GetFileInfoByKeyAsync(new[] { key }, cb))).Single().IsUploaded);
                Assert.Contains(key, Wait.Success(Wait.For<IList<FileInfo>>(cb => engine.GetFileInfoAsync(new FileInfoFilter(true), null, null, cb))).Select(p => p.Key));
                Assert.Contains(key, Wait.Success(Wait.For<IList<FileInfo>>(cb => engine.GetFileInfoExAsync(new FileInfoFilter(true), new FileInfoSecurityFilter(true), null, null, cb))).Select(p => p.Key));
                Assert.Equal(Wait.Success(Wait.For<int>(cb => engine.GetFileInfoCountAsync(new FileInfoFilter(true), cb))), Wait.Success(Wait.For<int>(cb => engine.GetFileInfoCountExAsync(new FileInfoFilter(true), new FileInfoSecurityFilter(true), cb))));

                // A download with no range must return all of Content.
                Assert.Equal(Content, Download(engine, (progress, cb) => engine.EnqueueStreamDownload(key, null, progress, cb)));
                // Four bytes from offset 3 of "0123456789" gives "3456".
                Assert.Equal("3456", Encoding.ASCII.GetString(Download(engine, (progress, cb) => engine.EnqueueStreamDownload(key, 3, 4, null, progress, cb))));
                var path = Path.Combine(Path.GetTempPath(), "Client.Tests.download.txt");
                // Deleted first so the check reads what this download wrote, not a file left from
                // an earlier run.
                File.Delete(path);
                // Downloading from offset 7 into a new file with false as the fourth argument
                // writes "789", the tail of Content.
                Wait.Success(Wait.For(cb => engine.EnqueueFileDownload(key, 7, path, false, null, null, cb)));
                Assert.Equal("789", File.ReadAllText(path));
                client.WaitTag<FileDownloadedTag>(TagType.Downloaded, p => p.FilePath == path);
            }
        }

        [Fact]
        public void FileUpload_FromAPath_SignsInToFileStorageByHashedPassword_WhenItsTicketIsRefused_ThenADownloadContinues()
        {
            // Changes a setting on the shared server for this test only. The finally block sets it
            // back to 0 even when an assertion fails, so later tests in the collection run with 0.
            F.SetCryptType(1);
            try
            {
                using (var client = TestClient.SignedIn("bob"))
                {
                    var engine = client.Engine;
                    var path = Path.Combine(Path.GetTempPath(), "Client.Tests.upload.txt");
                    // The local file holds six bytes, matching the Size given to the file info
                    // below.
                    File.WriteAllText(path, "abcdef");
                    var key = Wait.Success(Wait.For<IList<int>>(cb => engine.AddFileInfoAsync(new[] { new FileInfo(true) { OwnerKey = F.Bob, Name = "u.txt", Size = 6 } }, cb))).Single();
                    // A ticket FileStorage refuses (as an expired one), so that sign-in falls back to the password.
                    typeof(Identity).GetProperty("Ticket", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(engine.GetIdentity(), "refused");
                    // The upload must still succeed after the identity's ticket was replaced
                    // through reflection just above.
                    Wait.Success(Wait.For(cb => engine.EnqueueFileUpload(key, path, null, null, cb)));
                    client.WaitTag<FileUploadedTag>(TagType.Uploaded, p => p.FileInfoKey == key);

                    // The file is cut back to its first three bytes. A download from offset 3 with
                    // true as the fourth argument must leave "abcdef", so the rest is added after
                    // the existing bytes rather than over them.
                    File.WriteAllText(path, "abc");
                    Wait.Success(Wait.For(cb => engine.EnqueueFileDownload(key, 3, path, true, null, null, cb)));
                    Assert.Equal("abcdef", File.ReadAllText(path));
                }
            }
            finally
            {
                // Restores the value set at the start of the test.
                F.SetCryptType(0);
            }
        }

        [Fact]
        public void FileLink_ToATask_IsAddedFoundAndDeleted()
        {
            using (var client = TestClient.SignedIn("alice"))
            {
                var engine = client.Engine;
                var fileKey = AddFile(client, F.Alice);
                var task = Wait.Success(Wait.For<IList<int>>(cb => engine.AddTaskAsync(new[] { new Task(true) { OwnerKey = F.Alice, Content = "With file" } }, cb))).Single();
                // A link key pairs a target (here the task) with a file key. The same key is used
                // to add, fetch and delete the link.
                var target = new FileLinkTarget { Type = FileLinkTargetType.Task, Key = task };
                var linkKey = new FileLinkKey { Target = target, FileInfoKey = fileKey };
                Wait.Success(Wait.For(cb => engine.AddFileLinkAsync(new[] { new FileLink(true) { Key = linkKey, OwnerKey = F.Alice } }, cb)));
                client.WaitTag<FileLinkAddedTag>(TagType.FileLinkAdded);
                // Lookups from either side must find the one link: by target they give the file
                // key, by file key they give the task key.
                Assert.Equal(fileKey, Wait.Success(Wait.For<IList<FileLink>>(cb => engine.GetFileLinkByTargetAsync(new[] { target }, cb))).Single().Key.FileInfoKey);
                Assert.Equal(task, Wait.Success(Wait.For<IList<FileLink>>(cb => engine.GetFileLinkByFileInfoKeyAsync(new[] { fileKey }, cb))).Single().Key.Target.Key);
                Assert.Single(Wait.Success(Wait.For<IList<FileLink>>(cb => engine.GetFileLinkAsync(new[] { linkKey }, cb))));

                Assert.Equal(1, Wait.Success(Wait.For<int>(cb => engine.DeleteFileLinkAsync(new[] { linkKey }, cb))));
                client.WaitTag<FileLinkDeletedTag>(TagType.FileLinkDeleted);
                // After the delete, a lookup by file key returns an empty list.
                Assert.Empty(Wait.Success(Wait.For<IList<FileLink>>(cb => engine.GetFileLinkByFileInfoKeyAsync(new[] { fileKey }, cb, true))));

                // The link is added again twice so the two other delete paths, by target and by
                // file key, are each checked to remove exactly 1.
                Wait.Success(Wait.For(cb => engine.AddFileLinkAsync(new[] { new FileLink(true) { Key = linkKey, OwnerKey = F.Alice } }, cb)));
                Assert.Equal(1, Wait.Success(Wait.For<int>(cb => engine.DeleteFileLinkByTargetAsync(new[] { target }, cb))));
                Wait.Success(Wait.For(cb => engine.AddFileLinkAsync(new[] { new FileLink(true) { Key = linkKey, OwnerKey = F.Alice } }, cb)));
                Assert.Equal(1, Wait.Success(Wait.For<int>(cb => engine.DeleteFileLinkByFileInfoKeyAsync(new[] { fileKey }, cb))));
                Assert.Empty(Wait.Success(Wait.For<IList<FileLink>>(cb => engine.GetFileLinkByTargetAsync(new[] { target }, cb, true))));
            }
        }
    }
}
