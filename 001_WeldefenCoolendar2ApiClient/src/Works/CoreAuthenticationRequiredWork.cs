using System;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for core with authentication.
	/// </summary>
	internal abstract class CoreAuthenticationRequiredWork : CoreWork
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CoreAuthenticationRequiredWork"/> class.
		/// </summary>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public CoreAuthenticationRequiredWork(Action<AsyncEndedEventArgs> callback, bool isBackground = false)
			: base(callback, isBackground)
		{
		}

		/// <summary>
		/// Gets a value indicating whether to signing into a Coolendar service or not. 
		/// </summary>
		public override bool IsAuthenticationRequired
		{
			get
			{
				// Both flags are true for this class: CoreWork requires the connection and this
				// override adds sign-in. All folder and file-link works derive from here.
				return true;
			}
		}
	}
}
