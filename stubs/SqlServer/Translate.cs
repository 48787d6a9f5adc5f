// A stand-in for SQL Server for this project's tests and local runs: turns parsed T-SQL queries and
// expressions into SQLite SQL, working out the T-SQL type of every expression on the way (declared
// column types, variable types, and SQL Server's rules for literals, arithmetic and functions).
using System.Globalization;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServer;

readonly record struct E(string S, SqlT T);

sealed class Src
{
    public string Alias, Sql; public List<ColInfo> Cols; public Table Table; public bool Bare;
}

sealed class Scope
{
    public Scope Parent; public List<Src> Srcs = new(); public List<Col> Outputs; public bool InOrderBy;
}

/// <summary>Translation of one statement; values of variables go in as SQLite parameters.</summary>
sealed class Tr
{
    readonly Exec x; readonly Db db; readonly Frame f;
    public readonly Dictionary<string, object> Ps = new();
    public readonly Dictionary<string, Table> Ctes = new(StringComparer.OrdinalIgnoreCase);
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public Tr(Exec x, Db db, Frame f) { this.x = x; this.db = db; this.f = f; }

    public string Bind(object v) { string n = "@p" + Ps.Count; Ps[n] = v; return n; }
    static string Q(string id) => Db.Q(id);
    static TsqlError Unsupported(TSqlFragment fr) => new(50000, $"This SQL Server stand-in does not take {fr.GetType().Name} (line {fr.StartLine}).");

    // ------------------------------------------------------------------ tables
    public Table TableOf(SchemaObjectName n) => TableOf(n.BaseIdentifier.Value);
    public Table TableOf(string name)
    {
        if (name.StartsWith("@")) name = x.TableVar(f, name);
        if (db.Tables.TryGetValue(name, out var t)) return t;
        throw new TsqlError(208, $"Invalid object name '{name}'.");
    }

    Src NamedSource(NamedTableReference n)
    {
        string name = n.SchemaObject.BaseIdentifier.Value;
        string alias = n.Alias?.Value ?? name;
        if (Ctes.TryGetValue(name, out var ct)) return new Src { Alias = alias, Sql = Q(ct.Name), Cols = ct.Cols };
        if (f.Special != null && f.Special.TryGetValue(name, out var sp))
            return new Src { Alias = alias, Sql = Q(sp.Sql), Cols = sp.Table.Cols, Table = sp.Table };
        var t = TableOf(name);
        return new Src { Alias = alias, Sql = (t.Temp ? "temp." : "main.") + Q(t.Name), Cols = t.Cols, Table = t };
    }

    public string From(FromClause fc, Scope sc) => string.Join(", ", fc.TableReferences.Select(t => TableRef(t, sc)));

    string TableRef(TableReference tr, Scope sc)
    {
        switch (tr)
        {
            case NamedTableReference n:
                {
                    var s = NamedSource(n);
                    sc.Srcs.Add(s);
                    return $"{s.Sql} AS {Q(s.Alias)}";
                }
            case VariableTableReference v:
                {
                    var t = TableOf(v.Variable.Name);
                    var s = new Src { Alias = v.Alias?.Value ?? v.Variable.Name, Sql = "temp." + Q(t.Name), Cols = t.Cols, Table = t };
                    sc.Srcs.Add(s);
                    return $"{s.Sql} AS {Q(s.Alias)}";
                }
            case QualifiedJoin j:
                {
                    string a = TableRef(j.FirstTableReference, sc), b = TableRef(j.SecondTableReference, sc);
                    string kind = j.QualifiedJoinType switch
                    {
                        QualifiedJoinType.Inner => "INNER JOIN", QualifiedJoinType.LeftOuter => "LEFT JOIN",
                        QualifiedJoinType.RightOuter => "RIGHT JOIN", _ => "FULL JOIN"
                    };
                    return $"{a} {kind} {b} ON {Pred(j.SearchCondition, sc)}";
                }
            // CROSS JOIN is the only unqualified join this stub takes. CROSS APPLY and OUTER
            // APPLY, which SQL Server accepts, fall through to the unsupported error.
            case UnqualifiedJoin u when u.UnqualifiedJoinType == UnqualifiedJoinType.CrossJoin:
                return $"{TableRef(u.FirstTableReference, sc)} CROSS JOIN {TableRef(u.SecondTableReference, sc)}";
            case BulkOpenRowset bo:
                {
                    // OPENROWSET(BULK 'file', SINGLE_BLOB/SINGLE_CLOB/SINGLE_NCLOB): the file read on this machine
                    string path = bo.DataFiles[0].Value.Replace('\\', '/');
                    if (!File.Exists(path)) throw new TsqlError(4860, $"Cannot bulk load. The file \"{bo.DataFiles[0].Value}\" does not exist or you don't have file access rights.");
                    var kind = bo.Options.Select(o => o.OptionKind).FirstOrDefault(k => k is BulkInsertOptionKind.SingleBlob or BulkInsertOptionKind.SingleClob or BulkInsertOptionKind.SingleNClob);
                    byte[] bytes = File.ReadAllBytes(path);
                    object v = kind == BulkInsertOptionKind.SingleClob ? System.Text.Encoding.Latin1.GetString(bytes) : kind == BulkInsertOptionKind.SingleNClob ? System.Text.Encoding.Unicode.GetString(bytes) : bytes;
                    // SINGLE_CLOB content is decoded as Latin-1 and typed nvarchar(max) here. SQL
                    // Server returns SINGLE_CLOB as varchar(max) and only SINGLE_NCLOB as
                    // nvarchar(max).
                    var t = v is string ? SqlT.NVarCharMax : new SqlT(K.Binary, -1);
                    var s = new Src { Alias = bo.Alias?.Value ?? "BulkColumn", Cols = new List<ColInfo> { new("BulkColumn", t) } };
                    sc.Srcs.Add(s);
                    return $"(SELECT {Bind(v)} AS \"BulkColumn\") AS {Q(s.Alias)}";
                }
            case JoinParenthesisTableReference p:
                return "(" + TableRef(p.Join, sc) + ")";
            case QueryDerivedTable d:
                {
                    var (sql, cols) = Query(d.QueryExpression, sc.Parent);
                    var names = d.Columns.Count > 0 ? d.Columns.Select(c => c.Value).ToList() : cols.Select(c => c.Name).ToList();
                    var s = new Src { Alias = d.Alias.Value, Sql = null, Cols = cols.Select((c, i) => new ColInfo(names[i], c.Type)).ToList() };
                    sc.Srcs.Add(s);
                    return $"({sql}) AS {Q(s.Alias)}";
                }
            default: throw Unsupported(tr);
        }
    }

