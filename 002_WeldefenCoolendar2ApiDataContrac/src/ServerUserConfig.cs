/*
 * Abstract base for the server-side user settings. It adds only the abstract ConfigName that each
 * derived type supplies, plus a null-checked Import and Equals that defer to DataContractBase. The
 * KnownType attributes list the derived types that DataContractSerializer may accept where a
 * member is declared as ServerUserConfig.
 */
using System;
using System.Runtime.Serialization;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.DataContracts
    {
    [DataContract]
    [KnownType(typeof(InitializationConfig))]
    [KnownType(typeof(RemindConfig))]
    [KnownType(typeof(ScheduleEditorConfig))]
    [KnownType(typeof(DataDisplayConfig))]
    [KnownType(typeof(DefaultColorConfig))]
    [KnownType(typeof(PublicScheduleConfig))]
    [KnownType(typeof(SyncConfig))]
    public abstract class ServerUserConfig : DataContractBase, IEquatable<ServerUserConfig>
        {
        #region Public Constructors

        public ServerUserConfig()
            {
            }

        public ServerUserConfig(Boolean createDefault)
            : base(createDefault)
            {
            }

        public ServerUserConfig(ServerUserConfig objectToImport)
            {
            this.Import(objectToImport);
            }

        #endregion Public Constructors

        #region Public Methods

        public void Import(ServerUserConfig objectToImport)
            {
            if (objectToImport == null)
                {
                throw new ArgumentNullException("objectToImport");
                }

            base.Import(objectToImport);
            }

        public override Int32 GetHashCode()
            {
            // Returns 0 for every instance, which always agrees with Equals; the derived classes
            // shown here override it with their own values.
            return 0;
            }

        public override Boolean Equals(Object obj)
            {
            return this.Equals(obj as ServerUserConfig);
            }

        public Boolean Equals(ServerUserConfig other)
            {
            if (other == null)
                {
                return false;
                }
            return base.Equals(other);
            }

        #endregion Public Methods

        #region Public Properties

        /// <summary>
        /// Each concrete type shown returns a fixed name, such as "Coolendar PublicScheduleConfig".
        /// </summary>
        public abstract String ConfigName { get; }

        #endregion Public Properties
        }
    }
