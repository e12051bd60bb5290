using System;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to connect to Coolendar notice service.
	/// </summary>
	internal class ConnectToNoticeWork : SessionlessWork
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectToNoticeWork"/> class.
		/// </summary>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public ConnectToNoticeWork(Action<AsyncEndedEventArgs> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
		}
	}
}
