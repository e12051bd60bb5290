using System;
using System.Collections.Generic;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.CoolendarNoticeApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to get notices filtered.
	/// </summary>
	internal class GetNoticeWork : NoticeCoreGetWork<IList<Notice>>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GetNoticeWork"/> class.
		/// </summary>
		/// <param name="filter">A filter containing user informations.</param>
		/// <param name="range">A range for how many data will be queried.</param>
		/// <param name="sort">A sort for which target and how to sort.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		/// <param name="forceRefresh">A value indicating whether to refresh caches of the work.</param>
		public GetNoticeWork(NoticeFilter filter, Range range = null, Sort<NoticeSortTarget> sort = null, Action<AsyncEndedEventArgs<IList<Notice>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			// The filter has no default value and is stored without a null check.
			Filter = filter;
			// Range and sort default to null and are stored as null. No default range or order is
			// filled in here.
			Range = range;
			// The sort type is tied to NoticeSortTarget, so folder or file sort targets cannot be
			// passed.
			Sort = sort;
		}

		/// <summary>
		/// Gets a filter containing user informations.
		/// </summary>
		public NoticeFilter Filter { get; private set; }

		/// <summary>
		/// Gets a range for how many data will be queried.
		/// </summary>
		public Range Range { get; private set; }

		/// <summary>
		/// Gets a sort for which target and how to sort.
		/// </summary>
		public Sort<NoticeSortTarget> Sort { get; private set; }
	}
}