    // ------------------------------------------------------------------ queries
    /// <summary>A query: its SQLite text and its output columns (names as the client sees them, T-SQL types).</summary>
    public (string Sql, List<Col> Cols) Query(QueryExpression q, Scope parent)
    {
        switch (q)
        {
            case QuerySpecification s: return Spec(s, parent);
            case QueryParenthesisExpression p:
                {
                    var (sql, cols) = Query(p.QueryExpression, parent);
                    return (Tail($"SELECT * FROM ({sql})", p.OrderByClause, p.OffsetClause, null, cols), cols);
                }
            case BinaryQueryExpression b:
                {
                    var (l, lc) = Member(b.FirstQueryExpression, parent);
                    var (r, rc) = Member(b.SecondQueryExpression, parent);
                    var cols = lc.Select((c, i) => new Col(c.Name, i < rc.Count ? SqlT.Higher(c.Type, rc[i].Type) : c.Type)).ToList();
                    string op = b.BinaryQueryExpressionType switch
                    {
                        BinaryQueryExpressionType.Union => b.All ? "UNION ALL" : "UNION",
                        BinaryQueryExpressionType.Except => "EXCEPT", _ => "INTERSECT"
                    };
                    return (Tail($"{l} {op} {r}", b.OrderByClause, b.OffsetClause, null, cols), cols);
                }
            default: throw Unsupported(q);
        }
    }

    (string, List<Col>) Member(QueryExpression q, Scope parent)
    {
        var (sql, cols) = Query(q, parent);
        bool plain = q is QuerySpecification s && s.OrderByClause == null && s.TopRowFilter == null && s.OffsetClause == null;
        return (plain || q is BinaryQueryExpression ? sql : $"SELECT * FROM ({sql})", cols);
    }

    // ORDER BY / OFFSET over a finished compound, by output names
    string Tail(string sql, OrderByClause ob, OffsetClause off, TopRowFilter top, List<Col> cols)
    {
        var sc = new Scope { Outputs = cols, InOrderBy = true };
        if (ob != null) sql += " ORDER BY " + string.Join(", ", ob.OrderByElements.Select(o => Expr(o.Expression, sc).S + (o.SortOrder == SortOrder.Descending ? " DESC" : "")));
        return sql + Limit(top, off, sc);
    }

    string Limit(TopRowFilter top, OffsetClause off, Scope sc)
    {
        if (off != null)
            return $" LIMIT {(off.FetchExpression != null ? Expr(off.FetchExpression, sc).S : "-1")} OFFSET {Expr(off.OffsetExpression, sc).S}";
        // TOP n PERCENT adds no limit here, so every row comes back, and WITH TIES is ignored. SQL
        // Server returns that share of the rows and, with WITH TIES, the extra tied rows.
        if (top != null && !top.Percent) return " LIMIT " + Expr(top.Expression, sc).S;
        return "";
    }

    (string, List<Col>) Spec(QuerySpecification s, Scope parent)
    {
        var sc = new Scope { Parent = parent };
        string from = s.FromClause == null ? "" : " FROM " + string.Join(", ", s.FromClause.TableReferences.Select(t => TableRef(t, sc)));
        var cols = new List<Col>();
        var items = new List<string>();
        foreach (var el in s.SelectElements)
        {
            switch (el)
            {
                case SelectStarExpression star:
                    {
                        var srcs = star.Qualifier == null ? sc.Srcs : new List<Src> { FindSrc(sc, star.Qualifier.Identifiers[^1].Value) ?? throw new TsqlError(4104, $"The multi-part identifier \"{Ident(star.Qualifier)}\" could not be bound.") };
                        foreach (var src in srcs)
                            foreach (var c in src.Cols) { items.Add($"{Q(src.Alias)}.{Q(c.Name)} AS {Q(c.Name)}"); cols.Add(new Col(c.Name, c.Type)); }
                        break;
                    }
                case SelectScalarExpression se:
                    {
                        var e = Expr(se.Expression, sc);
                        string name = se.ColumnName?.Value ?? (se.Expression is ColumnReferenceExpression cr && cr.MultiPartIdentifier != null ? cr.MultiPartIdentifier.Identifiers[^1].Value : "");
                        items.Add($"{e.S} AS {Q(name == "" ? "c" + items.Count : name)}");
                        cols.Add(new Col(name, e.T));
                        break;
                    }
                case SelectSetVariable sv:
                    {
                        var e = Expr(sv.Expression, sc);
                        items.Add(e.S);
                        cols.Add(new Col(sv.Variable.Name, e.T));
                        break;
                    }
                default: throw Unsupported(el);
            }
        }
        string sql = "SELECT " + (s.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "") + string.Join(", ", items) + from;
        if (s.WhereClause != null) sql += " WHERE " + Pred(s.WhereClause.SearchCondition, sc);
        if (s.GroupByClause != null)
            sql += " GROUP BY " + string.Join(", ", s.GroupByClause.GroupingSpecifications.Select(g => g is ExpressionGroupingSpecification eg ? Expr(eg.Expression, sc).S : throw Unsupported(g)));
        if (s.HavingClause != null) sql += " HAVING " + Pred(s.HavingClause.SearchCondition, sc);
        if (s.OrderByClause != null)
        {
            var osc = new Scope { Parent = sc.Parent, Srcs = sc.Srcs, Outputs = cols, InOrderBy = true };
            sql += " ORDER BY " + string.Join(", ", s.OrderByClause.OrderByElements.Select(o => Expr(o.Expression, osc).S + (o.SortOrder == SortOrder.Descending ? " DESC" : "")));
        }
        sql += Limit(s.TopRowFilter, s.OffsetClause, sc);
        return (sql, cols);
    }

