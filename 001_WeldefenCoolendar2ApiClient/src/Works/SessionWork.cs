using System;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for session.
	/// </summary>
	internal abstract class SessionWork : Work, ISessionWork
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SessionWork"/> class.
		/// </summary>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public SessionWork(Action<AsyncEndedEventArgs> callback, bool isBackground = false)
			: base(callback, isBackground)
		{
		}

		/// <summary>
		/// Gets a value indicating whether to make connection to a Coolendar service or not. 
		/// </summary>
		public virtual bool IsConnectionRequired
		{
			get
			{
				// The default is false. CoreWork and FileStorageWork override this, so every work
				// derived from them asks for a connection.
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether to signing into a Coolendar service or not. 
		/// </summary>
		public virtual bool IsAuthenticationRequired
		{
			get
			{
				// Sign-in stays off by default. CoreAuthenticationRequiredWork and
				// FileStorageAuthenticationRequiredWork turn it on.
				return false;
			}
		}
	}
}
