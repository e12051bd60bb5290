using System;
using System.Collections.Generic;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to get file informations specified.
	/// </summary>
	internal class GetFileInfoByKeyWork : CoreAuthenticationRequiredGetWork<IList<FileInfo>>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GetFileInfoByKeyWork"/> class.
		/// </summary>
		/// <param name="fileInfoKeys">A file information keys to be queried.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		/// <param name="forceRefresh">A value indicating whether to refresh caches of the work.</param>
		public GetFileInfoByKeyWork(IList<int> fileInfoKeys, Action<AsyncEndedEventArgs<IList<FileInfo>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			// The key list is kept by reference. Null, empty or duplicate keys are not checked
			// here.
			FileInfoKeys = fileInfoKeys;
		}

		/// <summary>
		/// Gets a file information keys to be queried.
		/// </summary>
		public IList<int> FileInfoKeys { get; private set; }
	}
}
