/*
 * Keeps, for one client user, the set of notice keys already read, stored in a file named
 * NoticeConfig.xml. Load resolves the read path, parses the file, records where the path came from
 * in IsBasePathFromAssembly and calls NormalizeNValidate. Any failure after the path is resolved
 * yields a default instance instead. Save calls NormalizeNValidate before serializing, so an
 * instance that throws there is never written. Normalize turns a null key list into an empty one
 * and drops repeated keys, while Validate adds only a null check on that list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
    {
    /// <summary>
    /// 사용자단 공지사항 읽기 기능과 관련된 환경 설정값을 저장하는 클래스입니다.
    /// </summary>
    [DataContract]
    public class NoticeConfig : ClientUserConfig, IEquatable<NoticeConfig>
        {
        #region Internal Fields

        internal static readonly String FileName = "NoticeConfig.xml";
        /// <summary>
        /// Prefixed with the platform's directory separator, e.g. "\NoticeConfig.xml" on Windows,
        /// and handed to GetFilePathForRead and GetFilePathForWrite as the file's location.
        /// </summary>
        internal static readonly String AbsoluteFilePath = Path.DirectorySeparatorChar + FileName;

        #endregion Internal Fields

        #region Private Fields

        /// <summary>
        /// Backing field of ReadNoticeKeys; it can be null until Normalize, ResetToDefaults or
        /// Import assigns it.
        /// </summary>
        private IList<Int32> readNoticeKeys;

        #endregion Private Fields

        #region Public Constructors

        public NoticeConfig()
            {
            }

        /// <summary>
        /// createDefault is passed to the base constructor unchanged; Load uses true for its
        /// fallback instance.
        /// </summary>
        public NoticeConfig(Boolean createDefault)
            : base(createDefault)
            {
            }

        public NoticeConfig(NoticeConfig objectToImport)
            {
            // Import throws ArgumentNullException for a null source, so this constructor does too.
            this.Import(objectToImport);
            }

        #endregion Public Constructors

        #region Public Properties

        /// <example>{ 12345 , 12346 , 12347 }</example>
        [DataMember]
        public IList<Int32> ReadNoticeKeys
            {
            get
                {
                return this.readNoticeKeys;
                }
            set
                {
                this.SetProperty(ref this.readNoticeKeys, value);
                }
            }

        #endregion Public Properties

        #region Public Methods

        public static NoticeConfig Load()
            {
            Boolean isBasePathFromAssembly;
            // Resolved outside the try block, so an exception from path resolution reaches the
            // caller rather than producing a default instance.
            var filePath = GetFilePathForRead(AbsoluteFilePath, out isBasePathFromAssembly);
            try
                {
                var config = Parse<NoticeConfig>(ReadFromFile(filePath));
                config.IsBasePathFromAssembly = isBasePathFromAssembly;
                config.NormalizeNValidate();
                return config;
                }
            catch
                {
                // The bare catch covers reading, parsing and NormalizeNValidate alike, so a
                // missing, unreadable or invalid file all end here with a config built with
                // createDefault true that keeps the same path flag.
                return new NoticeConfig(true) { IsBasePathFromAssembly = isBasePathFromAssembly };
                }
            }

        public void Save()
            {
            this.NormalizeNValidate();
            // Runs only after NormalizeNValidate returns; if that call throws, the file is left
            // untouched.
            WriteToFile(GetFilePathForWrite(AbsoluteFilePath), this.Serialize());
            }

        public override void Normalize()
            {
            base.Normalize();

            if (this.ReadNoticeKeys == null)
                {
                this.ReadNoticeKeys = Data.EmptyArray<Int32>.Value;
                }

            // Removes repeated keys, e.g. { 12345, 12346, 12345 } leaves 12345 and 12346; the
            // property is replaced by a new array either way.
            this.ReadNoticeKeys = this.ReadNoticeKeys.Distinct().ToArray();
            }

        public void Import(NoticeConfig objectToImport)
            {
            if (objectToImport == null)
                {
                throw new ArgumentNullException("objectToImport");
                }

            base.Import(objectToImport);

            // ToArray copies the keys so later edits to either object's list do not reach the
            // other; a null list stays null rather than becoming empty.
            this.ReadNoticeKeys = (objectToImport.ReadNoticeKeys != null) ? objectToImport.ReadNoticeKeys.ToArray() : null;
            }

        public override Int32 GetHashCode()
            {
            // Returns -1 for a null list, otherwise the hash of the list object itself; the base
            // class state is not mixed in.
            if (this.ReadNoticeKeys == null)
                return -1;
            return this.ReadNoticeKeys.GetHashCode();
            }

        public override Boolean Equals(Object obj)
            {
            return this.Equals(obj as NoticeConfig);
            }

        public Boolean Equals(NoticeConfig other)
            {
            if (other == null)
                {
                return false;
                }
            // A null other returns false first; otherwise both the base state and the key lists,
            // compared through DataContractBase.Equals, must match.
            return base.Equals(other) && DataContractBase.Equals(this.ReadNoticeKeys, other.ReadNoticeKeys);
            }

        public static void ValidateReadNoticeKeys(IList<Int32> readNoticeKeys)
            {
            if (readNoticeKeys == null)
                {
                // Only null is rejected, with a plain Exception; an empty list or repeated keys
                // pass.
                throw new Exception(String.Format(Resources.S_TheNameCanNotBeNull, "readNoticeKeys"));
                }
            }

        public void ValidateReadNoticeKeys()
            {
            ValidateReadNoticeKeys(this.ReadNoticeKeys);
            }

        #endregion Public Methods

        #region Protected Methods

        public override void Validate()
            {
            base.Validate();

            this.ValidateReadNoticeKeys();
            }

        #endregion Protected Methods

        #region Public Methods

        public override void ResetToDefaults()
            {
            base.ResetToDefaults();

            this.ReadNoticeKeys = Data.EmptyArray<Int32>.Value;
            }

        #endregion Public Methods
        }
    }
