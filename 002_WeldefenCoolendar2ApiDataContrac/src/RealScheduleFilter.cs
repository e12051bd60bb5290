/*
 * Describes a schedule query as a Filter with an optional calendar filter and a start and end
 * date. Import deep-copies the calendar filter through its copy constructor, and Normalize passes
 * on to it when present. Validate adds only the period check done by PeriodOffset.ValidatePeriod
 * on top of the base validation.
 */
using System;
using System.Runtime.Serialization;

using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.Coolendar2Api.DataContracts
{
  [DataContract]
  public class RealScheduleFilter : Filter, IEquatable<RealScheduleFilter>
  {
    [DataMember]
    public ScheduleCalendarFilter CalendarFilter
    {
      get { return this.calendarFilter; }
      set { SetProperty(ref this.calendarFilter, value); }
    }
    private ScheduleCalendarFilter calendarFilter;

    [DataMember]
    public DateTimeOffset StartDate
    {
      get { return this.startDate; }
      set { SetProperty(ref this.startDate, value); }
    }
    private DateTimeOffset startDate;

    [DataMember]
    public DateTimeOffset EndDate
    {
      get { return this.endDate; }
      set { SetProperty(ref this.endDate, value); }
    }
    private DateTimeOffset endDate;

    public RealScheduleFilter()
      : base()
    {
    }

    public RealScheduleFilter(bool createDefault)
      : base(createDefault)
    {
    }

    public RealScheduleFilter(RealScheduleFilter objectToImport)
      : this()
    {
      Import(objectToImport);
    }

    public override void ResetToDefaults()
    {
      base.ResetToDefaults();

      CalendarFilter = null;
      // Now is read twice, so EndDate can come out slightly later than StartDate rather than
      // exactly equal.
      StartDate = DateTimeOffset.Now;
      EndDate = DateTimeOffset.Now;
    }

    public override void Normalize()
    {
      base.Normalize();

      if (CalendarFilter != null)
        CalendarFilter.Normalize();
    }

    public void Import(RealScheduleFilter objectToImport)
    {
      if (objectToImport == null)
        throw new ArgumentNullException("objectToImport");
      base.Import(objectToImport);

      // A new ScheduleCalendarFilter is built, so this filter and the source never share that
      // object.
      if (objectToImport.CalendarFilter != null)
        CalendarFilter = new ScheduleCalendarFilter(objectToImport.CalendarFilter);
      else
        CalendarFilter = null;
      StartDate = objectToImport.StartDate;
      EndDate = objectToImport.EndDate;
    }

    public override int GetHashCode()
    {
      // A null calendar filter contributes 0. DateTimeOffset hashes by its UTC instant, which
      // matches the == used in Equals.
      return (CalendarFilter != null ? CalendarFilter.GetHashCode() : default(int)) ^ StartDate.GetHashCode() ^ EndDate.GetHashCode();
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as RealScheduleFilter);
    }

    public bool Equals(RealScheduleFilter other)
    {
      if (other == null)
        return false;
      // DateTimeOffset == compares the UTC instant, so 10:00 +00:00 and 11:00 +01:00 count as the
      // same date even though their offsets differ.
      return base.Equals(other) && Equals(CalendarFilter, other.CalendarFilter) && StartDate == other.StartDate && EndDate == other.EndDate;
    }

    public static void ValidatePeriod(DateTimeOffset startDate, DateTimeOffset endDate)
    {
      PeriodOffset.ValidatePeriod(startDate, endDate);
    }

    public void ValidatePeriod()
    {
      ValidatePeriod(StartDate, EndDate);
    }

    public override void Validate()
    {
      base.Validate();

      ValidatePeriod();
    }
  }
}
