using System;
using System.Collections.Generic;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to get file links.
	/// </summary>
	internal class GetFileLinkWork : CoreAuthenticationRequiredGetWork<IList<FileLink>>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GetFileLinkWork"/> class.
		/// </summary>
		/// <param name="fileLinkKeys">A file link keys to be queried.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		/// <param name="forceRefresh">A value indicating whether to refresh caches of the work.</param>
		public GetFileLinkWork(IList<FileLinkKey> fileLinkKeys, Action<AsyncEndedEventArgs<IList<FileLink>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			// These are FileLinkKey values rather than ints. The list is kept by reference and is
			// not checked for null, empty or duplicates.
			FileLinkKeys = fileLinkKeys;
		}

		/// <summary>
		/// Gets a file link keys to be queried.
		/// </summary>
		public IList<FileLinkKey> FileLinkKeys { get; private set; }
	}
}
