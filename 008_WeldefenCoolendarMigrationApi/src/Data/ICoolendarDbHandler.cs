using System.Collections.Generic;
using Weldefen.CoolendarMigrationApi.DataContracts;

namespace Weldefen.CoolendarMigrationApi.Data
{
    /// <summary>
    /// Defines CoolendarDbHandler.<br />
    /// CoolendarDbHandler includes the handling functions of more than the
    /// version independency and the version differentiation.<br />
    /// -Non-elledor/elledor is a difference of the handling functions of
    /// the schema use.<br />
    /// -The difference in the version of the schema exists, refer to CoolendarDbStandard
    /// </summary>
    public interface ICoolendarDbHandler : IDbHandler
    {
        /// <summary>
        /// Creates CoolendarDb schema.
        /// </summary>
        void CreateSchema();

        /// <summary>
        /// Deletes CoolendarDb schema.
        /// </summary>
        /// <param name="ignoreException">true to ignore exceptions that occurs if any; false otherwise.</param>
        void DeleteSchema(bool ignoreException);

        /// <summary>
        /// Gets the enumerable for CoolendarDb Metadata.
        /// </summary>
        /// <returns>The enumerable for CoolendarDb Metadata.</returns>
        IEnumerable<Metadata> GetMetadataEnumerable();

        /// <summary>
        /// Gets the enumerable for CoolendarDb DataContract.
        /// </summary>
        /// <returns>The enumerable for CoolendarDb DataContract.</returns>
        /// <exception cref="System.ServiceModel.FaultException">Failed to read data from CoolendarDb.</exception>
        IEnumerable<DataContractBase> GetDataContractEnumerable();

        /// <summary>
        /// Applies CoolendarDb DataContract.
        /// </summary>
        /// <param name="dataContract">CoolendarDb DataContract.</param>
        /// <exception cref="System.ServiceModel.FaultException">Failed to write data to CoolendarDb.</exception>
        void ApplyDataContract(DataContractBase dataContract);
    }
}
