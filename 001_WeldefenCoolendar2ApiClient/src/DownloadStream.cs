using System;
using System.ComponentModel;
using Weldefen.Coolendar2Api.Client.Tags;

namespace Weldefen.Coolendar2Api.Client
{
    /// <summary>
    /// Provides progress data for stream transfers.
    /// </summary>
    public abstract class ProgressEventArgs : CancelEventArgs
    {
        #region Fields

        /// <summary>
        /// These fields record the byte count and time of the first sample and are never updated
        /// afterwards, so the speed is an average over the whole transfer since that sample.
        /// </summary>
        private long lastByteCountToCalculate;
        private DateTime? lastTimeToCalculate;

        #endregion

        internal ProgressEventArgs(object tag)
        {
            Tag = tag;
        }

        #region Public members

        /// <summary>
        /// Gets the number of bytes that has been transferred.
        /// </summary>
        public long ProgressByteCount { get; private set; }

        /// <summary>
        /// Gets the transfer speed based on bytes per second.
        /// </summary>
        public long ProgressByteCountPerSecond { get; private set; }

        /// <summary>
        /// Gets or sets user-defined object that refers to progress.
        /// </summary>
        public object Tag { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// A method that adds the value in <paramref name="byteCount"/> to
        /// <see cref="ProgressByteCount"/> and calculates
        /// <see cref="ProgressByteCountPerSecond"/>.
        /// </summary>
        /// <param name="byteCount">The number of bytes to be added to.</param>
        public void Proceed(long byteCount)
        {
            // byteCount is a delta, not a running total, so callers pass only the newly
            // transferred bytes.
            ProgressByteCount += byteCount;

            var timeNow = DateTime.Now;

            // The first call only records a baseline, so the speed stays 0 until a later call.
            if (!lastTimeToCalculate.HasValue)
            {
                lastTimeToCalculate = timeNow;
                lastByteCountToCalculate = ProgressByteCount;
                return;
            }

            var interval = (timeNow - lastTimeToCalculate.Value).TotalMilliseconds;

            // The speed is recalculated only when at least 400 ms have passed since the baseline;
            // earlier calls keep the previous value.
            const double minInterval = 400;
            if (interval < minInterval)
                return;

            var transferredByteCount = ProgressByteCount - lastByteCountToCalculate;
            // For example, 50,000 bytes over 500 ms gives 100,000 bytes per second.
            ProgressByteCountPerSecond = (long)(transferredByteCount * 1000d / interval);
        }

        #endregion
    }

    /// <summary>
    /// Provides data for the <see cref="IApiService.Downloading"/>
    /// and <see cref="IApiService.Downloaded"/> events.
    /// </summary>
    public class DownloadProgressEventArgs : ProgressEventArgs
    {
        internal DownloadProgressEventArgs(byte[] buffer, object tag)
            : base(tag)
        {
            // This is the buffer that receives the download data; only the first BufferByteCount
            // bytes are valid.
            Buffer = buffer;
        }

        #region Public members

        /// <summary>
        /// Gets a byte array that contains download data.
        /// </summary>
        public byte[] Buffer { get; private set; }

        /// <summary>
        /// Gets the number of bytes in the byte array that
        /// is defined in <see cref="Buffer"/>.
        /// </summary>
        public long BufferByteCount { get; internal set; }

        #endregion
    }
}
