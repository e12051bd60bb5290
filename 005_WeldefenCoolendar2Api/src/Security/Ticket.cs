/*
 * Builds, checks and serializes a login ticket that ties a user key to an address and a creation
 * time. ToString joins a salt, the version, the user key, the address, the long flag and the
 * creation time with tabs and encrypts the result with the given key and IV. Parse decrypts the
 * string and rebuilds a Ticket from those fields, and TryParse turns any failure into false.
 * IsValid accepts a ticket only while it is within its lifetime and its address matches. Renew
 * restarts that lifetime.
 */
using System;
using System.IO;
using Weldefen.CoolendarCommonApi.Security;

namespace Weldefen.Coolendar2Api.Security
{
	public class Ticket
	{
		/// <summary>
		/// 3,600,000 ms for a normal ticket and 604,800,000 ms for a long one; both fit in an int.
		/// </summary>
		public const int ExpiryMilliseconds = 1000 * 60 * 60; // 1시간을 제한으로 한다.
		public const int LongExpiryMilliseconds = 1000 * 60 * 60 * 24 * 7; // 7일을 제한으로 한다.

		public static readonly Version CurrentVersion = new Version( "1.0.0.0" );
		private const string CreateDateFormat = "yyyyMMddHHmmss";
		private const char Separator = '\t';

		public Ticket( int userKey, string address )
			: this( userKey, address, false )
		{
		}

		public Ticket( int userKey, string address, bool isLong )
			: this( userKey, address, isLong, DateTime.Now )
		{
		}

		public Ticket( int userKey, string address, bool isLong, DateTime createDate )
		{
			// Checked before any field is set, so a Ticket never holds a null, empty or
			// tab-containing address.
			ValidateAddress( address );

			this.UserKey = userKey;
			this.Address = address;
			this.IsLong = isLong;
			this.CreateDate = createDate;
		}

		private static void ValidateAddress( string address )
		{
			if( address == null )
				throw new ArgumentNullException( "address" );

			if( address == "" )
				throw new ArgumentException( "The address can not be an empty string.", "address" );

			// Tab is the field separator; an address containing one would split into extra fields,
			// and Parse would then reject the ticket.
			if( address.IndexOf( Separator ) != -1 )
				throw new ArgumentException( "The address can not contain a tab character.", "address" );
		}

		public int UserKey { get; private set; }
		public string Address { get; private set; }
		public bool IsLong { get; private set; }
		public DateTime CreateDate { get; private set; }

		private bool IsExpired
		{
			// Example: a normal ticket created at 10:00:00 stays valid through 11:00:00 and is
			// expired from just after that; the comparison is strict greater-than.
			get { return ( DateTime.Now - this.CreateDate ).TotalMilliseconds > ( this.IsLong == false ? ExpiryMilliseconds : LongExpiryMilliseconds ); }
		}

		public bool IsValid( string addressToCompare )
		{
			if( addressToCompare == null )
				throw new ArgumentNullException( "addressToCompare" );

			if( addressToCompare == "" )
				throw new ArgumentException( "The value can not be an empty string.", "addressToCompare" );

			// Expiry is checked first, so an expired ticket is rejected even when its address
			// matches.
			if( this.IsExpired == true )
				return false;

			// Addresses are compared case-insensitively.
			return string.Compare( this.Address, addressToCompare, true ) == 0;
		}

		/// <summary>
		/// Only resets CreateDate; callers must serialize the ticket again to hand out the extended
		/// lifetime.
		/// </summary>
		public void Renew()
		{
			this.CreateDate = DateTime.Now;
		}

		public string ToString( string encryptionKey, string encryptionIv )
		{
			return ToString( encryptionKey, encryptionIv, this.UserKey, this.Address, this.IsLong, this.CreateDate );
		}

		public static string ToString( string encryptionKey, string encryptionIv, int userKey, string address )
		{
			return ToString( encryptionKey, encryptionIv, userKey, address, false );
		}

		public static string ToString( string encryptionKey, string encryptionIv, int userKey, string address, bool isLong )
		{
			return ToString( encryptionKey, encryptionIv, userKey, address, isLong, DateTime.Now );
		}

		public static string ToString( string encryptionKey, string encryptionIv, int userKey, string address, bool isLong, DateTime createDate )
		{
			if( encryptionKey == null )
				throw new ArgumentNullException( "encryptionKey" );

			if( encryptionIv == null )
				throw new ArgumentNullException( "encryptionIv" );

			ValidateAddress( address );

			StringEncrypter encrypter = new StringEncrypter( encryptionKey, encryptionIv );
			// The salt goes in front, so the same ticket data encrypts differently each time. The
			// date is written to the second, so milliseconds are lost in the round trip.
			return encrypter.Encrypt( Weldefen.CoolendarCommonApi.Security.Salt.Create() +
				Separator + CurrentVersion.ToString() +
				Separator + userKey +
				Separator + address +
				Separator + isLong.ToString() +
				Separator + createDate.ToString( CreateDateFormat ) );
		}

		public static Ticket Parse( string encryptionKey, string encryptionIv, string ticket )
		{
			if( encryptionKey == null )
				throw new ArgumentNullException( "encryptionKey" );

			if( encryptionIv == null )
				throw new ArgumentNullException( "encryptionIv" );

			if( ticket == null )
				throw new ArgumentNullException( "ticket" );

			StringEncrypter encrypter = new StringEncrypter( encryptionKey, encryptionIv );
			string val = encrypter.Decrypt( ticket );
			string[] array = val.Split( Separator );
			// Exactly six fields are expected, matching ToString. Only indexes 2 to 5 are read:
			// user key, address, long flag and date.
			if( array.Length != 6 )
				throw new ArgumentException( "The ticket is not valid.", "ticket" );

			// The int, bool and date parsing can each throw a FormatException on malformed
			// content.
			return new Ticket( int.Parse( array[ 2 ] ), array[ 3 ], bool.Parse( array[ 4 ] ), DateTime.ParseExact( array[ 5 ], CreateDateFormat, null ) );
		}

		public static bool TryParse( string encryptionKey, string encryptionIv, string ticketString, out Ticket ticket )
		{
			try
			{
				ticket = Parse( encryptionKey, encryptionIv, ticketString );
				return true;
			}
			catch
			{
				// Any exception from decryption, splitting or parsing ends up here, so callers get
				// false instead of an error.
				ticket = null;
				return false;
			}
		}
	}


}
