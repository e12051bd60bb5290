using System;

namespace Weldefen.CoolendarMigrationApi.Data
{
    /// <summary>
    /// Defines CoolendarDbSpecific.<br />
    /// CoolendarDbSpecific includes the version handling functions.<br />
    /// The handing of the metadata is not added here, and should be added in the CoolendarDbHandler
    /// that handles the DB.
    /// </summary>
    public interface ICoolendarDbSpecific : IDbSpecific
    {
        /// <summary>
        /// Creates the specified version CoolendarDb schema.
        /// </summary>
        /// <param name="version">The specified version.</param>
        void CreateSchema(Version version);

        /// <summary>
        /// Deletes the specified version CoolendarDb schema.
        /// </summary>
        /// <param name="version">The specified version.</param>
        /// <param name="ignoreException">true to ignore exceptions that occurs if any; false otherwise.</param>
        void DeleteSchema(Version version, bool ignoreException);
    }
}
