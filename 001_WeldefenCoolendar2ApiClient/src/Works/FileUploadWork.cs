using System;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to upload from file system.
	/// </summary>
	internal class FileUploadWork : UploadWork
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FileUploadWork"/> class.
		/// </summary>
		/// <param name="fileInfoKey">A file information key to be uploading.</param>
		/// <param name="filePath">A file path to getting data.</param>
		/// <param name="tag">An object containing data of the work.</param>
		/// <param name="progressCallback">A progress callback that will execute when the work is being processed.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public FileUploadWork(int fileInfoKey, string filePath, object tag, Action<UploadProgressEventArgs> progressCallback, Action<AsyncEndedEventArgs> callback, bool isBackground = false)
			: base(fileInfoKey, tag, progressCallback, callback, isBackground)
		{
			// The path is stored without a check that the file exists or can be read. The work
			// holds no open handle to it.
			FilePath = filePath;
		}

		/// <summary>
		/// Gets a file path to getting data.
		/// </summary>
		public string FilePath { get; private set; }
	}
}
