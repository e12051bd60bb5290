/*
 * Tags reporting a finished upload, which identify the file info by its integer key. The file-path
 * and stream variants also record the source of the upload.
 */
namespace Weldefen.Coolendar2Api.Client.Tags
{
    using System;
    using System.IO;

    public abstract class UploadedTag : Tag
    {
        /// <summary>
        /// The key is not validated, so any int, including zero or a negative value, is accepted.
        /// </summary>
        internal UploadedTag(int fileInfoKey)
        {
            this.FileInfoKey = fileInfoKey;
        }
        
        public int FileInfoKey
        {
            get;
            
            private set;
        }
    }
    
    public class FileUploadedTag : UploadedTag
    {
        internal FileUploadedTag(int fileInfoKey, string filePath)
            : base(fileInfoKey)
        {
            // A null path is rejected, so FilePath is never null; an empty string is still
            // accepted.
            if (filePath == null)
                throw new ArgumentNullException("filePath");

            this.FilePath = filePath;
        }
        
        public string FilePath
        {
            get;
            
            private set;
        }
    }

    public class StreamUploadedTag : UploadedTag
    {
        internal StreamUploadedTag(int fileInfoKey, Stream stream)
            : base(fileInfoKey)
        {
            // A null stream is rejected. The reference is stored as given, and this class neither
            // disposes nor repositions it.
            if (stream == null)
                throw new ArgumentNullException("stream");

            this.Stream = stream;
        }

        public Stream Stream
        {
            get;

            private set;
        }
    }
}
