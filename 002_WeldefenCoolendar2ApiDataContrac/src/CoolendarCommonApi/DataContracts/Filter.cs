using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Weldefen.Coolendar2Api.DataContracts.Data;
using Weldefen.Coolendar2Api.DataContracts.Properties;

namespace Weldefen.CoolendarCommonApi.DataContracts
{
    /// <summary>
    /// Base of the search filters. It holds no data; each filter declares its own SearchWords and
    /// uses the helpers here to normalize, check and split them.
    /// </summary>
    [DataContract]
    public abstract class Filter : DataContractBase
    {
        static readonly char[] WordSeparators = { ' ', '\t', '\r', '\n', '\u3000' };

        static readonly DataConstraint SearchWordsConstraint = new DataConstraint { MaximumLength = 1000 };

        protected Filter() { }
        protected Filter(bool createDefault) : base(createDefault) { }

        /// <summary>
        /// Trims the text and joins its words with single spaces. Blank text gives null.
        /// </summary>
        public static string NormalizeSearchWords(string searchWords)
        {
            IList<string> words = ParseSearchWords(searchWords);
            return words == null ? null : string.Join(" ", words);
        }

        /// <exception cref="ArgumentException">searchWords is too long.</exception>
        public static void ValidateSearchWords(string searchWords)
        {
            SearchWordsConstraint.Validate(Resources.N_SearchWords, searchWords);
        }

        /// <summary>
        /// Splits the text into its words. Null means no search filter: the text is null or holds
        /// no word. Otherwise every word must appear in a match.
        /// </summary>
        public static IList<string> ParseSearchWords(string searchWords)
        {
            if (searchWords == null) { return null; }
            string[] words = searchWords.Split(WordSeparators, StringSplitOptions.RemoveEmptyEntries);
            return words.Length == 0 ? null : words;
        }
    }
}
