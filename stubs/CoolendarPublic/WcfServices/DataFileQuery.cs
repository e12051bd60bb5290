// Shared by the stand-ins for the CoolendarPublic and CoolendarNotice services (compiled into
// both): reading their data files and applying a filter's search words, a sort and a range.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Weldefen.CoolendarCommonApi.DataContracts;

namespace Weldefen.Stubs
{
    static class DataFileQuery
    {
        internal static int[] ParseKeys(string s)
        {
            return (s ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
        }

        internal static DateTime ParseDate(string s)
        {
            return DateTime.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Every word must appear in one of the texts, ignoring case.
        /// </summary>
        internal static bool MatchesSearchWords(string searchWords, params string[] texts)
        {
            var words = Filter.ParseSearchWords(searchWords);
            return words == null || words.All(w => texts.Any(t => t != null && t.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        /// <summary>
        /// Orders the items by the value key gives for the sort's target (unless sort is null), then
        /// takes the range's page (all when range is null).
        /// </summary>
        internal static T[] SortNPage<T, TTarget>(IEnumerable<T> items, Sort<TTarget> sort, Range range, Func<T, TTarget, object> key) where TTarget : struct
        {
            if (sort != null)
            {
                items = sort.Direction == ListSortDirection.Ascending ? items.OrderBy(p => key(p, sort.Target)) : items.OrderByDescending(p => key(p, sort.Target));
            }
            return (range == null ? items : items.Skip(range.Index).Take(range.Count)).ToArray();
        }
    }
}
