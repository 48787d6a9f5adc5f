// A stand-in for SQL Server for this project's tests and local runs: the interpreter of T-SQL
// statements (batches, procedures, functions and triggers), running queries on SQLite through the
// translator and writing the reply tokens.
using System.Collections.Concurrent;
using System.Globalization;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServer;

sealed class Var { public SqlT Type; public object Value; }

/// <summary>One scope: a batch, a procedure, a function or a trigger.</summary>
sealed class Frame
{
    public Dictionary<string, Var> Vars = new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, string> TableVars = new(StringComparer.OrdinalIgnoreCase);
    public object ScopeIdentity;
    public long RowCount;
    public bool InProc, Silent, NoCount;
    public Dictionary<string, (string Sql, Table Table)> Special; // inserted / deleted in a trigger
    public string Action = "", ProcName = "";
    public List<string> Temps = new();
    public List<object[]> Capture; // INSERT ... EXEC: result rows go here
}

/// <summary>RETURN, BREAK and CONTINUE.</summary>
sealed class Flow : Exception { public int Kind; public object Value; public Flow(int k, object v = null) { Kind = k; Value = v; } }

sealed class Exec
{
    readonly Db db; readonly Session s; readonly Reply r;
    public bool Script;
    readonly HashSet<string> firing = new(StringComparer.OrdinalIgnoreCase);
    int depth, trigDepth, tran, line, seq;
    object identity;
    Exception lastError;
    long fetchStatus = -1;
    sealed class Cursor { public SelectStatement Query; public List<object[]> Rows; public int Pos; }
    readonly Dictionary<string, Cursor> cursors = new(StringComparer.OrdinalIgnoreCase);
    Cursor CursorOf(CursorId id) => cursors.TryGetValue(id.Name.Value, out var c) ? c : throw new TsqlError(16916, $"A cursor with the name '{id.Name.Value}' does not exist.");
    public (int Number, string Message, byte Class)? LastError => lastError == null ? null : Map(lastError);
    static readonly ConcurrentDictionary<string, IList<TSqlStatement>> parsed = new();
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public Exec(Db db, Session s, Reply r) { this.db = db; this.s = s; this.r = r; }

    // ================================================================== entry points
    public void Batch(string sql)
    {
        var f = new Frame { NoCount = s?.NoCount ?? false };
        bool failed = false;
        try
        {
            try { RunList(Parse(sql), f); }
            catch (Flow fl) when (fl.Kind == 0) { }
            r.Done(0xFD, 0, 0, 0);
        }
        catch (Exception e) when (e is not Flow) { failed = true; Fail(e, 0xFD, f, 0, sql); }
        finally { End(f, failed); if (s != null) s.NoCount = f.NoCount; }
    }

    public void Rpc(string name, List<RpcParam> ps, bool last)
    {
        var f = new Frame { InProc = true, NoCount = s?.NoCount ?? false };
        ushort more = last ? (ushort)0 : Reply.More;
        bool failed = false;
        string n = Functions.Strip(name);
        try
        {
            int ret = 0;
            if (n.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                // sp_executesql binds each argument after the first two by its name, with the type
                // the client sent. The parameter definition list in the second argument is not
                // read, unlike SQL Server, which converts each value to its declared type.
                foreach (var p in ps.Skip(2)) f.Vars[p.Name] = new Var { Type = p.Type, Value = p.Type.Store(p.Value) };
                try { RunList(Parse(ps.Count > 0 ? SqlT.Text(ps[0].Value) ?? "" : ""), f); }
                catch (Flow fl) when (fl.Kind == 0) { }
            }
            else if (n.Equals("sp_reset_connection", StringComparison.OrdinalIgnoreCase))
            {
                if (s != null) { s.NoCount = false; s.Identity = null; }
            }
            else
                ret = CallProc(Proc(n), ps.Select(p => new Arg { Name = p.Name == "" ? null : p.Name, Value = p.Value, Type = p.Type }).ToList(), f);
            r.ReturnStatus(ret);
            r.Done(0xFE, more, 0, 0);
        }
        catch (Exception e) when (e is not Flow) { failed = true; Fail(e, 0xFE, f, more, n); }
        finally { End(f, failed); }
    }

    void Fail(Exception e, byte token, Frame f, ushort more, string what)
    {
        var (num, msg, cls) = Map(e);
        r.Message(true, num, cls, msg, f.ProcName, line);
        r.Done(token, (ushort)(Reply.Error | more), 0, 0);
        r.ScriptError ??= $"Msg {num}, line {line}: {msg}";
        if (!Script) Log.Write($"{db.Name}: Msg {num}: {msg} [{(what.Length > 300 ? what.Substring(0, 300) + "…" : what).Replace('\n', ' ')}]");
    }

    void End(Frame f, bool failed)
    {
        EndFrame(f);
        // An open transaction ends with the request: it is committed, or rolled back if the
        // request failed. SQL Server instead keeps it open across batches until the connection
        // commits or rolls it back.
        if (tran > 0) { try { db.Exec0(failed ? "ROLLBACK" : "COMMIT"); } catch { } tran = 0; }
    }

    static (int, string, byte) Map(Exception e)
    {
        switch (e)
        {
            case TsqlError t: return (t.Number, t.Message, t.Class);
            case SqliteException q:
                {
                    var mm = System.Text.RegularExpressions.Regex.Match(q.Message, @"^SQLite Error \d+: '(.*)'\.?$", System.Text.RegularExpressions.RegexOptions.Singleline);
                    string m = (mm.Success ? mm.Groups[1].Value : q.Message).Trim();
                    if (m.StartsWith("no such table: ")) return (208, $"Invalid object name '{m.Substring(15)}'.", 16);
                    if (m.StartsWith("no such column: ")) return (207, $"Invalid column name '{m.Substring(16)}'.", 16);
                    if (m.StartsWith("UNIQUE constraint failed: "))
                    {
                        string tc = m.Substring(26), tb = tc.Split('.')[0];
                        // Every UNIQUE failure is reported as error 2627 on a constraint named PK_
                        // plus the table name, whatever key failed. SQL Server names the actual
                        // constraint and uses 2601 for a unique index.
                        return (2627, $"Violation of PRIMARY KEY constraint 'PK_{tb}'. Cannot insert duplicate key in object 'dbo.{tb}'.", 14);
                    }
                    if (m.StartsWith("NOT NULL constraint failed: "))
                    {
                        var p = m.Substring(28).Split('.');
                        return (515, $"Cannot insert the value NULL into column '{p[^1]}', table '{p[0]}'; column does not allow nulls. INSERT fails.", 16);
                    }
                    if (m.Contains("FOREIGN KEY constraint failed")) return (547, "The statement conflicted with a FOREIGN KEY constraint.", 16);
                    if (m.Contains("CHECK constraint failed")) return (547, "The statement conflicted with a CHECK constraint.", 16);
                    return (50000, m, 16);
                }
            default: return (50000, e.Message, 16);
        }
    }

    IList<TSqlStatement> Parse(string sql)
    {
        if (parsed.TryGetValue(sql, out var list)) return list;
        var script = Db.Parse(sql, out var errs);
        if (errs.Count > 0) { line = errs[0].Line; throw new TsqlError(102, errs[0].Message); }
        list = script.Batches.SelectMany(b => b.Statements).ToList();
        if (parsed.Count > 2000) parsed.Clear();
        parsed[sql] = list;
        return list;
    }

    // ================================================================== helpers the translator uses
    public Var Var(Frame f, string name)
    {
        if (f.Vars.TryGetValue(name, out var v)) return v;
        throw new TsqlError(137, $"Must declare the scalar variable \"{name}\".", 15);
    }

