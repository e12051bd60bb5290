// Stand-in for the data contracts of the maker's CoolendarNotice service, which is not in this
// repository. Only the types and members the client library (001) uses, written from its calls:
// every type is a DataContractBase and every filter has a copy constructor (the client copies,
// normalizes, validates and freezes each filter and caches by its value), notices are keyed by int
// (002's NoticeConfig.ReadNoticeKeys keeps such keys), and both filters carry the user they are
// for.
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.CoolendarNoticeApi.DataContracts
{
    public enum NoticeSortTarget { Key, StartDate, Title }

    [DataContract]
    public class Notice : DataContractBase, IEquatable<Notice>
    {
        int key;
        string title;
        string content;
        DateTime startDate;
        DateTime endDate;
        IList<int> userKeys;

        [DataMember] public int Key { get { return key; } set { SetProperty(ref key, value); } }
        [DataMember] public string Title { get { return title; } set { SetProperty(ref title, value); } }
        [DataMember] public string Content { get { return content; } set { SetProperty(ref content, value); } }
        /// <summary>
        /// The notice is posted from StartDate until EndDate.
        /// </summary>
        [DataMember] public DateTime StartDate { get { return startDate; } set { SetProperty(ref startDate, value); } }
        [DataMember] public DateTime EndDate { get { return endDate; } set { SetProperty(ref endDate, value); } }
        /// <summary>
        /// The users the notice is for; null means everyone.
        /// </summary>
        [DataMember] public IList<int> UserKeys { get { return userKeys; } set { SetProperty(ref userKeys, value); } }

        public bool IsFor(int? userKey)
        {
            return UserKeys == null || userKey == null || UserKeys.Contains(userKey.Value);
        }

        public override bool Equals(object obj) { return Equals(obj as Notice); }
        public bool Equals(Notice other) { return base.Equals(other) && Key == other.Key && Title == other.Title && Content == other.Content && StartDate == other.StartDate && EndDate == other.EndDate && DataContractBase.Equals(UserKeys, other.UserKeys); }
        public override int GetHashCode() { return Key; }
    }

    /// <summary>
    /// A filter containing user informations: the notices for the user whose words match.
    /// </summary>
    [DataContract]
    public class NoticeFilter : Filter, IEquatable<NoticeFilter>
    {
        int? userKey;
        string searchWords;

        public NoticeFilter() { }
        public NoticeFilter(bool createDefault) : base(createDefault) { }
        public NoticeFilter(NoticeFilter objectToImport) { Import(objectToImport); }

        [DataMember] public int? UserKey { get { return userKey; } set { SetProperty(ref userKey, value); } }
        [DataMember] public string SearchWords { get { return searchWords; } set { SetProperty(ref searchWords, value); } }

        public override void Normalize()
        {
            base.Normalize();
            SearchWords = NormalizeSearchWords(SearchWords);
        }

        public void Import(NoticeFilter objectToImport)
        {
            base.Import(objectToImport);
            UserKey = objectToImport.UserKey;
            SearchWords = objectToImport.SearchWords;
        }

        public override bool Equals(object obj) { return Equals(obj as NoticeFilter); }
        public bool Equals(NoticeFilter other) { return base.Equals(other) && UserKey == other.UserKey && SearchWords == other.SearchWords; }
        public override int GetHashCode() { return UserKey.GetHashCode(); }
    }

    /// <summary>
    /// A filter containing user informations: the notices posted for the user at Date.
    /// </summary>
    [DataContract]
    public class ThenNoticeFilter : Filter, IEquatable<ThenNoticeFilter>
    {
        int? userKey;
        DateTime date;

        public ThenNoticeFilter() { }
        public ThenNoticeFilter(bool createDefault) : base(createDefault) { }
        public ThenNoticeFilter(ThenNoticeFilter objectToImport) { Import(objectToImport); }

        [DataMember] public int? UserKey { get { return userKey; } set { SetProperty(ref userKey, value); } }
        [DataMember] public DateTime Date { get { return date; } set { SetProperty(ref date, value); } }

        public void Import(ThenNoticeFilter objectToImport)
        {
            base.Import(objectToImport);
            UserKey = objectToImport.UserKey;
            Date = objectToImport.Date;
        }

        public override bool Equals(object obj) { return Equals(obj as ThenNoticeFilter); }
        public bool Equals(ThenNoticeFilter other) { return base.Equals(other) && UserKey == other.UserKey && Date == other.Date; }
        public override int GetHashCode() { return Date.GetHashCode(); }
    }

    /// <summary>
    /// The key of a notice posted at the filter's date, with the date it was posted from.
    /// </summary>
    [DataContract]
    public class ThenNoticeKey : DataContractBase, IEquatable<ThenNoticeKey>
    {
        int noticeKey;
        DateTime startDate;

        [DataMember] public int NoticeKey { get { return noticeKey; } set { SetProperty(ref noticeKey, value); } }
        [DataMember] public DateTime StartDate { get { return startDate; } set { SetProperty(ref startDate, value); } }

        public override bool Equals(object obj) { return Equals(obj as ThenNoticeKey); }
        public bool Equals(ThenNoticeKey other) { return base.Equals(other) && NoticeKey == other.NoticeKey && StartDate == other.StartDate; }
        public override int GetHashCode() { return NoticeKey; }
    }
}
