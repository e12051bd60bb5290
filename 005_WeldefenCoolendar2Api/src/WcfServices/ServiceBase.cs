/*
 * Base of the WCF services. Every public operation routes its body through RunInContext. That
 * method applies the culture cookie, refuses calls on a fatal error or a missing license, rebuilds
 * the caller's SessionContext from the ticket cookie, runs the body, turns any non-fault exception
 * into a FaultException, and then restores the thread state. The sign-in methods issue an
 * encrypted Ticket tied to the client address and store it as a cookie, and SignOut clears that
 * cookie. Cookies are read from the HTTP request headers and written to the response through the
 * operation's message properties.
 */
namespace Weldefen.Coolendar2Api.WcfServices {
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Text;
    using System.Threading;
    using Weldefen.Coolendar2Api.Data;
    using Weldefen.Coolendar2Api.DataContracts;
    using Weldefen.Coolendar2Api.Properties;
    using Weldefen.CoolendarCommonApi.Security;
    using Ticket = Weldefen.Coolendar2Api.Security.Ticket;

    /// <summary>
    /// サービスの基底クラス。サインイン状態はチケットのクッキーで運ぶ
    /// （クライアントはクッキーを有効にしている。PerCall のため状態はクッキーとデータベースにある）。
    /// </summary>
    public abstract class ServiceBase : IServiceBase {
        private const string TicketCookieName = @"Coolendar2Ticket";
        private const string CultureCookieName = @"Coolendar2Culture";

        /// <summary>
        /// サインイン中の呼び出し元
        /// </summary>
        protected SessionContext Context {
            get { return SessionContext.Current; }
        }

        /// <summary>
        /// データベースマネージャを生成
        /// </summary>
        protected static DbManager CreateDbManager() {
            return ExecutionContext.CreateDbManager();
        }

        /// <summary>
        /// コンテキスト内で実行（致命的エラー、ライセンス、カルチャ、サインイン状態）
        /// </summary>
        protected void RunInContext(Action action) {
            // Wraps the action in a Func that returns null, so both overloads share one path.
            RunInContext<object>(delegate() {
                action();
                return null;
            });
        }

