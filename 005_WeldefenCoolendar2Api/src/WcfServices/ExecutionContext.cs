/*
 * Holds process-wide settings for the services, loaded once in the static constructor from
 * AppSettings: an RSA key pair, the database handler importer, topic and file-attachment feature
 * flags, size limits and folder paths. Any exception during loading is caught and only its message
 * is kept in FatalErrorMessage, so every setting assigned after the failing step keeps its default
 * value. The encryption key and IV are not loaded at startup. They are read from the database
 * server config on first access, and are created and stored there if they are absent.
 * CreateDbManager and that lazy load both depend on DbHandlerImporter having been set by the
 * constructor.
 */
namespace Weldefen.Coolendar2Api.WcfServices {
    using System;
    using System.Configuration;
    using Weldefen.Coolendar2Api.Data;
    using System.IO;
    using System.ServiceModel;
    using System.Security.Cryptography;
    using Weldefen.CoolendarCommonApi.Security;
    using Weldefen.Coolendar2Api.DataContracts;
    using System.Threading;
    using System.Security;
    using Weldefen.Coolendar2Api.Properties;

    /// <summary>
    /// サービスが使用するグローバル設定
    /// </summary>
    public static class ExecutionContext {
        /// <summary>
        /// Starts as true and changes only through the public setter.
        /// </summary>
        private static bool InternalIsLicensed = true;
        /// <summary>
        /// Guards the one-time load of the encryption key and IV in InitializeEncryptionValues.
        /// </summary>
        private static object EncryptionValuesLock = new object();
        private static string InternalEncryptionKey;
        private static string InternalEncryptionIv;