    public (object, SqlT) Global(Frame f, string name) => name.ToUpperInvariant() switch
    {
        "@@IDENTITY" => (s != null ? s.Identity : identity, SqlT.Identity),
        "@@ROWCOUNT" => (f.RowCount, SqlT.Int),
        "@@ERROR" => (0L, SqlT.Int),
        "@@TRANCOUNT" => ((long)tran, SqlT.Int),
        "@@FETCH_STATUS" => (fetchStatus, SqlT.Int),
        "@@SPID" => (51L, SqlT.Int),
        "@@SERVERNAME" => ("127.0.0.1", SqlT.NVarChar(128)),
        "@@VERSION" => ("Microsoft SQL Server (a SQLite stand-in)", SqlT.NVarChar(300)),
        _ => throw new TsqlError(137, $"Must declare the scalar variable \"{name}\".", 15)
    };

    public SqlT TypeOf(DataTypeReference d) => SqlT.Parse(TypeText(d));

    static string TypeText(DataTypeReference d)
    {
        string name = d switch
        {
            SqlDataTypeReference sd => sd.SqlDataTypeOption.ToString(),
            UserDataTypeReference ud => ud.Name.BaseIdentifier.Value,
            _ => d.Name?.BaseIdentifier?.Value ?? "nvarchar"
        };
        if (d is SqlDataTypeReference sdr && sdr.SqlDataTypeOption == SqlDataTypeOption.Decimal) name = "decimal";
        if (d is ParameterizedDataTypeReference p && p.Parameters.Count > 0)
            name += "(" + string.Join(",", p.Parameters.Select(l => l is MaxLiteral ? "max" : l.Value)) + ")";
        return name.ToLowerInvariant();
    }

    public string TableVar(Frame f, string name)
    {
        if (f.TableVars.TryGetValue(name, out var t)) return t;
        throw new TsqlError(1087, $"Must declare the table variable \"{name}\".", 15);
    }

    // ================================================================== statements
    void RunList(IEnumerable<TSqlStatement> list, Frame f) { foreach (var st in list) Run(st, f); }

