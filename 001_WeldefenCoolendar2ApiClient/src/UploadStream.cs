/*
 * Wraps a readable stream so that each read first reports progress, which lets a handler watch or
 * cancel an upload. UploadStream counts the bytes its source returns. Before each Read or ReadByte
 * it raises Progress with one reused UploadProgressEventArgs that carries that count and the
 * source length. The wrapper is read-only and forward-only: writing, seeking, Length, Position and
 * Flush all throw NotSupportedException.
 */
using System;
using System.IO;

namespace Weldefen.Coolendar2Api.Client
{
    /// <summary>
    /// Provides data for the <see cref="ApiService.Uploading"/>
    /// and <see cref="ApiService.Uploaded"/> events.
    /// </summary>
    public class UploadProgressEventArgs : ProgressEventArgs
    {
        internal UploadProgressEventArgs(object tag)
            : base(tag)
        {
        }

        #region Public members

        public long? Length { get; internal set; }

        #endregion
    }

    internal class UploadStream : Stream
    {
        private Stream stream;
        private object tag;
        private long? length;
        private long progressByteCount;
        private UploadProgressEventArgs uploadProgressEventArgs;

        public UploadStream(Stream stream, object tag)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            this.stream = stream;
            this.tag = tag;

            // The length is read once, here. A non-seekable source leaves it null, and
            // UploadProgressEventArgs.Length is then null too.
            length = stream.CanSeek ? (long?)stream.Length : null;
        }

        #region Stream members

        public override bool CanRead
        {
            get { return stream.CanRead; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        public override long Position
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Progress fires before the read, so each event shows only the bytes from earlier
            // reads. The first event shows 0, and the final read that returns 0 still fires with
            // the full total.
            OnProgress(length, progressByteCount);

            var addCount = stream.Read(buffer, offset, count);
            if (addCount != 0)
                progressByteCount += addCount;

            return addCount;
        }

        public override int ReadByte()
        {
            OnProgress(length, progressByteCount);

            var value = stream.ReadByte();
            if (value != -1)
                progressByteCount += 1;

            return value;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Flush()
        {
            throw new NotSupportedException();
        }

        #endregion

        #region Progress Event

        public event EventHandler<UploadProgressEventArgs> Progress;

        protected virtual void OnProgress(long? length, long progressByteCount)
        {
            var handler = Progress;
            if (handler == null)
                return;

            if (uploadProgressEventArgs == null)
                uploadProgressEventArgs = new UploadProgressEventArgs(tag);

            uploadProgressEventArgs.Length = length;
            // Proceed takes a delta, so passing the difference keeps the args' total equal to the
            // stream's count. After reads of 100 and 50 bytes, this call passes 150 - 100 = 50.
            uploadProgressEventArgs.Proceed(progressByteCount - uploadProgressEventArgs.ProgressByteCount);
            handler(this, uploadProgressEventArgs);

            // Cancel throws only while the count differs from the captured length, so a cancel
            // after every byte of a known length has been read is ignored. With a null length the
            // comparison is always true, and a cancel always throws.
            if (uploadProgressEventArgs.Cancel && this.length != this.progressByteCount)
                throw UploadCanceledException.Instance;
        }

        #endregion
    }
}
