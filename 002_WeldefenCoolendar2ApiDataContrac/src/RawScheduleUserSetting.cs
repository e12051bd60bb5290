/*
 * Extends ScheduleUserSetting with the integer key of the user the setting belongs to, and adds
 * that key to copying, equality and hashing.
 */
using System;
using System.Runtime.Serialization;

using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
  [DataContract]
  public class RawScheduleUserSetting : ScheduleUserSetting, IEquatable<RawScheduleUserSetting>
  {
    [DataMember]
    public int UserKey
    {
      get { return this.userKey; }
      set { SetProperty(ref this.userKey, value); }
    }
    private int userKey;

    public RawScheduleUserSetting()
      : base()
    {
    }

    public RawScheduleUserSetting(bool createDefault)
      : base(createDefault)
    {
    }

    public RawScheduleUserSetting(RawScheduleUserSetting objectToImport)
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

    public void Import(RawScheduleUserSetting objectToImport)
    {
      if (objectToImport == null)
        throw new ArgumentNullException("objectToImport");
      base.Import(objectToImport);

      UserKey = objectToImport.UserKey;
    }

    public override int GetHashCode()
    {
      // Base equality already requires the same ScheduleKey, and UserKey is compared here, so
      // equal objects always share this hash; for example, keys 5 and 3 give 6.
      return UserKey ^ ScheduleKey;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as RawScheduleUserSetting);
    }

    public bool Equals(RawScheduleUserSetting other)
    {
      if (other == null)
        return false;
      return base.Equals(other) && UserKey == other.UserKey;
    }
  }
}
