using System;
using System.Collections.Generic;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to get file links by file link targets.
	/// </summary>
	internal class GetFileLinkByTargetWork : CoreAuthenticationRequiredGetWork<IList<FileLink>>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GetFileLinkByTargetWork"/> class.
		/// </summary>
		/// <param name="fileLinkTargets">A file link targets to be queried.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		/// <param name="forceRefresh">A value indicating whether to refresh caches of the work.</param>
		public GetFileLinkByTargetWork(IList<FileLinkTarget> fileLinkTargets, Action<AsyncEndedEventArgs<IList<FileLink>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			// The targets are kept by reference and not checked. The element type is
			// FileLinkTarget, the same type the delete-by-target work takes.
			FileLinkTargets = fileLinkTargets;
		}

		/// <summary>
		/// Gets a file link targets to be queried.
		/// </summary>
		public IList<FileLinkTarget> FileLinkTargets { get; private set; }
	}
}