        /// <summary>
        /// Because of the catch-all, the type itself never fails to initialize. A missing factory
        /// name, for example, leaves DbHandlerImporter null and every flag false, and
        /// FatalErrorMessage is the only record of it.
        /// </summary>
        static ExecutionContext() {
            try {
                // Both keys are exported from the same encrypter instance created here. Nothing is
                // read from configuration, so the pair is whatever that new instance holds.
                var encrypter = new RsaStringEncrypter();
                ExecutionContext.PrivateKey = encrypter.ExportPrivateKey();
                ExecutionContext.PublicKey = encrypter.ExportPublicKey();

                ExecutionContext.CommunityDbHandlerFactoryName = ConfigurationManager.AppSettings[@"Coolendar2DbHandlerFactory_Community"];
                ExecutionContext.CoolendarDbHandlerFactoryName = ConfigurationManager.AppSettings[@"Coolendar2DbHandlerFactory_Coolendar"];
                // The handler folder falls back to "DbHandlers" when the setting is absent. The
                // two factory names have no fallback, and a blank one stops loading.
                ExecutionContext.DbHandlerFolderPath = ConfigurationManager.AppSettings[@"Coolendar2DbHandler_Path"] ?? @"DbHandlers";
                if (string.IsNullOrWhiteSpace(ExecutionContext.CommunityDbHandlerFactoryName)) {
                    throw new Exception(string.Format(Weldefen.Coolendar2Api.Properties.Resources.S_TheNameIsNotSpecified, @"Coolendar2DbHandlerFactory_Community"));
                }
                if (string.IsNullOrWhiteSpace(ExecutionContext.CoolendarDbHandlerFactoryName)) {
                    throw new Exception(string.Format(Weldefen.Coolendar2Api.Properties.Resources.S_TheNameIsNotSpecified, @"Coolendar2DbHandlerFactory_Coolendar"));
                }
                // The importer is built only after both factory names have passed the blank
                // checks.
                ExecutionContext.DbHandlerImporter = new DbHandlerImporter(ExecutionContext.CommunityDbHandlerFactoryName, ExecutionContext.CoolendarDbHandlerFactoryName, ExecutionContext.DbHandlerFolderPath);

                ExecutionContext.ServerName = ConfigurationManager.AppSettings[@"Coolendar2Metadata_ServerName"];
                ExecutionContext.ServerDescription = ConfigurationManager.AppSettings[@"Coolendar2Metadata_ServerDescription"];
                // Each topic flag below is AND-ed with this master flag, so a topic setting has
                // effect only while the master setting is on.
                ExecutionContext.IsTopicSupported = AppSettingsHelper.ParseBool(@"Coolendar2Metadata_IsTopicSupported", false, false).Value;
                ExecutionContext.IsBirthdayTopicSupported = ExecutionContext.IsTopicSupported && AppSettingsHelper.ParseBool(@"Coolendar2Metadata_IsBirthdayTopicSupported", false, false).Value;
                ExecutionContext.IsLongServiceTopicSupported = ExecutionContext.IsTopicSupported && AppSettingsHelper.ParseBool(@"Coolendar2Metadata_IsLongServiceTopicSupported", false, false).Value;
                ExecutionContext.IsLeaveTopicSupported = ExecutionContext.IsTopicSupported && AppSettingsHelper.ParseBool(@"Coolendar2Metadata_IsLeaveTopicSupported", false, false).Value;
                ExecutionContext.IsBusinessTripTopicSupported = ExecutionContext.IsTopicSupported && AppSettingsHelper.ParseBool(@"Coolendar2Metadata_IsBusinessTripTopicSupported", false, false).Value;
                ExecutionContext.IsResourceTopicSupported = ExecutionContext.IsTopicSupported && AppSettingsHelper.ParseBool(@"Coolendar2Metadata_IsResourceTopicSupported", false, false).Value;
                ExecutionContext.IsCustomTopicSupported = ExecutionContext.IsTopicSupported && AppSettingsHelper.ParseBool(@"Coolendar2Metadata_IsCustomTopicSupported", false, false).Value;
                // The master flag is recomputed as the OR of the topic flags. If the master is set
                // but every topic is off, it ends false. If the master is off, all topics are
                // already false and it stays false.
                ExecutionContext.IsTopicSupported = ExecutionContext.IsBirthdayTopicSupported ||
                                                    ExecutionContext.IsLongServiceTopicSupported ||
                                                    ExecutionContext.IsLeaveTopicSupported ||
                                                    ExecutionContext.IsBusinessTripTopicSupported ||
                                                    ExecutionContext.IsResourceTopicSupported ||
                                                    ExecutionContext.IsCustomTopicSupported;

                // Each limit is passed to its CoreMetadata validator right after parsing; an
                // exception from the validator lands in the outer catch.
                ExecutionContext.MaxReceivedFileSize = AppSettingsHelper.ParseLong(@"Coolendar2Metadata_MaxReceivedFileSize", false, 1, null, CoreMetadata.DefaultMaxReceivedFileSize).Value;
                CoreMetadata.ValidateMaxReceivedFileSize(ExecutionContext.MaxReceivedFileSize);
                ExecutionContext.MaxItemAttachedFileCount = AppSettingsHelper.ParseInt(@"Coolendar2Metadata_MaxItemAttachedFileCount", false, 1, null, CoreMetadata.DefaultMaxItemAttachedFileCount).Value;
                CoreMetadata.ValidateMaxItemAttachedFileCount(ExecutionContext.MaxItemAttachedFileCount);
                ExecutionContext.IsFileReceiveSupported = AppSettingsHelper.ParseBool(@"Coolendar2Metadata_IsFileReceiveSupported", false, false).Value;
                // This uses the same master/sub pattern as topics: each attachment kind counts
                // only when the file-receive setting is on.
                ExecutionContext.IsCalendarAttachedFileSupported = ExecutionContext.IsFileReceiveSupported && AppSettingsHelper.ParseBool(@"Coolendar2Metadata_IsCalendarAttachedFileSupported", false, false).Value;
                ExecutionContext.IsScheduleAttachedFileSupported = ExecutionContext.IsFileReceiveSupported && AppSettingsHelper.ParseBool(@"Coolendar2Metadata_IsScheduleAttachedFileSupported", false, false).Value;
                ExecutionContext.IsTaskAttachedFileSupported = ExecutionContext.IsFileReceiveSupported && AppSettingsHelper.ParseBool(@"Coolendar2Metadata_IsTaskAttachedFileSupported", false, false).Value;
                ExecutionContext.IsFolderSupported = ExecutionContext.IsFileReceiveSupported && AppSettingsHelper.ParseBool(@"Coolendar2Metadata_IsFolderSupported", false, false).Value;
                // File receiving stays enabled only if at least one attachment kind or folders
                // survived the AND above.
                ExecutionContext.IsFileReceiveSupported = ExecutionContext.IsCalendarAttachedFileSupported ||
                                                          ExecutionContext.IsScheduleAttachedFileSupported ||
                                                          ExecutionContext.IsTaskAttachedFileSupported ||
                                                          ExecutionContext.IsFolderSupported;

                // A missing data path becomes an empty string, and the uploaded-files folder is
                // derived from it by FileHelper.
                ExecutionContext.DataFolderPath = ConfigurationManager.AppSettings[@"Coolendar2Data_Path"] ?? "";
                ExecutionContext.UploadedFilesFolderPath = FileHelper.GetUploadedFilesFolderPath(ExecutionContext.DataFolderPath);
                // 書込みチェック
                if (ExecutionContext.IsFileReceiveSupported) {
                    // The folder checks run only when file receiving is still enabled after the
                    // recompute. CreateDirectory does not fail when the folder already exists.
                    try {
                        Directory.CreateDirectory(ExecutionContext.UploadedFilesFolderPath);
                    }
                    catch (Exception err) {
                        throw new Exception(string.Format(Weldefen.Coolendar2Api.Properties.Resources.ExecutionContext_S_FailedToInitializeFilesFolderByTheCause, err.Message));
                    }
                    try {
                        // This is a write probe: it creates and deletes a file named with a GUID
                        // in "N" form (32 hex digits, no extension). The missing .xml extension
                        // keeps it out of the FileStorage sweep.
                        string tmpPath = Path.Combine(ExecutionContext.UploadedFilesFolderPath, Guid.NewGuid().ToString(@"N"));
                        File.Create(tmpPath).Dispose();
                        File.Delete(tmpPath);
                    }
                    catch (Exception err) {
                        throw new Exception(string.Format(Weldefen.Coolendar2Api.Properties.Resources.ExecutionContext_S_NoWritePermissionInFilesFolderByTheCause, ExecutionContext.UploadedFilesFolderPath, err.Message));
                    }
                }

            }
            catch (Exception err) {
                // Only the message is kept; the exception type and stack trace are dropped.
                ExecutionContext.FatalErrorMessage = err.Message;
            }
        }//Const F

