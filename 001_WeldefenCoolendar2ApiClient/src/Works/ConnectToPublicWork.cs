using System;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to connect to Coolendar public service.
	/// </summary>
	internal class ConnectToPublicWork : SessionlessWork
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectToPublicWork"/> class.
		/// </summary>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public ConnectToPublicWork(Action<AsyncEndedEventArgs> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
		}
	}
}
