/*
 * Holds one user's standing as plain keys: the user, the group, an optional rank and a priority.
 * Copying, equality and hashing follow the same pattern as Standing, with the user key added.
 */
using System;
using System.Runtime.Serialization;

using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
  [DataContract]
  public class RawUserStanding : DataContractBase, IEquatable<RawUserStanding>
  {
    [DataMember]
    public int UserKey
    {
      get { return this.userKey; }
      set { SetProperty(ref this.userKey, value); }
    }
    private int userKey;

    [DataMember]
    public int GroupKey
    {
      get { return this.groupKey; }
      set { SetProperty(ref this.groupKey, value); }
    }
    private int groupKey;
    
    [DataMember]
    public int? RankKey
    {
      get { return this.rankKey; }
      set { SetProperty(ref this.rankKey, value); }
    }
    private int? rankKey;

    [DataMember]
    public int Priority
    {
      get { return this.priority; }
      set { SetProperty(ref this.priority, value); }
    }
    private int priority;
                
    public RawUserStanding()
      : base()
    {
    }

    public RawUserStanding(bool createDefault)
      : base(createDefault)
    {
    }

    public RawUserStanding(RawUserStanding objectToImport)
      : this()
    {
      Import(objectToImport);
    }

    public override void ResetToDefaults()
    {
      base.ResetToDefaults();

      UserKey = -1;
      GroupKey = -1;
      RankKey = null;
      Priority = default(int);
    }

    /// <summary>
    /// All four fields are value types, so plain assignment copies them completely.
    /// </summary>
    public void Import(RawUserStanding objectToImport)
    {
      if (objectToImport == null)
        throw new ArgumentNullException("objectToImport");
      base.Import(objectToImport);

      UserKey = objectToImport.UserKey;
      GroupKey = objectToImport.GroupKey;
      RankKey = objectToImport.RankKey;
      Priority = objectToImport.Priority;
    }

    public override int GetHashCode()
    {
      // A null rank key counts as -1. For example, UserKey 1, GroupKey 2, RankKey 4 and Priority 0
      // hash to 1 ^ 2 ^ 4 ^ 0 = 7. Because XOR ignores order, swapping the user and group keys
      // gives the same hash.
      return UserKey ^ GroupKey ^ (RankKey ?? -1) ^ Priority;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as RawUserStanding);
    }

    public bool Equals(RawUserStanding other)
    {
      if (other == null)
        return false;
      // RankKey uses lifted nullable equality, so null equals null and never equals a number.
      return base.Equals(other) && UserKey == other.UserKey && GroupKey == other.GroupKey && RankKey == other.RankKey && Priority == other.Priority;
    }
  }
}
