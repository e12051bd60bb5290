namespace Weldefen.Coolendar2Api.Client
{
    using Weldefen.Coolendar2Api.Properties;

    /// <summary>
    /// Provides a set of extension methods for values of the
    /// <see cref="ConnectionState"/> enumeration.
    /// </summary>
    public static class ConnectionStateExtensions
    {
        /// <summary>
        /// Converts the connection state described by the <paramref name="connectionState"/>
        /// parameter to its localized string representation.
        /// </summary>
        /// <param name="connectionState">
        /// A value of the <see cref="ConnectionState"/> enumeration to convert.
        /// </param>
        /// <returns>
        /// The localized string representation of the connection state described by the
        /// current <paramref name="connectionState"/> parameter.
        /// </returns>
        public static string ToLocalizedString(this ConnectionState connectionState)
        {
            // States without a case here, for example ones added to the enum later, display their
            // enum name.
            switch (connectionState)
            {
                case ConnectionState.Connected: return Resources.ConnectionState_S_Connected;
                case ConnectionState.Disconnected: return Resources.ConnectionState_S_Disconnected;
                case ConnectionState.DisconnectedByNoLicense: return Resources.ConnectionState_S_DisconnectedByNoLicense;
                case ConnectionState.DisconnectedByFatalError: return Resources.ConnectionState_S_DisconnectedByFatalError;
                default: return connectionState.ToString();
            }
        }
    }
}