        /// <summary>
        /// コンテキスト内で実行（戻り値あり）
        /// </summary>
        protected T RunInContext<T>(Func<T> func) {
            // Saved so the finally block can restore it, since the thread may serve later calls.
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            try {
                // The preferred culture comes first, so the faults below are localized too.
                string culture = GetCookie(CultureCookieName);
                if (!string.IsNullOrEmpty(culture)) {
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(culture);
                }
                // Both checks run after the culture is set but before the session is loaded and
                // the body runs, so a fatal error or a missing license stops every operation with
                // a localized fault.
                if (ExecutionContext.FatalErrorMessage != null) {
                    FaultHelper.ThrowFatalErrorFaultException(ExecutionContext.FatalErrorMessage);
                }
                if (!ExecutionContext.IsLicensed) {
                    FaultHelper.ThrowNotLicensedFaultException();
                }
                // Set just before the body so that Context inside it sees the caller. It is
                // cleared in finally so a reused thread does not carry one caller's session into
                // the next call.
                SessionContext.Current = LoadSessionContext();
                return func();
            }
            catch (FaultException) {
                // Faults from FaultHelper and the Validate methods pass through unchanged. Any
                // other exception reaches the client only as its message text.
                throw;
            }
            catch (Exception err) {
                throw new FaultException(err.Message);
            }
            finally {
                SessionContext.Current = null;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }

        /// <summary>
        /// チケットのクッキーからサインイン状態を復元
        /// </summary>
        private static SessionContext LoadSessionContext() {
            User user = GetTicketUser(GetCookie(TicketCookieName));
            // An unauthenticated caller gets a default SessionContext rather than null, so Context
            // is non-null throughout the body.
            return user == null ? new SessionContext() : new SessionContext { IsAuthenticated = true, UserKey = user.Key, IsAdmin = user.IsAdmin };
        }

        /// <summary>
        /// チケットの利用者（チケットが無効、または利用者が使えない場合は null）
        /// </summary>
        private static User GetTicketUser(string ticketString) {
            Ticket ticket;
            // Evaluation stops early: an empty string, a ticket that fails to decrypt or parse, or
            // a failed IsValid check against the current client address each return null without
            // touching the database.
            if (string.IsNullOrEmpty(ticketString) ||
                !Ticket.TryParse(ExecutionContext.EncryptionKey, ExecutionContext.EncryptionIv, ticketString, out ticket) ||
                !ticket.IsValid(GetClientAddress())) {
                return null;
            }
            using (DbManager dbMgr = CreateDbManager()) {
                User user = dbMgr.GetUser(ticket.UserKey);
                // A user who was deleted or made unavailable after the ticket was issued yields
                // null, so the ticket stops authenticating.
                return user != null && user.IsAvailable ? user : null;
            }
        }

        #region Validate
        /// <summary>
        /// サインインしているかチェック
        /// </summary>
        protected void ValidateIsAuthenticated() {
            if (!Context.IsAuthenticated) {
                throw new FaultException(Resources.ServiceBase_S_PleaseSignIn);
            }
        }

        /// <summary>
        /// ファイル受信に対応しているかチェック
        /// </summary>
        protected void ValidateIsFileReceiveSupported() {
            if (!ExecutionContext.IsFileReceiveSupported) {
                throw new FaultException(Resources.ServiceBase_S_FileReceiveIsNotSupported);
            }
        }
        #endregion

        #region Http
        /// <summary>
        /// 呼び出し元のアドレス
        /// </summary>
        private static string GetClientAddress() {
            object property;
            if (OperationContext.Current.IncomingMessageProperties.TryGetValue(RemoteEndpointMessageProperty.Name, out property)) {
                return ((RemoteEndpointMessageProperty)property).Address;
            }
            // Without a remote endpoint property, the address becomes the text of IPAddress.None,
            // and tickets are then checked against that value.
            return IPAddress.None.ToString();
        }

        /// <summary>
        /// リクエストのクッキー値（無い場合は null）
        /// </summary>
        private static string GetCookie(string name) {
            object property;
            // Without an HTTP request property there are no cookies, and every cookie lookup
            // returns null.
            if (!OperationContext.Current.IncomingMessageProperties.TryGetValue(HttpRequestMessageProperty.Name, out property)) {
                return null;
            }
            string header = ((HttpRequestMessageProperty)property).Headers[HttpRequestHeader.Cookie];
            if (header == null) {
                return null;
            }
            // The header is split on ';' and ','. For "a=1; Coolendar2Ticket=abc%3D" the matching
            // part is "Coolendar2Ticket=abc%3D", and the text after "=" unescapes to "abc=".
            // Requiring the "=" keeps a name such as "Coolendar2TicketX" from matching, and the
            // first match wins.
            var cookie = header.Split(';', ',').Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith(name + "=", StringComparison.Ordinal));
            return cookie == null ? null : Uri.UnescapeDataString(cookie.Substring(name.Length + 1));
        }

        /// <summary>
        /// レスポンスにクッキーを設定（空の値で削除）
        /// </summary>
        private static void SetCookie(string name, string value) {
            OperationContext context = OperationContext.Current;
            object property;
            HttpResponseMessageProperty response;
            // Reuses the existing response property, so each SetCookie call in the same operation
            // adds its header to one property.
            if (context.OutgoingMessageProperties.TryGetValue(HttpResponseMessageProperty.Name, out property)) {
                response = (HttpResponseMessageProperty)property;
            }
            else {
                response = new HttpResponseMessageProperty();
                context.OutgoingMessageProperties.Add(HttpResponseMessageProperty.Name, response);
            }
            // A null value is written as "name=", which is how the cookie is cleared. The value is
            // escaped here to mirror the unescape in GetCookie, and "path=/" sends the cookie to
            // every service path.
            response.Headers.Add(HttpResponseHeader.SetCookie, name + "=" + Uri.EscapeDataString(value ?? "") + "; path=/");
        }
        #endregion

        #region IServiceBase
        public void SetPreferredCulture(string culture) {
            RunInContext(delegate() {
                // An unknown culture name throws, and RunInContext turns that into a fault. Name
                // stores the canonical form, e.g. "ja-jp" becomes "ja-JP". The new culture applies
                // from the next call, because the cookie is read when RunInContext starts.
                SetCookie(CultureCookieName, CultureInfo.GetCultureInfo(culture).Name);
            });
        }

