/*
 * Exposes a read-only, forward-only slice of another stream. The constructor seeks the inner
 * stream to the slice start once, and each Read passes through to the inner stream while counting
 * bytes, so that no more than the slice length is ever returned. Disposing this stream also
 * disposes the inner stream.
 */
namespace Weldefen.Coolendar2Api.WcfServices {
    using System;
    using System.IO;

    /// <summary>
    /// 内部ストリームの offset から count バイトだけを順に読むストリーム。
    /// 内部ストリームを所有する。
    /// </summary>
    public class PartialSequentialReadStream : Stream {
        private readonly Stream innerStream;
        private readonly long count;
        private long position;

        public PartialSequentialReadStream(Stream innerStream, long offset, long count) {
            this.innerStream = innerStream;
            this.count = count;
            // The inner stream must be seekable. Reads then assume that nothing else moves its
            // position.
            innerStream.Seek(offset, SeekOrigin.Begin);
        }

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return false; } }
        /// <summary>
        /// Reports the slice length, not the length of the inner stream.
        /// </summary>
        public override long Length { get { return count; } }

        public override long Position {
            get { return position; }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count) {
            // Example: count 10, position 8 and a request for 4096 bytes leaves 2, so Math.Min
            // asks the inner stream for 2. The cast to int is safe because the minimum never
            // exceeds the requested int count.
            var left = this.count - position;
            // Once the slice is used up, this returns 0 to signal the end, even when the inner
            // stream holds more data.
            if (left <= 0) {
                return 0;
            }
            var read = innerStream.Read(buffer, offset, (int)Math.Min(count, left));
            // Advances by what was actually read, which can be fewer bytes than requested.
            position += read;
            return read;
        }

        public override void Flush() {
        }

        public override long Seek(long offset, SeekOrigin origin) {
            throw new NotSupportedException();
        }

        public override void SetLength(long value) {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count) {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                innerStream.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
