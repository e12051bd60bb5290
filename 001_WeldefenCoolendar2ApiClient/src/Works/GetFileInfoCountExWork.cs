using System;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to get file info count filtered.
	/// </summary>
	internal class GetFileInfoCountExWork : CoreAuthenticationRequiredGetWork<int>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GetFileInfoCountExWork"/> class.
		/// </summary>
		/// <param name="filter">A filter containing user informations.</param>
		/// <param name="securityFilter">A security filter containing user informations.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		/// <param name="forceRefresh">A value indicating whether to refresh caches of the work.</param>
		public GetFileInfoCountExWork(FileInfoFilter filter, FileInfoSecurityFilter securityFilter, Action<AsyncEndedEventArgs<int>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			// The filter is stored unchecked. Unlike GetFileInfoExWork, this work has no range or
			// sort.
			Filter = filter;
			// This security filter pairs with the filter in the same way as in GetFileInfoExWork.
			// The result is an int count.
			SecurityFilter = securityFilter;
		}

		/// <summary>
		/// Gets a filter containing user informations.
		/// </summary>
		public FileInfoFilter Filter { get; private set; }

		/// <summary>
		/// Gets a security filter containing user informations.
		/// </summary>
		public FileInfoSecurityFilter SecurityFilter { get; private set; }
	}
}
