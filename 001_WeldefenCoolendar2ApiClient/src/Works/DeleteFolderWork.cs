using System;
using System.Collections.Generic;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to delete folders.
	/// </summary>
	internal class DeleteFolderWork : CoreAuthenticationRequiredWork<int>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DeleteFolderWork"/> class.
		/// </summary>
		/// <param name="folderKeys">A folder keys to be deleting.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public DeleteFolderWork(IList<int> folderKeys, Action<AsyncEndedEventArgs<int>> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
			// The key list is kept by reference and not checked. The result is a single int,
			// unlike the list that add and edit return.
			FolderKeys = folderKeys;
		}

		/// <summary>
		/// Gets an folder keys to be deleting.
		/// </summary>
		public IList<int> FolderKeys { get; private set; }
	}
}
