using System;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for core get with authentication.
	/// </summary>
	/// <typeparam name="TResult">The type of the process result.</typeparam>
	internal abstract class CoreAuthenticationRequiredGetWork<TResult> : CoreAuthenticationRequiredWork<TResult>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CoreAuthenticationRequiredGetWork&lt;TResult&gt;"/> class.
		/// </summary>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		/// <param name="forceRefresh">A value indicating whether to refresh caches of the work.</param>
		public CoreAuthenticationRequiredGetWork(Action<AsyncEndedEventArgs<TResult>> callback, bool isBackground = false, bool forceRefresh = false)
			: base(callback, isBackground)
		{
			// This value is fixed at construction and defaults to false. Only true asks for the
			// work's caches to be refreshed.
			ForceRefresh = forceRefresh;
		}

		/// <summary>
		/// Gets a value indicating whether to refresh caches of the work.
		/// </summary>
		public bool ForceRefresh { get; private set; }
	}
}
