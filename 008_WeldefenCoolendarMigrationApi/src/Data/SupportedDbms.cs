namespace Weldefen.CoolendarMigrationApi.Data
{
    /// <summary>
    /// Represents the supported DBMS.
    /// </summary>
    public enum SupportedDbms
    {
        /// <summary>
        /// Microsoft SQL Server.
        /// </summary>
        SqlServer,

        /// <summary>
        /// Microsoft SQL Server Compact Edition.
        /// </summary>
        SqlCe
    }
}
