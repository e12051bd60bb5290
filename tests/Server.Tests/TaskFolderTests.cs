/*
 * Tests that tasks are read, edited and deleted only by their owner, and that folders can have a
 * parent and group shares. A second user can read a folder shared with a group through its share,
 * but cannot change it. Reads of someone else's items come back filtered to nothing, while writes
 * fault. Deletes must go child first, because a folder that still has a child cannot be deleted.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Weldefen.Coolendar2Api.DataContracts;
using Xunit;
using F = Server.Tests.ServerFixture;

namespace Server.Tests
{
    /// <summary>Tasks (their owner's only) and folders with shares.</summary>
    [Collection("Server")]
    public class TaskFolderTests
    {
        [Fact]
        public void Tasks_AreTheOwnersOnly()
        {
            var alice = F.SignedIn("alice");
            // `AddTask` returns one key per added task, and `Single` asserts that exactly one came
            // back.
            var key = alice.AddTask(new[] { new Task(true) { OwnerKey = F.Alice, Content = "Report", DueDate = new DateTimeOffset(new DateTime(2030, 5, 1)) } }).Single();
            var task = alice.GetTaskByKey(new[] { key }).Single();
            Assert.Equal("Report", task.Content);
            Assert.Contains(key, alice.GetTask(new TaskFilter()).Select(p => p.Key));
            task.IsCompleted = true;
            // `EditTask` returns the keys it changed, here just the one.
            Assert.Equal(new[] { key }, alice.EditTask(new[] { task }));
            Assert.True(alice.GetTaskByKey(new[] { key }).Single().IsCompleted);

            var bob = F.SignedIn("bob");
            // Bob's reads skip Alice's task rather than faulting.
            Assert.Empty(bob.GetTaskByKey(new[] { key }));
            Assert.DoesNotContain(key, bob.GetTask(new TaskFilter()).Select(p => p.Key));
            // Writes to a task Bob does not own fault instead of being skipped.
            Assert.Throws<FaultException>(() => bob.EditTask(new[] { task }));
            Assert.Throws<FaultException>(() => bob.DeleteTask(new[] { key }));
            // Only the owner's delete succeeds, and it returns the count of deleted tasks.
            Assert.Equal(1, alice.DeleteTask(new[] { key }));
        }

        [Fact]
        public void Folders_WithAParentAndShares()
        {
            var alice = F.SignedIn("alice");
            // The parent is shared with the Dev group at Read authority, and the child gets no
            // shares.
            var parent = alice.AddFolder(new[] { new Folder(true) { OwnerKey = F.Alice, Name = "Docs", SharedGroups = new[] { new FolderSharedGroup { GroupKey = F.Dev, Authority = FolderAuthority.Read } } } }).Single();
            var child = alice.AddFolder(new[] { new Folder(true) { OwnerKey = F.Alice, Name = "Drafts", ParentKey = parent } }).Single();
            // Filtering by `ParentKey` lists the child alone.
            Assert.Equal(new[] { child }, alice.GetFolder(new FolderFilter { ParentKey = parent }).Select(p => p.Key));

            var bob = F.SignedIn("bob");
            var shared = bob.GetFolderByKey(new[] { parent, child });
            // Of the two keys Bob asks for, only the shared parent comes back, since the child has
            // no share of its own.
            Assert.Equal(new[] { parent }, shared.Select(p => p.Key));
            Assert.Equal(F.Dev, shared.Single().SharedGroups.Single().GroupKey);
            // Read authority lets Bob see the folder, but not edit it, delete it or add a folder
            // under it.
            Assert.Throws<FaultException>(() => bob.EditFolder(shared));
            Assert.Throws<FaultException>(() => bob.DeleteFolder(new[] { parent }));
            Assert.Throws<FaultException>(() => bob.AddFolder(new[] { new Folder(true) { OwnerKey = F.Bob, Name = "Inside", ParentKey = parent } }));
            // A folder with a child stays (the parent-key table's REFERENCES), until the child goes first;
            // the refused delete takes back what it removed before (its shares).
            Assert.Throws<FaultException>(() => alice.DeleteFolder(new[] { parent }));
            Assert.Equal(F.Dev, alice.GetFolderByKey(new[] { parent }).Single().SharedGroups.Single().GroupKey);
            // The child is deleted first, so that the parent's delete on the next line can
            // succeed, and each delete returns a count of 1.
            Assert.Equal(1, alice.DeleteFolder(new[] { child }));
            Assert.Equal(1, alice.DeleteFolder(new[] { parent }));
        }
    }
}