    static string Ident(MultiPartIdentifier m) => string.Join(".", m.Identifiers.Select(i => i.Value));

    static Src FindSrc(Scope sc, string alias)
    {
        var s = sc.Srcs.FindLast(s => s.Alias.Equals(alias, StringComparison.OrdinalIgnoreCase));
        return s ?? sc.Srcs.Find(s => s.Table != null && s.Table.Name.Equals(alias, StringComparison.OrdinalIgnoreCase));
    }

    E Column(ColumnReferenceExpression c, Scope sc)
    {
        if (c.ColumnType == ColumnType.Wildcard) return new E("*", SqlT.Unknown);
        var ids = c.MultiPartIdentifier.Identifiers;
        string col = ids[^1].Value;
        if (ids.Count == 1 && sc.InOrderBy && sc.Outputs != null)
        {
            var o = sc.Outputs.Find(o => o.Name.Equals(col, StringComparison.OrdinalIgnoreCase));
            if (o != null) return new E(Q(o.Name), o.Type);
        }
        for (var s = sc; s != null; s = s.Parent)
        {
            if (ids.Count > 1)
            {
                var src = FindSrc(s, ids[^2].Value);
                if (src == null) continue;
                var ci = src.Cols.Find(cc => cc.Name.Equals(col, StringComparison.OrdinalIgnoreCase));
                if (ci == null) throw new TsqlError(207, $"Invalid column name '{col}'.");
                return new E(src.Bare ? Q(ci.Name) : $"{Q(src.Alias)}.{Q(ci.Name)}", ci.Type);
            }
            foreach (var src in s.Srcs)
            {
                var ci = src.Cols.Find(cc => cc.Name.Equals(col, StringComparison.OrdinalIgnoreCase));
                if (ci != null) return new E(src.Bare ? Q(ci.Name) : $"{Q(src.Alias)}.{Q(ci.Name)}", ci.Type);
            }
        }
        if (ids.Count > 1) throw new TsqlError(4104, $"The multi-part identifier \"{Ident(c.MultiPartIdentifier)}\" could not be bound.");
        throw new TsqlError(207, $"Invalid column name '{col}'.");
    }

    // ------------------------------------------------------------------ predicates
    public string Pred(BooleanExpression b, Scope sc)
    {
        switch (b)
        {
            case BooleanComparisonExpression c:
                {
                    var (l, r) = Pair(Expr(c.FirstExpression, sc), Expr(c.SecondExpression, sc));
                    string op = c.ComparisonType switch
                    {
                        BooleanComparisonType.Equals => "=", BooleanComparisonType.GreaterThan => ">", BooleanComparisonType.LessThan => "<",
                        BooleanComparisonType.GreaterThanOrEqualTo => ">=", BooleanComparisonType.LessThanOrEqualTo => "<=",
                        BooleanComparisonType.NotEqualToBrackets or BooleanComparisonType.NotEqualToExclamation => "<>",
                        BooleanComparisonType.NotLessThan => ">=", BooleanComparisonType.NotGreaterThan => "<=",
                        _ => throw Unsupported(c)
                    };
                    return $"({Ci(l, r)} {op} {r.S})";
                }
            case BooleanBinaryExpression bb:
                return $"({Pred(bb.FirstExpression, sc)} {(bb.BinaryExpressionType == BooleanBinaryExpressionType.And ? "AND" : "OR")} {Pred(bb.SecondExpression, sc)})";
            case BooleanNotExpression n: return $"(NOT {Pred(n.Expression, sc)})";
            case BooleanParenthesisExpression p: return $"({Pred(p.Expression, sc)})";
            case BooleanIsNullExpression isn: return $"({Expr(isn.Expression, sc).S} IS {(isn.IsNot ? "NOT " : "")}NULL)";
            case InPredicate inp:
                {
                    var e = Expr(inp.Expression, sc);
                    string list;
                    if (inp.Subquery != null) list = Query(inp.Subquery.QueryExpression, sc).Sql;
                    else list = string.Join(", ", inp.Values.Select(v => Pair(e, Expr(v, sc)).Item2.S));
                    return $"({(e.T.IsString ? e.S + " COLLATE NOCASE" : e.S)} {(inp.NotDefined ? "NOT IN" : "IN")} ({list}))";
                }
            case LikePredicate lk:
                {
                    string s = Expr(lk.FirstExpression, sc).S, p = Expr(lk.SecondExpression, sc).S;
                    string e = lk.EscapeExpression != null ? " ESCAPE " + Expr(lk.EscapeExpression, sc).S : "";
                    // SQLite LIKE knows only % and _ as wildcards, so a T-SQL bracket class such
                    // as [a-c] is matched as literal text here. SQL Server treats it as a
                    // character range.
                    return $"({s} {(lk.NotDefined ? "NOT LIKE" : "LIKE")} {p}{e})";
                }
            case BooleanTernaryExpression t:
                {
                    var a = Expr(t.FirstExpression, sc);
                    var lo = Pair(a, Expr(t.SecondExpression, sc)).Item2;
                    var hi = Pair(a, Expr(t.ThirdExpression, sc)).Item2;
                    string s = a.T.IsString && lo.T.IsString ? a.S + " COLLATE NOCASE" : a.S;
                    return $"({s} {(t.TernaryExpressionType == BooleanTernaryExpressionType.NotBetween ? "NOT BETWEEN" : "BETWEEN")} {lo.S} AND {hi.S})";
                }
            // UPDATE(column) ignores its column in this stub and is true for every action except
            // Delete. In SQL Server it is true only when the statement set that column, for an
            // UPDATE only when the column is in its SET list.
            case UpdateCall: return f.Action == "Delete" ? "0" : "1";
            case ExistsPredicate ex: return $"(EXISTS ({Query(ex.Subquery.QueryExpression, sc).Sql}))";
            default: throw Unsupported(b);
        }
    }

