/*
 * Holds one client-side setting, IsMultiInstanceMode, stored in a file named RuntimeConfig.xml.
 * Load parses the file from the resolved read path, records the path flag in
 * IsBasePathFromAssembly and calls NormalizeNValidate. If reading, parsing or that call throws,
 * Load returns a config built with createDefault true instead. Save calls NormalizeNValidate
 * before serializing, so nothing is written if it throws.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.DataContracts
    {
    [DataContract]
    public class RuntimeConfig : ClientUserConfig, IEquatable<RuntimeConfig>
        {
        #region Internal Fields

        internal static readonly String FileName = "RuntimeConfig.xml";
        /// <summary>
        /// Prefixed with the directory separator and passed to GetFilePathForRead and
        /// GetFilePathForWrite.
        /// </summary>
        internal static readonly String AbsoluteFilePath = Path.DirectorySeparatorChar + FileName;

        #endregion Internal Fields

        #region Public Constructors

        public RuntimeConfig()
            {
            }

        public RuntimeConfig(Boolean createDefault)
            : base(createDefault)
            {
            }

        public RuntimeConfig(RuntimeConfig objectToImport)
            {
            this.Import(objectToImport);
            }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// 다수의 프로세스에서 프로그램을 실행할 수 있는지 여부
        /// </summary>
        [DataMember]
        public Boolean IsMultiInstanceMode
            {
            get
                {
                return this.isMultiInstanceMode;
                }
            set
                {
                this.SetProperty(ref this.isMultiInstanceMode, value);
                }
            }

        #endregion Public Properties

        #region Public Methods

        public static RuntimeConfig Load()
            {
            Boolean isBasePathFromAssembly;
            // Resolved before the try, so path-resolution errors propagate to the caller.
            var filePath = GetFilePathForRead(AbsoluteFilePath, out isBasePathFromAssembly);
            try
                {
                var config = Parse<RuntimeConfig>(ReadFromFile(filePath));
                config.IsBasePathFromAssembly = isBasePathFromAssembly;
                config.NormalizeNValidate();
                return config;
                }
            catch
                {
                // Any exception after path resolution ends here; the fallback keeps the same
                // IsBasePathFromAssembly value a successful load would have had.
                return new RuntimeConfig(true) { IsBasePathFromAssembly = isBasePathFromAssembly };
                }
            }

        public void Save()
            {
            this.NormalizeNValidate();
            // Reached only if NormalizeNValidate returned without throwing.
            WriteToFile(GetFilePathForWrite(AbsoluteFilePath), this.Serialize());
            }

        public void Import(RuntimeConfig objectToImport)
            {
            if (objectToImport == null)
                {
                throw new ArgumentNullException("objectToImport");
                }

            base.Import(objectToImport);

            // The only field of this class is a Boolean, so a plain assignment completes the copy.
            this.IsMultiInstanceMode = objectToImport.IsMultiInstanceMode;
            }

        public override Int32 GetHashCode()
            {
            // Only two hash values exist, 1 or -1, and the base state is ignored; equal objects
            // still share a hash because Equals also compares this flag.
            return this.IsMultiInstanceMode ? 1 : -1;
            }

        public override Boolean Equals(Object obj)
            {
            return this.Equals(obj as RuntimeConfig);
            }

        public Boolean Equals(RuntimeConfig other)
            {
            if (other == null)
                {
                return false;
                }
            return base.Equals(other) && this.IsMultiInstanceMode == other.IsMultiInstanceMode;
            }

        #endregion Public Methods

        #region Public Fields

        /// <summary>
        /// <see cref="IsMultiInstanceMode"/>의 기본값입니다.
        /// </summary>
        public const Boolean DefaultIsMultiInstanceMode = false;

        #endregion Public Fields

        #region Private Fields

        /// <summary>
        /// Backing field of IsMultiInstanceMode; ResetToDefaults sets it to
        /// DefaultIsMultiInstanceMode, which is false.
        /// </summary>
        private Boolean isMultiInstanceMode;

        #endregion Private Fields

        #region Public Methods

        public override void ResetToDefaults()
            {
            base.ResetToDefaults();

            this.IsMultiInstanceMode = DefaultIsMultiInstanceMode;
            }

        #endregion Public Methods
        }
    }
