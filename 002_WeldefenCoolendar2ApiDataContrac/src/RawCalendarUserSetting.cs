/*
 * Extends CalendarUserSetting with the integer key of the user the setting belongs to, and adds
 * that key to copying, equality and hashing.
 */
using System;
using System.Runtime.Serialization;

using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
  [DataContract]
  public class RawCalendarUserSetting : CalendarUserSetting, IEquatable<RawCalendarUserSetting>
  {
    [DataMember]
    public int UserKey
    {
      get { return this.userKey; }
      set { SetProperty(ref this.userKey, value); }
    }
    private int userKey;

    public RawCalendarUserSetting()
      : base()
    {
    }

    public RawCalendarUserSetting(bool createDefault)
      : base(createDefault)
    {
    }

    public RawCalendarUserSetting(RawCalendarUserSetting objectToImport)
      : this()
    {
      Import(objectToImport);
    }

    public override void ResetToDefaults()
    {
      base.ResetToDefaults();

      // The user key defaults to -1, set after the base class has reset its own fields.
      UserKey = -1;
    }

    public void Import(RawCalendarUserSetting objectToImport)
    {
      if (objectToImport == null)
        throw new ArgumentNullException("objectToImport");
      base.Import(objectToImport);

      UserKey = objectToImport.UserKey;
    }

    /// <summary>
    /// Only CalendarKey and UserKey enter the hash. For example, keys 3 and 5 give 3 ^ 5 = 6, and
    /// so do keys 5 and 3, since XOR ignores order.
    /// </summary>
    public override int GetHashCode()
    {
      return CalendarKey ^ UserKey;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as RawCalendarUserSetting);
    }

    public bool Equals(RawCalendarUserSetting other)
    {
      if (other == null)
        return false;
      return base.Equals(other) && UserKey == other.UserKey;
    }
  }
}
