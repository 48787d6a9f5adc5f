// A stand-in for SQL Server for this project's tests and local runs: the TDS side of one client
// connection (pre-login, login, SQL batches, RPC calls, attention) and the reply tokens.
using System.Buffers.Binary;
using System.Globalization;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace SqlServer;

/// <summary>A result column as it goes to the client.</summary>
sealed class Col
{
    public string Name; public SqlT Type;
    public Col(string name, SqlT type) { Name = name ?? ""; Type = type; }
}

/// <summary>A parameter of an RPC call, its value already in the form SQLite keeps.</summary>
sealed class RpcParam
{
    public string Name; public SqlT Type; public object Value; public bool Output;
}

/// <summary>Builds the reply of one request (a TDS tabular-result message).</summary>
sealed class Reply
{
    readonly MemoryStream ms = new();
    public uint TdsVersion = 0x74000004;
    public string ScriptError; // the first error, for the log when scripts run
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // Latin1_General_CI_AS

    public byte[] ToArray() => ms.ToArray();
    public long Length => ms.Length;
    public void B(byte b) => ms.WriteByte(b);
    public void U16(int v) { Span<byte> s = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(s, (ushort)v); ms.Write(s); }
    public void I32(int v) { Span<byte> s = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(s, v); ms.Write(s); }
    public void U32(uint v) { Span<byte> s = stackalloc byte[4]; BinaryPrimitives.WriteUInt32LittleEndian(s, v); ms.Write(s); }
    public void I64(long v) { Span<byte> s = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(s, v); ms.Write(s); }
    public void Bytes(byte[] b) => ms.Write(b);
    public void BVarChar(string s) { s ??= ""; B((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { s ??= ""; U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    // Token bodies with a length prefix are built apart, then written with their length.
    void WithLength(byte token, Action<Reply> body)
    {
        var r = new Reply { TdsVersion = TdsVersion };
        body(r);
        var b = r.ToArray();
        B(token); U16(b.Length); Bytes(b);
    }

    public void EnvChange(byte type, string nw, string old) => WithLength(0xE3, r => { r.B(type); r.BVarChar(nw); r.BVarChar(old); });
    public void EnvCollation() => WithLength(0xE3, r => { r.B(7); r.B(5); r.Bytes(Collation); r.B(0); });
    public void EnvResetAck() => WithLength(0xE3, r => { r.B(18); r.B(0); r.B(0); });

    public void Message(bool error, int number, byte cls, string text, string proc = "", int line = 1)
        => WithLength(error ? (byte)0xAA : (byte)0xAB, r =>
        {
            r.I32(number); r.B(1); r.B(cls); r.UsVarChar(text); r.BVarChar("127.0.0.1"); r.BVarChar(proc ?? "");
            if (TdsVersion >= 0x72000000) r.I32(line); else r.U16(line);
        });

    public void LoginAck() => WithLength(0xAD, r =>
    {
        r.B(1);
        r.B((byte)(TdsVersion >> 24)); r.B((byte)(TdsVersion >> 16)); r.B((byte)(TdsVersion >> 8)); r.B((byte)TdsVersion);
        r.BVarChar("Microsoft SQL Server"); r.B(16); r.B(0); r.B(0x07); r.B(0xD0);
    });

    public const ushort More = 0x1, Error = 0x2, Count = 0x10, Attn = 0x20;
    public const ushort CmdSelect = 0xC1, CmdInsert = 0xC3, CmdDelete = 0xC4, CmdUpdate = 0xC5, CmdExec = 0xE0;

    public void Done(byte token, ushort status, ushort cmd, long count)
    {
        B(token); U16(status); U16(cmd);
        if (TdsVersion >= 0x72000000) I64(count); else I32((int)count);
    }

    public void ReturnStatus(int v) { B(0x79); I32(v); }

    bool Date3 => TdsVersion >= 0x730A0000;

    // The type a column goes out as: text goes as nvarchar, money and decimal as themselves.
    public SqlT Wire(SqlT t) => t.Kind switch
    {
        K.Null or K.Unknown => SqlT.Int,
        K.Date when !Date3 => SqlT.DateTime,
        K.Time => SqlT.NVarChar(16),
        K.VarChar or K.NVarChar => t.Len == -1 || t.Len > 4000 ? SqlT.NVarCharMax : SqlT.NVarChar(t.Len <= 0 ? 4000 : t.Len),
        K.Text or K.NText => SqlT.NVarCharMax,
        K.Image => new SqlT(K.Binary, -1),
        K.Binary => t.Len == -1 || t.Len > 8000 ? new SqlT(K.Binary, -1) : new SqlT(K.Binary, t.Len <= 0 ? 8000 : t.Len),
        _ => t
    };

    public void ColMetadata(IList<Col> cols)
    {
        B(0x81); U16(cols.Count);
        foreach (var c in cols)
        {
            // The user type is always 0 and every column is flagged nullable, even one declared
            // NOT NULL, whereas SQL Server sets both from the column.
            if (TdsVersion >= 0x72000000) I32(0); else U16(0);
            U16(0x0001 | 0x0008); // nullable, updatable-unknown
            TypeInfo(c.Type);
            BVarChar(c.Name);
        }
    }

    void TypeInfo(SqlT t)
    {
        switch (t.Kind)
        {
            case K.Bit: B(0x68); B(1); break;
            case K.TinyInt: B(0x26); B(1); break;
            case K.SmallInt: B(0x26); B(2); break;
            case K.Int: B(0x26); B(4); break;
            case K.BigInt: B(0x26); B(8); break;
            // Decimal metadata here and decimal values in Value always use length 17, whatever the
            // precision, whereas SQL Server uses 5, 9, 13 or 17 bytes by precision.
            case K.Decimal: B(0x6A); B(17); B((byte)t.Prec); B((byte)t.Scale); break;
            case K.Money: B(0x6E); B(8); break;
            case K.Float: B(0x6D); B(8); break;
            case K.Real: B(0x6D); B(4); break;
            case K.DateTime: B(0x6F); B(8); break;
            case K.Date: B(0x28); break;
            case K.Guid: B(0x24); B(16); break;
            case K.NVarChar: B(0xE7); U16(t.Len == -1 ? 0xFFFF : t.Len * 2); Bytes(Collation); break;
            case K.Binary: B(0xA5); U16(t.Len == -1 ? 0xFFFF : t.Len); break;
            default: throw new InvalidOperationException("no wire type for " + t);
        }
    }

    public void Row(IList<Col> cols, object[] row)
    {
        B(0xD1);
        for (int i = 0; i < cols.Count; i++) Value(cols[i].Type, row[i]);
    }

    public void Value(SqlT t, object v)
    {
        if (v is DBNull) v = null;
        switch (t.Kind)
        {
            case K.Bit: if (v == null) B(0); else { B(1); B((byte)((long)t.Store(v) != 0 ? 1 : 0)); } break;
            case K.TinyInt: if (v == null) B(0); else { B(1); B((byte)(long)t.Store(v)); } break;
            case K.SmallInt: if (v == null) B(0); else { B(2); U16((short)(long)t.Store(v)); } break;
            case K.Int:
                if (v == null) B(0);
                else
                {
                    long l = (long)t.Store(v);
                    if (l is > int.MaxValue or < int.MinValue) throw new TsqlError(8115, "Arithmetic overflow error converting expression to data type int.");
                    B(4); I32((int)l);
                }
                break;
            case K.BigInt: if (v == null) B(0); else { B(8); I64((long)t.Store(v)); } break;
            case K.Decimal:
                if (v == null) { B(0); break; }
                {
                    decimal d = ToDecimal(v);
                    d = Math.Round(d, t.Scale, MidpointRounding.AwayFromZero);
                    var mant = BigInteger.Parse(Math.Abs(d).ToString("F" + t.Scale, CultureInfo.InvariantCulture).Replace(".", ""), CultureInfo.InvariantCulture);
                    B(17); B((byte)(d < 0 ? 0 : 1));
                    var mb = mant.ToByteArray();
                    for (int i = 0; i < 16; i++) B(i < mb.Length ? mb[i] : (byte)0);
                }
                break;
            case K.Money:
                if (v == null) { B(0); break; }
                {
                    long m = (long)Math.Round(ToDecimal(v) * 10000m, MidpointRounding.AwayFromZero);
                    B(8); I32((int)(m >> 32)); U32((uint)m);
                }
                break;
            case K.Float: if (v == null) B(0); else { B(8); I64(BitConverter.DoubleToInt64Bits(SqlT.ToDouble(v))); } break;
            case K.Real: if (v == null) B(0); else { B(4); I32(BitConverter.SingleToInt32Bits((float)SqlT.ToDouble(v))); } break;
            case K.DateTime:
                if (v == null) { B(0); break; }
                {
                    var d = Dates.Parse(v);
                    int days = (int)(d.Date - new DateTime(1900, 1, 1)).TotalDays;
                    long ticks = (long)Math.Round(d.TimeOfDay.Ticks / (double)TimeSpan.TicksPerMillisecond * 0.3);
                    if (ticks >= 300L * 86400) { days++; ticks = 0; }
                    B(8); I32(days); U32((uint)ticks);
                }
                break;
            case K.Date:
                if (v == null) { B(0); break; }
                {
                    int days = (int)(Dates.Parse(v).Date - DateTime.MinValue).TotalDays;
                    B(3); B((byte)days); B((byte)(days >> 8)); B((byte)(days >> 16));
                }
                break;
            case K.Guid:
                if (v == null) { B(0); break; }
                B(16); Bytes(v is byte[] gb ? gb : Guid.Parse(v.ToString()).ToByteArray()); break;
            case K.NVarChar:
                {
                    byte[] b = v == null ? null : Encoding.Unicode.GetBytes(v is string s ? s : SqlT.Text(v));
                    Var(t.Len == -1, b);
                }
                break;
            case K.Binary:
                Var(t.Len == -1, v == null ? null : v is byte[] bb ? bb : Encoding.UTF8.GetBytes(SqlT.Text(v)));
                break;
            default: throw new InvalidOperationException("no wire type for " + t);
        }
    }

    void Var(bool plp, byte[] b)
    {
        if (!plp) { if (b == null) U16(0xFFFF); else { U16(b.Length); Bytes(b); } return; }
        if (b == null) { I64(-1); return; }
        I64(b.Length);
        if (b.Length > 0) { U32((uint)b.Length); Bytes(b); }
        U32(0);
    }

    static decimal ToDecimal(object v) => v switch
    {
        long l => l, double d => (decimal)d, decimal m => m, string s => decimal.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture),
        _ => Convert.ToDecimal(v, CultureInfo.InvariantCulture)
    };
}

/// <summary>One client connection.</summary>
sealed class Session
{
    readonly Socket sock;
    readonly NetworkStream net;
    int packetSize = 4096;
    uint tds = 0x74000004;
    public Db Db;
    public string Database = "master";
    public object Identity;      // @@IDENTITY
    public bool NoCount;

    public Session(Socket s) { sock = s; net = new NetworkStream(s, true); }

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, status, body) = ReadMessage();
                if (body == null) break;
                var reply = new Reply { TdsVersion = tds };
                switch (type)
                {
                    case 0x12: PreLogin(reply); break;
                    case 0x10: Login(body, reply); break;
                    case 0x01:
                    case 0x03:
                        // Both reset flags are handled alike here, though SQL Server keeps an open
                        // transaction across a reset that carries 0x10.
                        if ((status & 0x08) != 0 || (status & 0x10) != 0) { NoCount = false; Identity = null; reply.EnvResetAck(); }
                        Request(type, body, reply);
                        break;
                    // A request already read runs to completion before the next message is read,
                    // so an attention here only gets a DONE with the attention bit, whereas SQL
                    // Server stops the batch still running.
                    case 0x06: reply.Done(0xFD, Reply.Attn, 0, 0); break;
                    // Transaction manager requests get a bare DONE and their body is ignored,
                    // whereas SQL Server begins, commits or rolls back the transaction and sends a
                    // transaction ENVCHANGE.
                    case 0x0E: reply.Done(0xFD, 0, 0, 0); break;
                    default: reply.Message(true, 50000, 16, $"TDS message type {type} is not served."); reply.Done(0xFD, Reply.Error, 0, 0); break;
                }
                Send(reply.ToArray());
            }
        }
        catch (IOException) { }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
        catch (Exception e) { Log.Write("session: " + e); }
        finally { try { net.Dispose(); } catch { } }
    }

    (byte type, byte status, byte[] body) ReadMessage()
    {
        var body = new MemoryStream();
        byte type = 0, status0 = 0; bool first = true;
        var hdr = new byte[8];
        while (true)
        {
            if (!ReadFull(hdr, 8)) return (0, 0, null);
            int len = (hdr[2] << 8) | hdr[3];
            var data = new byte[len - 8];
            if (!ReadFull(data, data.Length)) return (0, 0, null);
            if (first) { type = hdr[0]; status0 = hdr[1]; first = false; }
            else if (hdr[0] == 0x06) return (0x06, hdr[1], Array.Empty<byte>());
            body.Write(data);
            if ((hdr[1] & 0x01) != 0) break;
        }
        return (type, status0, body.ToArray());
    }

    bool ReadFull(byte[] b, int n)
    {
        int got = 0;
        while (got < n) { int r = net.Read(b, got, n - got); if (r <= 0) return false; got += r; }
        return true;
    }

    void Send(byte[] data)
    {
        int max = packetSize - 8, off = 0; byte id = 1;
        do
        {
            int n = Math.Min(max, data.Length - off);
            var p = new byte[n + 8];
            p[0] = 0x04; p[1] = (byte)(off + n >= data.Length ? 1 : 0);
            // Bytes 4 and 5, the session id, stay zero, where SQL Server puts the connection's
            // SPID.
            p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[6] = id++;
            Buffer.BlockCopy(data, off, p, 8, n);
            net.Write(p);
            off += n;
        } while (off < data.Length);
    }

    void PreLogin(Reply r)
    {
        // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS
        byte[][] opts = { new byte[] { 16, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, Array.Empty<byte>(), new byte[] { 0 } };
        // The client's PRELOGIN options are never read; the same fixed answer goes back to every
        // client.
        int off = opts.Length * 5 + 1;
        for (int i = 0; i < opts.Length; i++) { r.B((byte)i); r.B((byte)(off >> 8)); r.B((byte)off); r.B(0); r.B((byte)opts[i].Length); off += opts[i].Length; }
        r.B(0xFF);
        foreach (var o in opts) r.Bytes(o);
    }

    void Login(byte[] b, Reply r)
    {
        // Only the TDS version, packet size and database name are read from LOGIN7; user name and
        // password are never checked, while SQL Server refuses a bad login with error 18456.
        uint ver = BinaryPrimitives.ReadUInt32LittleEndian(b.AsSpan(4));
        int pkt = BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(8));
        tds = ver >= 0x74000000 ? 0x74000004 : ver switch { 0x730B0003 or 0x730A0003 or 0x72090002 or 0x71000001 or 0x70000000 => ver, _ => 0x74000004 };
        r.TdsVersion = tds;
        string Str(int idx)
        {
            int o = BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(36 + idx * 4));
            int n = BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(38 + idx * 4));
            return n == 0 ? "" : Encoding.Unicode.GetString(b, o, n * 2);
        }
        string db = Str(8);
        if (db == "") db = "master";
        try { Db = Db.Open(db); }
        catch (Exception e)
        {
            r.Message(true, 4060, 11, $"Cannot open database \"{db}\" requested by the login. {e.Message}");
            r.Done(0xFD, Reply.Error, 0, 0);
            return;
        }
        Database = db;
        if (pkt >= 512 && pkt <= 32767) packetSize = pkt;
        r.EnvChange(1, db, "master");
        r.Message(false, 5701, 0, $"Changed database context to '{db}'.");
        r.EnvCollation();
        r.EnvChange(2, "us_english", "");
        r.Message(false, 5703, 0, "Changed language setting to us_english.");
        r.LoginAck();
        r.EnvChange(4, packetSize.ToString(CultureInfo.InvariantCulture), packetSize.ToString(CultureInfo.InvariantCulture));
        r.Done(0xFD, 0, 0, 0);
    }

    void Request(byte type, byte[] b, Reply r)
    {
        int pos = 0;
        if (tds >= 0x72000000 && b.Length >= 4)
        {
            int total = BinaryPrimitives.ReadInt32LittleEndian(b);
            if (total >= 4 && total <= b.Length) pos = total;
        }
        if (Db == null) { r.Message(true, 18456, 14, "Login failed."); r.Done(0xFD, Reply.Error, 0, 0); return; }
        if (type == 0x01)
        {
            string sql = Encoding.Unicode.GetString(b, pos, b.Length - pos);
            Db.Run(this, r, ex => ex.Batch(sql));
            return;
        }
        // RPC: one or more calls separated by a batch flag
        while (pos < b.Length)
        {
            var rd = new ParamReader(b, pos);
            string name; int nameLen = rd.U16();
            if (nameLen == 0xFFFF)
            {
                int id = rd.U16();
                name = id switch { 10 => "sp_executesql", 11 => "sp_prepare", 12 => "sp_execute", 13 => "sp_prepexec", 15 => "sp_unprepare", _ => "#" + id };
            }
            else name = rd.Str(nameLen);
            // Flags such as no-metadata and with-recompile are skipped, whereas SQL Server honours
            // them.
            rd.U16(); // option flags
            var ps = new List<RpcParam>();
            while (rd.Pos < b.Length && b[rd.Pos] != 0xFF && b[rd.Pos] != 0xFE && b[rd.Pos] != 0x80)
                ps.Add(rd.Param());
            pos = rd.Pos;
            bool last = pos >= b.Length;
            Db.Run(this, r, ex => ex.Rpc(name, ps, last));
            if (!last) pos++;
        }
    }
}

