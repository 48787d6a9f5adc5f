// A stand-in for SQL Server for this project's tests and local runs: T-SQL built-in functions that
// SQLite lacks, and the database's own scalar functions, registered on the SQLite connection.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServer;

static class Functions
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public static void Register(Db db)
    {
        var c = db.Con;
        void F(string name, Func<object[], object> f, bool det = true) => c.CreateFunction<object>(name, a => Clean(f(a)), det);

        F("__dt", a => a[0] == null ? null : Dates.Canon(a[0], false));
        F("__date", a => a[0] == null ? null : Dates.Canon(a[0], true));
        F("__now", a => Dates.Format(a.Length > 0 && a[0] is long u && u == 1 ? DateTime.UtcNow : DateTime.Now), false);
        F("__tostr", a => ToStr(a[0], (string)a[1], Convert.ToInt32(a[2]), Convert.ToInt32(a[3])));
        F("__dateadd", a => a[1] == null || a[2] == null ? null : Dates.Format(DateAdd(Part(a[0]), Convert.ToInt64(SqlT.ToDouble(a[1])), Dates.Parse(a[2]))));
        F("__datediff", a => a[1] == null || a[2] == null ? null : DateDiff(Part(a[0]), Dates.Parse(a[1]), Dates.Parse(a[2])));
        F("__datepart", a => a[1] == null ? null : DatePart(Part(a[0]), Dates.Parse(a[1])));
        F("__datename", a => a[1] == null ? null : DateName(Part(a[0]), Dates.Parse(a[1])));
        F("__eomonth", a => { if (a[0] == null) return null; var d = Dates.Parse(a[0]).Date; d = new DateTime(d.Year, d.Month, 1).AddMonths(1 + (a.Length > 1 ? Convert.ToInt32(a[1]) : 0)).AddDays(-1); return Dates.Format(d); });
        F("__right", a => a[0] == null || a[1] == null ? null : Right(SqlT.Text(a[0]), Convert.ToInt32(a[1])));
        F("__left", a => a[0] == null || a[1] == null ? null : Left(SqlT.Text(a[0]), Convert.ToInt32(a[1])));
        F("__substring", a => a[0] == null || a[1] == null || a[2] == null ? null : Substring(SqlT.Text(a[0]), Convert.ToInt32(a[1]), Convert.ToInt32(a[2])));
        F("__charindex", a =>
        {
            if (a[0] == null || a[1] == null) return null;
            int start = a.Length > 2 && a[2] != null ? Math.Max(1, Convert.ToInt32(a[2])) : 1;
            string s = SqlT.Text(a[1]);
            if (start > s.Length) return 0L;
            return (long)(s.IndexOf(SqlT.Text(a[0]), start - 1, StringComparison.OrdinalIgnoreCase) + 1);
        });
        F("__upper", a => a[0] == null ? null : SqlT.Text(a[0]).ToUpperInvariant());
        F("__lower", a => a[0] == null ? null : SqlT.Text(a[0]).ToLowerInvariant());
        F("__len", a => a[0] == null ? null : (long)SqlT.Text(a[0]).TrimEnd(' ').Length);
        F("__replace", a => a[0] == null || a[1] == null || a[2] == null ? null : SqlT.Text(a[1]) == "" ? SqlT.Text(a[0]) : Regex.Replace(SqlT.Text(a[0]), Regex.Escape(SqlT.Text(a[1])), SqlT.Text(a[2]).Replace("$", "$$"), RegexOptions.IgnoreCase));
        // A negative count gives an empty string here, whereas SQL Server's REPLICATE returns
        // NULL.
        F("__replicate", a => a[0] == null || a[1] == null ? null : string.Concat(Enumerable.Repeat(SqlT.Text(a[0]), Math.Max(0, Convert.ToInt32(a[1])))));
        // A negative length gives an empty string here, whereas SQL Server's SPACE returns NULL.
        F("__space", a => a[0] == null ? null : new string(' ', Math.Max(0, Convert.ToInt32(a[0]))));
        F("__concat", a => string.Concat(a.Select(x => x == null ? "" : SqlT.Text(x))));
        F("__add", a =>
        {
            if (a[0] == null || a[1] == null) return null;
            if (a[0] is string && a[1] is string) return (string)a[0] + (string)a[1];
            if (a[0] is long x && a[1] is long y) return x + y;
            return SqlT.ToDouble(a[0]) + SqlT.ToDouble(a[1]);
        });
        // Only text that parses as a plain invariant-culture number counts, so strings such as '$'
        // or '1,000' give 0 here, while SQL Server's ISNUMERIC returns 1 for them.
        F("__isnumeric", a => a[0] is long or double ? 1L : a[0] is string s && double.TryParse(s.Trim(), NumberStyles.Float, Inv, out _) ? 1L : 0L);
        F("__newid", a => Guid.NewGuid().ToString().ToUpperInvariant(), false);
        F("__str", a =>
        {
            if (a[0] == null) return null;
            int len = a.Length > 1 ? Convert.ToInt32(a[1]) : 10, dec = a.Length > 2 ? Convert.ToInt32(a[2]) : 0;
            string s = Math.Round(SqlT.ToDouble(a[0]), dec, MidpointRounding.AwayFromZero).ToString("F" + dec, Inv);
            return s.Length > len ? new string('*', len) : s.PadLeft(len);
        });
        F("__round", a =>
        {
            if (a[0] == null || a[1] == null) return null;
            int n = Convert.ToInt32(a[1]);
            bool trunc = a.Length > 2 && a[2] != null && Convert.ToInt64(a[2]) != 0;
            if (a[0] is long l) { if (n >= 0) return l; double p = Math.Pow(10, -n); return (long)((trunc ? Math.Truncate(l / p) : Math.Round(l / p, MidpointRounding.AwayFromZero)) * p); }
            double v = SqlT.ToDouble(a[0]);
            if (n >= 0) { double p = Math.Pow(10, n); return trunc ? Math.Truncate(v * p) / p : (double)Math.Round((decimal)v, Math.Min(n, 28), MidpointRounding.AwayFromZero); }
            double q = Math.Pow(10, -n);
            return (trunc ? Math.Truncate(v / q) : Math.Round(v / q, MidpointRounding.AwayFromZero)) * q;
        });
        F("__object_id", a =>
        {
            if (a[0] == null) return null;
            string n = Strip(SqlT.Text(a[0]));
            string type = a.Length > 1 && a[1] != null ? SqlT.Text(a[1]).Trim().ToUpperInvariant() : null;
            if (db.Tables.ContainsKey(n) && (type == null || type == "U")) return (long)db.Id(n);
            if (db.Modules.TryGetValue(n, out var m) && (type == null || type == m.Kind || (type == "P" && m.Kind == "P"))) return (long)db.Id(n);
            return null;
        }, false);
        F("__object_name", a => a[0] == null ? null : db.NameOf(Convert.ToInt64(a[0])), false);
        // Any known object id gives dbo here, whereas SQL Server returns the schema the object
        // actually belongs to.
        F("__object_schema_name", a => a[0] == null || db.NameOf(Convert.ToInt64(a[0])) == null ? null : "dbo", false);
        F("__quotename", a => a[0] == null ? null : "[" + SqlT.Text(a[0]).Replace("]", "]]") + "]");
        // LIKE as SQL Server has it: case-insensitive, with [] character sets
        c.CreateFunction<string, object, object>("like", (p, s) => p == null || s == null ? null : Like(p, SqlT.Text(s), null) ? 1L : 0L, true);
        c.CreateFunction<string, object, string, object>("like", (p, s, e) => p == null || s == null ? null : Like(p, SqlT.Text(s), e) ? 1L : 0L, true);
    }

    static object Clean(object v) => v switch { int i => (long)i, bool b => b ? 1L : 0L, decimal d => (double)d, _ => v };

    public static string Strip(string n)
    {
        var parts = n.Split('.');
        return parts[^1].Trim().Trim('[', ']', '"');
    }

    /// <summary>A CREATE FUNCTION becomes a SQLite function that runs its body in the interpreter.</summary>
    public static void RegisterUser(Db db, Module m)
    {
        db.Con.CreateFunction<object>("udf_" + m.Name, args =>
        {
            var ex = Db.Current ?? new Exec(db, null, new Reply());
            return ex.CallFunction(m, args);
        }, false);
    }

    static readonly Dictionary<string, Regex> likeCache = new();
    public static bool Like(string pattern, string s, string esc)
    {
        string key = pattern + "\u0001" + esc;
        Regex rx;
        lock (likeCache)
            if (!likeCache.TryGetValue(key, out rx))
            {
                var sb = new StringBuilder("^");
                for (int i = 0; i < pattern.Length; i++)
                {
                    char ch = pattern[i];
                    if (esc != null && esc.Length > 0 && ch == esc[0] && i + 1 < pattern.Length) { sb.Append(Regex.Escape(pattern[++i].ToString())); continue; }
                    if (ch == '%') sb.Append(".*");
                    else if (ch == '_') sb.Append('.');
                    else if (ch == '[')
                    {
                        int end = pattern.IndexOf(']', i + 1);
                        if (end < 0) { sb.Append(@"\["); continue; }
                        string set = pattern.Substring(i + 1, end - i - 1);
                        bool neg = set.StartsWith("^");
                        if (neg) set = set.Substring(1);
                        sb.Append('[').Append(neg ? "^" : "").Append(set.Replace(@"\", @"\\").Replace("[", @"\[")).Append(']');
                        i = end;
                    }
                    else sb.Append(Regex.Escape(ch.ToString()));
                }
                sb.Append('$');
                rx = new Regex(sb.ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
                if (likeCache.Count > 5000) likeCache.Clear();
                likeCache[key] = rx;
            }
        return rx.IsMatch(s);
    }

    /// <summary>
    /// A negative count gives an empty string in these two, where SQL Server's RIGHT and LEFT raise
    /// an invalid length error.
    /// </summary>
    static string Right(string s, int n) => n <= 0 ? "" : n >= s.Length ? s : s.Substring(s.Length - n);
    static string Left(string s, int n) => n <= 0 ? "" : n >= s.Length ? s : s.Substring(0, n);
    /// <summary>
    /// A negative length gives an empty string here, where SQL Server's SUBSTRING raises an invalid
    /// length error.
    /// </summary>
    static string Substring(string s, int start, int len)
    {
        int end = start + len; // exclusive, 1-based
        start = Math.Max(start, 1);
        if (end <= start || start > s.Length) return "";
        return s.Substring(start - 1, Math.Min(end, s.Length + 1) - start);
    }

    static string Part(object p)
    {
        string s = SqlT.Text(p).Trim().ToLowerInvariant();
        return s switch
        {
            "yy" or "yyyy" or "year" => "year", "qq" or "q" or "quarter" => "quarter", "mm" or "m" or "month" => "month",
            "dy" or "y" or "dayofyear" => "dayofyear", "dd" or "d" or "day" => "day", "wk" or "ww" or "week" => "week",
            "dw" or "w" or "weekday" => "weekday", "hh" or "hour" => "hour", "mi" or "n" or "minute" => "minute",
            "ss" or "s" or "second" => "second", "ms" or "millisecond" => "millisecond", _ => s
        };
    }

    static DateTime DateAdd(string part, long n, DateTime d) => part switch
    {
        "year" => d.AddYears((int)n), "quarter" => d.AddMonths((int)n * 3), "month" => d.AddMonths((int)n),
        "dayofyear" or "day" or "weekday" => d.AddDays(n), "week" => d.AddDays(7 * n), "hour" => d.AddHours(n),
        "minute" => d.AddMinutes(n), "second" => d.AddSeconds(n), "millisecond" => d.AddMilliseconds(n),
        _ => throw new TsqlError(155, $"'{part}' is not a recognized dateadd option.")
    };

    static object DateDiff(string part, DateTime a, DateTime b) => part switch
    {
        "year" => (long)(b.Year - a.Year), "quarter" => (long)((b.Year - a.Year) * 4 + (b.Month - 1) / 3 - (a.Month - 1) / 3),
        "month" => (long)((b.Year - a.Year) * 12 + b.Month - a.Month),
        "dayofyear" or "day" or "weekday" => (long)(b.Date - a.Date).TotalDays,
        "week" => (long)((b.Date.AddDays(-(int)b.DayOfWeek) - a.Date.AddDays(-(int)a.DayOfWeek)).TotalDays / 7),
        "hour" => (long)((b.Date - a.Date).TotalHours + b.Hour - a.Hour),
        "minute" => (long)Math.Floor((Trunc(b, TimeSpan.TicksPerMinute) - Trunc(a, TimeSpan.TicksPerMinute)).TotalMinutes),
        "second" => (long)Math.Floor((Trunc(b, TimeSpan.TicksPerSecond) - Trunc(a, TimeSpan.TicksPerSecond)).TotalSeconds),
        "millisecond" => (long)(b - a).TotalMilliseconds,
        _ => throw new TsqlError(155, $"'{part}' is not a recognized datediff option.")
    };
    static DateTime Trunc(DateTime d, long unit) => new(d.Ticks / unit * unit);

    /// <summary>
    /// Week and weekday are counted from Sunday whatever SET DATEFIRST holds, so weekday gives 1
    /// for every Sunday, whereas SQL Server follows the session's DATEFIRST.
    /// </summary>
    static object DatePart(string part, DateTime d) => part switch
    {
        "year" => (long)d.Year, "quarter" => (long)((d.Month - 1) / 3 + 1), "month" => (long)d.Month, "dayofyear" => (long)d.DayOfYear,
        "day" => (long)d.Day, "week" => (long)(CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(d, CalendarWeekRule.FirstDay, DayOfWeek.Sunday)),
        "weekday" => (long)d.DayOfWeek + 1, "hour" => (long)d.Hour, "minute" => (long)d.Minute, "second" => (long)d.Second,
        "millisecond" => (long)d.Millisecond,
        _ => throw new TsqlError(155, $"'{part}' is not a recognized datepart option.")
    };

    static object DateName(string part, DateTime d) => part switch
    {
        "month" => d.ToString("MMMM", Inv), "weekday" => d.ToString("dddd", Inv), _ => SqlT.Text(DatePart(part, d))
    };

    /// <summary>CAST/CONVERT to text, from a value whose T-SQL type is known (kind name and scale).</summary>
    public static string ToStr(object v, string kind, int scale, int style)
    {
        if (v == null) return null;
        switch (kind)
        {
            case "datetime":
            case "date":
                {
                    if (v is not string && v is not long && v is not double) return SqlT.Text(v);
                    var d = Dates.Parse(v);
                    bool dateOnly = kind == "date";
                    return style switch
                    {
                        1 => d.ToString("MM/dd/yy", Inv), 101 => d.ToString("MM/dd/yyyy", Inv),
                        2 => d.ToString("yy.MM.dd", Inv), 102 => d.ToString("yyyy.MM.dd", Inv),
                        3 => d.ToString("dd/MM/yy", Inv), 103 => d.ToString("dd/MM/yyyy", Inv),
                        4 => d.ToString("dd.MM.yy", Inv), 104 => d.ToString("dd.MM.yyyy", Inv),
                        5 => d.ToString("dd-MM-yy", Inv), 105 => d.ToString("dd-MM-yyyy", Inv),
                        108 or 8 => d.ToString("HH:mm:ss", Inv), 112 => d.ToString("yyyyMMdd", Inv), 12 => d.ToString("yyMMdd", Inv),
                        120 or 20 => d.ToString("yyyy-MM-dd HH:mm:ss", Inv), 121 or 21 => d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv),
                        23 => d.ToString("yyyy-MM-dd", Inv), 126 or 127 => d.ToString("yyyy-MM-ddTHH:mm:ss.fff", Inv),
                        _ => dateOnly ? d.ToString("yyyy-MM-dd", Inv) : d.ToString("MMM", Inv) + " " + d.Day.ToString(Inv).PadLeft(2) + " " + d.ToString("yyyy h:mmtt", Inv)
                    };
                }
            case "decimal":
            case "money":
                return Math.Round(SqlT.ToDouble(v), scale, MidpointRounding.AwayFromZero).ToString("F" + scale, Inv);
            case "float":
                {
                    double x = SqlT.ToDouble(v);
                    return x == Math.Floor(x) && Math.Abs(x) < 1e6 ? x.ToString("0", Inv) : x.ToString("G6", Inv).Replace("E+0", "e+00").Replace("E-0", "e-00");
                }
            case "int":
                return v is double dd ? ((long)dd).ToString(Inv) : SqlT.Text(v);
            default: return SqlT.Text(v);
        }
    }
}
