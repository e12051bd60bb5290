/*
 * Holds a standing as plain keys: a group, an optional rank and a priority, with copying, equality
 * and hashing built on DataContractBase.
 */
using System;
using System.Runtime.Serialization;

using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
  [DataContract]
  public class Standing : DataContractBase, IEquatable<Standing>
  {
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
                
    public Standing()
      : base()
    {
    }

    public Standing(bool createDefault)
      : base(createDefault)
    {
    }

    public Standing(Standing objectToImport)
      : this()
    {
      Import(objectToImport);
    }

    public override void ResetToDefaults()
    {
      base.ResetToDefaults();

      GroupKey = -1;
      RankKey = null;
      Priority = default(int);
    }

    /// <summary>
    /// All fields are value types, so plain assignment copies them completely.
    /// </summary>
    public void Import(Standing objectToImport)
    {
      if (objectToImport == null)
        throw new ArgumentNullException("objectToImport");
      base.Import(objectToImport);

      GroupKey = objectToImport.GroupKey;
      RankKey = objectToImport.RankKey;
      Priority = objectToImport.Priority;
    }

    public override int GetHashCode()
    {
      // A null rank counts as -1. For example, GroupKey 3, no rank and Priority 0 give 3 ^ -1 ^ 0
      // = -4. RankKey -1 and a null rank hash alike, but Equals still tells them apart.
      return GroupKey ^ (RankKey ?? -1) ^ Priority;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as Standing);
    }

    public bool Equals(Standing other)
    {
      if (other == null)
        return false;
      // Nullable RankKey uses lifted equality: null equals null but never equals a number.
      return base.Equals(other) && GroupKey == other.GroupKey && RankKey == other.RankKey && Priority == other.Priority;
    }
  }
}
