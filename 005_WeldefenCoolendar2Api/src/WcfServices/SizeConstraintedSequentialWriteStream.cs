/*
 * Counts the bytes passed through to an inner stream and refuses any write that would take the
 * total past a fixed limit, so a receiver can cap how much it stores. Reading, seeking and setting
 * the length are not supported. Length and Position both report the running total. Disposing this
 * stream disposes the inner stream.
 */
namespace Weldefen.Coolendar2Api.WcfServices {
    using System;
    using System.IO;
    using Weldefen.Coolendar2Api.Properties;

    /// <summary>
    /// 書込み専用、先頭から順に書くストリーム。書いたバイト数が上限を超えると例外。
    /// 内部ストリームを所有する。
    /// </summary>
    public class SizeConstraintedSequentialWriteStream : Stream {
        private readonly Stream innerStream;
        private readonly long maxSize;
        private long position;

        /// <summary>
        /// A maxSize of 0 is accepted: then only zero-byte writes succeed.
        /// </summary>
        public SizeConstraintedSequentialWriteStream(Stream innerStream, long maxSize) {
            if (maxSize < 0) {
                throw new ArgumentOutOfRangeException("maxSize", Resources.SizeConstraintedSequentialWriteStream_S_MaxFileSizeCanNotBeLessThanZero);
            }
            this.innerStream = innerStream;
            this.maxSize = maxSize;
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { return position; } }

        /// <summary>
        /// 書込み済みバイト数
        /// </summary>
        public override long Position {
            get { return position; }
            set { throw new NotSupportedException(); }
        }

        public override void Write(byte[] buffer, int offset, int count) {
            // The check comes before the inner write, so a rejected chunk writes nothing and
            // position is unchanged. With maxSize 100 and position 90, count 20 gives 110 and
            // throws; count 10 gives exactly 100 and passes.
            if (position + count > maxSize) {
                throw new InvalidOperationException(string.Format(Resources.ServiceBase_S_CanNotExceedTheMaxReceivedFileSize, maxSize, position + count));
            }
            innerStream.Write(buffer, offset, count);
            // Position moves only after the inner write returns, so an inner failure leaves the
            // count as it was.
            position += count;
        }

        public override void Flush() {
            innerStream.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count) {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin) {
            throw new NotSupportedException();
        }

        public override void SetLength(long value) {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                // The wrapper owns the inner stream.
                innerStream.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
