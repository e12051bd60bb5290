using System;
using System.Collections.Generic;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to add a file links.
	/// </summary>
	internal class AddFileLinkWork : CoreAuthenticationRequiredWork
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AddFileLinkWork"/> class.
		/// </summary>
		/// <param name="fileLinks">A file links to be added.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public AddFileLinkWork(IList<FileLink> fileLinks, Action<AsyncEndedEventArgs> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
			// The list is kept by reference and is not checked for null or empty. Unlike the
			// folder and file-info add works, the callback here is non-generic, so it carries no
			// typed result.
			FileLinks = fileLinks;
		}

		/// <summary>
		/// Gets a file links to be added.
		/// </summary>
		public IList<FileLink> FileLinks { get; private set; }
	}
}
