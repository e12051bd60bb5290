/*
 * Carries a user id and password pair as a data contract, with copy, equality and validation. The
 * id is checked by User.ValidateId, and the password by a shared constraint built once in the
 * static constructor.
 */
using System;
using System.Runtime.Serialization;

using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
  [DataContract]
  public class IdPassword : DataContractBase, IEquatable<IdPassword>
  {
    [DataMember]
    public string Id
    {
      get { return this.id; }
      set { SetProperty(ref this.id, value); }
    }
    private string id;

    [DataMember]
    public string Password
    {
      get { return this.password; }
      set { SetProperty(ref this.password, value); }
    }
    private string password;

    public IdPassword()
      : base()
    {
    }

    public IdPassword(bool createDefault)
      : base(createDefault)
    {
    }

    public IdPassword(IdPassword objectToImport)
      : this()
    {
      Import(objectToImport);
    }

    public override void ResetToDefaults()
    {
      base.ResetToDefaults();

      // Both fields reset to fixed non-null text rather than to null.
      Id = "Invalid Id";
      Password = "Invalid Password";
    }

    public void Import(IdPassword objectToImport)
    {
      if (objectToImport == null)
        throw new ArgumentNullException("objectToImport");
      base.Import(objectToImport);

      Id = objectToImport.Id;
      Password = objectToImport.Password;
    }

    /// <summary>
    /// A null field counts as -1 in the hash, so Id and Password both null give -1 ^ -1 = 0.
    /// </summary>
    public override int GetHashCode()
    {
      return (Id != null ? Id.GetHashCode() : -1) ^ (Password != null ? Password.GetHashCode() : -1);
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as IdPassword);
    }

    public bool Equals(IdPassword other)
    {
      if (other == null)
        return false;
      return base.Equals(other) && Id == other.Id && Password == other.Password;
    }

    private static DataConstraint PasswordConstraint
    {
      get;
      set;
    }

    /// <summary>
    /// This runs once before the type is first used, so ValidatePassword always finds the
    /// constraint built: it disallows null and sets a maximum length of 4096.
    /// </summary>
    static IdPassword()
    {
      PasswordConstraint = new DataConstraint();
      PasswordConstraint.Nullable = false;
      PasswordConstraint.MaximumLength = 4096;
    }

    public static void ValidateId(string id)
    {
      User.ValidateId(id);
    }

    public void ValidateId()
    {
      ValidateId(Id);
    }

    public static void ValidatePassword(string password)
    {
      PasswordConstraint.Validate(Resources.N_Password, password);
    }

    public void ValidatePassword()
    {
      ValidatePassword(Password);
    }
    
    /// <summary>
    /// The id check runs before the password check, so a bad id is reported first.
    /// </summary>
    public override void Validate()
    {
      base.Validate();

      ValidateId();
      ValidatePassword();
    }
  }
}
