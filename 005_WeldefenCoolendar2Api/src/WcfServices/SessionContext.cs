namespace Weldefen.Coolendar2Api.WcfServices {
    using System;

    /// <summary>
    /// The signed-in state of the call being served. RunInContext sets it for the duration of an
    /// operation, so the DB handlers can read it through Current.
    /// </summary>
    public class SessionContext {
        [ThreadStatic]
        private static SessionContext current;

        /// <summary>
        /// The context of the operation running on this thread, or null outside an operation.
        /// </summary>
        public static SessionContext Current {
            get { return current; }
            internal set { current = value; }
        }

        /// <summary>
        /// Whether the caller has signed in
        /// </summary>
        public bool IsAuthenticated {
            get;
            internal set;
        }

        /// <summary>
        /// The key of the signed-in user
        /// </summary>
        public int UserKey {
            get;
            internal set;
        }

        /// <summary>
        /// Whether the signed-in user is an administrator
        /// </summary>
        public bool IsAdmin {
            get;
            internal set;
        }
    }
}