    static string Ci(E l, E r) => l.T.IsString && r.T.IsString ? l.S + " COLLATE NOCASE" : l.S;

    /// <summary>Brings the two sides of a comparison together: text against a date is read as a date.</summary>
    (E, E) Pair(E a, E b)
    {
        if (a.T.IsDate && !b.T.IsDate) b = AsDate(b, a.T.Kind == K.Date && false);
        else if (b.T.IsDate && !a.T.IsDate) a = AsDate(a, false);
        return (a, b);
    }

    E AsDate(E e, bool dateOnly)
    {
        if (e.T.Kind == K.Null) return e;
        if (e.S.StartsWith("'") && e.S.EndsWith("'") && e.S.Length >= 2)
        {
            string lit = e.S.Substring(1, e.S.Length - 2).Replace("''", "'");
            return new E("'" + Dates.Canon(lit, dateOnly) + "'", SqlT.DateTime);
        }
        return new E($"__dt({e.S})", SqlT.DateTime);
    }

    // ------------------------------------------------------------------ expressions
    public E Expr(ScalarExpression e, Scope sc)
    {
        switch (e)
        {
            case ColumnReferenceExpression c: return Column(c, sc);
            case ParenthesisExpression p: { var i = Expr(p.Expression, sc); return new E("(" + i.S + ")", i.T); }
            case IntegerLiteral il:
                {
                    long v = long.Parse(il.Value, Inv);
                    // Integer literals outside the int range are typed bigint here. SQL Server
                    // types such a constant as decimal; for example, 2147483648 is numeric(10,0).
                    return new E(il.Value, v is > int.MaxValue or < int.MinValue ? SqlT.BigInt : SqlT.Int);
                }
            case NumericLiteral nl:
                {
                    string v = nl.Value; int dot = v.IndexOf('.');
                    int scale = dot < 0 ? 0 : v.Length - dot - 1, prec = Math.Max(v.Replace(".", "").TrimStart('0').Length, scale);
                    return new E(v.StartsWith(".") ? "0" + v : v.EndsWith(".") ? v + "0" : v, SqlT.Dec(Math.Max(prec, 1), scale));
                }
            case RealLiteral rl: return new E(double.Parse(rl.Value, Inv).ToString("R", Inv), SqlT.Float);
            case MoneyLiteral ml: return new E(ml.Value.TrimStart('$', '£', '€'), SqlT.Money);
            case StringLiteral sl:
                return new E("'" + sl.Value.Replace("'", "''") + "'", new SqlT(sl.IsNational ? K.NVarChar : K.VarChar, Math.Max(sl.Value.Length, 1)));
            case NullLiteral: return new E("NULL", SqlT.Null);
            case BinaryLiteral bl: return new E("X'" + bl.Value.Substring(2) + "'", new SqlT(K.Binary, Math.Max(1, (bl.Value.Length - 2) / 2)));
            case VariableReference v:
                {
                    var vr = x.Var(f, v.Name);
                    return new E(Bind(vr.Value), vr.Type);
                }
            case GlobalVariableExpression g: { var (val, t) = x.Global(f, g.Name); return new E(Bind(val), t); }
            case UnaryExpression u:
                {
                    var i = Expr(u.Expression, sc);
                    return u.UnaryExpressionType switch
                    {
                        UnaryExpressionType.Negative => new E("(-" + i.S + ")", i.T),
                        UnaryExpressionType.Positive => i,
                        _ => new E("(~" + i.S + ")", i.T)
                    };
                }
            case BinaryExpression b: return Binary(b, sc);
            case ScalarSubquery sq:
                {
                    var (sql, cols) = Query(sq.QueryExpression, sc);
                    return new E("(" + sql + ")", cols.Count > 0 ? cols[0].Type : SqlT.Unknown);
                }
            case SearchedCaseExpression sc1:
                {
                    var parts = sc1.WhenClauses.Select(w => (Pred(w.WhenExpression, sc), Expr(w.ThenExpression, sc))).ToList();
                    var el = sc1.ElseExpression != null ? Expr(sc1.ElseExpression, sc) : (E?)null;
                    var t = parts.Select(p => p.Item2.T).Concat(el.HasValue ? new[] { el.Value.T } : Array.Empty<SqlT>()).Aggregate(SqlT.Null, SqlT.Higher);
                    return new E("(CASE " + string.Join(" ", parts.Select(p => $"WHEN {p.Item1} THEN {Fit(p.Item2, t)}")) + (el.HasValue ? " ELSE " + Fit(el.Value, t) : "") + " END)", t);
                }
            case SimpleCaseExpression sc2:
                {
                    var input = Expr(sc2.InputExpression, sc);
                    var parts = sc2.WhenClauses.Select(w => (Pair(input, Expr(w.WhenExpression, sc)).Item2, Expr(w.ThenExpression, sc))).ToList();
                    var el = sc2.ElseExpression != null ? Expr(sc2.ElseExpression, sc) : (E?)null;
                    var t = parts.Select(p => p.Item2.T).Concat(el.HasValue ? new[] { el.Value.T } : Array.Empty<SqlT>()).Aggregate(SqlT.Null, SqlT.Higher);
                    string inS = input.T.IsString ? input.S + " COLLATE NOCASE" : input.S;
                    return new E($"(CASE {inS} " + string.Join(" ", parts.Select(p => $"WHEN {p.Item1.S} THEN {Fit(p.Item2, t)}")) + (el.HasValue ? " ELSE " + Fit(el.Value, t) : "") + " END)", t);
                }
            case IIfCall ii:
                {
                    var a = Expr(ii.ThenExpression, sc); var b = Expr(ii.ElseExpression, sc);
                    var t = SqlT.Higher(a.T, b.T);
                    return new E($"(CASE WHEN {Pred(ii.Predicate, sc)} THEN {Fit(a, t)} ELSE {Fit(b, t)} END)", t);
                }
            case CoalesceExpression co:
                {
                    var xs = co.Expressions.Select(a => Expr(a, sc)).ToList();
                    var t = xs.Select(a => a.T).Aggregate(SqlT.Null, SqlT.Higher);
                    return new E("COALESCE(" + string.Join(", ", xs.Select(a => Fit(a, t))) + ")", t);
                }
            case NullIfExpression ni:
                {
                    var (a, b) = Pair(Expr(ni.FirstExpression, sc), Expr(ni.SecondExpression, sc));
                    return new E($"NULLIF({a.S}, {b.S})", a.T);
                }
            case CastCall cc: return Convert(Expr(cc.Parameter, sc), x.TypeOf(cc.DataType), null);
            case ConvertCall cv: return Convert(Expr(cv.Parameter, sc), x.TypeOf(cv.DataType), cv.Style == null ? null : Expr(cv.Style, sc).S);
            // TRY_CAST and TRY_CONVERT translate exactly like CAST and CONVERT. A failed
            // conversion therefore gives whatever SQLite's cast yields, such as 0 for the text
            // 'abc' cast to an integer, instead of the NULL that SQL Server returns.
            case TryCastCall tc: return Convert(Expr(tc.Parameter, sc), x.TypeOf(tc.DataType), null);
            case TryConvertCall tv: return Convert(Expr(tv.Parameter, sc), x.TypeOf(tv.DataType), tv.Style == null ? null : Expr(tv.Style, sc).S);
            case LeftFunctionCall lf: { var a = lf.Parameters.Select(p => Expr(p, sc)).ToList(); return new E($"__left({a[0].S}, {a[1].S})", Str(a[0].T)); }
            case RightFunctionCall rf: { var a = rf.Parameters.Select(p => Expr(p, sc)).ToList(); return new E($"__right({a[0].S}, {a[1].S})", Str(a[0].T)); }
            case ParameterlessCall pc:
                // Every parameterless call other than CURRENT_TIMESTAMP yields the fixed text
                // 'dbo' here; this covers CURRENT_USER, SESSION_USER, SYSTEM_USER and USER. SQL
                // Server returns the actual user or login name.
                return pc.ParameterlessCallType == ParameterlessCallType.CurrentTimestamp ? new E("__now()", SqlT.DateTime) : new E("'dbo'", SqlT.NVarChar(128));
            case FunctionCall fc: return Function(fc, sc);
            default: throw Unsupported(e);
        }
    }

