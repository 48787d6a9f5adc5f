// A stand-in for SQL Server for this project's tests and local runs: the T-SQL data types it knows,
// how their values are kept in SQLite and how they are converted.
using System.Globalization;
using System.Text.RegularExpressions;

namespace SqlServer;

/// <summary>
/// Models T-SQL data types for a SQLite-backed imitation of SQL Server. SqlT reads declarations,
/// ranks types by precedence, picks a common result type and converts values to the form they are
/// stored in. Conversion failures are raised as TsqlError with SQL Server's error numbers. Dates
/// keeps datetimes as sortable text.
/// </summary>
enum K { Null, Unknown, Bit, TinyInt, SmallInt, Int, BigInt, Money, Decimal, Real, Float, Date, DateTime, Time, Guid, Binary, Image, VarChar, NVarChar, Text, NText }

/// <summary>A T-SQL type: kind, length (-1 for max) and precision/scale for decimals.</summary>
sealed class SqlT
{
    public K Kind; public int Len; public int Prec; public int Scale;
    public SqlT(K k, int len = 0, int prec = 0, int scale = 0) { Kind = k; Len = len; Prec = prec; Scale = scale; }

    public static readonly SqlT Null = new(K.Null), Unknown = new(K.Unknown), Int = new(K.Int), BigInt = new(K.BigInt),
        Bit = new(K.Bit), Float = new(K.Float), DateTime = new(K.DateTime), Date = new(K.Date), NVarCharMax = new(K.NVarChar, -1),
        Identity = new(K.Decimal, 0, 38, 0), Money = new(K.Money, 0, 19, 4), Guid = new(K.Guid);
    public static SqlT NVarChar(int n) => new(K.NVarChar, n);
    public static SqlT Dec(int p, int s) => new(K.Decimal, 0, Math.Min(38, Math.Max(p, 1)), Math.Min(s, 38));

    public bool IsString => Kind is K.VarChar or K.NVarChar or K.Text or K.NText;
    public bool IsInteger => Kind is K.Bit or K.TinyInt or K.SmallInt or K.Int or K.BigInt;
    public bool IsNumeric => IsInteger || Kind is K.Money or K.Decimal or K.Real or K.Float;
    public bool IsExact => IsInteger || Kind is K.Money or K.Decimal;
    public bool IsDate => Kind is K.Date or K.DateTime;
    public bool IsBinary => Kind is K.Binary or K.Image;
    public bool Known => Kind != K.Null && Kind != K.Unknown;

    // SQL Server's data type precedence (higher wins), for CASE, ISNULL's fallback, COALESCE and arithmetic.
    public int Rank => Kind switch
    {
        K.DateTime => 20, K.Date => 19, K.Time => 18, K.Float => 17, K.Real => 16, K.Decimal => 15, K.Money => 14,
        K.BigInt => 13, K.Int => 12, K.SmallInt => 11, K.TinyInt => 10, K.Bit => 9, K.NText => 8, K.Text => 7,
        K.Image => 6, K.Guid => 5, K.NVarChar => 4, K.VarChar => 3, K.Binary => 2, _ => 0
    };

    public static SqlT Higher(SqlT a, SqlT b)
    {
        if (!a.Known) return b.Known ? b : a;
        if (!b.Known) return a;
        if (a.IsString && b.IsString)
        {
            var k = a.Kind == K.NVarChar || b.Kind == K.NVarChar || a.Kind == K.NText || b.Kind == K.NText ? K.NVarChar : K.VarChar;
            int len = a.Len == -1 || b.Len == -1 ? -1 : Math.Max(a.Len, b.Len);
            return new SqlT(k, len);
        }
        if (a.Kind == K.Decimal && b.Kind == K.Decimal) { int s = Math.Max(a.Scale, b.Scale); return Dec(Math.Max(a.Prec - a.Scale, b.Prec - b.Scale) + s, s); }
        // An integer next to a decimal leaves the decimal unchanged, so decimal(5,2) with int
        // gives decimal(5,2) here. SQL Server treats the int as decimal(10,0) and gives
        // decimal(12,2).
        if (a.Kind == K.Decimal && b.IsInteger) return a;
        if (b.Kind == K.Decimal && a.IsInteger) return b;
        return a.Rank >= b.Rank ? a : b;
    }

    public override string ToString() => Kind switch
    {
        K.Decimal => $"decimal({Prec},{Scale})",
        K.VarChar or K.NVarChar or K.Binary => $"{Name}({(Len == -1 ? "max" : Len.ToString())})",
        _ => Name
    };
    string Name => Kind switch { K.Binary => "varbinary", K.Guid => "uniqueidentifier", _ => Kind.ToString().ToLowerInvariant() };

