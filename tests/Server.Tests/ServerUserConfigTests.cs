/*
 * Checks that one user's name/value configs on the server are replaced by name, read back by key,
 * hidden from another user and deleted. Each call goes through the signed-in client that
 * `F.SignedIn` returns.
 */
using System.Linq;
using Weldefen.Coolendar2Api.DataContracts;
using Xunit;
using F = Server.Tests.ServerFixture;

namespace Server.Tests
{
    /// <summary>Per-user configs stored on the server.</summary>
    [Collection("Server")]
    public class ServerUserConfigTests
    {
        [Fact]
        public void ServerUserConfig_IsSetReplacedReadAndDeletedPerUser()
        {
            var bob = F.SignedIn("bob");
            // Sets one config so that the next call has a value to replace.
            bob.SetServerUserConfig(new[] { new NameValue { Name = "Coolendar RemindConfig", Value = "a" } });
            // The same name is given again with "b", which replaces "a", and a second name is
            // added in the same call.
            bob.SetServerUserConfig(new[] { new NameValue { Name = "Coolendar RemindConfig", Value = "b" }, new NameValue { Name = "Coolendar SyncConfig", Value = "c" } });
            var configs = bob.GetServerUserConfigByKey(new[] { "Coolendar Missing", "Coolendar RemindConfig", "Coolendar SyncConfig" });
            // The missing name yields no entry, so exactly two values come back, expected as "b"
            // then "c".
            Assert.Equal(new[] { "b", "c" }, configs.Select(p => p.Value));
            Assert.Equal("b", bob.GetServerUserConfig().Single(p => p.Name == "Coolendar RemindConfig").Value);
            Assert.DoesNotContain(F.SignedIn("alice").GetServerUserConfig(), p => p.Name == "Coolendar RemindConfig");
            // The count is 2, not 3, because the missing name is not counted as deleted.
            Assert.Equal(2, bob.DeleteServerUserConfig(new[] { "Coolendar RemindConfig", "Coolendar Missing", "Coolendar SyncConfig" }));
            Assert.Empty(bob.GetServerUserConfig());
        }
    }
}
