using System;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for streaming session.
	/// </summary>
	/// <typeparam name="TResult">The type of the process result.</typeparam>
	internal abstract class StreamingSessionWork<TResult> : SessionWork<TResult>, IStreamingSessionWork
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="StreamingSessionWork&lt;TResult&gt;"/> class.
		/// </summary>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public StreamingSessionWork(Action<AsyncEndedEventArgs<TResult>> callback, bool isBackground = false)
			: base(callback, isBackground)
		{
		}
	}
}