/// <summary>Reads RPC parameters (name, status, TYPE_INFO and value).</summary>
sealed class ParamReader
{
    readonly byte[] b; public int Pos;
    public ParamReader(byte[] data, int pos) { b = data; Pos = pos; }
    public byte B() => b[Pos++];
    public int U16() { int v = BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(Pos)); Pos += 2; return v; }
    public int I32() { int v = BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(Pos)); Pos += 4; return v; }
    public long I64() { long v = BinaryPrimitives.ReadInt64LittleEndian(b.AsSpan(Pos)); Pos += 8; return v; }
    public string Str(int chars) { var s = Encoding.Unicode.GetString(b, Pos, chars * 2); Pos += chars * 2; return s; }
    byte[] Take(int n) { var r = new byte[n]; Buffer.BlockCopy(b, Pos, r, 0, n); Pos += n; return r; }

    public RpcParam Param()
    {
        var p = new RpcParam { Name = Str(B()) };
        p.Output = (B() & 1) != 0;
        if (p.Name != "" && !p.Name.StartsWith("@")) p.Name = "@" + p.Name;
        byte t = B();
        switch (t)
        {
            case 0x1F: p.Type = SqlT.Null; break;
            case 0x30: p.Type = new SqlT(K.TinyInt); p.Value = (long)B(); break;
            case 0x32: p.Type = SqlT.Bit; p.Value = (long)B(); break;
            case 0x34: p.Type = new SqlT(K.SmallInt); p.Value = (long)(short)U16(); break;
            case 0x38: p.Type = SqlT.Int; p.Value = (long)I32(); break;
            case 0x7F: p.Type = SqlT.BigInt; p.Value = I64(); break;
            case 0x3B: p.Type = new SqlT(K.Real); p.Value = (double)BitConverter.Int32BitsToSingle(I32()); break;
            case 0x3E: p.Type = SqlT.Float; p.Value = BitConverter.Int64BitsToDouble(I64()); break;
            case 0x3D: p.Type = SqlT.DateTime; p.Value = DateTime8(); break;
            case 0x3C: p.Type = SqlT.Money; p.Value = Money8(); break;
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                {
                    int max = B(); int len = B();
                    p.Type = t switch
                    {
                        0x26 => max switch { 1 => new SqlT(K.TinyInt), 2 => new SqlT(K.SmallInt), 8 => SqlT.BigInt, _ => SqlT.Int },
                        0x68 => SqlT.Bit, 0x6D => max == 4 ? new SqlT(K.Real) : SqlT.Float, 0x6E => SqlT.Money, 0x6F => SqlT.DateTime, _ => SqlT.Guid
                    };
                    if (len == 0) break;
                    p.Value = t switch
                    {
                        0x26 => len switch { 1 => (long)B(), 2 => (long)(short)U16(), 4 => (long)I32(), _ => I64() },
                        0x68 => (long)(B() != 0 ? 1 : 0),
                        0x6D => len == 4 ? (double)BitConverter.Int32BitsToSingle(I32()) : BitConverter.Int64BitsToDouble(I64()),
                        0x6E => len == 4 ? I32() / 10000.0 : Money8(),
                        0x6F => len == 4 ? Dates.Format(new DateTime(1900, 1, 1).AddDays(U16()).AddMinutes(U16())) : DateTime8(),
                        _ => new Guid(Take(16)).ToString().ToUpperInvariant()
                    };
                    break;
                }
            case 0x6A: case 0x6C:
                {
                    B(); int prec = B(), scale = B(); int len = B();
                    p.Type = SqlT.Dec(prec, scale);
                    if (len == 0) break;
                    bool pos = B() == 1;
                    var mag = new BigInteger(Take(len - 1), isUnsigned: true);
                    // Decimal and numeric parameters become doubles, so digits beyond double
                    // precision are lost, whereas SQL Server keeps the exact value.
                    p.Value = (double)mag / Math.Pow(10, scale) * (pos ? 1 : -1);
                    break;
                }
            case 0x28:
                {
                    p.Type = SqlT.Date; int len = B();
                    if (len == 3) { int d = B() | (B() << 8) | (B() << 16); p.Value = Dates.Format(DateTime.MinValue.AddDays(d)); }
                    break;
                }
            case 0x29: case 0x2A: case 0x2B:
                {
                    int scale = B(); int len = B();
                    p.Type = t == 0x29 ? new SqlT(K.Time) : SqlT.DateTime;
                    if (len == 0) break;
                    int tlen = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                    long units = 0; for (int i = 0; i < tlen; i++) units |= (long)B() << (8 * i);
                    var time = TimeSpan.FromTicks(units * (long)Math.Pow(10, 7 - scale));
                    // A time value keeps only milliseconds here, while SQL Server's time keeps up
                    // to seven fraction digits.
                    if (t == 0x29) { p.Value = time.ToString(@"hh\:mm\:ss\.fff"); break; }
                    int d = B() | (B() << 8) | (B() << 16);
                    var dt = DateTime.MinValue.AddDays(d) + time;
                    // Over TDS a datetimeoffset holds UTC plus its offset; adding the offset keeps
                    // local time as a plain datetime and drops the offset, whereas SQL Server
                    // keeps a datetimeoffset.
                    if (t == 0x2B) { short offMin = (short)U16(); dt = dt.AddMinutes(offMin); }
                    p.Value = Dates.Format(dt);
                    break;
                }
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
                {
                    int max = U16();
                    bool text = t != 0xA5 && t != 0xAD, wide = t == 0xE7 || t == 0xEF;
                    if (text) Take(5);
                    byte[] v;
                    if (max == 0xFFFF) v = Plp();
                    else { int len = U16(); v = len == 0xFFFF ? null : Take(len); }
                    int n = max == 0xFFFF ? -1 : (wide ? max / 2 : max);
                    p.Type = text ? new SqlT(wide ? K.NVarChar : K.VarChar, n) : new SqlT(K.Binary, n);
                    // Non-Unicode text is decoded as Latin-1 whatever collation came with it,
                    // whereas SQL Server uses the collation's code page.
                    p.Value = v == null ? null : !text ? v : wide ? Encoding.Unicode.GetString(v) : Encoding.Latin1.GetString(v);
                    break;
                }
            case 0x23: case 0x63: case 0x22:
                {
                    I32();
                    if (t != 0x22) Take(5);
                    int len = I32();
                    byte[] v = len < 0 ? null : Take(len);
                    p.Type = t == 0x63 ? new SqlT(K.NText, -1) : t == 0x23 ? new SqlT(K.Text, -1) : new SqlT(K.Image, -1);
                    p.Value = v == null ? null : t == 0x63 ? Encoding.Unicode.GetString(v) : t == 0x23 ? Encoding.Latin1.GetString(v) : v;
                    break;
                }
            // Types such as xml, sql_variant, user-defined types and table-valued parameters end
            // here and are refused, though SQL Server accepts them.
            default: throw new TsqlError(8016, $"The incoming RPC parameter {p.Name} has a type (0x{t:X2}) this server does not take.");
        }
        return p;
    }

    byte[] Plp()
    {
        long total = I64();
        if (total == -1) return null;
        var ms = new MemoryStream();
        while (true) { int n = I32(); if (n == 0) break; ms.Write(Take(n)); }
        return ms.ToArray();
    }

    string DateTime8()
    {
        int days = I32(); uint ticks = (uint)I32();
        return Dates.Format(new DateTime(1900, 1, 1).AddDays(days).AddMilliseconds(Math.Round(ticks * 10 / 3.0)));
    }

    double Money8() { long hi = I32(); long lo = (uint)I32(); return ((hi << 32) | lo) / 10000.0; }
}
