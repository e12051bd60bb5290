using System;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for sessionless.
	/// </summary>
	/// <typeparam name="TResult">The type of the process result.</typeparam>
	internal abstract class SessionlessWork<TResult> : Work<TResult>, ISessionlessWork
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SessionlessWork&lt;TResult&gt;"/> class.
		/// </summary>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public SessionlessWork(Action<AsyncEndedEventArgs<TResult>> callback, bool isBackground = false)
			: base(callback, isBackground)
		{
		}

		/// <summary>
		/// Gets a value indicating whether to make connection to a Coolendar public service or not. 
		/// </summary>
		public virtual bool IsPublicConnectionRequired
		{
			get
			{
				// The default is false. A derived work that needs the public service must override
				// this.
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether to make connection to a Coolendar notice service or not. 
		/// </summary>
		public virtual bool IsNoticeConnectionRequired
		{
			get
			{
				// NoticeCoreWork overrides this to return true. Any other derived work gets false
				// unless it overrides it too.
				return false;
			}
		}
	}
}
