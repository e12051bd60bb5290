using System;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to download to file system.
	/// </summary>
	internal class FileDownloadWork : DownloadWork
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FileDownloadWork"/> class.
		/// </summary>
		/// <param name="fileInfoKey">A file information key to be downloading.</param>
		/// <param name="offset">A offset where to start reading.</param>
		/// <param name="count">A count to be reading.</param>
		/// <param name="filePath">A path to saving.</param>
		/// <param name="isContinued">A value indicating whether to continue downloading the file not from begining or not.</param>
		/// <param name="tag">An object containing data of the work.</param>
		/// <param name="progressCallback">A progress callback that will execute when the work is being processed.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public FileDownloadWork(int fileInfoKey, long? offset, long? count, string filePath, bool isContinued, object tag, Action<DownloadProgressEventArgs> progressCallback, Action<AsyncEndedEventArgs> callback, bool isBackground = false)
			: base(fileInfoKey, offset, count, tag, progressCallback, callback, isBackground)
		{
			// The path is stored without any check that it exists or can be written.
			FilePath = filePath;
			// This flag is stored separately from Offset. Nothing in this class checks that the
			// two agree, for example a continued download with a null offset.
			IsContinued = isContinued;
		}

		/// <summary>
		/// Gets a path to saving.
		/// </summary>
		public string FilePath { get; private set; }

		/// <summary>
		/// Gets a value indicating whether to continue downloading the file not from begining or not.
		/// </summary>
		public bool IsContinued { get; private set; }
	}
}
