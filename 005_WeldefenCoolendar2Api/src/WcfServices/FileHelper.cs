/*
 * Builds the on-disk paths of uploaded files under a data folder and deletes them. Each upload is
 * kept in the "Uploaded Files" subfolder as two files named by its integer key: the data file with
 * no extension and a metadata file with ".xml" appended.
 */
namespace Weldefen.Coolendar2Api.WcfServices {
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// アップロードファイルのパス
    /// </summary>
    public static class FileHelper {
        private const string UploadedFilesFolderName = @"Uploaded Files";
        private const string FileMetadataFileExtension = @".xml";

        /// <summary>
        /// アップロードフォルダーのパス
        /// </summary>
        public static string GetUploadedFilesFolderPath(string dataFolderPath) {
            return Path.Combine(dataFolderPath, UploadedFilesFolderName);
        }

        /// <summary>
        /// ファイルデータのパス（キー名、拡張子なし）
        /// </summary>
        public static string GetFilePath(string dataFolderPath, int fileInfoKey) {
            // The invariant culture keeps the file name as plain digits whatever the thread
            // culture is, e.g. key 42 gives "…/Uploaded Files/42" and -5 gives "…/-5".
            return Path.Combine(GetUploadedFilesFolderPath(dataFolderPath), fileInfoKey.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// ファイル情報のパス（キー名.xml、掃除スレッドが列挙する）
        /// </summary>
        public static string GetFileMetadataFilePath(string dataFolderPath, int fileInfoKey) {
            // Key 42 gives "…/Uploaded Files/42.xml".
            return GetFilePath(dataFolderPath, fileInfoKey) + FileMetadataFileExtension;
        }

        /// <summary>
        /// ファイルデータとファイル情報を削除
        /// </summary>
        public static void DeleteFile(string dataFolderPath, int fileInfoKey) {
            // The data file goes first, so if this call throws, the metadata file is left in
            // place.
            File.Delete(GetFilePath(dataFolderPath, fileInfoKey));
            File.Delete(GetFileMetadataFilePath(dataFolderPath, fileInfoKey));
        }
    }
}
