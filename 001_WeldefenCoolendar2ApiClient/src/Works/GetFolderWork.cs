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
	internal class GetFolderWork : CoreAuthenticationRequiredGetWork<IList<Folder>>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GetFolderWork"/> class.
		/// </summary>
		/// <param name="filter">A filter containing user informations.</param>
		/// <param name="range">A range for how many data will be queried.</param>
		/// <param name="sort">A sort for which target and how to sort.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		/// <param name="forceRefresh">A value indicating whether to refresh caches of the work.</param>
		public GetFolderWork(FolderFilter filter, Range range = null, Sort<FolderSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Folder>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			// The filter has no default value and is stored without a null check.
			Filter = filter;
			// Range and sort default to null and are stored as null. No default range or order is
			// filled in here.
			Range = range;
			// The sort type is tied to FolderSortTarget, so only folder sort targets can be
			// passed.
			Sort = sort;
		}

		/// <summary>
		/// Gets a filter containing user informations.
		/// </summary>
		public FolderFilter Filter { get; private set; }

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
