using System;
using System.IO;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to upload from stream.
	/// </summary>
	internal class StreamUploadWork : UploadWork
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="StreamUploadWork"/> class.
		/// </summary>
		/// <param name="fileInfoKey">A file information key to be uploading.</param>
		/// <param name="stream">A stream to transfer data.</param>
		/// <param name="tag">An object containing data of the work.</param>
		/// <param name="progressCallback">A progress callback that will execute when the work is being processed.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public StreamUploadWork(int fileInfoKey, Stream stream, object tag, Action<UploadProgressEventArgs> progressCallback, Action<AsyncEndedEventArgs> callback, bool isBackground = false)
			: base(fileInfoKey, tag, progressCallback, callback, isBackground)
		{
			// The stream is only stored. This class neither reads nor disposes it, so its position
			// and lifetime stay with whoever created it.
			Stream = stream;
		}

		/// <summary>
		/// Gets a stream to transfer data.
		/// </summary>
		public Stream Stream { get; private set; }
	}
}
