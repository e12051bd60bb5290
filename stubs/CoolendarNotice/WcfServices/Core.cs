// Stand-in for the maker's CoolendarNotice Core service, which is not in this repository. It has
// the contract the client's proxy calls (namespace http://weldefen.com/WCF/CoolendarNotice, flat
// ICore) and answers from a data file, applying the filter, range and sort for real. The file:
//   <NoticeData>
//     <Notice Key="1" Title="..." Content="..." StartDate="2026-01-01" EndDate="2026-02-01" UserKeys="1 2" />
//   </NoticeData>
// A notice without UserKeys is for everyone.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.CoolendarNoticeApi.DataContracts;

namespace Weldefen.CoolendarNoticeApi.WcfServices
{
    [ServiceContract(Namespace = "http://weldefen.com/WCF/CoolendarNotice")]
    public interface ICore
    {
        [OperationContract] void SetPreferredCulture(string culture);
        [OperationContract] int GetNoticeCount(NoticeFilter filter);
        [OperationContract] Notice[] GetNotice(NoticeFilter filter, Range range, Sort<NoticeSortTarget> sort);
        [OperationContract] Notice[] GetNoticeByKey(int[] noticeKeys);
        [OperationContract] ThenNoticeKey[] GetThenNoticeKey(ThenNoticeFilter filter);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class Core : ICore
    {
        readonly Notice[] notices;

        public Core(string dataFilePath)
        {
            notices = XElement.Load(dataFilePath).Elements("Notice").Select(e => new Notice
            {
                Key = (int)e.Attribute("Key"),
                Title = (string)e.Attribute("Title"),
                Content = (string)e.Attribute("Content"),
                StartDate = DateTime.Parse((string)e.Attribute("StartDate"), CultureInfo.InvariantCulture),
                EndDate = DateTime.Parse((string)e.Attribute("EndDate"), CultureInfo.InvariantCulture),
                UserKeys = e.Attribute("UserKeys") == null ? null : ((string)e.Attribute("UserKeys")).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray(),
            }).ToArray();
        }

        public void SetPreferredCulture(string culture)
        {
        }

        IEnumerable<Notice> Find(NoticeFilter filter)
        {
            return notices.Where(p => p.IsFor(filter.UserKey) && MatchesSearchWords(filter.SearchWords, p.Title, p.Content));
        }

        /// <summary>
        /// Every word must appear in one of the texts, ignoring case.
        /// </summary>
        static bool MatchesSearchWords(string searchWords, params string[] texts)
        {
            var words = Filter.ParseSearchWords(searchWords);
            return words == null || words.All(w => texts.Any(t => t != null && t.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        public int GetNoticeCount(NoticeFilter filter)
        {
            return Find(filter).Count();
        }

        public Notice[] GetNotice(NoticeFilter filter, Range range, Sort<NoticeSortTarget> sort)
        {
            var items = Find(filter);
            if (sort != null)
            {
                switch (sort.Target)
                {
                    case NoticeSortTarget.StartDate: items = Order(items, p => p.StartDate, sort.Direction); break;
                    case NoticeSortTarget.Title: items = Order(items, p => p.Title, sort.Direction); break;
                    default: items = Order(items, p => p.Key, sort.Direction); break;
                }
            }
            return (range == null ? items : items.Skip(range.Index).Take(range.Count)).ToArray();
        }

        static IEnumerable<Notice> Order<TKey>(IEnumerable<Notice> items, Func<Notice, TKey> key, ListSortDirection direction)
        {
            return direction == ListSortDirection.Ascending ? items.OrderBy(key) : items.OrderByDescending(key);
        }

        public Notice[] GetNoticeByKey(int[] noticeKeys)
        {
            return notices.Where(p => noticeKeys.Contains(p.Key)).ToArray();
        }

        public ThenNoticeKey[] GetThenNoticeKey(ThenNoticeFilter filter)
        {
            return notices.Where(p => p.IsFor(filter.UserKey) && p.StartDate <= filter.Date && filter.Date < p.EndDate)
                .Select(p => new ThenNoticeKey { NoticeKey = p.Key, StartDate = p.StartDate }).ToArray();
        }
    }
}
