using System;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for file storage.
	/// </summary>
	internal abstract class FileStorageWork : StreamingSessionWork
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FileStorageWork"/> class.
		/// </summary>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public FileStorageWork(Action<AsyncEndedEventArgs> callback, bool isBackground = false)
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
				// Every file storage work asks for a connection. SignInToFileStorageWork derives
				// from here, so it needs a connection but not sign-in.
				return true;
			}
		}
	}
}
