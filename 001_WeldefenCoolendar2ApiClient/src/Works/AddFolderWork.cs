using System;
using System.Collections.Generic;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to add folders.
	/// </summary>
	internal class AddFolderWork : CoreAuthenticationRequiredWork<IList<int>>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AddFolderWork"/> class.
		/// </summary>
		/// <param name="folders">A folders to be added.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public AddFolderWork(IList<Folder> folders, Action<AsyncEndedEventArgs<IList<int>>> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
			// The list is kept by reference and is not checked for null or empty. The callback
			// receives an IList<int> result, as it does for AddFileInfoWork.
			Folders = folders;
		}

		/// <summary>
		/// Gets an folders to be added.
		/// </summary>
		public IList<Folder> Folders { get; private set; }
	}
}
