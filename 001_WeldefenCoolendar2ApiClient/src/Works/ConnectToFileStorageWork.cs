using System;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to connect to a file storage.
	/// </summary>
	internal class ConnectToFileStorageWork : StreamingSessionWork
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectToFileStorageWork"/> class.
		/// </summary>
		/// <param name="address">A file storage address to connecting to.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public ConnectToFileStorageWork(string address, Action<AsyncEndedEventArgs> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
			// The address is stored without a null or format check. This work keeps the false
			// IsConnectionRequired from SessionWork, so it does not wait for an existing
			// connection.
			Addresse = address;
		}

		/// <summary>
		/// Gets a file storage address to connecting to.
		/// </summary>
		public string Addresse { get; private set; }
	}
}
