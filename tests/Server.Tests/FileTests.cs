/*
 * Exercises file handling across the two services: a file info is registered on Core, its bytes go
 * up and come back through a separate FileStorage channel that signs in with the Core ticket, and
 * file links tie a file to a task. Content is ten ASCII bytes, so the offsets and lengths in the
 * download checks can be counted by hand. The last test starts the background sweep of uploaded
 * files directly and waits on the database for it to act.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.WcfServices;
using Weldefen.Coolendar2Api.WcfServices.DataContracts;
using Xunit;
using FileInfo = Weldefen.Coolendar2Api.DataContracts.FileInfo;
using F = Server.Tests.ServerFixture;

namespace Server.Tests
{
    /// <summary>File infos on Core, their content through FileStorage, and file links.</summary>
    [Collection("Server")]
    public class FileTests
    {
        /// <summary>
        /// Ten bytes, the digits 0 to 9, so byte n holds the digit n.
        /// </summary>
        private static readonly byte[] Content = Encoding.ASCII.GetBytes("0123456789");

        /// <summary>
        /// Drains a downloaded stream to its end into an array, for comparing with Content.
        /// </summary>
        private static byte[] Read(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        /// <summary>Registers a file on Core and uploads it as the client does: FileStorage signs in by the Core ticket first.</summary>
        private static int Upload(ICore core, string ticket, out IFileStorage fileStorage)
        {
            // Size has to match the bytes uploaded next, as the wrong-size test shows; the owner
            // is always Alice, and callers pass a core signed in as Alice.
            var key = core.AddFileInfo(new[] { new FileInfo(true) { OwnerKey = F.Alice, Name = "a.txt", Size = Content.Length } }).Single();
            fileStorage = F.FileStorage();
            Assert.NotNull(fileStorage.SignInByTicket(ticket, false));
            fileStorage.Upload(new FileUploadMessage { FileInfoKey = key, Stream = new MemoryStream(Content) });
            return key;
        }

        [Fact]
        public void UploadedFile_IsDownloadedWholeFromAnOffsetAndInPart()
        {
            var core = F.Core();
            var ticket = core.SignIn("alice", "pw", false).Ticket;
            IFileStorage fileStorage;
            var key = Upload(core, ticket, out fileStorage);
            Assert.True(core.GetFileInfoByKey(new[] { key }).Single().IsUploaded);
            Assert.Equal(Content, Read(fileStorage.Download(key)));
            // From offset 7 of ten bytes leaves 7, 8 and 9; a part at offset 3 of length 4 is
            // bytes 3 to 6.
            Assert.Equal("789", Encoding.ASCII.GetString(Read(fileStorage.DownloadFrom(key, 7))));
            Assert.Equal("3456", Encoding.ASCII.GetString(Read(fileStorage.DownloadPart(key, 3, 4))));
            // Offset 8 plus length 4 runs past the tenth byte, so the part is refused; a second
            // upload to an already uploaded file is refused too.
            Assert.Throws<FaultException>(() => fileStorage.DownloadPart(key, 8, 4));
            Assert.Throws<FaultException>(() => fileStorage.Upload(new FileUploadMessage { FileInfoKey = key, Stream = new MemoryStream(Content) }));
        }

        [Fact]
        public void FileStorage_WithoutSignIn_AndAWrongSize_AreRefused()
        {
            var core = F.SignedIn("alice");
            var key = core.AddFileInfo(new[] { new FileInfo(true) { OwnerKey = F.Alice, Name = "b.txt", Size = 3 } }).Single();
            // A fresh FileStorage channel that never signed in by ticket is refused with a fault
            // asking to sign in.
            Assert.Contains("Please sign in", Assert.Throws<FaultException>(() => F.FileStorage().Download(key)).Message);
            var ticket = F.Core().SignIn("alice", "pw", false).Ticket;
            var fileStorage = F.FileStorage();
            fileStorage.SignInByTicket(ticket, false);
            // Ten bytes against a declared size of 3 are refused, and the info stays not uploaded.
            Assert.Throws<FaultException>(() => fileStorage.Upload(new FileUploadMessage { FileInfoKey = key, Stream = new MemoryStream(Content) }));
            Assert.False(core.GetFileInfoByKey(new[] { key }).Single().IsUploaded);
        }

        [Fact]
        public void FileLink_ToATask_ShowsTheFileToTheTasksOwnerOnly()
        {
            var core = F.Core();
            var ticket = core.SignIn("alice", "pw", false).Ticket;
            IFileStorage fileStorage;
            var key = Upload(core, ticket, out fileStorage);
            var task = core.AddTask(new[] { new Task(true) { OwnerKey = F.Alice, Content = "With file" } }).Single();
            var target = new FileLinkTarget { Type = FileLinkTargetType.Task, Key = task };
            core.AddFileLink(new[] { new FileLink(true) { Key = new FileLinkKey { Target = target, FileInfoKey = key }, OwnerKey = F.Alice } });
            Assert.Equal(key, core.GetFileLinkByTarget(new[] { target }).Single().Key.FileInfoKey);
            Assert.Equal(task, core.GetFileLinkByFileInfoKey(new[] { key }).Single().Key.Target.Key);

            var bob = F.SignedIn("bob");
            // Bob does not get the file info, which is linked only to Alice's task, and deleting
            // the link by target is refused to him.
            Assert.Empty(bob.GetFileInfoByKey(new[] { key }));
            Assert.Throws<FaultException>(() => bob.DeleteFileLinkByTarget(new[] { target }));
            Assert.Equal(1, core.DeleteFileLink(new[] { new FileLinkKey { Target = target, FileInfoKey = key } }));
            Assert.Empty(core.GetFileLinkByFileInfoKey(new[] { key }));
        }

        [Fact]
        public void Sweep_RemovesAnUnlinkedUploadAfterAnHour_AndKeepsALinkedOne()
        {
            var core = F.Core();
            var ticket = core.SignIn("alice", "pw", false).Ticket;
            IFileStorage fileStorage;
            var unlinked = Upload(core, ticket, out fileStorage);
            var linked = Upload(core, ticket, out fileStorage);
            var task = core.AddTask(new[] { new Task(true) { OwnerKey = F.Alice, Content = "Keeps its file" } }).Single();
            core.AddFileLink(new[] { new FileLink(true) { Key = new FileLinkKey { Target = new FileLinkTarget { Type = FileLinkTargetType.Task, Key = task }, FileInfoKey = linked }, OwnerKey = F.Alice } });
            // Both files are dated two hours back, past the hour the sweep waits for, so the link
            // is the only difference between them.
            F.ExecuteCoolendar("UPDATE CL2_FileInfos SET CreateDate = @p0 WHERE FileInfoKey IN (@p1, @p2)", DateTime.Now.AddHours(-2), unlinked, linked);

            // The sweep's first pass runs as soon as its thread starts; the static constructor starts it the same way.
            typeof(FileStorage).GetMethod("RunUploadedFileSweepThread", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            // Polls for up to about ten seconds, 100 tries of 100 ms, until the unlinked file info
            // is gone.
            for (var i = 0; i < 100 && core.GetFileInfoByKey(new[] { unlinked }).Any(); i++)
                Thread.Sleep(100);
            Thread.Sleep(1500); // the pass pauses a second after a removal before it goes on
            Assert.Empty(core.GetFileInfoByKey(new[] { unlinked }));
            // The sweep removes the file's metadata file from the data folder as well as its
            // database row.
            Assert.False(File.Exists(FileHelper.GetFileMetadataFilePath(F.DataPath, unlinked)));
            // The linked file survives with its content whole; the channel from the second upload
            // signed in with the same ticket.
            Assert.Equal(Content, Read(fileStorage.Download(linked)));
        }
    }
}
