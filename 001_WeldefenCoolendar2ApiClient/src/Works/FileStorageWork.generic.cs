using System;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for file storage.
	/// </summary>
	/// <typeparam name="TResult">The type of the process result.</typeparam>
	internal abstract class FileStorageWork<TResult> : StreamingSessionWork<TResult>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FileStorageWork&lt;TResult&gt;"/> class.
		/// </summary>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public FileStorageWork(Action<AsyncEndedEventArgs<TResult>> callback, bool isBackground = false)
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
				// Every generic file storage work asks for a connection. Sign-in is added by
				// FileStorageAuthenticationRequiredWork<TResult>.
				return true;
			}
		}
	}
}