    static string Fit(E e, SqlT t) => t.IsDate && e.T.IsString ? $"__dt({e.S})" : e.S;
    static SqlT Str(SqlT t) => t.IsString ? t : SqlT.NVarChar(4000);

    E Binary(BinaryExpression b, Scope sc)
    {
        var l = Expr(b.FirstExpression, sc); var r = Expr(b.SecondExpression, sc);
        switch (b.BinaryExpressionType)
        {
            case BinaryExpressionType.Add:
                if (l.T.IsString && r.T.IsString || l.T.IsString && r.T.Kind == K.Null || r.T.IsString && l.T.Kind == K.Null)
                {
                    int len = l.T.Len == -1 || r.T.Len == -1 ? -1 : l.T.Len + r.T.Len;
                    return new E($"({l.S} || {r.S})", new SqlT(l.T.Kind == K.NVarChar || r.T.Kind == K.NVarChar ? K.NVarChar : K.VarChar, len > 8000 ? -1 : len));
                }
                if (l.T.IsDate && r.T.IsNumeric) return new E($"__dateadd('day', {r.S}, {l.S})", l.T);
                if (r.T.IsDate && l.T.IsNumeric) return new E($"__dateadd('day', {l.S}, {r.S})", r.T);
                if (!l.T.Known || !r.T.Known || l.T.IsString || r.T.IsString)
                {
                    var t = l.T.IsString && r.T.IsString ? l.T : (l.T.IsNumeric ? l.T : r.T.IsNumeric ? r.T : SqlT.Unknown);
                    return new E($"__add({l.S}, {r.S})", t);
                }
                return new E($"({l.S} + {r.S})", Arith(l.T, r.T, '+'));
            case BinaryExpressionType.Subtract:
                if (l.T.IsDate && r.T.IsNumeric) return new E($"__dateadd('day', -({r.S}), {l.S})", l.T);
                return new E($"({l.S} - {r.S})", Arith(l.T, r.T, '-'));
            case BinaryExpressionType.Multiply: return new E($"({l.S} * {r.S})", Arith(l.T, r.T, '*'));
            case BinaryExpressionType.Divide:
                {
                    var t = Arith(l.T, r.T, '/');
                    if (t.IsInteger) return new E($"({l.S} / {r.S})", t);
                    return new E($"(CAST({l.S} AS REAL) / {r.S})", t);
                }
            case BinaryExpressionType.Modulo: return new E($"({l.S} % {r.S})", Arith(l.T, r.T, '%'));
            case BinaryExpressionType.BitwiseAnd: return new E($"({l.S} & {r.S})", Arith(l.T, r.T, '&'));
            case BinaryExpressionType.BitwiseOr: return new E($"({l.S} | {r.S})", Arith(l.T, r.T, '|'));
            default: return new E($"(({l.S} | {r.S}) - ({l.S} & {r.S}))", Arith(l.T, r.T, '^'));
        }
    }

