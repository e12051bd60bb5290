// Stand-in for the maker's CoolendarNotice Core service, which is not in this repository. It has
// the contract the client's proxy calls (namespace http://weldefen.com/WCF/CoolendarNotice, flat
// ICore) and answers from a data file, applying the filter, range and sort for real. The file:
//   <NoticeData>
//     <Notice Key="1" Title="..." Content="..." StartDate="2026-01-01" EndDate="2026-02-01" UserKeys="1 2" />
//   </NoticeData>
// A notice without UserKeys is for everyone.
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using Weldefen.CoolendarCommonApi.DataContracts;
using Weldefen.CoolendarNoticeApi.DataContracts;
using static Weldefen.Stubs.DataFileQuery;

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
                StartDate = ParseDate((string)e.Attribute("StartDate")),
                EndDate = ParseDate((string)e.Attribute("EndDate")),
                UserKeys = e.Attribute("UserKeys") == null ? null : ParseKeys((string)e.Attribute("UserKeys")),
            }).ToArray();
        }

        public void SetPreferredCulture(string culture)
        {
        }

        IEnumerable<Notice> Find(NoticeFilter filter)
        {
            return notices.Where(p => p.IsFor(filter.UserKey) && MatchesSearchWords(filter.SearchWords, p.Title, p.Content));
        }

        public int GetNoticeCount(NoticeFilter filter)
        {
            return Find(filter).Count();
        }

        public Notice[] GetNotice(NoticeFilter filter, Range range, Sort<NoticeSortTarget> sort)
        {
            return SortNPage(Find(filter), sort, range, (p, t) => t == NoticeSortTarget.StartDate ? p.StartDate : t == NoticeSortTarget.Title ? p.Title : (object)p.Key);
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
