// A stand-in for SQL Server for this project's tests and local runs: one database, kept in one SQLite
// file, made from the project's scripts when the file does not exist yet; its tables, procedures,
// functions and triggers.
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServer;

sealed class ColInfo
{
    public string Name; public SqlT Type;
    public ColInfo(string n, SqlT t) { Name = n; Type = t; }
}

sealed class Table
{
    public string Name; public List<ColInfo> Cols = new(); public string Identity; public bool Temp;
    public Dictionary<string, string> Defaults = new(StringComparer.OrdinalIgnoreCase); // from ALTER TABLE ... DEFAULT x FOR col
    public ColInfo Col(string n) => Cols.Find(c => c.Name.Equals(n, StringComparison.OrdinalIgnoreCase));
}

/// <summary>A stored procedure, scalar function or trigger: its T-SQL text and parsed statement.</summary>
sealed class Module
{
    public string Name, Kind, Table, Def; public bool Disabled; public TSqlStatement Stmt;
    public IList<ProcedureParameter> Params => Stmt switch { ProcedureStatementBody p => p.Parameters, FunctionStatementBody f => f.Parameters, _ => new List<ProcedureParameter>() };
    public IList<TSqlStatement> Body => Stmt switch
    {
        ProcedureStatementBody p => p.StatementList?.Statements ?? new List<TSqlStatement>(),
        FunctionStatementBody f => f.StatementList?.Statements ?? new List<TSqlStatement>(),
        TriggerStatementBody t => t.StatementList?.Statements ?? new List<TSqlStatement>(),
        _ => new List<TSqlStatement>()
    };
    /// <summary>
    /// INSTEAD OF triggers never fire in this stub, whereas SQL Server runs them in place of the
    /// statement; only AFTER (FOR) triggers are matched to the action here.
    /// </summary>
    public bool Fires(string action) => Stmt is TriggerStatementBody t && t.TriggerType != TriggerType.InsteadOf
        && t.TriggerActions.Any(a => a.TriggerActionType.ToString().Equals(action, StringComparison.OrdinalIgnoreCase));
}

sealed class Db
{
    public static string DataDir = "data", ScriptsDir = null;
    static readonly Dictionary<string, Db> open = new(StringComparer.OrdinalIgnoreCase);

    public readonly string Name, File;
    public SqliteConnection Con;
    public readonly object Gate = new();
    public Dictionary<string, Table> Tables = new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, Module> Modules = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, int> ids = new(StringComparer.OrdinalIgnoreCase);
    [ThreadStatic] public static Exec Current;

    Db(string name, string file) { Name = name; File = file; }

    public static Db Open(string name)
    {
        lock (open)
        {
            if (open.TryGetValue(name, out var d)) return d;
            string safe = Regex.Replace(name, @"[^\w\-. ]", "_");
            string file = Path.Combine(DataDir, safe + ".db");
            if (!System.IO.File.Exists(file))
            {
                // The scripts run once per data folder (again when one changes); each new database
                // starts as a copy of that file.
                string template = Path.Combine(DataDir, "__scripts.sqlite");
                if (!System.IO.File.Exists(template) || (ScriptsDir != null && Directory.Exists(ScriptsDir) && Directory.GetFiles(ScriptsDir, "*.sql")
                    .Any(f => System.IO.File.GetLastWriteTimeUtc(f) > System.IO.File.GetLastWriteTimeUtc(template)))) Create("scripts", template);
                System.IO.File.Copy(template, file);
            }
            d = new Db(name, file);
            d.Connect();
            open[name] = d;
            return d;
        }
    }

