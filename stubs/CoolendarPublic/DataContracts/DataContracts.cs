// Stand-in for the data contracts of the maker's CoolendarPublic service, which is not in this
// repository. Only the types and members the client library (001) uses, written from its calls:
// every type is a DataContractBase and every filter has a copy constructor (the client copies,
// normalizes, validates and freezes each filter and caches by its value), culture codes are the
// keys of cultures, int keys those of public calendars and schedules, and RealPublicSchedule is a
// PublicSchedule (its array is read as IList<PublicSchedule>).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.CoolendarPublicApi.DataContracts
{
    public enum CultureSortTarget { Code, Name }

    public enum PublicCalendarSortTarget { Key, Name }

    public enum PublicScheduleSortTarget { Key, StartDate, Title }

    [DataContract]
    public class Culture : DataContractBase, IEquatable<Culture>
    {
        string code;
        string name;

        [DataMember] public string Code { get { return code; } set { SetProperty(ref code, value); } }
        [DataMember] public string Name { get { return name; } set { SetProperty(ref name, value); } }

        /// <summary>
        /// Culture codes are compared trimmed; a blank code is null.
        /// </summary>
        public static string NormalizeCode(string code)
        {
            return string.IsNullOrWhiteSpace(code) ? null : code.Trim();
        }

        public override bool Equals(object obj) { return Equals(obj as Culture); }
        public bool Equals(Culture other) { return base.Equals(other) && Code == other.Code && Name == other.Name; }
        public override int GetHashCode() { return Code == null ? 0 : Code.GetHashCode(); }
    }

    [DataContract]
    public class CultureFilter : Filter, IEquatable<CultureFilter>
    {
        string searchWords;

        public CultureFilter() { }
        public CultureFilter(bool createDefault) : base(createDefault) { }
        public CultureFilter(CultureFilter objectToImport) { Import(objectToImport); }

        /// <summary>
        /// Words that must all appear in the code or the name.
        /// </summary>
        [DataMember] public string SearchWords { get { return searchWords; } set { SetProperty(ref searchWords, value); } }

        public override void Normalize()
        {
            base.Normalize();
            SearchWords = NormalizeSearchWords(SearchWords);
        }

        public void Import(CultureFilter objectToImport)
        {
            base.Import(objectToImport);
            SearchWords = objectToImport.SearchWords;
        }

        public override bool Equals(object obj) { return Equals(obj as CultureFilter); }
        public bool Equals(CultureFilter other) { return base.Equals(other) && SearchWords == other.SearchWords; }
        public override int GetHashCode() { return SearchWords == null ? 0 : SearchWords.GetHashCode(); }
    }

    [DataContract]
    public class PublicCalendar : DataContractBase, IEquatable<PublicCalendar>
    {
        int key;
        string cultureCode;
        string name;
        string description;

        [DataMember] public int Key { get { return key; } set { SetProperty(ref key, value); } }
        [DataMember] public string CultureCode { get { return cultureCode; } set { SetProperty(ref cultureCode, value); } }
        [DataMember] public string Name { get { return name; } set { SetProperty(ref name, value); } }
        [DataMember] public string Description { get { return description; } set { SetProperty(ref description, value); } }

        public override bool Equals(object obj) { return Equals(obj as PublicCalendar); }
        public bool Equals(PublicCalendar other) { return base.Equals(other) && Key == other.Key && CultureCode == other.CultureCode && Name == other.Name && Description == other.Description; }
        public override int GetHashCode() { return Key; }
    }

    [DataContract]
    public class PublicCalendarFilter : Filter, IEquatable<PublicCalendarFilter>
    {
        IList<string> cultureCodes;
        string searchWords;

        public PublicCalendarFilter() { }
        public PublicCalendarFilter(bool createDefault) : base(createDefault) { }
        public PublicCalendarFilter(PublicCalendarFilter objectToImport) { Import(objectToImport); }

        /// <summary>
        /// Null means every culture.
        /// </summary>
        [DataMember] public IList<string> CultureCodes { get { return cultureCodes; } set { SetProperty(ref cultureCodes, value); } }
        [DataMember] public string SearchWords { get { return searchWords; } set { SetProperty(ref searchWords, value); } }

        public override void Normalize()
        {
            base.Normalize();
            if (CultureCodes != null) { CultureCodes = CultureCodes.Select(Culture.NormalizeCode).Where(p => p != null).Distinct().ToArray(); }
            SearchWords = NormalizeSearchWords(SearchWords);
        }

        public void Import(PublicCalendarFilter objectToImport)
        {
            base.Import(objectToImport);
            CultureCodes = objectToImport.CultureCodes == null ? null : objectToImport.CultureCodes.ToArray();
            SearchWords = objectToImport.SearchWords;
        }

        public override bool Equals(object obj) { return Equals(obj as PublicCalendarFilter); }
        public bool Equals(PublicCalendarFilter other) { return base.Equals(other) && DataContractBase.Equals(CultureCodes, other.CultureCodes) && SearchWords == other.SearchWords; }
        public override int GetHashCode() { return CultureCodes == null ? 0 : CultureCodes.Count; }
    }

    [DataContract]
    [KnownType(typeof(RealPublicSchedule))]
    public class PublicSchedule : DataContractBase, IEquatable<PublicSchedule>
    {
        int key;
        int publicCalendarKey;
        string title;
        DateTime startDate;
        DateTime endDate;

        public PublicSchedule() { }
        public PublicSchedule(PublicSchedule objectToImport) { Import(objectToImport); }

        [DataMember] public int Key { get { return key; } set { SetProperty(ref key, value); } }
        [DataMember] public int PublicCalendarKey { get { return publicCalendarKey; } set { SetProperty(ref publicCalendarKey, value); } }
        [DataMember] public string Title { get { return title; } set { SetProperty(ref title, value); } }
        [DataMember] public DateTime StartDate { get { return startDate; } set { SetProperty(ref startDate, value); } }
        [DataMember] public DateTime EndDate { get { return endDate; } set { SetProperty(ref endDate, value); } }

        public void Import(PublicSchedule objectToImport)
        {
            base.Import(objectToImport);
            Key = objectToImport.Key;
            PublicCalendarKey = objectToImport.PublicCalendarKey;
            Title = objectToImport.Title;
            StartDate = objectToImport.StartDate;
            EndDate = objectToImport.EndDate;
        }

        public override bool Equals(object obj) { return Equals(obj as PublicSchedule); }
        public bool Equals(PublicSchedule other) { return base.Equals(other) && Key == other.Key && PublicCalendarKey == other.PublicCalendarKey && Title == other.Title && StartDate == other.StartDate && EndDate == other.EndDate; }
        public override int GetHashCode() { return Key; }
    }

    /// <summary>
    /// A public schedule as it falls in a requested period.
    /// </summary>
    [DataContract]
    public class RealPublicSchedule : PublicSchedule
    {
        public RealPublicSchedule() { }
        public RealPublicSchedule(PublicSchedule objectToImport) : base(objectToImport) { }
    }

    [DataContract]
    public class PublicScheduleFilter : Filter, IEquatable<PublicScheduleFilter>
    {
        IList<int> publicCalendarKeys;
        DateTime? startDate;
        DateTime? endDate;
        string searchWords;

        public PublicScheduleFilter() { }
        public PublicScheduleFilter(bool createDefault) : base(createDefault) { }
        public PublicScheduleFilter(PublicScheduleFilter objectToImport) { Import(objectToImport); }

        /// <summary>
        /// Null means every public calendar.
        /// </summary>
        [DataMember] public IList<int> PublicCalendarKeys { get { return publicCalendarKeys; } set { SetProperty(ref publicCalendarKeys, value); } }
        /// <summary>
        /// Schedules ending after StartDate and starting before EndDate; null leaves that side open.
        /// </summary>
        [DataMember] public DateTime? StartDate { get { return startDate; } set { SetProperty(ref startDate, value); } }
        [DataMember] public DateTime? EndDate { get { return endDate; } set { SetProperty(ref endDate, value); } }
        [DataMember] public string SearchWords { get { return searchWords; } set { SetProperty(ref searchWords, value); } }

        public override void Normalize()
        {
            base.Normalize();
            if (PublicCalendarKeys != null) { PublicCalendarKeys = PublicCalendarKeys.Distinct().ToArray(); }
            SearchWords = NormalizeSearchWords(SearchWords);
        }

        public void Import(PublicScheduleFilter objectToImport)
        {
            base.Import(objectToImport);
            PublicCalendarKeys = objectToImport.PublicCalendarKeys == null ? null : objectToImport.PublicCalendarKeys.ToArray();
            StartDate = objectToImport.StartDate;
            EndDate = objectToImport.EndDate;
            SearchWords = objectToImport.SearchWords;
        }

        public override bool Equals(object obj) { return Equals(obj as PublicScheduleFilter); }
        public bool Equals(PublicScheduleFilter other) { return base.Equals(other) && DataContractBase.Equals(PublicCalendarKeys, other.PublicCalendarKeys) && StartDate == other.StartDate && EndDate == other.EndDate && SearchWords == other.SearchWords; }
        public override int GetHashCode() { return PublicCalendarKeys == null ? 0 : PublicCalendarKeys.Count; }
    }

    /// <summary>
    /// Only UserKeys and the dates are used: the schedules of the public calendars those users
    /// subscribe to, within the period.
    /// </summary>
    [DataContract]
    public class RealPublicScheduleFilter : Filter, IEquatable<RealPublicScheduleFilter>
    {
        IList<int> userKeys;
        DateTime startDate;
        DateTime endDate;

        public RealPublicScheduleFilter() { }
        public RealPublicScheduleFilter(bool createDefault) : base(createDefault) { }
        public RealPublicScheduleFilter(RealPublicScheduleFilter objectToImport) { Import(objectToImport); }

        [DataMember] public IList<int> UserKeys { get { return userKeys; } set { SetProperty(ref userKeys, value); } }
        [DataMember] public DateTime StartDate { get { return startDate; } set { SetProperty(ref startDate, value); } }
        [DataMember] public DateTime EndDate { get { return endDate; } set { SetProperty(ref endDate, value); } }

        public override void Normalize()
        {
            base.Normalize();
            if (UserKeys != null) { UserKeys = UserKeys.Distinct().ToArray(); }
        }

        public override void Validate()
        {
            base.Validate();
            if (UserKeys == null) { throw new ArgumentNullException("UserKeys"); }
            if (EndDate < StartDate) { throw new ArgumentException("EndDate must be greater than StartDate."); }
        }

        public void Import(RealPublicScheduleFilter objectToImport)
        {
            base.Import(objectToImport);
            UserKeys = objectToImport.UserKeys == null ? null : objectToImport.UserKeys.ToArray();
            StartDate = objectToImport.StartDate;
            EndDate = objectToImport.EndDate;
        }

        public override bool Equals(object obj) { return Equals(obj as RealPublicScheduleFilter); }
        public bool Equals(RealPublicScheduleFilter other) { return base.Equals(other) && DataContractBase.Equals(UserKeys, other.UserKeys) && StartDate == other.StartDate && EndDate == other.EndDate; }
        public override int GetHashCode() { return UserKeys == null ? 0 : UserKeys.Count; }
    }
}
