using System;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for core.
	/// </summary>
	internal abstract class CoreWork : SessionWork
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CoreWork"/> class.
		/// </summary>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public CoreWork(Action<AsyncEndedEventArgs> callback, bool isBackground = false)
			: base(callback, isBackground)
		{
		}

		/// <summary>
		/// Gets a value indicating whether to make connection to a Coolendar service or not. 
		/// </summary>
		public override bool IsConnectionRequired
		{
			get
			{
				// Every core work asks for a connection. Sign-in is still off unless a subclass
				// such as CoreAuthenticationRequiredWork overrides it.
				return true;
			}
		}
	}
}
