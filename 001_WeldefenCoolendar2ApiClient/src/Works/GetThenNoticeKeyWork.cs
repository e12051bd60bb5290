using System;
using System.Collections.Generic;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.CoolendarNoticeApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to get notices.
	/// </summary>
	internal class GetThenNoticeKeyWork : NoticeCoreGetWork<IList<ThenNoticeKey>>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GetThenNoticeKeyWork"/> class.
		/// </summary>
		/// <param name="filter">A filter containing user informations.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		/// <param name="forceRefresh">A value indicating whether to refresh caches of the work.</param>
		public GetThenNoticeKeyWork(ThenNoticeFilter filter, Action<AsyncEndedEventArgs<IList<ThenNoticeKey>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			// The filter is stored without a null check. The result is a list of ThenNoticeKey
			// values, not whole notices.
			Filter = filter;
		}

		/// <summary>
		/// Gets a filter containing user informations.
		/// </summary>
		public ThenNoticeFilter Filter { get; private set; }
	}
}
