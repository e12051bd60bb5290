using System;
using System.Collections.Generic;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to delete file links by file informartion keys.
	/// </summary>
	internal class DeleteFileLinkByFileInfoKeyWork : CoreAuthenticationRequiredWork<int>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DeleteFileLinkByFileInfoKeyWork"/> class.
		/// </summary>
		/// <param name="fileInfoKeys">A file information keys to be deleted.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public DeleteFileLinkByFileInfoKeyWork(IList<int> fileInfoKeys, Action<AsyncEndedEventArgs<int>> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
			// These keys are file information keys, not file link keys. They are kept by reference
			// and not checked. The result is a single int.
			FileInfoKeys = fileInfoKeys;
		}

		/// <summary>
		/// Gets a file information keys to be deleted.
		/// </summary>
		public IList<int> FileInfoKeys { get; private set; }
	}
}
