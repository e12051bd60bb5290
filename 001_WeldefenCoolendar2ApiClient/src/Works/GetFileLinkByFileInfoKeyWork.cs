using System;
using System.Collections.Generic;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to get file links by file info keys.
	/// </summary>
	internal class GetFileLinkByFileInfoKeyWork : CoreAuthenticationRequiredGetWork<IList<FileLink>>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GetFileLinkByFileInfoKeyWork"/> class.
		/// </summary>
		/// <param name="fileInfoKeys">A file info keys to be queried.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		/// <param name="forceRefresh">A value indicating whether to refresh caches of the work.</param>
		public GetFileLinkByFileInfoKeyWork(IList<int> fileInfoKeys, Action<AsyncEndedEventArgs<IList<FileLink>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			// These are file information keys. Each may match several file links, so the result is
			// a list. The key list is kept by reference and not checked.
			FileInfoKeys = fileInfoKeys;
		}

		/// <summary>
		/// Gets a file info keys to be queried.
		/// </summary>
		public IList<int> FileInfoKeys { get; private set; }
	}
}
