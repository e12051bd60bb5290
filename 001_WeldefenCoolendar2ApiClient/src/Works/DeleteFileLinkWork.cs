using System;
using System.Collections.Generic;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to delete file links by file link keys.
	/// </summary>
	internal class DeleteFileLinkWork : CoreAuthenticationRequiredWork<int>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DeleteFileLinkWork"/> class.
		/// </summary>
		/// <param name="fileLinkKeys">A file link keys to be deleted.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public DeleteFileLinkWork(IList<FileLinkKey> fileLinkKeys, Action<AsyncEndedEventArgs<int>> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
			// These keys are FileLinkKey values rather than ints, unlike the
			// delete-by-file-information variant. The list is kept by reference and not checked.
			FileLinkKeys = fileLinkKeys;
		}

		/// <summary>
		/// Gets a file link keys to be deleted.
		/// </summary>
		public IList<FileLinkKey> FileLinkKeys { get; private set; }
	}
}
