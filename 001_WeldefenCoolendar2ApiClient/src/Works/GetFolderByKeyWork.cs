using System;
using System.Collections.Generic;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to get folders specified.
	/// </summary>
	internal class GetFolderByKeyWork : CoreAuthenticationRequiredGetWork<IList<Folder>>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GetFolderByKeyWork"/> class.
		/// </summary>
		/// <param name="folderKeys">A folder keys to be queried.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		/// <param name="forceRefresh">A value indicating whether to refresh caches of the work.</param>
		public GetFolderByKeyWork(IList<int> folderKeys, Action<AsyncEndedEventArgs<IList<Folder>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			// The key list is kept by reference. Null, empty or duplicate keys are not checked
			// here.
			FolderKeys = folderKeys;
		}

		/// <summary>
		/// Gets a folder keys to be queried.
		/// </summary>
		public IList<int> FolderKeys { get; private set; }
	}
}
