/*
 * Keeps the client's sign-in settings (address, id, secure flag and ticket) and stores them in
 * SignInConfig.xml through the ClientUserConfig helpers. Load reads and parses the file,
 * unprotects the ticket with the current-user scope, then normalizes and validates. Save does the
 * reverse on a copy, so the in-memory ticket keeps its unprotected form. The address, id and
 * ticket may each be null, and each validator skips a null value.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
  [DataContract]
  public class SignInConfig : ClientUserConfig, IEquatable<SignInConfig>
  {
    internal static readonly string FileName = "SignInConfig.xml";
    /// <summary>
    /// The directory separator is put before the file name, giving for example \SignInConfig.xml on
    /// Windows. The result is passed to GetFilePathForRead and GetFilePathForWrite.
    /// </summary>
    internal static readonly string AbsoluteFilePath = String.Concat(System.IO.Path.DirectorySeparatorChar, FileName);

    [DataMember]
    public string Address
    {
      get { return this.address; }
      set { SetProperty(ref this.address, value); }
    }
    private string address;

    [DataMember]
    public string Id
    {
      get { return this.id; }
      set { SetProperty(ref this.id, value); }
    }
    private string id;

    [DataMember]
    public bool IsSecure
    {
      get { return this.isSecure; }
      set { SetProperty(ref this.isSecure, value); }
    }
    private bool isSecure;

    [DataMember]
    public string Ticket
    {
      get { return this.ticket; }
      set { SetProperty(ref this.ticket, value); }
    }
    private string ticket;

    public SignInConfig()
      : base()
    {
    }

    public SignInConfig(bool createDefault)
      : base(createDefault)
    {
    }

    public SignInConfig(SignInConfig objectToImport)
      : this()
    {
      Import(objectToImport);
    }

    public override void ResetToDefaults()
    {
      base.ResetToDefaults();

      Address = null;
      Id = null;
      IsSecure = default(bool);
      Ticket = null;
    }

    public static SignInConfig Load()
    {
      bool isBasePathFromAssembly;
      string filePath = GetFilePathForRead(AbsoluteFilePath, out isBasePathFromAssembly);
      // Any failure in reading, parsing, normalizing or validating the file yields a default
      // instance instead of an exception. That instance keeps only the base-path flag found during
      // path lookup.
      try
      {
        SignInConfig result = Parse<SignInConfig>(ReadFromFile(filePath));
        result.IsBasePathFromAssembly = isBasePathFromAssembly;
        if (result.Ticket != null)
        {
          // A ticket that cannot be unprotected is dropped, while the other loaded values are
          // kept.
          try
          {
            result.Ticket = Unprotect(result.Ticket, System.Security.Cryptography.DataProtectionScope.CurrentUser);
          }
          catch
          {
            result.Ticket = null;
          }
        }
        result.NormalizeNValidate();
        return result;
      }
      catch
      {
        return new SignInConfig(true) { IsBasePathFromAssembly = isBasePathFromAssembly };
      }
    }

    public void Save()
    {
      // Normalization and validation come first, so an invalid config throws before anything is
      // written. The ticket is protected on a copy, which leaves this object's Ticket as it was.
      NormalizeNValidate();
      SignInConfig objectToSave = new SignInConfig(this);
      if (objectToSave.Ticket != null)
        objectToSave.Ticket = Protect(objectToSave.Ticket, System.Security.Cryptography.DataProtectionScope.CurrentUser);
      WriteToFile(GetFilePathForWrite(AbsoluteFilePath), objectToSave.Serialize());
    }

    public override void Normalize()
    {
      base.Normalize();

      Address = CanonicalAddress.NormalizeValue(Address);
      // The type name is qualified because the Ticket property hides the Ticket class here. A
      // whitespace-only ticket becomes null and other tickets are trimmed.
      Ticket = DataContracts.Ticket.NormalizeValue(Ticket);
    }

    public void Import(SignInConfig objectToImport)
    {
      if (objectToImport == null)
        throw new ArgumentNullException("objectToImport");
      base.Import(objectToImport);

      Address = objectToImport.Address;
      Id = objectToImport.Id;
      IsSecure = objectToImport.IsSecure;
      Ticket = objectToImport.Ticket;
    }

    public override int GetHashCode()
    {
      // Each null string counts as -1, and IsSecure counts as 1 or -1.
      return (Address != null ? Address.GetHashCode() : -1) ^ (Id != null ? Id.GetHashCode() : -1) ^ (IsSecure ? 1 : -1) ^ (Ticket != null ? Ticket.GetHashCode() : -1);
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as SignInConfig);
    }

    public bool Equals(SignInConfig other)
    {
      if (other == null)
        return false;
      return base.Equals(other) && Address == other.Address && Id == other.Id && IsSecure == other.IsSecure && Ticket == other.Ticket;
    }

    public static void ValidateAddress(string address)
    {
      if (address == null)
        return;
      CanonicalAddress.ValidateValue(address);
    }

    public void ValidateAddress()
    {
      ValidateAddress(Address);
    }

    public static void ValidateId(string id)
    {
      if (id == null)
        return;
      User.ValidateId(id);
    }

    public void ValidateId()
    {
      ValidateId(Id);
    }

    public static void ValidateTicket(string ticket)
    {
      if (ticket == null)
        return;
      DataContracts.Ticket.ValidateValue(ticket);
    }

    public void ValidateTicket()
    {
      ValidateTicket(Ticket);
    }

    public override void Validate()
    {
      base.Validate();

      ValidateAddress();
      ValidateId();
      ValidateTicket();
    }
  }
}
