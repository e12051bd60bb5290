using System;
using System.Collections.Generic;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to get synchronized file links.
	/// </summary>
	internal class GetSyncFileLinkWork : CoreAuthenticationRequiredGetWork<IList<FileLink>>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GetSyncFileLinkWork"/> class.
		/// </summary>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		/// <param name="forceRefresh">A value indicating whether to refresh caches of the work.</param>
		public GetSyncFileLinkWork(Action<AsyncEndedEventArgs<IList<FileLink>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
		}
	}
}
