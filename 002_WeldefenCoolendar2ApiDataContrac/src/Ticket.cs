/*
 * Wraps a ticket string as a data contract. NormalizeValue trims the string and turns a blank
 * value into null. Validation checks the value against a constraint that disallows null and sets a
 * maximum length of 4096, so a blank ticket fails once it has been normalized. SignInConfig reuses
 * both static helpers.
 */
using System;
using System.Runtime.Serialization;

using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
  [DataContract]
  public class Ticket : DataContractBase, IEquatable<Ticket>
  {
    [DataMember]
    public string Value
    {
      get { return this.value; }
      set { SetProperty(ref this.value, value); }
    }
    private string value;

    public Ticket()
      : base()
    {
    }

    public Ticket(bool createDefault)
      : base(createDefault)
    {
    }

    public Ticket(Ticket objectToImport)
      : this()
    {
      Import(objectToImport);
    }

    public override void ResetToDefaults()
    {
      base.ResetToDefaults();

      // The reset text is not blank, so Normalize keeps it rather than turning it into null.
      Value = "Invalid Ticket";
    }

    /// <summary>
    /// For example, "  abc " becomes "abc", while "", "   " or null become null.
    /// </summary>
    public static string NormalizeValue(string value)
    {
      if (String.IsNullOrWhiteSpace(value))
        return null;
      return value.Trim();
    }

    public override void Normalize()
    {
      base.Normalize();

      Value = NormalizeValue(Value);
    }

    public void Import(Ticket objectToImport)
    {
      if (objectToImport == null)
        throw new ArgumentNullException("objectToImport");
      base.Import(objectToImport);

      Value = objectToImport.Value;
    }

    public override int GetHashCode()
    {
      if (Value == null)
        return -1;
      return Value.GetHashCode();
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as Ticket);
    }

    public bool Equals(Ticket other)
    {
      if (other == null)
        return false;
      return base.Equals(other) && Value == other.Value;
    }

    static private DataConstraint ValueConstraint
    {
      get;
      set;
    }

    /// <summary>
    /// This runs once before the type is first used, so ValidateValue always finds the constraint
    /// built.
    /// </summary>
    static Ticket()
    {
      ValueConstraint = new DataConstraint();
      ValueConstraint.Nullable = false;
      ValueConstraint.MaximumLength = 4096;
    }

    public static void ValidateValue(string value)
    {
      ValueConstraint.Validate(Resources.N_TicketValue, value);
    }

    public void ValidateValue()
    {
      ValidateValue(Value);
    }

    public override void Validate()
    {
      base.Validate();

      ValidateValue();
    }
  }
}