    void Run(TSqlStatement st, Frame f)
    {
        line = st.StartLine;
        switch (st)
        {
            case SelectStatement sel: Select(sel, f); break;
            case InsertStatement ins: Insert(ins, f); break;
            case UpdateStatement up: Update(up, f); break;
            case DeleteStatement del: Delete(del, f); break;
            case DeclareVariableStatement dv:
                foreach (var d in dv.Declarations)
                {
                    var t = TypeOf(d.DataType);
                    f.Vars[At(d.VariableName.Value)] = new Var { Type = t, Value = d.Value == null ? null : t.Store(Eval(d.Value, f).Item1) };
                }
                break;
            case SetVariableStatement sv:
                {
                    if (sv.Variable == null) throw Unsupported(st);
                    var v = Var(f, sv.Variable.Name);
                    var val = Eval(sv.Expression, f).Item1;
                    v.Value = v.Type.Store(Combine(sv.AssignmentKind, v.Value, val));
                    f.RowCount = 1;
                    break;
                }
            case IfStatement i:
                if (Pred(i.Predicate, f)) Run(i.ThenStatement, f);
                else if (i.ElseStatement != null) Run(i.ElseStatement, f);
                break;
            case WhileStatement w:
                while (Pred(w.Predicate, f))
                {
                    try { Run(w.Statement, f); }
                    catch (Flow fl) when (fl.Kind == 1) { break; }
                    catch (Flow fl) when (fl.Kind == 2) { }
                }
                break;
            case BeginEndBlockStatement b: RunList(b.StatementList.Statements, f); break;
            case ReturnStatement ret: throw new Flow(0, ret.Expression == null ? null : Eval(ret.Expression, f).Item1);
            case BreakStatement: throw new Flow(1);
            case ContinueStatement: throw new Flow(2);
            case ExecuteStatement es: ExecStmt(es, f); break;
            case TryCatchStatement tc:
                try { RunList(tc.TryStatements.Statements, f); }
                catch (Exception e) when (e is TsqlError or SqliteException) { lastError = e; RunList(tc.CatchStatements.Statements, f); }
                break;
            case RaiseErrorStatement re:
                {
                    string msg = SqlT.Text(Eval(re.FirstParameter, f).Item1) ?? "";
                    var args = re.OptionalParameters.Select(p => Eval(p, f).Item1).ToList();
                    int k = 0;
                    // Only %s, %d and %i are substituted, in order and without width or precision;
                    // any other placeholder stays as written, unlike SQL Server's fuller RAISERROR
                    // formatting.
                    msg = System.Text.RegularExpressions.Regex.Replace(msg, "%[sdi]", m => k < args.Count ? SqlT.Text(args[k++]) : m.Value);
                    long sev = Convert.ToInt64(Eval(re.SecondParameter, f).Item1 ?? 16L);
                    // A severity above 10 becomes an error with its severity capped at 18.
                    // Severities 19 to 25, which SQL Server takes only WITH LOG and which can end
                    // the connection, act as ordinary errors here.
                    if (sev > 10) throw new TsqlError(50000, msg, (byte)Math.Min(sev, 18));
                    if (!f.Silent) r.Message(false, 50000, (byte)sev, msg, f.ProcName, line);
                    break;
                }
            case ThrowStatement th:
                if (th.ErrorNumber == null) throw lastError ?? new TsqlError(10704, "To rethrow an error, a THROW statement must be used inside a CATCH block.");
                throw new TsqlError((int)Convert.ToInt64(Eval(th.ErrorNumber, f).Item1), SqlT.Text(Eval(th.Message, f).Item1));
            // PRINT sends nothing, whereas SQL Server returns the text to the client as an
            // informational message.
            case PrintStatement: break;
            case PredicateSetStatement ps:
                if (ps.Options.HasFlag(SetOptions.NoCount)) f.NoCount = ps.IsOn;
                break;
            // SET options other than NOCOUNT, USE, index and statistics statements, and CHECKPOINT
            // are accepted and do nothing; in particular, USE does not switch the database.
            case SetOnOffStatement: case SetCommandStatement:
            case UseStatement: case CreateIndexStatement: case DropIndexStatement:
            case CreateStatisticsStatement: case UpdateStatisticsStatement: case CheckpointStatement:
                break;
            case AlterIndexStatement ai:
                {
                    if (ai.AlterIndexType is not (AlterIndexType.Rebuild or AlterIndexType.Reorganize)) throw Unsupported(st);
                    string tn = ai.OnName.BaseIdentifier.Value;
                    if (!db.Tables.TryGetValue(tn, out var t)) throw new TsqlError(1088, $"Cannot find the object \"{tn}\" because it does not exist or you do not have permissions.");
                    // an index is a named constraint, kept in the table's SQLite text
                    string sch = t.Temp ? "temp." : "main.", ddl = db.Rows($"SELECT sql FROM {sch}sqlite_master WHERE type = 'table' AND name = @t", new() { ["@t"] = t.Name })[0][0] as string;
                    // ALTER INDEX only checks that the named index exists as a constraint name in
                    // the table's text. REINDEX then rebuilds every index of the table, not just
                    // the one named.
                    if (!ai.All && !ddl.Contains("CONSTRAINT " + Db.Q(ai.Name.Value), StringComparison.OrdinalIgnoreCase)) throw new TsqlError(2727, $"Cannot find index '{ai.Name.Value}'.", 11);
                    db.Exec0($"REINDEX {sch}{Db.Q(t.Name)}");
                    break;
                }
            case DbccStatement dbcc:
                if (dbcc.Command is not (DbccCommand.ShrinkFile or DbccCommand.ShrinkDatabase)) throw Unsupported(st);
                // SQLite can't VACUUM inside a transaction: the shrink, which only gives space back, is then left out
                if (SQLitePCL.raw.sqlite3_get_autocommit(db.Con.Handle) != 0) db.Exec0("VACUUM");
                break;
            case BeginTransactionStatement:
                if (tran++ == 0) db.Exec0("BEGIN");
                break;
            case CommitTransactionStatement:
                if (tran > 0 && --tran == 0) db.Exec0("COMMIT");
                break;
            case RollbackTransactionStatement:
                // ROLLBACK ignores any savepoint name and undoes the whole transaction, where SQL
                // Server can roll back to a savepoint only.
                if (tran > 0) { db.Exec0("ROLLBACK"); tran = 0; }
                break;
            // SAVE TRANSACTION does nothing here, so no savepoint is ever made.
            case SaveTransactionStatement: break;
            case CreateTableStatement ct: CreateTable(ct.SchemaObjectName.BaseIdentifier.Value, ct.Definition, f); break;
            case DeclareTableVariableStatement dt:
                {
                    // A table variable is a temp table named #tvN_name, dropped when its frame
                    // ends. As a SQLite table, its rows are undone by ROLLBACK, whereas a SQL
                    // Server table variable keeps its rows through a rollback.
                    string name = At(dt.Body.VariableName.Value), tmp = $"#tv{++seq}_{name.TrimStart('@')}";
                    CreateTable(tmp, dt.Body.Definition, f);
                    f.TableVars[name] = tmp;
                    break;
                }
            case AlterTableAddTableElementStatement at:
                {
                    var t = Table(at.SchemaObjectName.BaseIdentifier.Value);
                    foreach (var c in at.Definition.ColumnDefinitions)
                        db.Exec0($"ALTER TABLE {(t.Temp ? "temp." : "main.")}{Db.Q(t.Name)} ADD COLUMN {ColumnSql(c, f, out _)}");
                    // ADD CONSTRAINT ... DEFAULT x FOR col: SQLite can't change a column's default, so it is kept
                    // apart and put into the INSERTs that leave the column out
                    foreach (var d in at.Definition.TableConstraints.OfType<DefaultConstraintDefinition>().Where(d => d.Column != null))
                    {
                        var col = t.Col(d.Column.Value) ?? throw new TsqlError(1752, $"Column '{d.Column.Value}' in table '{t.Name}' is invalid for creating a default constraint.");
                        db.Rows("INSERT OR REPLACE INTO __defaults (tbl, col, expr) VALUES (@t, @c, @e)", new() { ["@t"] = t.Name, ["@c"] = col.Name, ["@e"] = DefaultSql(d.Expression, col.Type, f) });
                    }
                    db.Load();
                    break;
                }
            case ProcedureStatementBody p: SaveModule(p.ProcedureReference.Name.BaseIdentifier.Value, "P", null, st, p is not CreateProcedureStatement || p is CreateOrAlterProcedureStatement); break;
            case FunctionStatementBody fn:
                // Only scalar functions can be created; inline and multi-statement table-valued
                // functions are refused with error 50000.
                if (fn.ReturnType is not ScalarFunctionReturnType) throw new TsqlError(50000, "This SQL Server stand-in takes scalar functions only.");
                SaveModule(fn.Name.BaseIdentifier.Value, "FN", null, st, fn is not CreateFunctionStatement || fn is CreateOrAlterFunctionStatement);
                break;
            case TriggerStatementBody tr:
                SaveModule(tr.Name.BaseIdentifier.Value, "TR", Table(tr.TriggerObject.Name.BaseIdentifier.Value).Name, st, tr is not CreateTriggerStatement || tr is CreateOrAlterTriggerStatement);
                break;
            case AlterTableTriggerModificationStatement am:
                SetTriggers(Table(am.SchemaObjectName.BaseIdentifier.Value).Name, am.All ? null : am.TriggerNames.Select(i => i.Value), am.TriggerEnforcement == TriggerEnforcement.Disable);
                break;
            case EnableDisableTriggerStatement ed:
                SetTriggers(Table(ed.TriggerObject.Name.BaseIdentifier.Value).Name, ed.All ? null : ed.TriggerNames.Select(n => n.BaseIdentifier.Value), ed.TriggerEnforcement == TriggerEnforcement.Disable);
                break;
            case DropTableStatement drt:
                foreach (var o in drt.Objects)
                {
                    if (!db.Tables.TryGetValue(o.BaseIdentifier.Value, out var t)) { if (drt.IsIfExists) continue; throw new TsqlError(3701, $"Cannot drop the table '{o.BaseIdentifier.Value}', because it does not exist or you do not have permission."); }
                    db.Exec0($"DROP TABLE {(t.Temp ? "temp." : "main.")}{Db.Q(t.Name)}");
                    db.Exec0($"DELETE FROM __modules WHERE kind = 'TR' AND tbl = '{t.Name.Replace("'", "''")}'; DELETE FROM __defaults WHERE tbl = '{t.Name.Replace("'", "''")}'");
                }
                db.Load();
                break;
            case DropObjectsStatement dro:
                foreach (var o in dro.Objects)
                {
                    if (!db.Modules.ContainsKey(o.BaseIdentifier.Value)) { if (dro.IsIfExists) continue; throw new TsqlError(3701, $"Cannot drop the object '{o.BaseIdentifier.Value}', because it does not exist or you do not have permission."); }
                    db.Rows("DELETE FROM __modules WHERE name = @n", new() { ["@n"] = o.BaseIdentifier.Value });
                }
                db.Load();
                break;
            case TruncateTableStatement tt:
                {
                    var t = Table(tt.TableName.BaseIdentifier.Value);
                    db.Exec0($"DELETE FROM {(t.Temp ? "temp." : "main.")}{Db.Q(t.Name)}");
                    ClearCaptures(t);
                    if (!t.Temp) db.Rows("DELETE FROM sqlite_sequence WHERE name = @n", new() { ["@n"] = t.Name });
                    break;
                }
            case BackupDatabaseStatement bk: Backup(bk, f); break;
            // Cursors belong to this Exec, which lives for one request, so a cursor declared in
            // one batch is gone in the next. This differs from SQL Server's global cursors, which
            // last for the connection. Cursor options such as STATIC or SCROLL are not read.
            case DeclareCursorStatement dc: cursors[dc.Name.Value] = new Cursor { Query = dc.CursorDefinition.Select }; break;
            case OpenCursorStatement oc:
                {
                    var c = CursorOf(oc.Cursor);
                    var tr = new Tr(this, db, f);
                    var (sql, _) = tr.Query(c.Query.QueryExpression, null);
                    // The whole result is read at OPEN, so the fetched rows are a snapshot that
                    // later changes to the tables do not affect.
                    c.Rows = db.Rows(sql, tr.Ps); c.Pos = 0;
                    break;
                }
            case FetchCursorStatement fc:
                {
                    var c = CursorOf(fc.Cursor);
                    if (c.Rows == null) throw new TsqlError(16917, "Cursor is not open.");
                    // Only FETCH NEXT is taken here; PRIOR, FIRST, LAST, ABSOLUTE and RELATIVE are
                    // refused.
                    if (fc.FetchType != null && fc.FetchType.Orientation is not (FetchOrientation.Next or FetchOrientation.None)) throw Unsupported(fc);
                    if (c.Pos >= c.Rows.Count) { fetchStatus = -1; break; }
                    var row = c.Rows[c.Pos++];
                    for (int i = 0; i < fc.IntoVariables.Count && i < row.Length; i++) { var v = Var(f, fc.IntoVariables[i].Name); v.Value = v.Type.Store(row[i]); }
                    fetchStatus = 0;
                    break;
                }
            case CloseCursorStatement cc: CursorOf(cc.Cursor).Rows = null; break;
            case DeallocateCursorStatement dc2: cursors.Remove(dc2.Cursor.Name.Value); break;
            case AlterTableDropTableElementStatement ad:
                {
                    var t = Table(ad.SchemaObjectName.BaseIdentifier.Value);
                    foreach (var el in ad.AlterTableDropTableElements.Where(e => e.TableElementType == TableElementType.Column))
                        db.Exec0($"ALTER TABLE {TSql(t)} DROP COLUMN {Db.Q(el.Name.Value)}");
                    db.Load();
                    break;
                }
            // Constraint changes such as NOCHECK or CHECK CONSTRAINT are accepted and ignored, so
            // the constraints stay as they were created.
            case AlterTableConstraintModificationStatement: break;
            default: throw Unsupported(st);
        }
    }

