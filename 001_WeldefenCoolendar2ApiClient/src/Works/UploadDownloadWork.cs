using System;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to upload or download.
	/// </summary>
	/// <typeparam name="T">The type of the process result.</typeparam>
	internal abstract class UploadDownloadWork<T> : FileStorageAuthenticationRequiredWork
		where T : ProgressEventArgs
	{
		/// <summary>
		/// This is set by ClearCallback and never reset. Once it is set, InvokeProgressCallback and
		/// InvokeCallback both throw.
		/// </summary>
		private bool isProgressCallbackCleared;
		private Action<T> progressCallback;

		/// <summary>
		/// Initializes a new instance of the <see cref="UploadDownloadWork&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="fileInfoKey">A file information key to be download.</param>
		/// <param name="tag">An object containing data of the work.</param>
		/// <param name="progressCallback">A progress callback that will execute when the work is being processed.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public UploadDownloadWork(int fileInfoKey, object tag, Action<T> progressCallback, Action<AsyncEndedEventArgs> callback, bool isBackground = false)
			: base(callback, isBackground)
		{
			FileInfoKey = fileInfoKey;
			// Tag is set here rather than passed to the base constructor. It is in place before
			// any callback can run, so an error sent through InvokeCallback(Exception) carries it.
			Tag = tag;
			// A null progress callback is allowed. Progress reports are then dropped without
			// error.
			this.progressCallback = progressCallback;
		}

		/// <summary>
		/// Gets a value indicating whether the process is upload or not. 
		/// </summary>
		public abstract bool IsUpload { get; }

		/// <summary>
		/// Gets a file information key to be download.
		/// </summary>
		public int FileInfoKey { get; private set; }

		/// <summary>
		/// Invokes callback registered to work. 
		/// </summary>
		/// <param name="args">A <see cref="ProgressEventArgs"/> containing event data.</param>
		/// <exception cref="ArgumentNullException"><paramref name="args"/> is null.</exception>
		/// <exception cref="InvalidOperationException">The callback registered to the work has cleared.</exception>
		public void InvokeProgressCallback(T args)
		{
			if (args == null)
			{
				throw new ArgumentNullException("args");
			}

			// This calls the overridden ValidateCallback, so clearing either callback blocks
			// progress reports.
			ValidateCallback();
			if (progressCallback != null)
			{
				progressCallback(args);
			}
		}

		/// <summary>
		/// Validates callback for avoiding cleared.
		/// </summary>
		/// <exception cref="InvalidOperationException">The callback registered to the work has cleared.</exception>
		protected override void ValidateCallback()
		{
			// The base check runs first. When both callbacks are cleared, the message names the
			// end callback rather than the progress callback.
			base.ValidateCallback();
			if (isProgressCallbackCleared)
			{
				throw new InvalidOperationException(string.Format(Coolendar2Api.Properties.Resources.S_TheWorkProgressCallbackHasCleared, GetType().ToString()));
			}
		}

		/// <summary>
		/// Clears callback for avoiding leaking.
		/// </summary>
		public override void ClearCallback()
		{
			// The base clear runs first and has its own guard. Calling this method twice does
			// nothing the second time.
			base.ClearCallback();
			// This guard is kept separate from the base one because the base returns early and
			// never touches the progress state.
			if (isProgressCallbackCleared)
			{
				return;
			}

			isProgressCallbackCleared = true;
			// Dropping the delegate releases whatever it captured, so a finished transfer does not
			// keep the caller alive.
			progressCallback = null;
		}
	}
}