        public string CreateTicket(string encryptionKey, string encryptionIv, int userKey, string address, bool isLong) {
            return RunInContext(delegate() {
                // Any failure, including an unknown user key, returns "" instead of a fault. The
                // ticket uses the caller-supplied key, IV and address, not the server's own.
                try {
                    using (DbManager dbMgr = CreateDbManager()) {
                        if (dbMgr.GetUser(userKey) == null) {
                            throw new ArgumentException(Resources.S_TheUserKeyIsNotValid, "userKey");
                        }
                    }
                    return Ticket.ToString(encryptionKey, encryptionIv, userKey, address, isLong);
                }
                catch (Exception) {
                    return "";
                }
            });
        }

        public string CreateTicketById(string encryptionKey, string encryptionIv, string userId, string address, bool isLong) {
            return RunInContext(delegate() {
                try {
                    int? userKey;
                    using (DbManager dbMgr = CreateDbManager()) {
                        userKey = dbMgr.Community.GetUserKey(userId);
                    }
                    // An unknown user id returns "" through the catch below.
                    if (userKey == null) {
                        throw new ArgumentException(Resources.S_TheUserIdIsNotValid, "userId");
                    }
                    return Ticket.ToString(encryptionKey, encryptionIv, userKey.Value, address, isLong);
                }
                catch (Exception) {
                    return "";
                }
            });
        }

        public string GetPublicKey() {
            return RunInContext(delegate() {
                // A missing public key is returned as "" rather than null.
                return ExecutionContext.PublicKey ?? "";
            });
        }

        public SignInResult SignIn(string userId, string password, bool isLong) {
            return RunInContext(delegate() {
                // The reserved user id "ticket" treats the password as a ticket string, giving the
                // same result as SignInByTicket.
                if (userId == @"ticket") {
                    return CompleteSignIn(GetTicketUser(password), isLong);
                }
                using (DbManager dbMgr = CreateDbManager()) {
                    // CryptType 1: passwords are stored as Base64(SHA-256(UTF-8))
                    if (password != null && dbMgr.Community.GetCryptType() == 1) {
                        using (var sha256 = new SHA256Managed()) {
                            password = Convert.ToBase64String(sha256.ComputeHash(Encoding.UTF8.GetBytes(password)));
                        }
                    }
                    return CompleteSignIn(dbMgr.Community.GetUser(userId, password), isLong);
                }
            });
        }

        public SignInResult SignInByPki(string userId, string encryptedPassword, bool isLong) {
            return RunInContext(delegate() {
                // The password arrives RSA-encrypted and is decrypted with the server's private
                // key. It goes to the user lookup without the crypt-type step in SignIn.
                string password = new RsaStringEncrypter(ExecutionContext.PrivateKey).Decrypt(encryptedPassword);
                using (DbManager dbMgr = CreateDbManager()) {
                    return CompleteSignIn(dbMgr.Community.GetUser(userId, password), isLong);
                }
            });
        }

        public SignInResult SignInByTicket(string ticket, bool isLong) {
            return RunInContext(delegate() {
                return CompleteSignIn(GetTicketUser(ticket), isLong);
            });
        }

        /// <summary>
        /// サインイン結果（失敗時は null、クッキーも消す）
        /// </summary>
        private static SignInResult CompleteSignIn(User user, bool isLong) {
            if (user == null) {
                // A failed sign-in also clears the ticket cookie, so no earlier session stays
                // active.
                SetCookie(TicketCookieName, null);
                return null;
            }
            // The new ticket uses the server's key and IV and records the current client address,
            // which later calls check through IsValid in GetTicketUser.
            string ticket = new Ticket(user.Key, GetClientAddress(), isLong).ToString(ExecutionContext.EncryptionKey, ExecutionContext.EncryptionIv);
            SetCookie(TicketCookieName, ticket);
            return new SignInResult { User = user, Ticket = ticket };
        }

        public void SignOut() {
            RunInContext(delegate() {
                SetCookie(TicketCookieName, null);
            });
        }

        public int GetCryptType() {
            return RunInContext(delegate() {
                using (DbManager dbMgr = CreateDbManager()) {
                    return dbMgr.Community.GetCryptType();
                }
            });
        }
        #endregion
    }
}