    static TsqlError Unsupported(TSqlFragment fr) => new(50000, $"This SQL Server stand-in does not take {fr.GetType().Name} (line {fr.StartLine}).");
    static string At(string n) => n.StartsWith("@") ? n : "@" + n;

    Table Table(string name) => new Tr(this, db, new Frame()).TableOf(name);

    static object Combine(AssignmentKind k, object old, object val)
    {
        if (k == AssignmentKind.Equals) return val;
        if (old == null || val == null) return null;
        if (k == AssignmentKind.AddEquals && (old is string || val is string)) return SqlT.Text(old) + SqlT.Text(val);
        if (old is long a && val is long b)
            return k switch { AssignmentKind.AddEquals => a + b, AssignmentKind.SubtractEquals => a - b, AssignmentKind.MultiplyEquals => a * b, AssignmentKind.DivideEquals => a / b, _ => a % b };
        double x = SqlT.ToDouble(old), y = SqlT.ToDouble(val);
        return k switch { AssignmentKind.AddEquals => x + y, AssignmentKind.SubtractEquals => x - y, AssignmentKind.MultiplyEquals => x * y, AssignmentKind.DivideEquals => x / y, _ => x % y };
    }

    /// <summary>The value of an expression outside a query (SET, DECLARE, IF, RETURN, EXEC arguments).</summary>
    public (object, SqlT) Eval(ScalarExpression e, Frame f)
    {
        switch (e)
        {
            case NullLiteral: return (null, SqlT.Null);
            case IntegerLiteral il: return (long.Parse(il.Value, Inv), SqlT.Int);
            case StringLiteral sl: return (sl.Value, new SqlT(sl.IsNational ? K.NVarChar : K.VarChar, Math.Max(1, sl.Value.Length)));
            case VariableReference v: { var vr = Var(f, v.Name); return (vr.Value, vr.Type); }
        }
        var tr = new Tr(this, db, f);
        var x = tr.Expr(e, new Scope());
        var rows = db.Rows("SELECT " + x.S, tr.Ps);
        return (rows[0][0], x.T);
    }

    bool Pred(BooleanExpression b, Frame f)
    {
        var tr = new Tr(this, db, f);
        var p = tr.Pred(b, new Scope());
        return Convert.ToInt64(db.Rows($"SELECT CASE WHEN {p} THEN 1 ELSE 0 END", tr.Ps)[0][0]) == 1;
    }

    // ================================================================== queries and DML
    void Select(SelectStatement sel, Frame f)
    {
        var tr = new Tr(this, db, f);
        string with = Ctes(tr, sel.WithCtesAndXmlNamespaces);
        var (sql, cols) = tr.Query(sel.QueryExpression, null);
        sql = with + sql;
        if (sel.Into != null)
        {
            string name = sel.Into.BaseIdentifier.Value;
            var def = string.Join(", ", cols.Select((c, i) => $"{Db.Q(c.Name == "" ? "c" + i : c.Name)} {(c.Type.Known ? c.Type.ToString().Replace("(max)", " max") : "")}{(c.Type.IsString ? " COLLATE NOCASE" : "")}"));
            bool temp = name.StartsWith("#");
            db.Exec0($"CREATE {(temp ? "TEMP " : "")}TABLE {Db.Q(name)} ({def})");
            if (temp) f.Temps.Add(name);
            if (temp) db.LoadTable("temp", name); else db.Load();
            long n = NonQuery($"INSERT INTO {(temp ? "temp." : "main.")}{Db.Q(name)} {sql}", tr.Ps);
            Done(f, Reply.CmdSelect, n);
            return;
        }
        var rows = db.Rows(sql, tr.Ps);
        if (sel.QueryExpression is QuerySpecification qs && qs.SelectElements.Any(e => e is SelectSetVariable))
        {
            if (rows.Count > 0)
                for (int i = 0; i < qs.SelectElements.Count; i++)
                    if (qs.SelectElements[i] is SelectSetVariable sv)
                    {
                        var v = Var(f, sv.Variable.Name);
                        v.Value = v.Type.Store(Combine(sv.AssignmentKind, v.Value, rows[^1][i]));
                    }
            f.RowCount = rows.Count;
            return;
        }
        f.RowCount = rows.Count;
        Send(cols, rows, f);
    }

    string Ctes(Tr tr, WithCtesAndXmlNamespaces w)
    {
        if (w == null || w.CommonTableExpressions.Count == 0) return "";
        var parts = new List<string>();
        foreach (var c in w.CommonTableExpressions)
        {
            var (sql, cols) = tr.Query(c.QueryExpression, null);
            var names = c.Columns.Count > 0 ? c.Columns.Select(i => i.Value).ToList() : cols.Select(k => k.Name).ToList();
            var t = new Table { Name = c.ExpressionName.Value, Cols = cols.Select((k, i) => new ColInfo(names[i], k.Type)).ToList() };
            tr.Ctes[t.Name] = t;
            parts.Add($"{Db.Q(t.Name)} ({string.Join(", ", t.Cols.Select(k => Db.Q(k.Name)))}) AS ({sql})");
        }
        return "WITH " + string.Join(", ", parts) + " ";
    }

    /// <summary>A result set: COLMETADATA, the rows and DONE/DONEINPROC with the row count.</summary>
    void Send(List<Col> cols, List<object[]> rows, Frame f)
    {
        if (f.Capture != null) { f.Capture.AddRange(rows); return; }
        if (f.Silent) return;
        var wire = new List<Col>();
        for (int i = 0; i < cols.Count; i++)
        {
            var t = cols[i].Type;
            if (!t.Known)
                t = rows.Select(rw => SqlT.OfValue(rw[i])).Where(v => v.Known).Aggregate(SqlT.Null, (a, b) => a.Known && a.Kind != b.Kind && (a.IsString || b.IsString) ? SqlT.NVarCharMax : SqlT.Higher(a, b));
            t = r.Wire(t);
            if (t.Kind == K.NVarChar && t.Len > 0 && rows.Any(rw => rw[i] != null && SqlT.Text(rw[i]).Length > t.Len)) t = SqlT.NVarCharMax;
            if (t.Kind == K.Binary && t.Len > 0 && rows.Any(rw => rw[i] is byte[] b && b.Length > t.Len)) t = new SqlT(K.Binary, -1);
            wire.Add(new Col(cols[i].Name, t));
        }
        var part = new Reply { TdsVersion = r.TdsVersion };
        part.ColMetadata(wire);
        foreach (var row in rows) part.Row(wire, row);
        r.Bytes(part.ToArray());
        Done(f, Reply.CmdSelect, rows.Count);
    }

    void Done(Frame f, ushort cmd, long count)
    {
        if (f.Silent) return;
        r.Done(f.InProc ? (byte)0xFF : (byte)0xFD, (ushort)(Reply.More | (f.NoCount ? 0 : Reply.Count)), cmd, count);
    }

    long NonQuery(string sql, Dictionary<string, object> ps)
    {
        using var c = db.Con.CreateCommand();
        c.CommandText = sql;
        foreach (var p in ps) c.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
        return c.ExecuteNonQuery();
    }

    string TSql(Table t) => (t.Temp ? "temp." : "main.") + Db.Q(t.Name);