    /// <summary>Runs the scripts (file-name order, batches split by GO lines) into a new file.</summary>
    static void Create(string name, string file)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
        string tmp = file + ".new";
        foreach (var f in new[] { tmp, tmp + "-wal", tmp + "-shm" }) if (System.IO.File.Exists(f)) System.IO.File.Delete(f);
        var d = new Db(name, tmp);
        d.Connect();
        if (ScriptsDir != null && Directory.Exists(ScriptsDir))
        {
            foreach (var path in Directory.GetFiles(ScriptsDir, "*.sql").OrderBy(p => Path.GetFileName(p), StringComparer.Ordinal))
            {
                int n = 0;
                foreach (var batch in SplitGo(System.IO.File.ReadAllText(path)))
                {
                    n++;
                    if (string.IsNullOrWhiteSpace(batch)) continue;
                    var reply = new Reply();
                    d.Run(null, reply, ex => ex.Batch(batch), script: true);
                    if (reply.ScriptError != null) Log.Write($"{name}: {Path.GetFileName(path)} batch {n}: {reply.ScriptError}");
                }
            }
        }
        d.Con.Close();
        d.Con.Dispose();
        SqliteConnection.ClearAllPools();
        System.IO.File.Move(tmp, file, true);
    }

    public static IEnumerable<string> SplitGo(string text)
    {
        var sb = new StringBuilder();
        foreach (var line in text.Replace("\r\n", "\n").Split('\n'))
        {
            if (Regex.IsMatch(line, @"^\s*GO\s*(--.*)?$", RegexOptions.IgnoreCase)) { yield return sb.ToString(); sb.Clear(); }
            else sb.Append(line).Append('\n');
        }
        yield return sb.ToString();
    }

    void Connect()
    {
        Con = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = File, Pooling = false }.ToString());
        Con.Open();
        // With synchronous=OFF, commits are not flushed to disk, so a crash of the machine can
        // lose recent changes that SQL Server's logged commits would keep.
        Exec0("PRAGMA journal_mode=WAL; PRAGMA synchronous=OFF; PRAGMA foreign_keys=ON; PRAGMA recursive_triggers=OFF;");
        Exec0("CREATE TABLE IF NOT EXISTS __modules (name TEXT PRIMARY KEY COLLATE NOCASE, kind TEXT, tbl TEXT, def TEXT, disabled INTEGER DEFAULT 0)");
        Exec0("CREATE TABLE IF NOT EXISTS __defaults (tbl TEXT COLLATE NOCASE, col TEXT COLLATE NOCASE, expr TEXT, PRIMARY KEY (tbl, col))");
        Functions.Register(this);
        Load();
    }

    public void Exec0(string sql)
    {
        using var c = Con.CreateCommand();
        c.CommandText = sql;
        c.ExecuteNonQuery();
    }

    /// <summary>Reads the tables and modules back from the file.</summary>
    public void Load()
    {
        Tables.Clear();
        foreach (var (schema, name) in Rows("SELECT 'main', name FROM main.sqlite_master WHERE type='table' UNION ALL SELECT 'temp', name FROM temp.sqlite_master WHERE type='table'")
                     .Select(r => ((string)r[0], (string)r[1])))
        {
            if (name.StartsWith("__") || name.StartsWith("sqlite_")) continue;
            LoadTable(schema, name);
        }
        var old = Modules;
        Modules = new(StringComparer.OrdinalIgnoreCase);
        foreach (var r in Rows("SELECT name, kind, tbl, def, disabled FROM __modules"))
        {
            var m = new Module { Name = (string)r[0], Kind = (string)r[1], Table = r[2] as string, Def = (string)r[3], Disabled = Convert.ToInt64(r[4]) != 0 };
            if (old.TryGetValue(m.Name, out var o) && o.Def == m.Def) m.Stmt = o.Stmt;
            else
            {
                var script = Parse(m.Def, out var errs);
                m.Stmt = errs.Count == 0 ? script.Batches.SelectMany(b => b.Statements).FirstOrDefault() : null;
            }
            if (m.Stmt == null) continue;
            Modules[m.Name] = m;
            Id(m.Name);
            if (m.Kind == "FN") Functions.RegisterUser(this, m);
        }
        RefreshCaptures();
    }

    /// <summary>Reads one table's columns (declared types; "INTEGER" primary key is the identity).</summary>
    public void LoadTable(string schema, string name)
    {
        var t = new Table { Name = name, Temp = schema == "temp" };
        foreach (var r in Rows($"PRAGMA {schema}.table_info(\"{name}\")"))
        {
            string decl = r[2] as string ?? "";
            t.Cols.Add(new ColInfo((string)r[1], SqlT.Parse(decl)));
            if (decl == "INTEGER" && Convert.ToInt64(r[5]) == 1) t.Identity = (string)r[1];
        }
        if (!t.Temp)
            foreach (var r in Rows("SELECT col, expr FROM __defaults WHERE tbl = @t", new() { ["@t"] = name }))
                if (t.Col((string)r[0]) != null) t.Defaults[(string)r[0]] = (string)r[1];
        Tables[name] = t;
        Id(name);
    }

    public int Id(string name)
    {
        // Object ids are handed out as 1000, 1016, 1032 and so on, in the order names are first
        // seen by this process. They are not kept in the file and can differ between runs, unlike
        // SQL Server's stored object_id values.
        if (!ids.TryGetValue(name, out int id)) ids[name] = id = 1000 + ids.Count * 16;
        return id;
    }
    public string NameOf(long id) => ids.FirstOrDefault(p => p.Value == id).Key;

    public List<object[]> Rows(string sql, Dictionary<string, object> ps = null)
    {
        using var c = Con.CreateCommand();
        c.CommandText = sql;
        if (ps != null) foreach (var p in ps) c.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
        using var rd = c.ExecuteReader();
        var list = new List<object[]>();
        while (rd.Read())
        {
            var row = new object[rd.FieldCount];
            rd.GetValues(row);
            for (int i = 0; i < row.Length; i++) if (row[i] is DBNull) row[i] = null;
            list.Add(row);
        }
        return list;
    }

    /// <summary>
    /// Triggers: each table with T-SQL triggers gets SQLite TEMP triggers that copy the changed rows
    /// into capture tables; after the statement the interpreter runs the T-SQL trigger bodies with
    /// those rows as inserted/deleted.
    /// </summary>
    public void RefreshCaptures()
    {
        foreach (var r in Rows("SELECT type, name FROM temp.sqlite_master WHERE name LIKE '\\_\\_cap%' ESCAPE '\\' AND type IN ('trigger','table') ORDER BY type DESC"))
            Exec0($"DROP {(string)r[0]} IF EXISTS temp.\"{r[1]}\"");
        foreach (var tname in Modules.Values.Where(m => m.Kind == "TR" && m.Table != null).Select(m => m.Table).Distinct(StringComparer.OrdinalIgnoreCase))
        {
            if (!Tables.TryGetValue(tname, out var t) || t.Temp) continue;
            string cols = string.Join(", ", t.Cols.Select(c => Q(c.Name)));
            string nw = string.Join(", ", t.Cols.Select(c => "NEW." + Q(c.Name))), od = string.Join(", ", t.Cols.Select(c => "OLD." + Q(c.Name)));
            Exec0($"CREATE TEMP TABLE {Q("__capi_" + t.Name)} ({cols}); CREATE TEMP TABLE {Q("__capd_" + t.Name)} ({cols});");
            Exec0($"CREATE TEMP TRIGGER {Q("__capti_" + t.Name)} AFTER INSERT ON main.{Q(t.Name)} BEGIN INSERT INTO {Q("__capi_" + t.Name)} VALUES ({nw}); END;");
            Exec0($"CREATE TEMP TRIGGER {Q("__captu_" + t.Name)} AFTER UPDATE ON main.{Q(t.Name)} BEGIN INSERT INTO {Q("__capi_" + t.Name)} VALUES ({nw}); INSERT INTO {Q("__capd_" + t.Name)} VALUES ({od}); END;");
            Exec0($"CREATE TEMP TRIGGER {Q("__captd_" + t.Name)} AFTER DELETE ON main.{Q(t.Name)} BEGIN INSERT INTO {Q("__capd_" + t.Name)} VALUES ({od}); END;");
        }
    }

    public bool HasTriggers(string table) => Modules.Values.Any(m => m.Kind == "TR" && string.Equals(m.Table, table, StringComparison.OrdinalIgnoreCase));

    public static string Q(string id) => "\"" + id.Replace("\"", "\"\"") + "\"";

    public static TSqlScript Parse(string sql, out IList<ParseError> errors)
    {
        var p = new TSql160Parser(true);
        return (TSqlScript)p.Parse(new StringReader(sql), out errors);
    }

    /// <summary>Runs one request under the database's lock (one at a time per database).</summary>
    public void Run(Session s, Reply r, Action<Exec> body, bool script = false)
    {
        // The lock on Gate lets only one request run against a database at a time, whereas SQL
        // Server runs sessions side by side under its own row and page locking.
        lock (Gate)
        {
            var prev = Current;
            var ex = new Exec(this, s, r) { Script = script };
            Current = ex;
            try { body(ex); }
            finally { Current = prev; }
        }
    }

    /// <summary>BACKUP DATABASE: a consistent copy of the file.</summary>
    public void Backup(string path)
    {
        string full = Path.GetFullPath(path);
        if (!Directory.Exists(Path.GetDirectoryName(full)))
            throw new TsqlError(3201, $"Cannot open backup device '{path}'. Operating system error 3(The system cannot find the path specified.).");
        // The backup is a SQLite copy of the database, not a SQL Server backup set. An existing
        // file at the path is deleted first, whereas SQL Server by default (NOINIT) appends a new
        // backup set to it.
        if (System.IO.File.Exists(full)) System.IO.File.Delete(full);
        using var c = Con.CreateCommand();
        c.CommandText = "VACUUM INTO @f";
        c.Parameters.AddWithValue("@f", full);
        c.ExecuteNonQuery();
    }
}

static class Log
{
    public static string File;
    public static void Write(string s)
    {
        var line = $"{DateTime.Now:HH:mm:ss.fff} {s}";
        Console.Error.WriteLine(line);
        if (File != null) lock (typeof(Log)) try { System.IO.File.AppendAllText(File, line + "\n"); } catch { }
    }
}
