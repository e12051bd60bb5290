// Stand-in for the maker's CoolendarPublic Core service, which is not in this repository. It has
// the contract the client's proxy calls (namespace http://weldefen.com/WCF/CoolendarPublic, flat
// ICore) and answers from a data file, applying the filter, range and sort for real. The file:
//   <PublicData>
//     <Culture Code="ko-KR" Name="Korean" />
//     <PublicCalendar Key="1" CultureCode="ko-KR" Name="..." Description="..." SubscriberKeys="1 2" />
//     <PublicSchedule Key="1" PublicCalendarKey="1" Title="..." StartDate="2026-01-01" EndDate="2026-01-02" />
//   </PublicData>
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.CoolendarPublicApi.DataContracts;
using static Weldefen.Stubs.DataFileQuery;

namespace Weldefen.CoolendarPublicApi.WcfServices
{
    /// <summary>
    /// Answers the public-calendar contract from an XML data file, which the constructor reads once
    /// into arrays of cultures, calendars and schedules, plus a map from each calendar key to its
    /// subscriber keys. Each list operation runs the matching private Find, where a null filter
    /// matches everything, and then counts the result or sorts and pages it through SortNPage. The
    /// ByKey lookups return items in file order. A schedule matches a date window when it overlaps
    /// it, with both bounds exclusive. GetRealPublicSchedule picks the calendars that share a
    /// subscriber key with the filter's users and returns their schedules by start date.
    /// </summary>
    [ServiceContract(Namespace = "http://weldefen.com/WCF/CoolendarPublic")]
    public interface ICore
    {
        [OperationContract] void SetPreferredCulture(string culture);
        [OperationContract] int GetCultureCount(CultureFilter filter);
        [OperationContract] Culture[] GetCulture(CultureFilter filter, Range range, Sort<CultureSortTarget> sort);
        [OperationContract] Culture[] GetCultureByKey(string[] cultureCodes);
        [OperationContract] int GetPublicCalendarCount(PublicCalendarFilter filter);
        [OperationContract] PublicCalendar[] GetPublicCalendar(PublicCalendarFilter filter, Range range, Sort<PublicCalendarSortTarget> sort);
        [OperationContract] PublicCalendar[] GetPublicCalendarByKey(int[] publicCalendarKeys);
        [OperationContract] int GetPublicScheduleCount(PublicScheduleFilter filter);
        [OperationContract] PublicSchedule[] GetPublicSchedule(PublicScheduleFilter filter, Range range, Sort<PublicScheduleSortTarget> sort);
        [OperationContract] PublicSchedule[] GetPublicScheduleByKey(int[] publicScheduleKeys);
        [OperationContract] RealPublicSchedule[] GetRealPublicSchedule(RealPublicScheduleFilter filter);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class Core : ICore
    {
        readonly Culture[] cultures;
        readonly PublicCalendar[] publicCalendars;
        readonly PublicSchedule[] publicSchedules;
        readonly Dictionary<int, int[]> subscriberKeys;

        public Core(string dataFilePath)
        {
            var root = XElement.Load(dataFilePath);
            cultures = root.Elements("Culture").Select(e => new Culture { Code = (string)e.Attribute("Code"), Name = (string)e.Attribute("Name") }).ToArray();
            publicCalendars = root.Elements("PublicCalendar").Select(e => new PublicCalendar { Key = (int)e.Attribute("Key"), CultureCode = (string)e.Attribute("CultureCode"), Name = (string)e.Attribute("Name"), Description = (string)e.Attribute("Description") }).ToArray();
            subscriberKeys = root.Elements("PublicCalendar").ToDictionary(e => (int)e.Attribute("Key"), e => ParseKeys((string)e.Attribute("SubscriberKeys")));
            publicSchedules = root.Elements("PublicSchedule").Select(e => new PublicSchedule { Key = (int)e.Attribute("Key"), PublicCalendarKey = (int)e.Attribute("PublicCalendarKey"), Title = (string)e.Attribute("Title"), StartDate = ParseDate((string)e.Attribute("StartDate")), EndDate = ParseDate((string)e.Attribute("EndDate")) }).ToArray();
        }

        public void SetPreferredCulture(string culture)
        {
        }

        IEnumerable<Culture> Find(CultureFilter filter)
        {
            return cultures.Where(p => filter == null || MatchesSearchWords(filter.SearchWords, p.Code, p.Name));
        }

        public int GetCultureCount(CultureFilter filter)
        {
            return Find(filter).Count();
        }

        public Culture[] GetCulture(CultureFilter filter, Range range, Sort<CultureSortTarget> sort)
        {
            return SortNPage(Find(filter), sort, range, (p, t) => t == CultureSortTarget.Name ? p.Name : p.Code);
        }

        public Culture[] GetCultureByKey(string[] cultureCodes)
        {
            return cultures.Where(p => cultureCodes.Contains(p.Code, StringComparer.OrdinalIgnoreCase)).ToArray();
        }

        IEnumerable<PublicCalendar> Find(PublicCalendarFilter filter)
        {
            return publicCalendars.Where(p => filter == null || ((filter.CultureCodes == null || filter.CultureCodes.Contains(p.CultureCode, StringComparer.OrdinalIgnoreCase)) && MatchesSearchWords(filter.SearchWords, p.Name, p.Description)));
        }

        public int GetPublicCalendarCount(PublicCalendarFilter filter)
        {
            return Find(filter).Count();
        }

        public PublicCalendar[] GetPublicCalendar(PublicCalendarFilter filter, Range range, Sort<PublicCalendarSortTarget> sort)
        {
            return SortNPage(Find(filter), sort, range, (p, t) => t == PublicCalendarSortTarget.Name ? p.Name : (object)p.Key);
        }

        public PublicCalendar[] GetPublicCalendarByKey(int[] publicCalendarKeys)
        {
            return publicCalendars.Where(p => publicCalendarKeys.Contains(p.Key)).ToArray();
        }

        IEnumerable<PublicSchedule> Find(PublicScheduleFilter filter)
        {
            return publicSchedules.Where(p => filter == null || ((filter.PublicCalendarKeys == null || filter.PublicCalendarKeys.Contains(p.PublicCalendarKey))
                && (filter.StartDate == null || p.EndDate > filter.StartDate) && (filter.EndDate == null || p.StartDate < filter.EndDate)
                && MatchesSearchWords(filter.SearchWords, p.Title)));
        }

        public int GetPublicScheduleCount(PublicScheduleFilter filter)
        {
            return Find(filter).Count();
        }

        public PublicSchedule[] GetPublicSchedule(PublicScheduleFilter filter, Range range, Sort<PublicScheduleSortTarget> sort)
        {
            return SortNPage(Find(filter), sort, range, (p, t) => t == PublicScheduleSortTarget.StartDate ? p.StartDate : t == PublicScheduleSortTarget.Title ? p.Title : (object)p.Key);
        }

        public PublicSchedule[] GetPublicScheduleByKey(int[] publicScheduleKeys)
        {
            return publicSchedules.Where(p => publicScheduleKeys.Contains(p.Key)).ToArray();
        }

        public RealPublicSchedule[] GetRealPublicSchedule(RealPublicScheduleFilter filter)
        {
            var calendarKeys = subscriberKeys.Where(p => p.Value.Intersect(filter.UserKeys).Any()).Select(p => p.Key).ToArray();
            return publicSchedules.Where(p => calendarKeys.Contains(p.PublicCalendarKey) && p.EndDate > filter.StartDate && p.StartDate < filter.EndDate)
                .OrderBy(p => p.StartDate).Select(p => new RealPublicSchedule(p)).ToArray();
        }
    }
}