    void Insert(InsertStatement ins, Frame f)
    {
        var spec = ins.InsertSpecification;
        var tr = new Tr(this, db, f);
        string with = Ctes(tr, ins.WithCtesAndXmlNamespaces);
        Table t = spec.Target switch
        {
            NamedTableReference n => tr.TableOf(n.SchemaObject),
            VariableTableReference v => tr.TableOf(v.Variable.Name),
            _ => throw Unsupported(spec.Target)
        };
        var cols = spec.Columns.Count > 0
            ? spec.Columns.Select(c => t.Col(c.MultiPartIdentifier.Identifiers[^1].Value) ?? throw new TsqlError(207, $"Invalid column name '{c.MultiPartIdentifier.Identifiers[^1].Value}'.")).ToList()
            : t.Cols.Where(c => !c.Name.Equals(t.Identity, StringComparison.OrdinalIgnoreCase)).ToList();
        string body;
        var sc = new Scope();
        switch (spec.InsertSource)
        {
            case ValuesInsertSource v when v.IsDefaultValues: body = "DEFAULT VALUES"; cols = new List<ColInfo>(); break;
            case ValuesInsertSource v:
                {
                    if (v.RowValues.Count == 1 && v.RowValues[0].ColumnValues.Any(c => c is DefaultLiteral))
                    {
                        var keep = v.RowValues[0].ColumnValues.Select((c, i) => (c, i)).Where(p => p.c is not DefaultLiteral).ToList();
                        var kc = keep.Select(p => cols[p.i]).ToList();
                        body = kc.Count == 0 ? "DEFAULT VALUES" : "VALUES (" + string.Join(", ", keep.Select(p => tr.Into(tr.Expr(p.c, sc), cols[p.i].Type))) + ")";
                        cols = kc;
                        break;
                    }
                    body = "VALUES " + string.Join(", ", v.RowValues.Select(rv =>
                    {
                        if (rv.ColumnValues.Count != cols.Count) throw new TsqlError(110, "There are fewer columns in the INSERT statement than values specified in the VALUES clause. The number of values in the VALUES clause must match the number of columns specified in the INSERT statement.");
                        return "(" + string.Join(", ", rv.ColumnValues.Select((c, i) => tr.Into(tr.Expr(c, sc), cols[i].Type))) + ")";
                    }));
                    break;
                }
            case SelectInsertSource si:
                {
                    var (sql, qc) = tr.Query(si.Select, null);
                    if (qc.Count != cols.Count) throw new TsqlError(120, "The select list for the INSERT statement contains fewer items than the insert list. The number of SELECT values must match the number of INSERT columns.");
                    if (qc.Select((c, i) => cols[i].Type.IsDate && !c.Type.IsDate).Any(b => b))
                    {
                        string names = string.Join(", ", qc.Select((c, i) => Db.Q("__c" + i)));
                        with = (with == "" ? "WITH " : with.TrimEnd() + ", ") + $"\"__src\" ({names}) AS ({sql}) ";
                        sql = "SELECT " + string.Join(", ", qc.Select((c, i) => tr.Into(new E(Db.Q("__c" + i), c.Type), cols[i].Type))) + " FROM \"__src\"";
                    }
                    body = sql;
                    break;
                }
            case ExecuteInsertSource ei:
                {
                    var rows = new List<object[]>();
                    ExecSpec(ei.Execute, f, rows);
                    long total = 0;
                    foreach (var row in rows)
                    {
                        var ps = new Dictionary<string, object>();
                        for (int i = 0; i < cols.Count && i < row.Length; i++) ps["@v" + i] = cols[i].Type.Store(row[i]);
                        total += InsertRun(t, $"INSERT INTO {TSql(t)} ({string.Join(", ", cols.Select(c => Db.Q(c.Name)))}) VALUES ({string.Join(", ", cols.Select((c, i) => "@v" + i))})", ps, f, null);
                    }
                    Done(f, Reply.CmdInsert, total);
                    f.RowCount = total;
                    return;
                }
            default: throw Unsupported(spec.InsertSource);
        }
        var late = t.Defaults.Where(d => !cols.Any(c => c.Name.Equals(d.Key, StringComparison.OrdinalIgnoreCase))).ToList();
        if (late.Count > 0)
        {
            if (body == "DEFAULT VALUES") body = "VALUES (" + string.Join(", ", late.Select(d => d.Value)) + ")";
            else if (body.StartsWith("VALUES "))
            {
                var v = (ValuesInsertSource)spec.InsertSource;
                var sc2 = new Scope();
                body = "VALUES " + string.Join(", ", v.RowValues.Select(rv => "(" + string.Join(", ", rv.ColumnValues.Where(c => c is not DefaultLiteral || v.RowValues.Count > 1).Select((c, i) => tr.Into(tr.Expr(c, sc2), cols[i].Type)).Concat(late.Select(d => d.Value))) + ")"));
            }
            else body = $"SELECT \"__s\".*, {string.Join(", ", late.Select(d => d.Value))} FROM ({body}) AS \"__s\"";
            cols = cols.Concat(late.Select(d => t.Col(d.Key))).ToList();
        }
        string colList = cols.Count == 0 ? "" : " (" + string.Join(", ", cols.Select(c => Db.Q(c.Name))) + ")";
        string sqlAll = $"{with}INSERT INTO {TSql(t)}{colList} {body}";
        long count = InsertRun(t, sqlAll, tr.Ps, f, spec.OutputClause == null ? null : (tr, spec.OutputClause));
        Done(f, Reply.CmdInsert, count);
        f.RowCount = count;
    }

    long InsertRun(Table t, string sql, Dictionary<string, object> ps, Frame f, (Tr, OutputClause)? output)
    {
        ClearCaptures(t);
        long count;
        if (output is var (tr, oc))
        {
            var (ret, cols) = Returning(tr, t, oc, "inserted");
            var rows = db.Rows(sql + ret, ps.Concat(tr.Ps.Where(p => !ps.ContainsKey(p.Key))).ToDictionary(p => p.Key, p => p.Value));
            count = rows.Count;
            SetIdentity(t, count, f);
            Fire(t, "Insert", f);
            Send(cols, rows, f);
            return count;
        }
        count = NonQuery(sql, ps);
        SetIdentity(t, count, f);
        Fire(t, "Insert", f);
        return count;
    }

    void SetIdentity(Table t, long count, Frame f)
    {
        if (t.Identity == null || count == 0) return;
        long id = SQLitePCL.raw.sqlite3_last_insert_rowid(db.Con.Handle);
        f.ScopeIdentity = id;
        identity = id;
        if (s != null) s.Identity = id;
    }

    (string, List<Col>) Returning(Tr tr, Table t, OutputClause oc, string alias)
    {
        var sc = new Scope();
        sc.Srcs.Add(new Src { Alias = alias, Cols = t.Cols, Table = t, Bare = true });
        var items = new List<string>(); var cols = new List<Col>();
        foreach (var el in oc.SelectColumns)
        {
            if (el is SelectScalarExpression se)
            {
                var e = tr.Expr(se.Expression, sc);
                string name = se.ColumnName?.Value ?? (se.Expression is ColumnReferenceExpression cr ? cr.MultiPartIdentifier.Identifiers[^1].Value : "");
                items.Add(e.S); cols.Add(new Col(name, e.T));
            }
            else if (el is SelectStarExpression)
                foreach (var c in t.Cols) { items.Add(Db.Q(c.Name)); cols.Add(new Col(c.Name, c.Type)); }
        }
        return (" RETURNING " + string.Join(", ", items), cols);
    }