    /// <summary>The result type of arithmetic, after SQL Server's rules (decimal scale kept, ints stay ints).</summary>
    static SqlT Arith(SqlT a, SqlT b, char op)
    {
        if (a.IsString && !b.IsString) a = b.Known ? b : SqlT.Float;
        if (b.IsString && !a.IsString) b = a.Known ? a : SqlT.Float;
        if (!a.Known) return b.Known ? b : SqlT.Unknown;
        if (!b.Known) return a;
        if (a.IsInteger && b.IsInteger)
        {
            var t = a.Rank >= b.Rank ? a : b;
            return t.Kind is K.Bit or K.TinyInt or K.SmallInt ? SqlT.Int : t;
        }
        if (a.Kind is K.Float or K.Real || b.Kind is K.Float or K.Real) return SqlT.Float;
        if (a.Kind == K.Money && (b.Kind == K.Money || b.IsInteger) || b.Kind == K.Money && a.IsInteger) return SqlT.Money;
        SqlT da = AsDec(a), dbt = AsDec(b);
        // This stub fixes precision at 38 and caps scale at 12. So decimal(10,2) * decimal(10,2)
        // gives decimal(38,4) rather than SQL Server's decimal(21,4). And decimal(10,2) /
        // decimal(10,2) gives scale 12 where SQL Server gives decimal(23,13).
        int s = op switch
        {
            '*' => Math.Min(da.Scale + dbt.Scale, 12),
            '/' => Math.Max(6, Math.Min(da.Scale + dbt.Prec + 1, 12)),
            _ => Math.Max(da.Scale, dbt.Scale)
        };
        return SqlT.Dec(38, s);
    }

    static SqlT AsDec(SqlT t) => t.Kind switch
    {
        K.Decimal => t, K.Money => SqlT.Dec(19, 4), K.BigInt => SqlT.Dec(19, 0), K.Int => SqlT.Dec(10, 0), _ => SqlT.Dec(10, 0)
    };

    /// <summary>CAST/CONVERT: the SQLite expression that keeps the target type's form.</summary>
    E Convert(E a, SqlT t, string style)
    {
        switch (t.Kind)
        {
            case K.TinyInt: case K.SmallInt: case K.Int: case K.BigInt:
                return new E(a.T.IsDate ? $"CAST(julianday({a.S}) - 2415020.5 AS INTEGER)" : $"CAST({a.S} AS INTEGER)", t);
            case K.Bit: return new E($"(CASE WHEN {a.S} IS NULL THEN NULL WHEN {a.S} IN ('true','TRUE','True') THEN 1 WHEN {a.S} IN ('false','FALSE','False') THEN 0 WHEN CAST({a.S} AS REAL) <> 0 THEN 1 ELSE 0 END)", t);
            // The value passes through a SQLite REAL, so a decimal keeps only about 15 significant
            // digits. A value too wide for the target precision is rounded here instead of raising
            // SQL Server's arithmetic overflow error.
            case K.Decimal: case K.Money: return new E($"ROUND(CAST({a.S} AS REAL), {(t.Kind == K.Money ? 4 : t.Scale)})", t);
            case K.Float: case K.Real: return new E($"CAST({a.S} AS REAL)", t);
            case K.DateTime: return new E($"__dt({a.S})", t);
            case K.Date: return new E($"__date({a.S})", t);
            case K.VarChar: case K.NVarChar: case K.Text: case K.NText:
                {
                    string kind = a.T.Kind switch
                    {
                        K.DateTime => "datetime", K.Date => "date", K.Decimal => "decimal", K.Money => "money",
                        K.Float or K.Real => "float", _ when a.T.IsInteger => "int", _ => "text"
                    };
                    int scale = a.T.Kind == K.Money ? 2 : a.T.Scale;
                    string s = kind == "text" && style == null ? a.S : $"__tostr({a.S}, '{kind}', {scale}, {style ?? "0"})";
                    int len = t.Len == 0 ? 30 : t.Len;
                    return new E(len > 0 ? $"__left({s}, {len})" : s, new SqlT(t.Kind, len));
                }
            default: return new E(a.S, t);
        }
    }

