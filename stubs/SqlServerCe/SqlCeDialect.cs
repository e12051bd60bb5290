// Stand-in for SQL Server Compact 4.0: rewrites the SQL CE dialect that the project's SQL uses
// (TOP, OFFSET/FETCH, @@IDENTITY, VALUES(DEFAULT), IDENTITY columns and seeds, SET IDENTITY_INSERT,
// N'' literals, INFORMATION_SCHEMA, NONCLUSTERED, GetDate(), CONVERT/SUBSTRING/LEN) into SQLite.
// Text columns get COLLATE NOCASE, as SQL CE compares text without regard to case.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
    internal static class SqlCeDialect
    {
        private static readonly (Regex, string)[] Rules = new[]
        {
            // Identity values are kept by SQLite itself (AUTOINCREMENT keys), so the switch has no work.
            Rule(@"\bSET\s+IDENTITY_INSERT\s+\S+\s+(ON|OFF)\b\s*;?", ""),
            // The next identity value of a table is its sqlite_sequence entry plus one.
            Rule(@"\bALTER\s+TABLE\s+\[?(\w+)\]?\s+ALTER\s+COLUMN\s+\w+\s+IDENTITY\s*\(\s*(-?\d+)\s*,\s*-?\d+\s*\)",
                "DELETE FROM sqlite_sequence WHERE name = '$1'; INSERT INTO sqlite_sequence(name, seq) VALUES('$1', $2 - 1)"),
            Rule(@"\bINFORMATION_SCHEMA\.TABLES\b",
                "(SELECT name COLLATE NOCASE AS TABLE_NAME, 'TABLE' AS TABLE_TYPE FROM sqlite_master WHERE type = 'table')"),
            Rule(@"\bINFORMATION_SCHEMA\.COLUMNS\b",
                "(SELECT t.name COLLATE NOCASE AS TABLE_NAME, c.name COLLATE NOCASE AS COLUMN_NAME, CASE WHEN c.pk = 1 AND t.sql LIKE '%AUTOINCREMENT%'"
                + " THEN IFNULL((SELECT seq FROM sqlite_sequence WHERE name = t.name), 0) + 1 END AS AUTOINC_NEXT"
                + " FROM sqlite_master t, pragma_table_info(t.name) c WHERE t.type = 'table')"),
            Rule(@"@@IDENTITY\b", "last_insert_rowid()"),
            Rule(@"\bGETDATE\s*\(\s*\)", "datetime('now', 'localtime')"),
            Rule(@"\b(NON)?CLUSTERED\s+", ""),
            Rule(@"\bINT\s+IDENTITY\b(\s*\(\s*-?\d+\s*,\s*-?\d+\s*\))?([^,]*?)\bPRIMARY\s+KEY\b", "INTEGER$2PRIMARY KEY AUTOINCREMENT"),
            Rule(@"\bINT\s+IDENTITY\b(\s*\(\s*-?\d+\s*,\s*-?\d+\s*\))?", "INTEGER"),
            Rule(@"\bOFFSET\s+(\S+)\s+ROWS?\s+FETCH\s+(?:NEXT|FIRST)\s+(\S+)\s+ROWS?\s+ONLY\b", "LIMIT $2 OFFSET $1"),
            Rule(@"\bCONVERT\s*\(\s*N?VARCHAR\s*(\(\s*\d+\s*\))?\s*,\s*([^,()]+?)\s*,\s*12\s*\)", "substr(strftime('%Y%m%d', $2), 3)"),
            Rule(@"\bSUBSTRING\s*\(", "substr("),
            Rule(@"\bLEN\s*\(", "length("),
        };

        // String literals (an N'' prefix is dropped) and comments (removed) are taken first, so
        // the rules see only SQL.
        private static readonly Regex LiteralOrComment = Re(@"(?<!\w)N?'(?:[^']|'')*'|--[^\r\n]*|/\*[\s\S]*?\*/");
        private static readonly Regex TableDefinition = Re(@"\b(CREATE|ALTER)\s+TABLE\b");
        private static readonly Regex TextType = Re(@"(?>\b(N?VARCHAR|N?CHAR|N?TEXT)\b(\s*\(\s*(\d+|MAX)\s*\))?)(?!\s*COLLATE)");
        private static readonly Regex InsertValues = Re(@"\bINSERT\s+INTO\s+([\w\[\].]+)\s*\(([^()]*)\)\s*VALUES\s*\(((?:[^()]|\([^()]*\))*)\)");
        private static readonly Regex Default = Re(@"^\s*DEFAULT\s*$");
        private static readonly Regex Top = Re(@"\bSELECT\s+(DISTINCT\s+)?TOP\s*(\(\s*([^()]+?)\s*\)|(\d+))\s*");

        private static Regex Re(string pattern) => new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        private static (Regex, string) Rule(string pattern, string replacement) => (Re(pattern), replacement);

        public static string Rewrite(string sql)
        {
            if (string.IsNullOrEmpty(sql))
                return "";

            sql = LiteralOrComment.Replace(sql, m => m.Value[0] == '\'' ? m.Value : m.Value[0] == '-' || m.Value[0] == '/' ? " " : m.Value.Substring(1));
            foreach (var (regex, replacement) in Rules)
                sql = regex.Replace(sql, replacement);
            if (TableDefinition.IsMatch(sql))
                sql = TextType.Replace(sql, "$0 COLLATE NOCASE");
            sql = InsertValues.Replace(sql, RewriteDefaultValues);

            // TOP(n) leaves the select list and becomes LIMIT n at the end of its own SELECT: before
            // the parenthesis that closes a subquery, or at the end of the statement.
            for (var top = Top.Match(sql); top.Success; top = Top.Match(sql))
            {
                var end = EndOfSelect(sql, top.Index + top.Length);
                var limit = top.Groups[3].Success ? top.Groups[3].Value : top.Groups[4].Value;
                sql = sql.Substring(0, end) + " LIMIT " + limit + " " + sql.Substring(end);
                sql = sql.Substring(0, top.Index) + "SELECT " + top.Groups[1].Value + sql.Substring(top.Index + top.Length);
            }
            return sql;
        }

        /// <summary>Columns given DEFAULT leave the INSERT, so SQLite fills them; with none left it is DEFAULT VALUES.</summary>
        private static string RewriteDefaultValues(Match insert)
        {
            var columns = SplitList(insert.Groups[2].Value);
            var values = SplitList(insert.Groups[3].Value);
            if (columns.Count != values.Count || !values.Exists(v => Default.IsMatch(v)))
                return insert.Value;

            for (int i = values.Count - 1; i >= 0; i--)
                if (Default.IsMatch(values[i]))
                {
                    columns.RemoveAt(i);
                    values.RemoveAt(i);
                }
            return "INSERT INTO " + insert.Groups[1].Value + (columns.Count == 0 ? " DEFAULT VALUES"
                : "(" + string.Join(",", columns) + ") VALUES(" + string.Join(",", values) + ")");
        }

        private static List<string> SplitList(string list)
        {
            var items = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i] == '(') depth++;
                else if (list[i] == ')') depth--;
                else if (list[i] == ',' && depth == 0)
                {
                    items.Add(list.Substring(start, i - start));
                    start = i + 1;
                }
            }
            items.Add(list.Substring(start));
            return items;
        }

        private static int EndOfSelect(string sql, int from)
        {
            int depth = 0;
            for (int i = from; i < sql.Length; i++)
            {
                var c = sql[i];
                if (c == '\'')
                    i = sql.IndexOf('\'', i + 1) < 0 ? sql.Length : sql.IndexOf('\'', i + 1);
                else if (c == '(')
                    depth++;
                else if (c == ')' && depth-- == 0 || c == ';' && depth == 0)
                    return i;
            }
            return sql.TrimEnd().Length;
        }
    }
}
