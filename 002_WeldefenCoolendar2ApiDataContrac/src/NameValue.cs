/*
 * Holds a named string value as a serializable data contract, with copy, reset, equality and
 * constraint-based validation built on DataContractBase. Property setters go through the inherited
 * SetProperty. Import copies the base state before the two strings. Validate runs the base checks
 * first, then checks Name and then Value against constraints that the static constructor builds
 * once.
 */
namespace Weldefen.Coolendar2Api.DataContracts
{
	using System;
	using System.Runtime.Serialization;
	using Weldefen.CoolendarCommonApi.DataContracts;
	using Weldefen.Coolendar2Api.DataContracts.Data;



	/// <summary>
	/// KnownType lets the DataContractSerializer accept a UserNameValue wherever a NameValue is
	/// declared.
	/// </summary>
	[KnownType(typeof(UserNameValue))]
	[DataContract]
	public class NameValue : DataContractBase, IEquatable<NameValue>
	{
		private static DataConstraint NameConstraint { get; set; }
		private static DataConstraint ValueConstraint { get; set; }



		[DataMember]
		public string Name
		{
			get
			{
				return this.name;
			}

			set
			{
				this.SetProperty( ref this.name, value );
			}
		}

		[DataMember]
		public string Value
		{
			get
			{
				return this.value;
			}

			set
			{
				this.SetProperty( ref this.value, value );
			}
		}

		private string name;
		private string value;



		public NameValue()
		{
		}

		public NameValue( bool createDefault )
			: base( createDefault )
		{
		}

		public NameValue( NameValue objectToImport )
		{
			this.Import( objectToImport );
		}

		public override void ResetToDefaults()
		{
			base.ResetToDefaults();

			this.Name = "Unknown";
			this.Value = null;
		}

		public void Import( NameValue objectToImport )
		{
			if ( objectToImport == null )
			{
				throw new ArgumentNullException( "objectToImport" );
			}

			base.Import( objectToImport );

			this.Name = objectToImport.Name;
			this.Value = objectToImport.Value;
		}

		/// <summary>
		/// Hashes on Name alone, which agrees with Equals because equal instances share a Name;
		/// instances that differ only in Value share a hash, and a null Name gives -1.
		/// </summary>
		public override int GetHashCode()
		{
			if ( this.Name == null )
			{
				return -1;
			}

			return this.Name.GetHashCode();
		}

		public override bool Equals( object obj )
		{
			return this.Equals( obj as NameValue );
		}

		public bool Equals( NameValue other )
		{
			if ( (object)other == null )
			{
				return false;
			}

			return base.Equals( other )
			    && this.Name == other.Name
				&& this.Value == other.Value;
		}



		/// <summary>
		/// Name must be non-null and at most 100 characters long, while ValueConstraint gets no
		/// settings here.
		/// </summary>
		static NameValue()
		{
			NameConstraint = new DataConstraint();
			NameConstraint.Nullable = false;
			NameConstraint.MaximumLength = 100;

			ValueConstraint = new DataConstraint();
		}



		public static void ValidateName( string name )
		{
			NameConstraint.Validate( "Name", name );
		}

		public void ValidateName()
		{
			ValidateName( this.Name );
		}

		public static void ValidateValue( string value )
		{
			ValueConstraint.Validate( "Value", value );
		}

		public void ValidateValue()
		{
			ValidateValue( this.Value );
		}

		public override void Validate()
		{
			base.Validate();

			this.ValidateName();
			this.ValidateValue();
		}
	}
}