        /// <summary>
        /// ライセンスされているかどうか
        /// </summary>
        public static bool IsLicensed {
            get { return ExecutionContext.InternalIsLicensed; }
            set { ExecutionContext.InternalIsLicensed = value; }
        }

        /// <summary>
        /// 起動時のエラーメッセージ
        /// </summary>
        public static string FatalErrorMessage {
            get;
            set;
        }

        /// <summary>
        /// データベースマネージャを生成
        /// </summary>
        public static DbManager CreateDbManager() {
            // Each call returns a new DbManager built from the importer's two factory methods.
            // Callers in this code dispose it with using.
            return new DbManager(DbHandlerImporter.CreateCommunityDbHandler, DbHandlerImporter.CreateCoolendarDbHandler);
        }

        /// <summary>
        /// 暗号化の初期化（要ロック）
        /// </summary>
        private static void InitializeEncryptionValues() {
            // This is the fast path of a double-checked lock. The IV is assigned after the key, so
            // a non-null IV means both values are ready.
            if (InternalEncryptionIv != null) {
                // 初期化済み
                return;
            }

            // The finally block releases the monitor on every path, including the early return
            // after the second check.
            try {
                Monitor.Enter(EncryptionValuesLock);
                if (InternalEncryptionIv != null) {
                    // 初期化済み
                    return;
                }
                using (var dbMgr = new DbManager(DbHandlerImporter.CreateCommunityDbHandler, DbHandlerImporter.CreateCoolendarDbHandler)) {
                    // A missing or blank key gets a new GUID string. An existing record with a
                    // blank value is reused with the new value, and either way it is passed to
                    // AddServerConfig.
                    var key = dbMgr.GetServerConfig(@"Coolendar EncryptionKey");
                    if ((key == null) || string.IsNullOrWhiteSpace(key.Value)) {
                        if (key == null) {
                            key = new NameValue(true) { Name = @"Coolendar EncryptionKey" };
                        }
                        key.Value = Guid.NewGuid().ToString();
                        dbMgr.AddServerConfig(key);
                    }
                    // The key is stored before the IV is fetched. If the IV step throws, the IV
                    // stays null and the next access retries the whole load.
                    InternalEncryptionKey = key.Value;
                    var iv = dbMgr.GetServerConfig(@"Coolendar EncryptionIv");
                    if ((iv == null) || string.IsNullOrWhiteSpace(iv.Value)) {
                        if (iv == null) {
                            iv = new NameValue(true) { Name = @"Coolendar EncryptionIv" };
                        }
                        iv.Value = Guid.NewGuid().ToString();
                        dbMgr.AddServerConfig(iv);
                    }
                    // Setting the IV last is what makes the unlocked null check valid.
                    InternalEncryptionIv = iv.Value;
                }

            }
            finally {
                Monitor.Exit(EncryptionValuesLock);
            }
        }

