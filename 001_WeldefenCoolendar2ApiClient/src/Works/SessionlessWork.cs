using System;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for sessionless.
	/// </summary>
	internal abstract class SessionlessWork : Work, ISessionlessWork
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SessionlessWork"/> class.
		/// </summary>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public SessionlessWork(Action<AsyncEndedEventArgs> callback, bool isBackground = false)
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
				// The default is false. It becomes true only when a derived work overrides it.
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
				// The default is false. No work derived from the non-generic class overrides it,
				// so it stays false for them.
				return false;
			}
		}
	}
}
