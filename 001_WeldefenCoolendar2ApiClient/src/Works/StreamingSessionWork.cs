using System;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for streaming session.
	/// </summary>
	internal abstract class StreamingSessionWork : SessionWork, IStreamingSessionWork
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="StreamingSessionWork"/> class.
		/// </summary>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public StreamingSessionWork(Action<AsyncEndedEventArgs> callback, bool isBackground = false)
			: base(callback, isBackground)
		{
		}
	}
}