        /// <summary>
        /// 暗号化キー
        /// </summary>
        public static string EncryptionKey {
            get {
                // The first access reaches the database, so database errors surface here to the
                // caller.
                ExecutionContext.InitializeEncryptionValues();
                return ExecutionContext.InternalEncryptionKey;
            }
        }

        /// <summary>
        /// 暗号化IV
        /// </summary>
        public static string EncryptionIv {
            get {
                ExecutionContext.InitializeEncryptionValues();
                return ExecutionContext.InternalEncryptionIv;
            }
        }

        /// <summary>
        /// 秘密鍵
        /// </summary>
        public static RSAParameters PrivateKey {
            // Assigned only by the static constructor; it stays default if RSA setup threw.
            get;
            private set;
        }

        /// <summary>
        /// 公開鍵
        /// </summary>
        public static string PublicKey {
            get;
            private set;
        }

        /// <summary>
        /// コミュニティーデータベースハンドラー名
        /// </summary>
        private static string CommunityDbHandlerFactoryName {
            get;
            set;
        }

        /// <summary>
        /// カレンダーデータベースハンドラー名
        /// </summary>
        private static string CoolendarDbHandlerFactoryName {
            get;
            set;
        }

        /// <summary>
        /// データベースハンドラーパス
        /// </summary>
        private static string DbHandlerFolderPath {
            get;
            set;
        }

        /// <summary>
        /// データベースハンドラーインポーター
        /// </summary>
        private static DbHandlerImporter DbHandlerImporter {
            get;
            set;
        }

        /// <summary>
        /// サーバー名
        /// </summary>
        public static string ServerName {
            get;
            private set;
        }

        /// <summary>
        /// サーバー説明
        /// </summary>
        public static string ServerDescription {
            get;
            private set;
        }

        /// <summary>
        /// トピック対応
        /// </summary>
        public static bool IsTopicSupported {
            get;
            private set;
        }

        /// <summary>
        /// 誕生日トピックの対応
        /// </summary>
        public static bool IsBirthdayTopicSupported {
            get;
            private set;
        }

        /// <summary>
        /// 永続勤続年数トピックの対応
        /// </summary>
        public static bool IsLongServiceTopicSupported {
            get;
            private set;
        }

        /// <summary>
        /// 休暇トピック
        /// </summary>
        public static bool IsLeaveTopicSupported {
            get;
            private set;
        }

        /// <summary>
        /// 出張トピック
        /// </summary>
        public static bool IsBusinessTripTopicSupported {
            get;
            private set;
        }

        /// <summary>
        /// リソーストピック
        /// </summary>
        public static bool IsResourceTopicSupported {
            get;
            private set;
        }

        /// <summary>
        /// パーソナルトピック
        /// </summary>
        public static bool IsCustomTopicSupported {
            get;
            private set;
        }

        /// <summary>
        /// データフォルダーのパス
        /// </summary>
        public static string DataFolderPath {
            get;
            private set;
        }

        /// <summary>
        /// 添付ファイルフォルダーのパス
        /// </summary>
        public static string UploadedFilesFolderPath {
            get;
            private set;
        }

        /// <summary>
        /// アップロードするファイルの最大サイズ
        /// </summary>
        public static long MaxReceivedFileSize {
            // Upload compares the declared size against this limit and also enforces it while
            // writing the stream.
            get;
            private set;
        }

        /// <summary>
        /// ファイルを添付できる件数上限
        /// </summary>
        public static int MaxItemAttachedFileCount {
            get;
            private set;
        }

        /// <summary>
        /// ファイル添付を許可するかどうか
        /// </summary>
        public static bool IsFileReceiveSupported {
            // The final value is the OR of the attachment and folder flags, not the raw setting.
            get;
            private set;
        }

        /// <summary>
        /// カレンダーにファイルを添付できるかどうか
        /// </summary>
        public static bool IsCalendarAttachedFileSupported {
            get;
            private set;
        }

        /// <summary>
        /// スケジュールにファイルを添付できるかどうか
        /// </summary>
        public static bool IsScheduleAttachedFileSupported {
            get;
            private set;
        }

        /// <summary>
        /// タスクにファイルを添付できるかどうか
        /// </summary>
        public static bool IsTaskAttachedFileSupported {
            get;
            private set;
        }

        /// <summary>
        /// フォルダを使うかどうか
        /// </summary>
        public static bool IsFolderSupported {
            get;
            private set;
        }
    }//ExecutionContext
}