    E Function(FunctionCall fc, Scope sc)
    {
        string name = fc.FunctionName.Value;
        string lname = name.ToLowerInvariant();
        // An unqualified call resolves to a scalar user function whenever a module of kind FN has
        // that name. SQL Server requires scalar user functions to be called with at least a
        // two-part name.
        if (fc.CallTarget != null || db.Modules.TryGetValue(name, out var mod0) && mod0.Kind == "FN")
        {
            if (!db.Modules.TryGetValue(name, out var m) || m.Kind != "FN")
                throw new TsqlError(4121, $"Cannot find either column \"dbo\" or the user-defined function or aggregate \"dbo.{name}\", or the name is ambiguous.");
            var args = fc.Parameters.Select(p => Expr(p, sc).S);
            var rt = ((FunctionStatementBody)m.Stmt).ReturnType is ScalarFunctionReturnType sr ? x.TypeOf(sr.DataType) : SqlT.Unknown;
            return new E($"\"udf_{m.Name}\"({string.Join(", ", args)})", rt);
        }
        // DATEADD/DATEDIFF/DATEPART take the date part as a bare word
        if (lname is "dateadd" or "datediff" or "datepart" or "datename")
        {
            string part = "'" + (fc.Parameters[0] is ColumnReferenceExpression pc ? pc.MultiPartIdentifier.Identifiers[^1].Value : ((Literal)fc.Parameters[0]).Value) + "'";
            var rest = fc.Parameters.Skip(1).Select(p => Expr(p, sc)).ToList();
            return lname switch
            {
                "dateadd" => new E($"__dateadd({part}, {rest[0].S}, {DateArg(rest[1])})", rest[1].T.IsDate ? rest[1].T : SqlT.DateTime),
                "datediff" => new E($"__datediff({part}, {DateArg(rest[0])}, {DateArg(rest[1])})", SqlT.Int),
                "datepart" => new E($"__datepart({part}, {DateArg(rest[0])})", SqlT.Int),
                _ => new E($"__datename({part}, {DateArg(rest[0])})", SqlT.NVarChar(30))
            };
        }
        var a = fc.Parameters.Select(p => Expr(p, sc)).ToList();
        string A(int i) => a[i].S;
        string all = string.Join(", ", a.Select(v => v.S));
        string distinct = fc.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "";
        E agg(string sql, SqlT t) => new E(sql + Over(fc, sc), t);
        switch (lname)
        {
            case "count": return agg($"COUNT({distinct}{(a.Count == 0 || a[0].S == "*" ? "*" : A(0))})", SqlT.Int);
            case "count_big": return agg($"COUNT({distinct}{(a.Count == 0 || a[0].S == "*" ? "*" : A(0))})", SqlT.BigInt);
            case "sum":
                {
                    var t = a[0].T;
                    var rt = t.Kind switch { K.Decimal => SqlT.Dec(38, t.Scale), K.Bit or K.TinyInt or K.SmallInt or K.Int => SqlT.Int, K.Real => SqlT.Float, _ => t.Known && !t.IsString ? t : SqlT.Float };
                    return agg($"SUM({distinct}{A(0)})", rt);
                }
            case "avg":
                {
                    var t = a[0].T;
                    if (t.IsInteger) return agg($"CAST(AVG({distinct}{A(0)}) AS INTEGER)", t.Kind == K.BigInt ? SqlT.BigInt : SqlT.Int);
                    return agg($"AVG({distinct}{A(0)})", t.Kind == K.Decimal ? SqlT.Dec(38, Math.Max(6, t.Scale)) : t.Kind == K.Money ? SqlT.Money : SqlT.Float);
                }
            case "min": case "max": return agg($"{lname.ToUpperInvariant()}({distinct}{A(0)})", a[0].T);
            case "row_number": case "rank": case "dense_rank": return agg($"{lname.ToUpperInvariant()}()", SqlT.BigInt);
            case "isnull":
                {
                    var t = a[0].T.Known ? a[0].T : a[1].T;
                    return new E($"IFNULL({A(0)}, {Fit(a[1], t)})", t);
                }
            case "getdate": case "sysdatetime": case "current_timestamp": return new E("__now()", SqlT.DateTime);
            case "getutcdate": case "sysutcdatetime": return new E("__now(1)", SqlT.DateTime);
            case "scope_identity": return new E(Bind(f.ScopeIdentity), SqlT.Identity);
            case "ident_current":
                return new E($"(SELECT seq FROM sqlite_sequence WHERE name = {A(0)} COLLATE NOCASE)", SqlT.Identity);
            case "len": return new E($"__len({A(0)})", SqlT.Int);
            // The byte count is that of the text as SQLite encodes it, so an nvarchar value need
            // not give SQL Server's two bytes per character.
            case "datalength": return new E($"(LENGTH(CAST({A(0)} AS BLOB)))", SqlT.Int);
            case "upper": return new E($"__upper({A(0)})", Str(a[0].T));
            case "lower": return new E($"__lower({A(0)})", Str(a[0].T));
            case "ltrim": return new E(a.Count > 1 ? $"LTRIM({A(0)}, {A(1)})" : $"LTRIM({A(0)}, ' ')", Str(a[0].T));
            case "rtrim": return new E(a.Count > 1 ? $"RTRIM({A(0)}, {A(1)})" : $"RTRIM({A(0)}, ' ')", Str(a[0].T));
            case "trim": return new E($"TRIM({A(0)}, ' ')", Str(a[0].T));
            case "substring": return new E($"__substring({all})", Str(a[0].T));
            case "replace": return new E($"__replace({all})", Str(a[0].T));
            case "charindex": return new E($"__charindex({all})", SqlT.Int);
            case "replicate": return new E($"__replicate({all})", SqlT.NVarChar(-1));
            case "space": return new E($"__space({all})", SqlT.NVarChar(-1));
            case "concat": return new E($"__concat({all})", SqlT.NVarChar(-1));
            case "reverse": return new E($"__reverse({A(0)})", Str(a[0].T));
            case "str": return new E($"__str({all})", new SqlT(K.VarChar, 10));
            // SQLite CHAR returns a character for any code point, and UNICODE gives the code point
            // of the first character. So CHAR above 255 and ASCII of a non-ASCII character differ
            // from SQL Server, which gives NULL and a code-page byte value respectively.
            case "char": case "nchar": return new E($"CHAR({A(0)})", SqlT.NVarChar(1));
            case "ascii": case "unicode": return new E($"UNICODE({A(0)})", SqlT.Int);
            case "abs": return new E($"ABS({A(0)})", a[0].T);
            case "round": return new E($"__round({all})", a[0].T.Known ? a[0].T : SqlT.Float);
            case "floor": return new E($"FLOOR({A(0)})", a[0].T.IsInteger ? a[0].T : a[0].T.Kind == K.Decimal ? SqlT.Dec(a[0].T.Prec, 0) : a[0].T);
            case "ceiling": return new E($"CEILING({A(0)})", a[0].T.IsInteger ? a[0].T : a[0].T.Kind == K.Decimal ? SqlT.Dec(a[0].T.Prec, 0) : a[0].T);
            // POWER is typed int for any integer argument and float otherwise here. SQL Server
            // keeps bigint and money argument types and gives decimal(38,s) for a decimal
            // argument.
            case "power": return new E($"POWER({all})", a[0].T.IsInteger ? SqlT.Int : SqlT.Float);
            case "sqrt": return new E($"SQRT({A(0)})", SqlT.Float);
            case "sign": return new E($"SIGN({A(0)})", a[0].T);
            case "year": return new E($"__datepart('year', {DateArg(a[0])})", SqlT.Int);
            case "month": return new E($"__datepart('month', {DateArg(a[0])})", SqlT.Int);
            case "day": return new E($"__datepart('day', {DateArg(a[0])})", SqlT.Int);
            case "eomonth": return new E($"__eomonth({all})", SqlT.Date);
            case "isnumeric": return new E($"__isnumeric({A(0)})", SqlT.Int);
            case "newid": return new E("__newid()", SqlT.Guid);
            case "object_id": return new E($"__object_id({all})", SqlT.Int);
            case "object_name": return new E($"__object_name({A(0)})", SqlT.NVarChar(128));
            case "object_schema_name": return new E($"__object_schema_name({A(0)})", SqlT.NVarChar(128));
            case "quotename": return new E($"__quotename({A(0)})", SqlT.NVarChar(258));
            case "db_name": return new E(Bind(db.Name), SqlT.NVarChar(128));
            case "error_message": return new E(Bind(x.LastError?.Message), SqlT.NVarChar(4000));
            case "error_number": return new E(Bind((long?)x.LastError?.Number), SqlT.Int);
            case "error_severity": return new E(Bind((long?)x.LastError?.Class), SqlT.Int);
            // ERROR_STATE and ERROR_LINE return 1 whenever an error has been caught, and
            // ERROR_PROCEDURE is always NULL. SQL Server reports the actual state, line number,
            // and procedure or trigger name.
            case "error_state": return new E(Bind(x.LastError == null ? null : (object)1L), SqlT.Int);
            case "error_line": return new E(Bind(x.LastError == null ? null : (object)1L), SqlT.Int);
            case "error_procedure": return new E("NULL", SqlT.NVarChar(128));
            case "coalesce":
                {
                    var t = a.Select(v => v.T).Aggregate(SqlT.Null, SqlT.Higher);
                    return new E($"COALESCE({string.Join(", ", a.Select(v => Fit(v, t)))})", t);
                }
            default: throw new TsqlError(195, $"'{name}' is not a recognized built-in function name.");
        }
    }

    static string DateArg(E e) => e.T.IsDate ? e.S : $"__dt({e.S})";

    string Over(FunctionCall fc, Scope sc)
    {
        if (fc.OverClause == null) return "";
        var o = fc.OverClause;
        var parts = new List<string>();
        if (o.Partitions.Count > 0) parts.Add("PARTITION BY " + string.Join(", ", o.Partitions.Select(p => Expr(p, sc).S)));
        if (o.OrderByClause != null) parts.Add("ORDER BY " + string.Join(", ", o.OrderByClause.OrderByElements.Select(e => Expr(e.Expression, sc).S + (e.SortOrder == SortOrder.Descending ? " DESC" : ""))));
        return " OVER (" + string.Join(" ", parts) + ")";
    }

    /// <summary>A value going into a column of type t: text for a date column is read as a date.</summary>
    public string Into(E e, SqlT t)
    {
        if (t.IsDate && !e.T.IsDate) return AsDate(e, t.Kind == K.Date).S;
        if (t.Kind == K.Bit && e.T.IsString) return Convert(e, t, null).S;
        return e.S;
    }
}
