// Stand-in for the SAP Business One DI API (SAPbobsCOM) over a SQLite company database,
// written from the callers in src/: turns the SQL Server dialect that the project sends into SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SAPbobsCOM
{
    internal static class SqlDialect
    {
        const RegexOptions O = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        // Left to right: a string literal is kept as it is, so nothing inside one is touched.
        static readonly Regex Tokens = new Regex(
            @"(?<l>'(?:[^']|'')*')" +
            @"|CONVERT\s*\(\s*DATETIME\s*,\s*N?'(?<d>[^']*)'\s*(?:,\s*(?<st>\d+)\s*)?\)" +
            @"|OBJECT_ID\s*\(\s*N?'(?<o>[^']*)'\s*\)" +
            @"|OBJECTPROPERTY\s*\(\s*(?<i>[\w.\[\]]+)\s*,\s*N?'(?<p>\w+)'\s*\)" +
            @"|(?<![\w\]])N(?=')|\[dbo\]\.|\bdbo\.|\b(?:NON)?CLUSTERED\b|\bWITH\s*\([^)]*\)|\bON\s+\[PRIMARY\]", O);

        // Runs one statement on the company database and returns its rows.
        internal static List<object[]> Run(Company c, string sql, out string[] names)
        {
            names = new string[0];
            string s = sql.Trim().TrimEnd(';').Trim();
            // EXEC ('...') runs the text of the literal.
            Match m = Regex.Match(s, @"^EXEC(?:UTE)?\s*\(\s*N?'((?:[^']|'')*)'\s*\)$", O);
            if (m.Success)
            {
                return Run(c, m.Groups[1].Value.Replace("''", "'"), out names);
            }
            if (Regex.IsMatch(s, @"^SET\s+ANSI_NULLS\b", O))
            {
                return new List<object[]>();
            }
            // Procedures and functions are kept in the catalog, never run.
            m = Regex.Match(s, @"^(CREATE|ALTER|DROP)\s+(PROC|PROCEDURE|FUNCTION)\s+([^\s(;]+)", O);
            if (m.Success)
            {
                Catalog(c, m.Groups[1].Value.ToUpperInvariant(), m.Groups[2].Value.ToUpperInvariant(), Name(m.Groups[3].Value), s);
                return new List<object[]>();
            }
            // DROP INDEX table.index -> DROP INDEX index
            m = Regex.Match(s, @"^DROP\s+INDEX\s+.*\.([^.]+)$", O);
            if (m.Success)
            {
                s = "DROP INDEX [" + m.Groups[1].Value.Trim().Trim('[', ']') + "]";
            }
            return c.Rows(Tokens.Replace(s, Token), out names);
        }

        static string Token(Match m)
        {
            if (m.Groups["l"].Success)
            {
                return m.Value;
            }
            if (m.Groups["d"].Success)
            {
                string d = m.Groups["d"].Value.Trim();
                DateTime t = m.Groups["st"].Value == "112" ? DateTime.ParseExact(d, "yyyyMMdd", CultureInfo.InvariantCulture) : DateTime.Parse(d, CultureInfo.InvariantCulture);
                return "'" + t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            }
            if (m.Groups["o"].Success)
            {
                return "(SELECT id FROM sysobjects WHERE name = '" + Name(m.Groups["o"].Value).Replace("'", "''") + "')";
            }
            if (m.Groups["p"].Success)
            {
                string t = m.Groups["p"].Value.Equals("IsProcedure", StringComparison.OrdinalIgnoreCase) ? "P" : "FN";
                return "(" + m.Groups["i"].Value + " IN (SELECT id FROM sysobjects WHERE type = '" + t + "'))";
            }
            // N prefix, dbo qualifiers and SQL Server index options go.
            return "";
        }

        // [dbo].[NAME] -> NAME
        static string Name(string n)
        {
            return Regex.Replace(n.Trim(), @"^\[?dbo\]?\.", "", O).Trim('[', ']');
        }

        static void Catalog(Company c, string op, string kind, string name, string text)
        {
            bool ex = Convert.ToInt64(c.Scalar(op == "CREATE" ? "SELECT COUNT(*) FROM sysobjects WHERE name = @p0" : "SELECT COUNT(*) FROM SYSCATALOG WHERE name = @p0", name)) > 0;
            if (ex == (op == "CREATE"))
            {
                throw new Exception(ex ? "There is already an object named '" + name + "' in the database." : "Cannot " + op.ToLowerInvariant() + " the object '" + name + "', because it does not exist.");
            }
            string t = kind.StartsWith("P") ? "P" : Regex.IsMatch(text, @"\bRETURNS\s+(@\w+\s+)?TABLE\b", O) ? "TF" : "FN";
            c.Exec(op == "CREATE" ? "INSERT INTO SYSCATALOG(name, type, text) VALUES (@p0, @p1, @p2)" : op == "ALTER" ? "UPDATE SYSCATALOG SET type = @p1, text = @p2 WHERE name = @p0" : "DELETE FROM SYSCATALOG WHERE name = @p0", name, t, text);
        }
    }
}
