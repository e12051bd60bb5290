using System;
using System.Collections.Generic;
using System.Data;
using Weldefen.CoolendarMigrationApi.DataContracts;

namespace Weldefen.CoolendarMigrationApi.Data
{
    /// <summary>
    /// Base of the version handlers: the SQL helpers run on the connection of the DbSpecific, and
    /// the metadata rows are the base records of every version.
    /// </summary>
    public abstract class CoolendarDbHandler : ICoolendarDbHandler
    {
        protected CoolendarDbHandler(ICoolendarDbSpecific dbSpecific)
        {
            if (dbSpecific == null)
                throw new ArgumentNullException("dbSpecific");

            CoolendarDbSpecific = dbSpecific;
        }

        private ICoolendarDbSpecific CoolendarDbSpecific { get; set; }

        public abstract void CreateSchema();

        public abstract void DeleteSchema(bool ignoreException);

        public abstract IEnumerable<Metadata> GetMetadataEnumerable();

        /// <summary>
        /// Yields the metadata rows; a database without any is broken.
        /// </summary>
        public virtual IEnumerable<DataContractBase> GetDataContractEnumerable()
        {
            var isEmpty = true;
            foreach (var metadata in GetMetadataEnumerable())
            {
                isEmpty = false;
                yield return metadata;
            }

            if (isEmpty)
                throw new Exception(Properties.Resources.S_NoMetadataInDb);
        }

        /// <summary>
        /// Metadata rows are not written: the target's schema script has already written its own
        /// Version and IsElledor rows, which must stand.
        /// </summary>
        public virtual void ApplyDataContract(DataContractBase dataContract)
        {
            if (dataContract is Metadata)
                return;

            throw new Exception(Properties.Resources.S_TheDataContractTypeIsUnknown);
        }

        protected IDbCommand CreateCommand()
        {
            return DbHelper.CreateCommand(CoolendarDbSpecific.Connection);
        }

        protected static IDbDataParameter CreateParameter(IDbCommand dbCommand, string parameterName, DbType dbType, object value)
        {
            return DbHelper.CreateParameter(dbCommand, parameterName, dbType, value);
        }

        protected IDataReader ExecuteReader(IDbCommand command)
        {
            return DbHelper.ExecuteReader(command);
        }

        protected int ExecuteNonQuery(IDbCommand command)
        {
            return DbHelper.ExecuteNonQuery(command);
        }

        protected string ToParameterName(string name)
        {
            return CoolendarDbSpecific.Dbms.ToParameterName(name);
        }

        public void Dispose()
        {
            CoolendarDbSpecific.Dispose();
        }
    }
}
