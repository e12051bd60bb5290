using System;
using System.Data;

namespace Weldefen.CoolendarMigrationApi.Data
{
    /// <summary>
    /// Defines DbSpecific.
    /// </summary>
    public interface IDbSpecific : IDisposable
    {
        /// <summary>
        /// Gets the DBMS.
        /// </summary>
        /// <value>The DBMS.</value>
        SupportedDbms Dbms { get; }

        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <value>The connection.</value>
        IDbConnection Connection { get; }
    }
}
