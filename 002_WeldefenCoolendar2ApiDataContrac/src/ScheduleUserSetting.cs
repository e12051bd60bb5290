/*
 * Stores one user's settings for a schedule, keyed by ScheduleKey, where a null IsImportant or
 * Color means the user has set no value. GetIsImportant finds the effective flag by falling back
 * to the schedule's own default. Import, Equals and GetHashCode copy and compare the fields.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Media;

using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
  [DataContract]
  public class ScheduleUserSetting : DataContractBase, IEquatable<ScheduleUserSetting>
  {
    /// <summary>
    /// Both defaults are null, so a reset setting takes its values from the schedule.
    /// </summary>
    public static readonly bool? DefaultIsImportant = null;

    public static readonly Color? DefaultColor = null;

    [DataMember]
    public int ScheduleKey
    {
      get { return this.scheduleKey; }
      set { SetProperty(ref this.scheduleKey, value); }
    }
    private int scheduleKey;

    // Becomes null if the corresponding value is the same as the value of the default schedule..
    [DataMember]
    public bool? IsImportant
    {
      get { return this.isImportant; }
      set { SetProperty(ref this.isImportant, value); }
    }
    private bool? isImportant;

    [DataMember]
    public Color? Color
    {
      get { return this.color; }
      set { SetProperty(ref this.color, value); }
    }
    private Color? color;

    public ScheduleUserSetting()
      : base()
    {
    }

    public ScheduleUserSetting(bool createDefault)
      : base(createDefault)
    {
    }

    public ScheduleUserSetting(ScheduleUserSetting objectToImport)
      : this()
    {
      Import(objectToImport);
    }

    public override void ResetToDefaults()
    {
      base.ResetToDefaults();

      ScheduleKey = -1;
      IsImportant = DefaultIsImportant;
      Color = DefaultColor;
    }

    /// <summary>
    /// For example, with IsImportant null and schedule.DefaultIsImportant true the result is true;
    /// with IsImportant false it is false whatever the schedule says. The schedule is checked for
    /// null even when it would not be read.
    /// </summary>
    public bool GetIsImportant(Schedule schedule)
    {
      if (schedule == null)
        throw new ArgumentNullException("schedule");

      if (IsImportant == null)
        return schedule.DefaultIsImportant;
      return IsImportant.Value;
    }

    public void Import(ScheduleUserSetting objectToImport)
    {
      if (objectToImport == null)
        throw new ArgumentNullException("objectToImport");
      base.Import(objectToImport);

      ScheduleKey = objectToImport.ScheduleKey;
      IsImportant = objectToImport.IsImportant;
      Color = objectToImport.Color;
    }

    public override int GetHashCode()
    {
      // Only ScheduleKey is hashed. Equals also requires equal keys, so equal objects share a
      // hash.
      return ScheduleKey;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as ScheduleUserSetting);
    }

    public bool Equals(ScheduleUserSetting other)
    {
      if (other == null)
        return false;
      return base.Equals(other) && ScheduleKey == other.ScheduleKey && IsImportant == other.IsImportant && Color == other.Color;
    }
  }
}
