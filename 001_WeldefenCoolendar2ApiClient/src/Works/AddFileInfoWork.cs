using System;
using System.Collections.Generic;
using Weldefen.Coolendar2Api.DataContracts;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to add file informations.
	/// </summary>
	internal class AddFileInfoWork : CoreAuthenticationRequiredWork<IList<int>>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AddFileInfoWork"/> class.
		/// </summary>
		/// <param name="fileInfos">A file infos to be added.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public AddFileInfoWork(IList<FileInfo> fileInfos, Action<AsyncEndedEventArgs<IList<int>>> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
			// The list is kept by reference and not copied. A null or empty list is not rejected
			// here. The keys come back through the IList<int> callback result.
			FileInfos = fileInfos;
		}

		/// <summary>
		/// Gets an file infos to be added.
		/// </summary>
		public IList<FileInfo> FileInfos { get; private set; }
	}
}
