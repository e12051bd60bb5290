using System;
using System.Collections.Generic;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to get folders filtered.
	/// </summary>
	internal class GetFolderExWork : CoreAuthenticationRequiredGetWork<IList<Folder>>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GetFolderExWork"/> class.
		/// </summary>
		/// <param name="filter">A filter containing user informations.</param>
		/// <param name="securityFilter">A security filter containing user informations.</param>
		/// <param name="range">A range for how many data will be queried.</param>
		/// <param name="sort">A sort for which target and how to sort.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		/// <param name="forceRefresh">A value indicating whether to refresh caches of the work.</param>
		public GetFolderExWork(FolderFilter filter, FolderSecurityFilter securityFilter, Range range = null, Sort<FolderSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Folder>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			// The filter and the security filter are separate arguments, and both are required.
			// Neither is checked for null here.
			Filter = filter;
			// The security filter is the only input that separates this work from GetFolderWork.
			// The result type is the same IList<Folder>.
			SecurityFilter = securityFilter;
			// Range and sort default to null and are stored as null, with no default range or
			// order filled in.
			Range = range;
			Sort = sort;
		}

		/// <summary>
		/// Gets a filter containing user informations.
		/// </summary>
		public FolderFilter Filter { get; private set; }

		/// <summary>
		/// Gets a security filter containing user informations.
		/// </summary>
		public FolderSecurityFilter SecurityFilter { get; private set; }

		/// <summary>
		/// Gets a range for how many data will be queried.
		/// </summary>
		public Range Range { get; private set; }

		/// <summary>
		/// Gets a sort for which target and how to sort.
		/// </summary>
		public Sort<FolderSortTarget> Sort { get; private set; }
	}
}
