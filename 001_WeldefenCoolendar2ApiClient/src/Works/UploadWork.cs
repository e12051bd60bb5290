using System;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to upload.
	/// </summary>
	internal abstract class UploadWork : UploadDownloadWork<UploadProgressEventArgs>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UploadWork"/> class.
		/// </summary>
		/// <param name="fileInfoKey">A file information key to be uploading.</param>
		/// <param name="tag">An object containing data of the work.</param>
		/// <param name="progressCallback">A progress callback that will execute when the work is being processed.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public UploadWork(int fileInfoKey, object tag, Action<UploadProgressEventArgs> progressCallback, Action<AsyncEndedEventArgs> callback, bool isBackground = false)
			: base(fileInfoKey, tag, progressCallback, callback, isBackground)
		{
		}

		/// <summary>
		/// Gets a value indicating whether the process is upload or not. 
		/// </summary>
		public override bool IsUpload
		{
			get
			{
				// Every upload returns true here. The progress type UploadProgressEventArgs
				// matches the progress callback that the constructor takes.
				return true;
			}
		}
	}
}
