using System.ServiceModel;
using Weldefen.Coolendar2Api.DataContracts;

namespace Weldefen.Coolendar2Api.WcfServices
{
    /// <summary>
    /// The service contract of ServiceBase
    /// </summary>
    [ServiceContract(Namespace = "http://weldefen.com/WCF/Coolendar2", SessionMode = SessionMode.Allowed)]
    public interface IServiceBase
    {
        /// <summary>
        /// Set the culture that will be used for client-specific localization.
        /// </summary>
        /// <param name="culture">A predefined .Net Culture name.</param>
        [OperationContract]
        void SetPreferredCulture(string culture);

        /// <summary>
        /// Create a ticket using the ticket parameters computed by the client.
        /// </summary>
        /// <remarks>Prevents passwords from being transmitted over the network.</remarks>
        /// <param name="encryptionKey">The encryption key (any size) used to protect the ticket payload.</param>
        /// <param name="encryptionIv">The initialization vector used to protect the ticket payload.</param>
        /// <param name="userKey">User key.</param>
        /// <param name="address">Client hostname or IP address.</param>
        /// <param name="isLong">Should issue long tickets?</param>
        /// <returns>
        /// On success: A successfully-created ticket.
        /// On error: An empty string.
        /// </returns>
        [OperationContract]
        string CreateTicket(string encryptionKey, string encryptionIv, int userKey, string address, bool isLong);

        /// <summary>
        /// Create a ticket using the ticket parameters computed by the client and a username instead of a user key.
        /// </summary>
        /// <remarks>Prevents passwords from being transmitted over the network and user keys than ids from being
        /// included in the ticket.</remarks>
        /// <param name="encryptionKey">The encryption key (any size) used to protect the ticket payload.</param>
        /// <param name="encryptionIv">The initialization vector used to protect the ticket payload.</param>
        /// <param name="userId">User id.</param>
        /// <param name="address">Client hostname or IP address.</param>
        /// <param name="isLong">Should issue long tickets?</param>
        /// <returns>
        /// On success: A successfully-created ticket.
        /// On error: An empty string.
        /// </returns>
        [OperationContract]
        string CreateTicketById(string encryptionKey, string encryptionIv, string userId, string address, bool isLong);

        /// <summary>
        /// Get the server's public key for responding to public key-encrypted authentication requests.
        /// </summary>
        /// <returns>
        /// On success: A public key as a Base64-encoded CSP key blob.
        /// On error: An empty string.
        /// </returns>
        [OperationContract]
        string GetPublicKey();

        /// <summary>
        /// Sign in using a user id and password.
        /// </summary>
        /// <remarks>
        /// If UserId = "ticket":
        ///     - Password is used as Ticket.
        ///     - Use SignInByTicket instead.
        /// If UserId = "ticket.servicetoken":
        ///     - Password is used as Service Ticket.
        ///     - Service ticket is exchanged for normal ticket and used to log in.
        ///     - Use SignInByTicket instead.
        /// </remarks>
        /// <param name="userId">User id.</param>
        /// <param name="password">User password (in plain-text).</param>
        /// <param name="isLong">Should issue long tickets?</param>
        /// <returns>A rich SignInResult.</returns>
        /// <exception cref="Weldefen.Coolendar2Api.DataContracts.Security.SignInException">If the sign-in was unsuccessful.</exception>
        [OperationContract]
        SignInResult SignIn(string userId, string password, bool isLong);

        /// <summary>
        /// Sign in using a user id and a password RSA-encrypted (Base64) with the public key offered by GetPublicKey.
        /// </summary>
        /// <param name="userId">User id.</param>
        /// <param name="encryptedPassword">User password encrypted in Default CSP public key.</param>
        /// <param name="isLong">Should issue long tickets?</param>
        /// <returns>A rich SignInResult.</returns>
        /// <exception cref="Weldefen.Coolendar2Api.DataContracts.Security.SignInException">If the sign-in was unsuccessful.</exception>
        [OperationContract]
        SignInResult SignInByPki(string userId, string encryptedPassword, bool isLong);

        /// <summary>
        /// Sign in using a previously-created ticket.
        /// </summary>
        /// <remarks>
        /// Recognizes the formats of "ticket" and "ticket.servicetoken" as well.
        /// </remarks>
        /// <param name="ticket">A ticket.</param>
        /// <param name="isLong">Should issue long tickets?</param>
        /// <returns>A rich SignInResult.</returns>
        /// <exception cref="Weldefen.Coolendar2Api.DataContracts.Security.SignInException">If the sign-in was unsuccessful.</exception>
        [OperationContract]
        SignInResult SignInByTicket(string ticket, bool isLong);

        /// <summary>
        /// Sign out.
        /// </summary>
        /// <exception cref="Weldefen.Coolendar2Api.DataContracts.Security.SignInException">If the sign-out was unsuccessful.</exception>
        [OperationContract]
        void SignOut();

        /// <summary>
        /// Get the crypt type
        /// </summary>
        [OperationContract]
        int GetCryptType();
    }
}
