using System;
using System.Collections.Generic;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to delete file links by targets.
	/// </summary>
	internal class DeleteFileLinkByTargetWork : CoreAuthenticationRequiredWork<int>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DeleteFileLinkByTargetWork"/> class.
		/// </summary>
		/// <param name="fileLinkTargets">A file link targets to be deleted.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public DeleteFileLinkByTargetWork(IList<FileLinkTarget> fileLinkTargets, Action<AsyncEndedEventArgs<int>> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
			// The targets are kept by reference, and a null or empty list is not rejected here.
			// The result is a single int, as with the other file link deletes.
			FileLinkTargets = fileLinkTargets;
		}

		/// <summary>
		/// Gets a file link targets to be deleted.
		/// </summary>
		public IList<FileLinkTarget> FileLinkTargets { get; private set; }
	}
}
