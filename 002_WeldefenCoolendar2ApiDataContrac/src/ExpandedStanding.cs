/*
 * Holds a serializable standing made of a group path, an optional rank path and a priority, with
 * copy, normalize, validate and equality support built on DataContractBase. Import deep-copies
 * both paths item by item. Normalize fills in a missing group path and normalizes each non-null
 * item. Validate then requires a non-empty group path with no null items, and lets the rank path
 * be absent but not empty. Every property setter goes through SetProperty, so changes made during
 * Import or Normalize follow the base class's change handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
  [DataContract]
  public class ExpandedStanding : DataContractBase, IEquatable<ExpandedStanding>
  {
    // Group path composed of non-null items.  Never null.
    [DataMember]
    public IList<Group> GroupPath
    {
      get { return this.groupPath; }
      set { SetProperty(ref this.groupPath, value); }
    }
    private IList<Group> groupPath;

    /// <summary>
    /// Optional: null passes validation, but a non-null path must hold at least one item and no
    /// nulls.
    /// </summary>
    [DataMember]
    public IList<Rank> RankPath
    {
      get { return this.rankPath; }
      set { SetProperty(ref this.rankPath, value); }
    }
    private IList<Rank> rankPath;

    [DataMember]
    public int Priority
    {
      get { return this.priority; }
      set { SetProperty(ref this.priority, value); }
    }
    private int priority;

    public ExpandedStanding()
      : base()
    {
    }

    public ExpandedStanding(bool createDefault)
      : base(createDefault)
    {
    }

    public ExpandedStanding(ExpandedStanding objectToImport)
      : this()
    {
      Import(objectToImport);
    }

    /// <summary>
    /// The reset leaves an empty group path, which still fails ValidateGroupPath as a zero-length
    /// collection until a group is added.
    /// </summary>
    public override void ResetToDefaults()
    {
      base.ResetToDefaults();

      GroupPath = EmptyArray<Group>.Value;
      RankPath = null;
      Priority = default(int);
    }

    public override void Normalize()
    {
      base.Normalize();

      // A null group path becomes the shared empty array; a null rank path stays null. Null items
      // inside a path are skipped here and are only rejected by validation.
      if (GroupPath != null)
      {
        foreach (Group group in GroupPath)
          if (group != null)
            group.Normalize();
      }
      else
        GroupPath = EmptyArray<Group>.Value;

      if (RankPath != null)
      {
        foreach (Rank rank in RankPath)
          if (rank != null)
            rank.Normalize();
      }
    }

    public void Import(ExpandedStanding objectToImport)
    {
      if (objectToImport == null)
        throw new ArgumentNullException("objectToImport");
      base.Import(objectToImport);

      // Each item is rebuilt through its copy constructor into a new array. A null source path
      // stays null here; Normalize later turns a null group path into an empty array.
      if (objectToImport.GroupPath != null)
      {
        GroupPath = new Group[objectToImport.GroupPath.Count];
        for (int i = 0; i < GroupPath.Count; i++)
          GroupPath[i] = new Group(objectToImport.GroupPath[i]);
      }
      else
        GroupPath = null;

      if (objectToImport.RankPath != null)
      {
        RankPath = new Rank[objectToImport.RankPath.Count];
        for (int i = 0; i < RankPath.Count; i++)
          RankPath[i] = new Rank(objectToImport.RankPath[i]);
      }
      else
        RankPath = null;
    }

    /// <summary>
    /// Only the key of the last item of each path enters the hash, with -1 for a null or empty
    /// path. For example, last group key 5, no rank path and priority 2 give 5 ^ -1 ^ 2 = -8. Paths
    /// that differ only before their last items share a hash.
    /// </summary>
    public override int GetHashCode()
    {
      return
        (GroupPath != null && GroupPath.Count > 0 ? GroupPath.Last().Key : -1) ^
        (RankPath != null && RankPath.Count > 0 ? RankPath.Last().Key : -1) ^
        Priority;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as ExpandedStanding);
    }

    public bool Equals(ExpandedStanding other)
    {
      if (other == null)
        return false;
      // Paths are compared through DataContractBase.Equals, item by item.
      return
        base.Equals(other) &&
        Equals(GroupPath, other.GroupPath) &&
        Equals(RankPath, other.RankPath) &&
        Priority == other.Priority;
    }

    /// <summary>
    /// Checks run in order: null, then zero length, then each item in sequence. The first null or
    /// invalid item stops the scan with its exception.
    /// </summary>
    public static void ValidateGroupPath(IList<Group> groupPath)
    {
      if (groupPath == null)
        throw new ArgumentNullException(String.Format(Resources.S_TheNameCanNotBeNull, "GroupPath"));
      if (groupPath.Count == default(int))
        throw new ArgumentException(String.Format(Resources.S_TheNameCanNotBeZeroLengthCollection, "GroupPath"));

      foreach (Group group in groupPath)
      {
        if (group == null)
          throw new ArgumentNullException(String.Format(Resources.S_TheNameCanNotContainNull, "GroupPath"));
        group.Validate();
      }
    }

    public void ValidateGroupPath()
    {
      ValidateGroupPath(GroupPath);
    }

    /// <summary>
    /// Unlike ValidateGroupPath, a null path returns without error; only an empty list or a null or
    /// invalid item throws.
    /// </summary>
    public static void ValidateRankPath(IList<Rank> rankPath)
    {
      if (rankPath == null)
        return;
      if (rankPath.Count == default(int))
        throw new ArgumentException(String.Format(Resources.S_TheNameCanNotBeZeroLengthCollection, "RankPath"));

      foreach (Rank rank in rankPath)
      {
        if (rank == null)
          throw new ArgumentNullException(String.Format(Resources.S_TheNameCanNotContainNull, "RankPath"));
        rank.Validate();
      }
    }

    public void ValidateRankPath()
    {
      ValidateRankPath(RankPath);
    }

    /// <summary>
    /// The group check runs before the rank check, so when both paths are bad the group path error
    /// is the one thrown.
    /// </summary>
    public override void Validate()
    {
      base.Validate();

      ValidateGroupPath();
      ValidateRankPath();
    }
  }
}
