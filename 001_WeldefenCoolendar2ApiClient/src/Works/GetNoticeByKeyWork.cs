using System;
using System.Collections.Generic;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.CoolendarNoticeApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to get notices specified.
	/// </summary>
	internal class GetNoticeByKeyWork : NoticeCoreGetWork<IList<Notice>>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GetNoticeByKeyWork"/> class.
		/// </summary>
		/// <param name="noticeKeys">A notice keys to be queried.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		/// <param name="forceRefresh">A value indicating whether to refresh caches of the work.</param>
		public GetNoticeByKeyWork(IList<int> noticeKeys, Action<AsyncEndedEventArgs<IList<Notice>>> callback = null, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground, forceRefresh)
		{
			// The key list is kept by reference. Null, empty or duplicate keys are not checked
			// here.
			NoticeKeys = noticeKeys;
		}

		/// <summary>
		/// Gets a notice keys to be queried.
		/// </summary>
		public IList<int> NoticeKeys { get; private set; }
	}
}
