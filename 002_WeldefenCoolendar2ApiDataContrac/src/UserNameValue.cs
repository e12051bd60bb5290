/*
 * Extends NameValue with an integer user key that takes part in copying, reset and equality, with
 * each override calling the NameValue version first.
 */
namespace Weldefen.Coolendar2Api.DataContracts
{
	using System;
	using System.Runtime.Serialization;
	using Weldefen.CoolendarCommonApi.DataContracts;
	using Weldefen.Coolendar2Api.DataContracts.Data;



	[DataContract]
	public class UserNameValue : NameValue, IEquatable<UserNameValue>
	{
		[DataMember]
		public int UserKey
		{
			get
			{
				return this.userKey;
			}

			set
			{
				this.SetProperty( ref this.userKey, value );
			}
		}

		private int userKey;



		public UserNameValue()
		{
		}

		public UserNameValue( bool createDefault )
			: base( createDefault )
		{
		}

		public UserNameValue( UserNameValue objectToImport )
		{
			this.Import( objectToImport );
		}

		public override void ResetToDefaults()
		{
			base.ResetToDefaults();

			// Runs after NameValue's reset, so a reset instance has Name "Unknown", Value null and
			// key -1.
			this.UserKey = -1;
		}

		public void Import( UserNameValue objectToImport )
		{
			if ( objectToImport == null )
			{
				throw new ArgumentNullException( "objectToImport" );
			}

			base.Import( objectToImport );

			this.UserKey = objectToImport.UserKey;
		}

		public override int GetHashCode()
		{
			// Uses the key alone as the hash, so entries with the same key but different names
			// share a hash; this still agrees with Equals because equal instances have equal keys.
			return this.UserKey;
		}

		public override bool Equals( object obj )
		{
			return this.Equals( obj as UserNameValue );
		}

		public bool Equals( UserNameValue other )
		{
			if ( (object)other == null )
			{
				return false;
			}

			return base.Equals( other )
				&& this.UserKey == other.UserKey;
		}
	}
}
