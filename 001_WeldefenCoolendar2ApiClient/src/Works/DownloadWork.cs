using System;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to download.
	/// </summary>
	internal abstract class DownloadWork : UploadDownloadWork<DownloadProgressEventArgs>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DownloadWork"/> class.
		/// </summary>
		/// <param name="fileInfoKey">A file information key to be downloading.</param>
		/// <param name="offset">A offset where to start reading.</param>
		/// <param name="count">A count to be reading.</param>
		/// <param name="tag">An object containing data of the work.</param>
		/// <param name="progressCallback">A progress callback that will execute when the work is being processed.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public DownloadWork(int fileInfoKey, long? offset, long? count, object tag, Action<DownloadProgressEventArgs> progressCallback, Action<AsyncEndedEventArgs> callback, bool isBackground = false)
			: base(fileInfoKey, tag, progressCallback, callback, isBackground)
		{
			// A null offset or count is stored as null and is not replaced by 0 or by the file
			// length. There is no range check here.
			Offset = offset;
			// Count is a long, so ranges larger than an int can be requested. A negative value is
			// not rejected here.
			Count = count;
		}

		/// <summary>
		/// Gets a value indicating whether the process is upload or not. 
		/// </summary>
		public override bool IsUpload
		{
			get
			{
				// This is fixed to false for every download. UploadWork returns true, and that is
				// the only difference the flag reflects.
				return false;
			}
		}

		/// <summary>
		/// Gets a offset where to start reading.
		/// </summary>
		public long? Offset { get; private set; }

		/// <summary>
		/// Gets a count to be reading.
		/// </summary>
		public long? Count { get; private set; }
	}
}