    (Table t, string alias, string from, Scope sc) Target(Tr tr, TableReference target, FromClause from)
    {
        var sc = new Scope();
        string name = target switch
        {
            NamedTableReference n => n.SchemaObject.BaseIdentifier.Value,
            VariableTableReference v => v.Variable.Name,
            _ => throw Unsupported(target)
        };
        if (from != null)
        {
            string fs = tr.From(from, sc);
            var src = sc.Srcs.FindLast(s => s.Alias.Equals(name, StringComparison.OrdinalIgnoreCase) && s.Table != null)
                      ?? sc.Srcs.Find(s => s.Table != null && s.Table.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (src != null) return (src.Table, src.Alias, fs, sc);
            var tt = tr.TableOf(name);
            string al = (target as NamedTableReference)?.Alias?.Value ?? tt.Name;
            sc.Srcs.Insert(0, new Src { Alias = al, Cols = tt.Cols, Table = tt, Sql = TSql(tt) });
            return (tt, al, $"{TSql(tt)} AS {Db.Q(al)} CROSS JOIN {fs}", sc);
        }
        var t = tr.TableOf(name);
        string alias = (target as NamedTableReference)?.Alias?.Value ?? t.Name;
        sc.Srcs.Add(new Src { Alias = alias, Cols = t.Cols, Table = t, Sql = TSql(t) });
        return (t, alias, null, sc);
    }

    void Update(UpdateStatement up, Frame f)
    {
        var spec = up.UpdateSpecification;
        var tr = new Tr(this, db, f);
        string with = Ctes(tr, up.WithCtesAndXmlNamespaces);
        var (t, alias, from, sc) = Target(tr, spec.Target, spec.FromClause);
        string where = spec.WhereClause != null ? tr.Pred(spec.WhereClause.SearchCondition, sc) : null;
        var sets = new List<(ColInfo, string)>();
        foreach (var sc0 in spec.SetClauses)
        {
            if (sc0 is not AssignmentSetClause a || a.Column == null) throw Unsupported(sc0);
            string cn = a.Column.MultiPartIdentifier.Identifiers[^1].Value;
            var ci = t.Col(cn) ?? throw new TsqlError(207, $"Invalid column name '{cn}'.");
            var val = tr.Expr(a.NewValue, sc);
            if (a.AssignmentKind != AssignmentKind.Equals)
            {
                string op = a.AssignmentKind switch { AssignmentKind.AddEquals => "+", AssignmentKind.SubtractEquals => "-", AssignmentKind.MultiplyEquals => "*", AssignmentKind.DivideEquals => "/", _ => "%" };
                string cur = $"{Db.Q(alias)}.{Db.Q(ci.Name)}";
                val = op == "+" && ci.Type.IsString ? new E($"({cur} || {val.S})", ci.Type) : new E($"({cur} {op} {val.S})", ci.Type);
            }
            sets.Add((ci, tr.Into(val, ci.Type)));
        }
        string sql;
        if (from == null)
            sql = $"{with}UPDATE {TSql(t)} AS {Db.Q(alias)} SET " + string.Join(", ", sets.Select(p => $"{Db.Q(p.Item1.Name)} = {p.Item2}")) + (where != null ? " WHERE " + where : "");
        else
        {
            string w = where != null ? " AND " + where : "";
            sql = $"{with}UPDATE {TSql(t)} AS \"__u\" SET " + string.Join(", ", sets.Select(p => $"{Db.Q(p.Item1.Name)} = (SELECT {p.Item2} FROM {from} WHERE {Db.Q(alias)}.rowid = \"__u\".rowid{w} LIMIT 1)"))
                + $" WHERE \"__u\".rowid IN (SELECT {Db.Q(alias)}.rowid FROM {from}{(where != null ? " WHERE " + where : "")})";
        }
        ClearCaptures(t);
        long n = NonQuery(sql, tr.Ps);
        Fire(t, "Update", f);
        Done(f, Reply.CmdUpdate, n);
        f.RowCount = n;
    }

    void Delete(DeleteStatement del, Frame f)
    {
        var spec = del.DeleteSpecification;
        var tr = new Tr(this, db, f);
        string with = Ctes(tr, del.WithCtesAndXmlNamespaces);
        var (t, alias, from, sc) = Target(tr, spec.Target, spec.FromClause);
        string where = spec.WhereClause != null ? tr.Pred(spec.WhereClause.SearchCondition, sc) : null;
        string sql = from == null
            ? $"{with}DELETE FROM {TSql(t)} AS {Db.Q(alias)}" + (where != null ? " WHERE " + where : "")
            : $"{with}DELETE FROM {TSql(t)} WHERE rowid IN (SELECT {Db.Q(alias)}.rowid FROM {from}{(where != null ? " WHERE " + where : "")})";
        ClearCaptures(t);
        long n = NonQuery(sql, tr.Ps);
        Fire(t, "Delete", f);
        Done(f, Reply.CmdDelete, n);
        f.RowCount = n;
    }

    // ================================================================== triggers
    void ClearCaptures(Table t)
    {
        if (!t.Temp && db.HasTriggers(t.Name))
            db.Exec0($"DELETE FROM temp.{Db.Q("__capi_" + t.Name)}; DELETE FROM temp.{Db.Q("__capd_" + t.Name)};");
    }

    /// <summary>After a statement on t: runs its enabled T-SQL triggers with the captured rows as inserted/deleted.</summary>
    void Fire(Table t, string action, Frame f)
    {
        // While a table's triggers are running, further changes to that table fire none of its
        // triggers, whether the recursion is direct or indirect. SQL Server, by default, still
        // fires nested triggers on indirect recursion.
        if (t.Temp || !db.HasTriggers(t.Name)) return;
        var trigs = db.Modules.Values.Where(m => m.Kind == "TR" && string.Equals(m.Table, t.Name, StringComparison.OrdinalIgnoreCase) && !m.Disabled && m.Fires(action)).ToList();
        if (trigs.Count == 0 || firing.Contains(t.Name)) { ClearCaptures(t); return; }
        int d = ++trigDepth;
        string ti = $"__ins{d}", td = $"__del{d}";
        db.Exec0($"DROP TABLE IF EXISTS temp.{Db.Q(ti)}; DROP TABLE IF EXISTS temp.{Db.Q(td)}; " +
                 $"CREATE TEMP TABLE {Db.Q(ti)} AS SELECT * FROM temp.{Db.Q("__capi_" + t.Name)}; CREATE TEMP TABLE {Db.Q(td)} AS SELECT * FROM temp.{Db.Q("__capd_" + t.Name)};");
        ClearCaptures(t);
        firing.Add(t.Name);
        try
        {
            foreach (var m in trigs)
            {
                // Triggers run silently: result sets and messages from a trigger body go nowhere,
                // whereas SQL Server by default still returns a trigger's result sets to the
                // client.
                var tf = new Frame
                {
                    InProc = true, Silent = true, NoCount = true, ProcName = m.Name, Action = action,
                    Special = new(StringComparer.OrdinalIgnoreCase) { ["inserted"] = (ti, t), ["deleted"] = (td, t) }
                };
                int saved = line;
                try { RunList(m.Body, tf); }
                catch (Flow fl) when (fl.Kind == 0) { }
                finally { EndFrame(tf); line = saved; }
            }
        }
        finally
        {
            firing.Remove(t.Name);
            trigDepth--;
            db.Exec0($"DROP TABLE IF EXISTS temp.{Db.Q(ti)}; DROP TABLE IF EXISTS temp.{Db.Q(td)};");
        }
    }

    void SetTriggers(string table, IEnumerable<string> names, bool disabled)
    {
        var list = names == null
            ? db.Modules.Values.Where(m => m.Kind == "TR" && string.Equals(m.Table, table, StringComparison.OrdinalIgnoreCase)).ToList()
            : names.Select(n => db.Modules.TryGetValue(n, out var m) && m.Kind == "TR" ? m : throw new TsqlError(4920, $"Cannot find the object \"{n}\" because it does not exist or you do not have permissions.")).ToList();
        foreach (var m in list)
        {
            db.Rows("UPDATE __modules SET disabled = @d WHERE name = @n", new() { ["@d"] = disabled ? 1L : 0L, ["@n"] = m.Name });
            m.Disabled = disabled;
        }
    }

    // ================================================================== procedures and functions
    sealed class Arg { public string Name; public object Value; public SqlT Type; public string OutVar; public bool Default; }

    Module Proc(string name)
    {
        name = Functions.Strip(name);
        if (db.Modules.TryGetValue(name, out var m) && m.Kind == "P") return m;
        throw new TsqlError(2812, $"Could not find stored procedure '{name}'.");
    }

    void ExecStmt(ExecuteStatement es, Frame f) => ExecSpec(es.ExecuteSpecification, f, null);

    void ExecSpec(ExecuteSpecification spec, Frame f, List<object[]> capture)
    {
        if (spec.ExecutableEntity is ExecutableStringList sl)
        {
            string sql = string.Concat(sl.Strings.Select(v => SqlT.Text(Eval(v, f).Item1)));
            var df = new Frame { InProc = f.InProc, NoCount = f.NoCount, Silent = f.Silent || capture != null };
            try { RunList(Parse(sql), df); } catch (Flow fl) when (fl.Kind == 0) { } finally { EndFrame(df); }
            return;
        }
        var pr = (ExecutableProcedureReference)spec.ExecutableEntity;
        if (pr.ProcedureReference.ProcedureReference == null) throw Unsupported(pr);
        string name = pr.ProcedureReference.ProcedureReference.Name.BaseIdentifier.Value;
        var args = pr.Parameters.Select(p =>
        {
            var (v, t) = p.ParameterValue is DefaultLiteral ? (null, SqlT.Null) : Eval(p.ParameterValue, f);
            return new Arg
            {
                Name = p.Variable?.Name, Value = v, Type = t, OutVar = p.IsOutput && p.ParameterValue is VariableReference vr ? vr.Name : null,
                Default = p.ParameterValue is DefaultLiteral
            };
        }).ToList();
        if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
        {
            var df = new Frame { InProc = true, NoCount = f.NoCount, Silent = f.Silent };
            // As on the RPC path, the declared parameter list is ignored, and an argument without
            // a name becomes @p.
            foreach (var a in args.Skip(2)) df.Vars[a.Name ?? "@p"] = new Var { Type = a.Type, Value = a.Value };
            try { RunList(Parse(SqlT.Text(args[0].Value)), df); } catch (Flow fl) when (fl.Kind == 0) { } finally { EndFrame(df); }
            return;
        }
        var m = Proc(name);
        int ret = CallProc(m, args, f, capture);
        if (spec.Variable != null) Var(f, spec.Variable.Name).Value = (long)ret;
        if (!f.InProc && !f.Silent && capture == null) { r.ReturnStatus(ret); r.Done(0xFE, Reply.More, Reply.CmdExec, 0); }
    }

    int CallProc(Module m, List<Arg> args, Frame caller, List<object[]> capture = null)
    {
        if (depth >= 32) throw new TsqlError(217, "Maximum stored procedure, function, trigger, or view nesting level exceeded (limit 32).");
        var pf = new Frame { InProc = true, NoCount = caller.NoCount, Silent = caller.Silent, ProcName = m.Name, Capture = capture ?? caller.Capture };
        Bind(m, args, pf, "procedure");
        depth++;
        int saved = line;
        int ret = 0;
        try
        {
            try { RunList(m.Body, pf); }
            catch (Flow fl) when (fl.Kind == 0) { ret = fl.Value == null ? 0 : (int)Convert.ToInt64(SqlT.Int.Store(fl.Value)); }
            foreach (var a in args.Where(a => a.OutVar != null && a.Name != null || a.OutVar != null))
            {
                var p = m.Params.Select((pp, i) => (pp, i)).FirstOrDefault(x => a.Name != null ? x.pp.VariableName.Value.Equals(a.Name, StringComparison.OrdinalIgnoreCase) : x.i == args.IndexOf(a));
                if (p.pp != null && pf.Vars.TryGetValue(At(p.pp.VariableName.Value), out var pv) && caller.Vars.TryGetValue(a.OutVar, out var cv))
                    cv.Value = cv.Type.Store(pv.Value);
            }
            return ret;
        }
        finally { depth--; line = saved; EndFrame(pf); }
    }

    void Bind(Module m, List<Arg> args, Frame pf, string what)
    {
        var decl = m.Params;
        int pos = 0;
        var given = new Dictionary<string, Arg>(StringComparer.OrdinalIgnoreCase);
        foreach (var a in args)
        {
            if (a.Name == null)
            {
                if (pos >= decl.Count) throw new TsqlError(8144, $"Procedure or function {m.Name} has too many arguments specified.");
                given[At(decl[pos++].VariableName.Value)] = a;
            }
            else
            {
                if (!decl.Any(d => At(d.VariableName.Value).Equals(a.Name, StringComparison.OrdinalIgnoreCase)))
                    throw new TsqlError(8145, $"{a.Name} is not a parameter for {what} {m.Name}.");
                given[a.Name] = a;
            }
        }
        foreach (var d in decl)
        {
            string n = At(d.VariableName.Value);
            var t = TypeOf(d.DataType);
            object v;
            if (given.TryGetValue(n, out var a) && !a.Default) v = t.Store(a.Value);
            else if (d.Value != null) v = t.Store(Eval(d.Value, new Frame()).Item1);
            else throw new TsqlError(201, $"Procedure or function '{m.Name}' expects parameter '{n}', which was not supplied.");
            pf.Vars[n] = new Var { Type = t, Value = v };
        }
    }

    /// <summary>Runs a scalar function's body for one call from SQLite.</summary>
    public object CallFunction(Module m, object[] args)
    {
        if (depth >= 32) throw new TsqlError(217, "Maximum stored procedure, function, trigger, or view nesting level exceeded (limit 32).");
        var ff = new Frame { InProc = true, Silent = true, NoCount = true, ProcName = m.Name };
        Bind(m, args.Select(a => new Arg { Value = a }).ToList(), ff, "function");
        var rt = ((FunctionStatementBody)m.Stmt).ReturnType is ScalarFunctionReturnType sr ? TypeOf(sr.DataType) : SqlT.Unknown;
        depth++;
        int saved = line;
        // A function body that ends without RETURN yields NULL here, whereas SQL Server refuses to
        // create such a function.
        try { RunList(m.Body, ff); return null; }
        catch (Flow fl) when (fl.Kind == 0) { return rt.Store(fl.Value); }
        finally { depth--; line = saved; EndFrame(ff); }
    }

    // ================================================================== DDL
    void SaveModule(string name, string kind, string table, TSqlStatement st, bool replace)
    {
        if (!replace && (db.Modules.ContainsKey(name) || db.Tables.ContainsKey(name)))
            throw new TsqlError(2714, $"There is already an object named '{name}' in the database.");
        string text = string.Concat(Enumerable.Range(st.FirstTokenIndex, st.LastTokenIndex - st.FirstTokenIndex + 1).Select(i => st.ScriptTokenStream[i].Text));
        bool disabled = db.Modules.TryGetValue(name, out var old) && old.Disabled;
        db.Rows("INSERT OR REPLACE INTO __modules (name, kind, tbl, def, disabled) VALUES (@n, @k, @t, @d, @x)",
            new() { ["@n"] = name, ["@k"] = kind, ["@t"] = table, ["@d"] = text, ["@x"] = disabled ? 1L : 0L });
        db.Load();
    }

    void CreateTable(string name, TableDefinition def, Frame f)
    {
        if (db.Tables.ContainsKey(name)) throw new TsqlError(2714, $"There is already an object named '{name}' in the database.");
        bool temp = name.StartsWith("#");
        var parts = new List<string>();
        string identity = null; int seed = 1;
        bool anyId = def.ColumnDefinitions.Any(c => c.IdentityOptions != null);
        foreach (var c in def.ColumnDefinitions)
        {
            parts.Add(ColumnSql(c, f, out bool isId, anyId));
            if (isId) { identity = c.ColumnIdentifier.Value; seed = c.IdentityOptions.IdentitySeed != null ? (int)Convert.ToInt64(Eval(c.IdentityOptions.IdentitySeed, f).Item1) : 1; }
        }
        foreach (var tc in def.TableConstraints)
        {
            switch (tc)
            {
                case UniqueConstraintDefinition u:
                    {
                        var cols = u.Columns.Select(c => c.Column.MultiPartIdentifier.Identifiers[^1].Value).ToList();
                        if (u.IsPrimaryKey && cols.Count == 1 && cols[0].Equals(identity, StringComparison.OrdinalIgnoreCase))
                        {
                            int i = def.ColumnDefinitions.ToList().FindIndex(c => c.IdentityOptions != null);
                            parts[i] = parts[i].Replace(" INTEGER PRIMARY", " INTEGER" + Named(u) + " PRIMARY");
                            break;
                        }
                        // the identity is SQLite's primary key, so another primary key becomes a unique key
                        parts.Add($"{Named(u).TrimStart()} {(u.IsPrimaryKey && identity == null ? "PRIMARY KEY" : "UNIQUE")} ({string.Join(", ", cols.Select(Db.Q))})");
                        break;
                    }
                case ForeignKeyConstraintDefinition fk:
                    parts.Add($"FOREIGN KEY ({string.Join(", ", fk.Columns.Select(c => Db.Q(c.Value)))}) REFERENCES {Db.Q(fk.ReferenceTableName.BaseIdentifier.Value)} ({string.Join(", ", fk.ReferencedTableColumns.Select(c => Db.Q(c.Value)))})");
                    break;
            }
        }
        db.Exec0($"CREATE {(temp ? "TEMP " : "")}TABLE {Db.Q(name)} ({string.Join(", ", parts)})");
        // Only the identity seed is used; the increment is never read, so values always go up by
        // 1. A temp table's seed is ignored too.
        if (identity != null && seed != 1 && !temp)
            db.Rows("INSERT INTO sqlite_sequence (name, seq) VALUES (@n, @s)", new() { ["@n"] = name, ["@s"] = (long)seed - 1 });
        if (temp) { f.Temps.Add(name); db.LoadTable("temp", name); }
        else db.Load();
    }

    string ColumnSql(ColumnDefinition c, Frame f, out bool identity, bool tableHasIdentity = false)
    {
        identity = c.IdentityOptions != null;
        var t = c.DataType == null ? SqlT.Unknown : TypeOf(c.DataType);
        var sb = new System.Text.StringBuilder(Db.Q(c.ColumnIdentifier.Value));
        // An identity column becomes SQLite's INTEGER PRIMARY KEY whatever its declared type, so
        // even an int identity can take 64-bit values.
        if (identity) sb.Append(" INTEGER").Append(Named(c.Constraints.OfType<UniqueConstraintDefinition>().FirstOrDefault(u => u.IsPrimaryKey))).Append(" PRIMARY KEY AUTOINCREMENT");
        else
        {
            // SQLite takes no "(max)" in a type name: "nvarchar max" keeps the meaning and the affinity
            sb.Append(' ').Append(c.DataType == null ? "" : TypeText(c.DataType).Replace("(max)", " max"));
            // COLLATE NOCASE folds only ASCII letters, so non-ASCII letters, such as Turkish ones,
            // compare case-sensitively, unlike a case-insensitive SQL Server collation.
            if (t.IsString || t.Kind == K.Guid) sb.Append(" COLLATE NOCASE");
        }
        var defs = c.Constraints.OfType<DefaultConstraintDefinition>().Select(d => d.Expression).ToList();
        if (c.DefaultConstraint != null) defs.Add(c.DefaultConstraint.Expression);
        foreach (var k in c.Constraints)
        {
            switch (k)
            {
                case NullableConstraintDefinition n when !n.Nullable: sb.Append(" NOT NULL"); break;
                case UniqueConstraintDefinition u when !identity: sb.Append(Named(u)).Append(u.IsPrimaryKey && !tableHasIdentity ? " PRIMARY KEY" : " UNIQUE"); break;
                case ForeignKeyConstraintDefinition fk:
                    sb.Append($" REFERENCES {Db.Q(fk.ReferenceTableName.BaseIdentifier.Value)}" + (fk.ReferencedTableColumns.Count > 0 ? $" ({string.Join(", ", fk.ReferencedTableColumns.Select(x => Db.Q(x.Value)))})" : ""));
                    break;
            }
        }
        if (defs.Count > 0) sb.Append(" DEFAULT (").Append(DefaultSql(defs[^1], t, f)).Append(')');
        return sb.ToString();
    }

    // a named PRIMARY KEY / UNIQUE constraint keeps its name in SQLite's text, for ALTER INDEX
    static string Named(ConstraintDefinition k) => k?.ConstraintIdentifier == null ? "" : " CONSTRAINT " + Db.Q(k.ConstraintIdentifier.Value);

    string DefaultSql(ScalarExpression e, SqlT t, Frame f)
    {
        while (e is ParenthesisExpression p) e = p.Expression;
        if (e is FunctionCall fc && fc.FunctionName.Value.ToLowerInvariant() is "getdate" or "sysdatetime" or "current_timestamp")
            return t.Kind == K.Date ? "strftime('%Y-%m-%d 00:00:00.000','now','localtime')" : "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";
        if (e is ParameterlessCall) return "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";
        // NEWID() defaults are random hex in GUID layout, without the version and variant bits
        // that SQL Server's NEWID values carry.
        if (e is FunctionCall nf && nf.FunctionName.Value.Equals("newid", StringComparison.OrdinalIgnoreCase))
            return "upper(hex(randomblob(4))||'-'||hex(randomblob(2))||'-'||hex(randomblob(2))||'-'||hex(randomblob(2))||'-'||hex(randomblob(6)))";
        var (v, _) = Eval(e, f);
        v = t.Known ? t.Store(v) : v;
        return v switch
        {
            null => "NULL", long l => l.ToString(Inv), double d => d.ToString("R", Inv),
            byte[] b => "X'" + Convert.ToHexString(b) + "'", _ => "'" + SqlT.Text(v).Replace("'", "''") + "'"
        };
    }

    void Backup(BackupDatabaseStatement bk, Frame f)
    {
        string name = bk.DatabaseName.Identifier?.Value ?? SqlT.Text(Eval(bk.DatabaseName.ValueExpression, f).Item1);
        var dev = bk.Devices.FirstOrDefault() ?? throw Unsupported(bk);
        if (dev.DeviceType != DeviceType.Disk || dev.PhysicalDevice == null) throw Unsupported(bk);
        string path = SqlT.Text(Eval(dev.PhysicalDevice, f).Item1) ?? "";
        // A Windows folder that a Mono client made without path mapping is one name, backslashes and all.
        int sep = path.TrimEnd('\\').LastIndexOf('\\');
        if (sep > 0 && Directory.Exists(path[..sep].TrimEnd('\\'))) path = Path.Combine(path[..sep].TrimEnd('\\'), path[(sep + 1)..]);
        else path = System.Text.RegularExpressions.Regex.Replace(path.Replace('\\', '/'), "/{2,}", "/");
        if (name.Equals(db.Name, StringComparison.OrdinalIgnoreCase)) db.Backup(path);
        else
        {
            // Another database named in BACKUP is opened, and created from the scripts if it has
            // no file yet, whereas SQL Server fails on a database that does not exist.
            var other = Db.Open(name);
            lock (other.Gate) other.Backup(path);
        }
        // The page count in the message is the file size in 8 KB units plus one, and the time and
        // rate are fixed text, not measured. For example, a 20,000-byte file gives 20000 / 8192 =
        // 2, plus 1, so 3 pages.
        long pages = new FileInfo(path).Length / 8192 + 1;
        if (!f.Silent) r.Message(false, 3014, 0, $"BACKUP DATABASE successfully processed {pages} pages in 0.010 seconds (1.000 MB/sec).", "", line);
    }

    void EndFrame(Frame f)
    {
        if (f.Temps.Count == 0) return;
        foreach (var t in f.Temps) { try { db.Exec0($"DROP TABLE IF EXISTS temp.{Db.Q(t)}"); } catch { } db.Tables.Remove(t); }
        f.Temps.Clear();
    }
}
