/*
 * Serves the content of attached files. Content is stored under the data folder by integer file
 * info key, while the file info records live in the database. Upload checks the record and edit
 * rights, copies the request stream to disk with a size cap, writes an XML metadata file, then
 * re-reads the record and marks it uploaded. The download methods share GetFileStream, which
 * checks the uploaded flag, view rights and the length on disk, then return the whole stream, a
 * stream seeked to an offset, or a bounded range. A background thread started once per AppDomain
 * removes files whose info is at least an hour old and has no file links.
 */
namespace Weldefen.Coolendar2Api.WcfServices {
    using Weldefen.Coolendar2Api.Data;
    using Weldefen.Coolendar2Api.DataContracts;
    using Weldefen.Coolendar2Api.Properties;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Activation;
    using System.Text;
    using System.Threading;
    using FileInfo = Weldefen.Coolendar2Api.DataContracts.FileInfo;

    /// <summary>
    /// PerCall gives each request a new instance; shared state lives in the static
    /// ExecutionContext.
    /// </summary>
    [ServiceBehavior(Namespace = "http://weldefen.com/WCF/Coolendar2", InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Single)]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class FileStorage : ServiceBase, IFileStorage, IServiceBase {

        /// <summary>
        /// 静的コンストラクタ
        /// </summary>
        static FileStorage() {
            // This runs once, on first use of the type. Reading ExecutionContext here triggers its
            // own static initialization first.
            RunUploadedFileSweepThread();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FileStorage() {
        }

        /// <summary>
        /// ファイルがアップロードされているかをチェックするスレッドを実行
        /// </summary>
        private static void RunUploadedFileSweepThread() {
            // ファイル対応でなければ実行しない
            if (!ExecutionContext.IsFileReceiveSupported) {
                // When file receiving is disabled, no sweep thread is ever started.
                return;
            }

            // The thread is a background thread, so it does not keep the process alive. Any
            // uncaught exception ends it for good, leaving only a message in FatalErrorMessage.
            new Thread(delegate() {
                try {
                    // A single-element array is reused as the key list for GetFileLink on every
                    // candidate.
                    int[] fileInfoKeys = new int[1];
                    while (true) {
                        using (DbManager dbMgr = CreateDbManager()) {
                            // Only .xml files whose base name parses as an integer are considered;
                            // for example "42.xml" yields key 42 and other names are skipped.
                            foreach (string metadataFilePath in Directory.EnumerateFiles(ExecutionContext.UploadedFilesFolderPath, "*.xml")) {
                                int key;
                                if (int.TryParse(Path.GetFileNameWithoutExtension(metadataFilePath), out key)) {
                                    // ファイル情報の登録から１時間が経つ場合、
                                    // ファイルリンクが存在しなければ、ファイル情報もファイルも削除する
                                    FileInfo fileInfo = dbMgr.GetFileInfo(key);
                                    // Age is measured in local time against LocalCreateDate. A
                                    // record created at 10:00 and seen at 10:59 survives until the
                                    // next pass, about an hour later.
                                    if (fileInfo != null && DateTime.Now - fileInfo.LocalCreateDate >= TimeSpan.FromHours(1)) {
                                        fileInfoKeys[0] = key;
                                        IList<FileLink> fileLinks = dbMgr.GetFileLink(fileInfoKeys);
                                        // With no links, the content is deleted before the info
                                        // record. Errors are swallowed so the scan goes on; if
                                        // DeleteFile throws, the record remains and is retried on
                                        // a later pass.
                                        if (!fileLinks.Any()) {
                                            // ファイルが存在すれば削除
                                            try { FileHelper.DeleteFile(ExecutionContext.DataFolderPath, key); dbMgr.DeleteFileInfo(key); }
                                            catch { }
                                            // Pauses one second after each deletion attempt.
                                            Thread.Sleep(1000);
                                        }
                                    }
                                }

                            }//foreach GetFiles
                        }//using DbMgr

                        // 1時間程寝かす
                        Thread.Sleep(60000 * 60);
                    }//while
                }
                catch (Exception err) {
                    // This records why the sweep stopped; nothing restarts it.
                    ExecutionContext.FatalErrorMessage = err.Message;
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// ファイルをアップロードする
        /// </summary>
        public void Upload(WcfServices.DataContracts.FileUploadMessage message) {
            // This first database pass rejects a missing record, an already uploaded file, a
            // declared size over the limit, or a user without edit rights. No file is touched
            // before it succeeds.
            RunInContext(delegate() {
                // ファイル対応をしているかチェック
                ValidateIsAuthenticated();
                ValidateIsFileReceiveSupported();

                FileInfo item = null;
                using (DbManager dbMgr = CreateDbManager()) {
                    item = dbMgr.GetFileInfo(message.FileInfoKey);
                    if (item == null) {
                        throw new FaultException(Resources.FileStorage_S_FileInfoDoesNotExist);
                    }
                    else if (item.IsUploaded) {
                        throw new FaultException(Resources.FileStorage_S_FileIsAlreadyUploaded);
                    }

                    // ファイルのサイズ上限チェック
                    if (item.Size > ExecutionContext.MaxReceivedFileSize) {
                        throw new FaultException(Resources.S_FileSizeExceedsMaxFileSize);
                    }

                    // ユーザーが編集できるファイルかチェック
                    Authorizer.ValidateEditFileInfo(Context.UserKey, Context.IsAdmin, new FileInfo[] { item });
                }

                // ファイルを生成
                string path = FileHelper.GetFilePath(ExecutionContext.DataFolderPath, message.FileInfoKey);
                // A leftover file from an earlier attempt is removed before the new copy is
                // created.
                if (File.Exists(path)) {
                    FileHelper.DeleteFile(ExecutionContext.DataFolderPath, message.FileInfoKey);
                }
                try {
                    long fileSize = 0;
                    // ファイルデータを作成
                    using (SizeConstraintedSequentialWriteStream fileStream = new SizeConstraintedSequentialWriteStream(File.Create(path), ExecutionContext.MaxReceivedFileSize)) {
                        message.Stream.CopyTo(fileStream);
                        fileSize = fileStream.Position;
                    }
                    // ファイル情報を作成
                    string metadataPath = FileHelper.GetFileMetadataFilePath(ExecutionContext.DataFolderPath, message.FileInfoKey);
                    // The metadata is written as UTF-16 (Encoding.Unicode) and overwrites any
                    // existing file. It holds the declared name and size from the first read.
                    using (StreamWriter metadataWriter = new StreamWriter(metadataPath, false, Encoding.Unicode)) {
                        metadataWriter.Write(
                            new WcfServices.DataContracts.FileMetadata(true) {
                                Name = item.Name,
                                Size = item.Size
                            }.Serialize()
                        );
                    }

                    // ファイル情報を更新
                    using (DbManager dbMgr = CreateDbManager()) {
                        // The record is read again after the copy and compared with the bytes
                        // actually written. Edit rights are checked once more, and only then is
                        // IsUploaded set.
                        item = dbMgr.GetFileInfo(message.FileInfoKey);
                        if (item == null) {
                            throw new FaultException(Resources.FileStorage_S_FileInfoDoesNotExist);
                        }
                        else if (item.Size != fileSize) {
                            throw new FaultException(Resources.FileStorage_S_InconsistenceFileSize);
                        }

                        // ユーザーが編集できるファイルかチェック
                        Authorizer.ValidateEditFileInfo(Context.UserKey, Context.IsAdmin, new FileInfo[] { item });

                        item.IsUploaded = true;
                        dbMgr.EditFileInfo(item);
                    }
                }
                catch (Exception err) {
                    // エラーが出れば削除
                    FileHelper.DeleteFile(ExecutionContext.DataFolderPath, message.FileInfoKey);
                    // Every failure after file creation deletes the content and is rethrown as a
                    // FaultException that carries only the message, including FaultExceptions
                    // raised inside. Failures in the first database pass delete nothing.
                    throw new FaultException(err.Message);
                }
            });
        }

        /// <summary>
        /// ファイルを取得する
        /// </summary>
        /// <returns>ファイルストリーム</returns>
        private FileStream GetFileStream(int fileInfoKey) {
            // 認証済みかチェック
            ValidateIsAuthenticated();

            // ファイルを取得
            FileInfo item = null;
            // Shared by all three download methods. The caller owns the returned stream, and the
            // stream is disposed here only when a check fails.
            using (DbManager dbMgr = CreateDbManager()) {
                item = dbMgr.GetFileInfo(fileInfoKey);
                if (item == null) {
                    throw new FaultException(Resources.FileStorage_S_FileInfoDoesNotExist);
                }
                else if (!item.IsUploaded) {
                    throw new FaultException(Resources.FileStorage_S_FileIsNotUploaded);
                }

                // ユーザーが取得できるファイルかチェック
                Authorizer.ValidateViewFileInfo(dbMgr, Context.UserKey, Context.IsAdmin, new FileInfo[] { item });
            }

            // ファイル取得
            string path = FileHelper.GetFilePath(ExecutionContext.DataFolderPath, fileInfoKey);
            if (!File.Exists(path)) {
                throw new FaultException(Resources.FileStorage_S_FileDoesNotExist);
            }

            // FileShare.Read lets several downloads read the same file at once.
            FileStream stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            // A mismatch between the recorded size and the length on disk is rejected.
            if (item.Size != stream.Length) {
                stream.Dispose();
                throw new FaultException(Resources.FileStorage_S_InconsistenceFileSize);
            }

            return stream;
        }

        /// <summary>
        /// ファイルをダウンロードする
        /// </summary>
        /// <returns>ファイルストリーム</returns>
        public Stream Download(int fileInfoKey) {
            return RunInContext(delegate() {
                return GetFileStream(fileInfoKey);
            });
        }

        /// <summary>
        /// 指定した位置からダウンロードする
        /// </summary>
        /// <returns>ファイルストリーム</returns>
        public Stream DownloadFrom(int fileInfoKey, long offset) {
            return RunInContext(delegate() {
                // offsetチェック
                if (offset < 0) {
                    throw new FaultException(Resources.S_OffsetMustBeGreaterThanOrEqualToZero);
                }

                FileStream stream = GetFileStream(fileInfoKey);
                // 空の場合オフセット０の時は戻す
                if (stream.Length == 0 && offset == 0) {
                    return stream;
                }

                // 指定位置チェック
                if (offset >= stream.Length) {
                    stream.Dispose();
                    throw new FaultException(Resources.S_OffsetCanNotBeGreaterThanOrEqualToFileLength);
                }
                // ストリームを指定位置に変更
                stream.Seek(offset, SeekOrigin.Begin);
                return stream;
            });
        }

        /// <summary>
        /// 指定した位置から指定したバイト数のファイルストリームを取得する
        /// </summary>
        /// <returns>ファイルストリーム</returns>
        public Stream DownloadPart(int fileInfoKey, long offset, long count) {
            return RunInContext(delegate() {
                // offset、countチェック
                if (offset < 0) {
                    throw new FaultException(Resources.S_OffsetMustBeGreaterThanOrEqualToZero);
                }
                if (count < 0) {
                    throw new FaultException(Resources.S_CountMustBeGreaterThanOrEqualToZero);
                }

                FileStream stream = GetFileStream(fileInfoKey);
                // オフセット１以上、指定位置がファイルサイズ以上の場合エラー
                // オフセット０の時はファイルサイズ０以外エラー
                if ((stream.Length > 0 && offset >= stream.Length) ||
                    (stream.Length == 0 && offset != 0)) {
                    stream.Dispose();
                    throw new FaultException(Resources.S_OffsetCanNotBeGreaterThanOrEqualToFileLength);
                }
                if (offset + count > stream.Length) {
                    stream.Dispose();
                    throw new FaultException(Resources.S_OffsetPlusCountCanBeNotGreaterThanFileLength);
                }
                // The open stream is handed to PartialSequentialReadStream together with the
                // checked offset and count.
                return new PartialSequentialReadStream(stream, offset, count);
            });
        }
    }
}
