using System;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to download to data stream.
	/// </summary>
	internal class StreamDownloadWork : DownloadWork
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="StreamDownloadWork"/> class.
		/// </summary>
		/// <param name="fileInfoKey">A file information key to be downloading.</param>
		/// <param name="offset">A offset where to start reading.</param>
		/// <param name="count">A count to be reading.</param>
		/// <param name="tag">An object containing data of the work.</param>
		/// <param name="progressCallback">A progress callback that will execute when the work is being processed.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public StreamDownloadWork(int fileInfoKey, long? offset, long? count, object tag, Action<DownloadProgressEventArgs> progressCallback, Action<AsyncEndedEventArgs> callback, bool isBackground = false)
			: base(fileInfoKey, offset, count, tag, progressCallback, callback, isBackground)
		{
		}
	}
}
