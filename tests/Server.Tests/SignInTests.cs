/*
 * Tests sign-in to the core service: by plain password, by a password hashed when the crypt type
 * is 1, by a password RSA-encrypted with the server's public key, and by ticket, including on the
 * file-storage channel. They also cover refused sign-ins, sign-out, the fatal-error fault and
 * ticket creation. Tests that change static state on `ServerFixture` or `ExecutionContext` put it
 * back in `finally`, so the other tests in the "Server" collection see the defaults again.
 */
using System;
using System.ServiceModel;
using Weldefen.Coolendar2Api.WcfServices;
using Weldefen.CoolendarCommonApi.Security;
using Xunit;

namespace Server.Tests
{
    /// <summary>IServiceBase: sign-in by password, encrypted password and ticket; the session cookie.</summary>
    [Collection("Server")]
    public class SignInTests
    {
        [Fact]
        public void SignIn_WithPassword_ReturnsTheUserAndATicketAndOpensTheSession()
        {
            var core = ServerFixture.Core();
            var result = core.SignIn("alice", "pw", false);
            Assert.Equal(ServerFixture.Alice, result.User.Key);
            Assert.False(string.IsNullOrEmpty(result.Ticket));
            // These calls need a session, so their success shows that the sign-in opened one on
            // this client.
            core.SetPreferredCulture("fr-FR");
            Assert.Equal("Test server", core.GetMetadata().ServerName);
            Assert.Equal(1, core.GetGroupByKey(new[] { ServerFixture.Sales }).Count);
        }

        [Fact]
        public void GetMetadata_WithoutSignIn_GivesTheSettingsAndTheDatabaseVersion()
        {
            var metadata = ServerFixture.Core().GetMetadata();
            // This is the version that `TestDatabases` passes to `CreateCoolendarDb`, so the
            // metadata reports the database's version.
            Assert.Equal("2.0.1", metadata.Version);
            Assert.True(metadata.IsBirthdayTopicSupported);
            // The expected limit is 1024 × 1024 × 1024.
            Assert.Equal(1073741824, metadata.MaxReceivedFileSize);
        }

        [Fact]
        public void SignIn_WhenTheCommunityHashesPasswords_HashesThePlainPassword()
        {
            // The crypt type is shared state, and the reset in `finally` keeps tests such as the
            // PKI one, which expects 0, from seeing 1.
            ServerFixture.SetCryptType(1);
            try
            {
                var core = ServerFixture.Core();
                Assert.Equal(1, core.GetCryptType());
                Assert.Equal(ServerFixture.Bob, core.SignIn("bob", "pw", false).User.Key);
            }
            finally
            {
                ServerFixture.SetCryptType(0);
            }
        }

        [Fact]
        public void SignInByPki_WithThePasswordEncryptedByThePublicKey_SignsIn()
        {
            var core = ServerFixture.Core();
            Assert.Equal(0, core.GetCryptType());
            // The client encrypts "pw" with the key the server hands out, and `SignInByPki` must
            // get the password back with the matching private key.
            var encrypted = new RsaStringEncrypter(core.GetPublicKey()).Encrypt("pw");
            Assert.Equal(ServerFixture.Bob, core.SignInByPki("bob", encrypted, false).User.Key);
        }

        [Fact]
        public void SignInByTicket_WithAnIssuedTicket_SignsInOnAnotherChannel()
        {
            // The ticket comes from a core client, and the asserts below use it on other clients.
            var ticket = ServerFixture.Core().SignIn("alice", "pw", true).Ticket;
            var fileStorage = ServerFixture.FileStorage();
            Assert.Equal(ServerFixture.Alice, fileStorage.SignInByTicket(ticket, false).User.Key);
            // Passing "ticket" as the user name with the ticket as the password also signs in.
            Assert.Equal(ServerFixture.Alice, ServerFixture.Core().SignIn("ticket", ticket, false).User.Key);
            // An unknown ticket gives null rather than a fault.
            Assert.Null(ServerFixture.Core().SignInByTicket("not a ticket", false));
        }

        [Fact]
        public void SignIn_RefusesAWrongPasswordAndAUserInNoGroup()
        {
            var core = ServerFixture.Core();
            // Refused sign-ins return null instead of throwing.
            Assert.Null(core.SignIn("alice", "wrong", false));
            Assert.Null(core.SignIn("carol", "pw", false));
            // After the refusals this client has no session, so a call that needs one faults with
            // a message asking to sign in.
            Assert.Contains("Please sign in", Assert.Throws<FaultException>(() => core.GetGroupCount(new Weldefen.Coolendar2Api.DataContracts.GroupFilter())).Message);
        }

        [Fact]
        public void SignOut_EndsTheSession()
        {
            var core = ServerFixture.SignedIn("bob");
            core.SignOut();
            // After sign-out the session is gone, and a call that needs it faults.
            Assert.Throws<FaultException>(() => core.GetServerUserConfig());
        }

        [Fact]
        public void AFatalErrorOfTheService_ReachesTheCallerAsTheFatalErrorFault()
        {
            // While this static message is set, a call as plain as `GetPublicKey` faults with the
            // fatal-error code and this text. It is cleared in `finally` so that later tests run
            // normally.
            ExecutionContext.FatalErrorMessage = "The files folder is not writable.";
            try
            {
                var fault = Assert.Throws<FaultException>(() => ServerFixture.Core().GetPublicKey());
                Assert.True(fault.Code.IsFatalError());
                Assert.Equal("The files folder is not writable.", fault.Message);
            }
            finally
            {
                ExecutionContext.FatalErrorMessage = null;
            }
        }

        [Fact]
        public void CreateTicket_WithTheServersKeys_GivesATicketThatSignsIn_AndAnUnknownUserGivesEmpty()
        {
            var core = ServerFixture.Core();
            // Builds a ticket from the server's own key and IV for user "bob", and the next line
            // shows that it signs in.
            var ticket = core.CreateTicketById(ExecutionContext.EncryptionKey, ExecutionContext.EncryptionIv, "bob", "127.0.0.1", false);
            Assert.Equal(ServerFixture.Bob, core.SignInByTicket(ticket, false).User.Key);
            // For the unknown user 99, `CreateTicket` returns an empty string rather than a ticket
            // or a fault.
            Assert.Equal("", core.CreateTicket(ExecutionContext.EncryptionKey, ExecutionContext.EncryptionIv, 99, "127.0.0.1", false));
        }
    }
}
