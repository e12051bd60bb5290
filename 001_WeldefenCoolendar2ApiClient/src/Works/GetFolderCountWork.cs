using System;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to get folder count filtered.
	/// </summary>
	internal class GetFolderCountWork : CoreAuthenticationRequiredGetWork<int>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GetFolderCountWork"/> class.
		/// </summary>
		/// <param name="filter">A filter containing user informations.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		/// <param name="forceRefresh">A value indicating whether to refresh caches of the work.</param>
		public GetFolderCountWork(FolderFilter filter, Action<AsyncEndedEventArgs<int>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			// A count takes only a filter, with no range or sort. The number comes back as the int
			// result of the callback.
			Filter = filter;
		}

		/// <summary>
		/// Gets a filter containing user informations.
		/// </summary>
		public FolderFilter Filter { get; private set; }
	}
}
