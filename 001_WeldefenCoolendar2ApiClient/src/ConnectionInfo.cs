using System;

namespace Weldefen.Coolendar2Api.Client
{
    /// <summary>
    /// Specifies status information for a connection.
    /// </summary>
    public class ConnectionInfo
    {
        /// <summary>
        /// Represents an instance of the <see cref="ConnectionInfo"/>
        /// class for the connected state.
        /// </summary>
        public static readonly ConnectionInfo Connected =
            new ConnectionInfo(ConnectionState.Connected);

        /// <summary>
        /// Represents an instance of the <see cref="ConnectionInfo"/>
        /// class for the disconnected state.
        /// </summary>
        public static readonly ConnectionInfo Disconnected =
            new ConnectionInfo(ConnectionState.Disconnected);

        /// <summary>
        /// The message is taken from the localized state text, so it follows the current resource
        /// culture at construction time.
        /// </summary>
        internal ConnectionInfo(ConnectionState state)
        {
            State = state;
            Message = state.ToLocalizedString();
        }

        internal ConnectionInfo(ConnectionState state, string message)
        {
            // A null message is rejected, so instances built through this overload never hold a
            // null Message.
            if (message == null)
                throw new ArgumentNullException(nameof(message));

            State = state;
            Message = message;
        }

        /// <summary>
        /// Gets the high level status of the connection indicated by this instance,
        /// whether it is connected or disconnected.
        /// </summary>
        public ConnectionState State { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the connection is connected.
        /// </summary>
        public bool IsConnected => State == ConnectionState.Connected;

        /// <summary>
        /// Gets a value indicating whether the connection is disconnected.
        /// </summary>
        public bool IsDisconnected => State != ConnectionState.Connected;

        /// <summary>
        /// Gets a string describing current status.
        /// </summary>
        public string Message { get; private set; }

        #region Object Members

        /// <override />
        public override int GetHashCode()
        {
            // Message is never null for instances built by the constructors shown; the -1 only
            // guards the hash against that case.
            return Convert.ToInt32(State) ^ (Message != null ? Message.GetHashCode() : -1);
        }

        /// <override />
        public override bool Equals(object obj)
        {
            // Two instances are equal only when both the state and the message text match, so the
            // same state with different messages is unequal.
            var info = obj as ConnectionInfo;
            if (info == null)
                return false;

            return State == info.State && Message == info.Message;
        }

        #endregion
    }
}
