using System;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to query notice.
	/// </summary>
	/// <typeparam name="TResult">The type of the process result.</typeparam>
	internal abstract class NoticeCoreWork<TResult> : SessionlessWork<TResult>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NoticeCoreWork&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public NoticeCoreWork(Action<AsyncEndedEventArgs<TResult>> callback, bool isBackground = false)
			: base(callback, isBackground)
		{
		}

		/// <summary>
		/// Gets a value indicating whether to make connection to a Coolendar notice service or not. 
		/// </summary>
		public override bool IsNoticeConnectionRequired
		{
			get
			{
				// Notice works go to the notice service. Because they are sessionless, they have
				// no connection or sign-in flags, and IsPublicConnectionRequired stays false.
				return true;
			}
		}
	}
}
