using System;
using System.Collections.Generic;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to connect to a storage and sign in.
	/// </summary>
	internal class ConnectNSignInWork : SignInWork
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectNSignInWork"/> class.
		/// </summary>
		/// <param name="addresses">Addresses to signing into.</param>
		/// <param name="userId">A user ID.</param>
		/// <param name="password">A password.</param>
		/// <param name="ticket">A ticket.</param>
		/// <param name="isLong">A value indicating whether a ticket does not expire or not.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public ConnectNSignInWork(IList<string> addresses, string userId, string password, string ticket, bool isLong, Action<AsyncEndedEventArgs<string>> callback = null, bool isBackground = false)
			: base(userId, password, ticket, isLong, callback, isBackground)
		{
			// The list is kept by reference and not copied, so later changes the caller makes to
			// it show through Addresses. A null or empty list is accepted here without error.
			Addresses = addresses;
		}

		/// <summary>
		/// Gets an addresses to signing into.
		/// </summary>
		public IList<string> Addresses { get; private set; }
	}
}
