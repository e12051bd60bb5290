using System;
using System.Collections.Generic;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to edit folders.
	/// </summary>
	internal class EditFolderWork : CoreAuthenticationRequiredWork<IList<int>>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="EditFolderWork"/> class.
		/// </summary>
		/// <param name="folders">A folders to be editing.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public EditFolderWork(IList<Folder> folders, Action<AsyncEndedEventArgs<IList<int>>> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
			// The list is kept by reference and is not checked for null or empty. The result type
			// is IList<int>, the same as for AddFolderWork.
			Folders = folders;
		}

		/// <summary>
		/// Gets an folders to be editing.
		/// </summary>
		public IList<Folder> Folders { get; private set; }
	}
}