    static readonly Regex TypeRx = new(@"^\s*\[?(\w+)\]?\s*(?:\(\s*(max|\d+)\s*(?:,\s*(\d+)\s*)?\)|\s(max)\b)?", RegexOptions.IgnoreCase);

    /// <summary>Reads a declared type ("decimal(18,2)", "nvarchar(max)", "INTEGER" for an identity).</summary>
    public static SqlT Parse(string decl)
    {
        if (string.IsNullOrWhiteSpace(decl)) return Unknown;
        var m = TypeRx.Match(decl);
        if (!m.Success) return Unknown;
        string n = m.Groups[1].Value;
        if (n == "INTEGER") return Int;
        n = n.ToLowerInvariant();
        if (m.Groups[4].Success) return Parse(n + "(max)");
        int a = m.Groups[2].Success ? (m.Groups[2].Value.Equals("max", StringComparison.OrdinalIgnoreCase) ? -1 : int.Parse(m.Groups[2].Value)) : 0;
        int b = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0;
        // Here datetime2, smalldatetime and datetimeoffset all become datetime, and char and nchar
        // become varchar and nvarchar. So fractions finer than milliseconds, time zone offsets and
        // SQL Server's space padding of char are not kept.
        return n switch
        {
            "int" or "integer" => Int, "bigint" => BigInt, "smallint" => new SqlT(K.SmallInt), "tinyint" => new SqlT(K.TinyInt),
            "bit" => Bit, "decimal" or "numeric" => Dec(m.Groups[2].Success ? a : 18, b),
            "money" => Money, "smallmoney" => new SqlT(K.Money, 0, 10, 4),
            "float" => a is > 0 and <= 24 ? new SqlT(K.Real) : Float, "real" => new SqlT(K.Real),
            "datetime" or "datetime2" or "smalldatetime" or "datetimeoffset" => DateTime, "date" => Date, "time" => new SqlT(K.Time),
            "nvarchar" or "nchar" or "sysname" => new SqlT(K.NVarChar, m.Groups[2].Success ? a : (n == "sysname" ? 128 : 1)),
            "varchar" or "char" => new SqlT(K.VarChar, m.Groups[2].Success ? a : 1),
            "ntext" or "xml" => new SqlT(K.NText, -1), "text" => new SqlT(K.Text, -1),
            "varbinary" or "binary" or "timestamp" or "rowversion" => new SqlT(K.Binary, m.Groups[2].Success ? a : 1), "image" => new SqlT(K.Image, -1),
            "uniqueidentifier" => Guid,
            _ => Unknown
        };
    }

    /// <summary>Brings a value (as SQLite or a client hands it) to how this type is kept in SQLite.</summary>
    public object Store(object v)
    {
        if (v == null || v is DBNull) return null;
        try
        {
            switch (Kind)
            {
                case K.Bit:
                    if (v is string bs) return bs.Trim().Equals("true", StringComparison.OrdinalIgnoreCase) ? 1L : bs.Trim().Equals("false", StringComparison.OrdinalIgnoreCase) ? 0L : (ToDouble(bs) != 0 ? 1L : 0L);
                    return ToDouble(v) != 0 ? 1L : 0L;
                case K.TinyInt: case K.SmallInt: case K.Int: case K.BigInt:
                    if (v is long l) return l;
                    if (v is string s && !long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out _))
                        throw new TsqlError(245, $"Conversion failed when converting the {(v is string ? "nvarchar" : "")} value '{s}' to data type {this}.");
                    // No range check is made for each kind, so 300 stored as tinyint stays 300.
                    // SQL Server raises an arithmetic overflow error instead.
                    return (long)Math.Truncate(ToDouble(v));
                case K.Decimal: case K.Money:
                    return Math.Round(ToDouble(v), Kind == K.Money ? 4 : Scale, MidpointRounding.AwayFromZero);
                case K.Float: case K.Real:
                    return ToDouble(v);
                case K.DateTime: return Dates.Canon(v, false);
                case K.Date: return Dates.Canon(v, true);
                case K.VarChar: case K.NVarChar: case K.Text: case K.NText:
                    {
                        string str = v is string ss ? ss : Text(v);
                        // Longer text is cut to Len with no error. SQL Server, with its default
                        // settings, rejects such an INSERT or UPDATE as truncated.
                        return Len > 0 && str.Length > Len ? str.Substring(0, Len) : str;
                    }
                case K.Guid: return v is byte[] gb ? new System.Guid(gb).ToString().ToUpperInvariant() : v.ToString().ToUpperInvariant();
                default: return v is bool b ? (b ? 1L : 0L) : v is int i ? (long)i : v is decimal d ? (double)d : v is DateTime dt ? Dates.Format(dt) : v;
            }
        }
        catch (TsqlError) { throw; }
        catch (Exception) { throw new TsqlError(8114, $"Error converting data type {Kind0(v)} to {this}."); }
    }

    static string Kind0(object v) => v is string ? "nvarchar" : v is double ? "float" : v is long ? "int" : "value";

    public static double ToDouble(object v) => v switch
    {
        long l => l, double d => d, int i => i, decimal m => (double)m, bool b => b ? 1 : 0, float f => f,
        short s => s, byte y => y,
        string s => double.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture),
        _ => Convert.ToDouble(v, CultureInfo.InvariantCulture)
    };

    /// <summary>A value as text, the way CAST(... AS nvarchar) writes it.</summary>
    public static string Text(object v) => v switch
    {
        null => null, string s => s, long l => l.ToString(CultureInfo.InvariantCulture),
        double d => d == Math.Floor(d) && Math.Abs(d) < 1e15 ? d.ToString("0", CultureInfo.InvariantCulture) : d.ToString("0.############", CultureInfo.InvariantCulture),
        byte[] b => "0x" + Convert.ToHexString(b), DateTime dt => Dates.Format(dt), bool b => b ? "1" : "0",
        _ => Convert.ToString(v, CultureInfo.InvariantCulture)
    };

    /// <summary>The type of a value as SQLite gives it back (for columns whose type can't be told beforehand).</summary>
    public static SqlT OfValue(object v) => v switch
    {
        null => Null, long l => l is > int.MaxValue or < int.MinValue ? BigInt : Int, double => Float,
        byte[] => new SqlT(K.Binary, -1), string => NVarCharMax, _ => Unknown
    };
}

