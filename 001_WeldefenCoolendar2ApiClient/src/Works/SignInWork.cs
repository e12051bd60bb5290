using System;
using Weldefen.Coolendar2Api.Properties;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Coolendar2Api.Client.Works
{
	/// <summary>
	/// Represents work for working with a process to sign in.
	/// </summary>
	internal class SignInWork : CoreWork<string>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SignInWork"/> class.
		/// </summary>
		/// <param name="userId">A user ID.</param>
		/// <param name="password">A password.</param>
		/// <param name="ticket">A ticket.</param>
		/// <param name="isLong">A value indicating whether a ticket does not expire or not.</param>
		/// <param name="callback">A callback that will execute when the work has ended.</param>
		/// <param name="isBackground">A value indicating whether to execute background.</param>
		public SignInWork(string userId, string password, string ticket, bool isLong, Action<AsyncEndedEventArgs<string>> callback = null, bool isBackground = false)
			: base(callback, isBackground)
		{
			// Values are stored exactly as given. Nothing here checks for null or empty input, so
			// any such check is left to the code that runs the work.
			UserId = userId;
			// The password is held in a plain string property for the life of this object. It is
			// not cleared when the callback is cleared.
			Password = password;
			Ticket = ticket;
			// The properties have private setters, so these values cannot change after
			// construction.
			IsLong = isLong;
		}

		/// <summary>
		/// Gets a user ID.
		/// </summary>
		public string UserId { get; private set; }

		/// <summary>
		/// Gets a password.
		/// </summary>
		public string Password { get; private set; }

		/// <summary>
		/// Gets a ticket.
		/// </summary>
		public string Ticket { get; private set; }

		/// <summary>
		/// Gets a value indicating whether a ticket does not expire or not.
		/// </summary>
		public bool IsLong { get; private set; }
	}
}
