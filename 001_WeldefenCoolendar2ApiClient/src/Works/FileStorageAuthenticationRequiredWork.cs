using System;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for file storage with authentication.
	/// </summary>
	internal abstract class FileStorageAuthenticationRequiredWork : FileStorageWork
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FileStorageAuthenticationRequiredWork"/> class.
		/// </summary>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public FileStorageAuthenticationRequiredWork(Action<AsyncEndedEventArgs> callback, bool isBackground = false)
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
				// This adds sign-in on top of the connection that FileStorageWork requires.
				// UploadDownloadWork and all upload and download works inherit both.
				return true;
			}
		}
	}
}