/// <summary>An error that reaches the client as SQL Server's would (number and message).</summary>
sealed class TsqlError : Exception
{
    public int Number; public byte Class;
    public TsqlError(int number, string message, byte cls = 16) : base(message) { Number = number; Class = cls; }
}

/// <summary>Datetimes are kept as text 'yyyy-MM-dd HH:mm:ss.fff', so that text comparison is time order.</summary>
static class Dates
{
    public static string Format(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

    static readonly string[] Formats = {
        "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss.FFFFFFF",
        "yyyy-MM-ddTHH:mm:ss", "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyy.MM.dd", "yyyy.MM.dd HH:mm:ss", "yyyy/MM/dd", "yyyy/MM/dd HH:mm:ss",
        "dd.MM.yyyy", "dd.MM.yyyy HH:mm:ss", "dd.MM.yyyy HH:mm", "d.M.yyyy", "d.M.yyyy HH:mm:ss", "d.MM.yyyy HH:mm:ss",
        "M/d/yyyy", "M/d/yyyy h:mm:ss tt", "M/d/yyyy H:mm:ss", "MM/dd/yyyy HH:mm:ss", "MMM d yyyy h:mmtt", "MMM  d yyyy h:mmtt",
        "HH:mm:ss", "HH:mm:ss.FFFFFFF", "HH:mm" };

    public static bool TryParse(string s, out DateTime d)
    {
        s = s.Trim();
        if (DateTime.TryParseExact(s, Formats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.NoCurrentDateDefault, out d))
        {
            if (d.Year == 1 && d.Month == 1 && d.Day == 1) d = new DateTime(1900, 1, 1) + d.TimeOfDay;
            return true;
        }
        return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out d)
            || DateTime.TryParse(s, CultureInfo.GetCultureInfo("tr-TR"), DateTimeStyles.AllowWhiteSpaces, out d);
    }

    public static DateTime Parse(object v)
    {
        switch (v)
        {
            case DateTime dt: return dt;
            case string s:
                if (TryParse(s, out var d)) return d;
                throw new TsqlError(241, "Conversion failed when converting date and/or time from character string.");
            case long l: return new DateTime(1900, 1, 1).AddDays(l);
            case double x: return new DateTime(1900, 1, 1).AddDays(x);
            default: throw new TsqlError(241, "Conversion failed when converting date and/or time from character string.");
        }
    }

    public static string Canon(object v, bool dateOnly)
    {
        if (v == null) return null;
        // The fff format cuts the time to whole milliseconds. SQL Server's datetime rounds to
        // steps of .000, .003 and .007 seconds.
        var d = Parse(v);
        // datetime keeps 1/300 s; round to milliseconds as the text keeps them
        return Format(dateOnly ? d.Date : d);
    }
}
