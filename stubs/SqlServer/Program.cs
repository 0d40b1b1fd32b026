// Stand-in for Microsoft SQL Server, which can't be had here: a small TDS 7.4 server that speaks to
// Mono's System.Data.SqlClient and hands every request to PostgreSQL through Npgsql.
// Usage: SqlServer [listen port, default 1433] [PostgreSQL host, default 127.0.0.1] [PostgreSQL port, default 5432]
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using Npgsql;
using NpgsqlTypes;

static class Program
{
    static string pgHost = "127.0.0.1";
    static int pgPort = 5432;

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
        if (args.Length > 1) pgHost = args[1];
        if (args.Length > 2) pgPort = int.Parse(args[2]);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port + ", PostgreSQL at " + pgHost + ":" + pgPort);
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => new Session(client, pgHost, pgPort).Run()) { IsBackground = true }.Start();
        }
    }
}

class Session
{
    const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, Login7 = 0x10, PreLogin = 0x12;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly TcpClient client;
    readonly NetworkStream stream;
    readonly string pgHost;
    readonly int pgPort;
    NpgsqlConnection pg;
    int packetSize = 4096;
    byte packetId;

    public Session(TcpClient client, string pgHost, int pgPort)
    {
        this.client = client;
        stream = client.GetStream();
        this.pgHost = pgHost;
        this.pgPort = pgPort;
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                byte type;
                byte[] msg = ReadMessage(out type);
                if (msg == null) break;
                switch (type)
                {
                    case PreLogin: Send(PreLoginReply()); break;
                    case Login7: if (!Login(msg)) return; break;
                    case SqlBatch: Batch(msg); break;
                    case Rpc: Procedure(msg); break;
                    // This stub answers an attention only with the acknowledging DONE and cancels
                    // nothing, because each request runs to its end before the next message is
                    // read; SQL Server stops the running batch.
                    case Attention: var t = new Tokens(); t.Done(0x20, 0, 0); Send(t); break;
                }
            }
        }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally
        {
            pg?.Dispose();
            client.Close();
        }
    }

    // ---- packets ----

    byte[] ReadMessage(out byte type)
    {
        type = 0;
        var body = new MemoryStream();
        var head = new byte[8];
        while (true)
        {
            if (!ReadFully(head, 8)) return null;
            type = head[0];
            int len = (head[2] << 8) | head[3];
            var data = new byte[len - 8];
            if (!ReadFully(data, data.Length)) return null;
            body.Write(data, 0, data.Length);
            if ((head[1] & 0x01) != 0) return body.ToArray(); // end of message; the reset-connection bit 0x08 is accepted as it is
        }
    }

    bool ReadFully(byte[] buf, int count)
    {
        int off = 0;
        while (off < count)
        {
            int n = stream.Read(buf, off, count - off);
            if (n <= 0) return false;
            off += n;
        }
        return true;
    }

    void Send(Tokens t) => Send(t.ToArray());

    void Send(byte[] payload)
    {
        int chunk = packetSize - 8, off = 0;
        do
        {
            int n = Math.Min(chunk, payload.Length - off);
            bool last = off + n >= payload.Length;
            var head = new byte[] { Reply, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, ++packetId, 0 };
            stream.Write(head, 0, 8);
            stream.Write(payload, off, n);
            off += n;
        } while (off < payload.Length);
        stream.Flush();
    }

    // ---- login ----

    static byte[] PreLoginReply()
    {
        // options: VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS
        var opts = new (byte id, byte[] data)[]
        {
            (0, new byte[] { 12, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, new byte[0]), (4, new byte[] { 0 })
        };
        var ms = new MemoryStream();
        int offset = opts.Length * 5 + 1;
        foreach (var o in opts)
        {
            ms.WriteByte(o.id);
            ms.WriteByte((byte)(offset >> 8)); ms.WriteByte((byte)offset);
            ms.WriteByte((byte)(o.data.Length >> 8)); ms.WriteByte((byte)o.data.Length);
            offset += o.data.Length;
        }
        ms.WriteByte(0xFF);
        foreach (var o in opts) ms.Write(o.data, 0, o.data.Length);
        return ms.ToArray();
    }

    bool Login(byte[] m)
    {
        int requested = BitConverter.ToInt32(m, 8);
        string Field(int at) => Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, at), BitConverter.ToUInt16(m, at + 2) * 2);
        string user = Field(40), database = Field(68);
        int pwOff = BitConverter.ToUInt16(m, 44), pwLen = BitConverter.ToUInt16(m, 46) * 2;
        var pw = new byte[pwLen];
        for (int i = 0; i < pwLen; i++)
        {
            int b = m[pwOff + i] ^ 0xA5;
            pw[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
        }
        var t = new Tokens();
        try
        {
            var csb = new NpgsqlConnectionStringBuilder
            {
                Host = pgHost, Port = pgPort, Database = database, Username = user,
                Password = Encoding.Unicode.GetString(pw), Pooling = false
            };
            pg = new NpgsqlConnection(csb.ConnectionString);
            pg.Open();
        }
        catch (Exception e)
        {
            t.Error(18456, 14, "Login failed for user '" + user + "'. " + e.Message);
            t.Done(0x02, 0, 0);
            Send(t);
            return false;
        }
        t.EnvChange(1, database, "master");
        t.Byte(0xE3); t.UShort(3 + Collation.Length); t.Byte(7); t.Byte((byte)Collation.Length); t.Bytes(Collation); t.Byte(0);
        var prog = Encoding.Unicode.GetBytes("Microsoft SQL Server");
        t.Byte(0xAD); t.UShort(1 + 4 + 1 + prog.Length + 4);
        t.Byte(1); t.Bytes(new byte[] { 0x74, 0, 0, 0x04 }); t.Byte((byte)(prog.Length / 2)); t.Bytes(prog); t.Bytes(new byte[] { 12, 0, 0x07, 0xD0 });
        if (requested >= 512) { t.EnvChange(4, requested.ToString(), packetSize.ToString()); }
        t.Done(0, 0, 0);
        Send(t);
        if (requested >= 512) packetSize = requested;
        return true;
    }

    // ---- SQL batch ----

    void Batch(byte[] m)
    {
        int skip = BitConverter.ToInt32(m, 0); // ALL_HEADERS
        // Apart from dropping brackets, the stub passes batch text to PostgreSQL untranslated, so
        // it must already be SQL that PostgreSQL accepts, whereas SQL Server runs T-SQL itself.
        string sql = DropBrackets(Encoding.Unicode.GetString(m, skip, m.Length - skip));
        var t = new Tokens();
        try
        {
            using var cmd = new NpgsqlCommand(sql, pg);
            using var reader = cmd.ExecuteReader();
            do
            {
                if (reader.FieldCount > 0) Result(t, reader, 0x01 | 0x10, 0xFD);
            } while (reader.NextResult());
            reader.Close();
            int changed = reader.RecordsAffected;
            if (changed >= 0) t.Done(0x10, 0, changed);
            else t.Done(0, 0, 0);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("batch failed: " + Message(e) + "\n  " + sql);
            t = new Tokens();
            t.Error(50000, 16, Message(e));
            t.Done(0x02, 0, 0);
        }
        Send(t);
    }

    static string Message(Exception e) => e is PostgresException p ? p.MessageText : e.Message;

    // drops [name] brackets outside string literals
    public static string DropBrackets(string sql)
    {
        var sb = new StringBuilder(sql.Length);
        bool quoted = false;
        foreach (char c in sql)
        {
            if (c == '\'') quoted = !quoted;
            if (!quoted && (c == '[' || c == ']')) continue;
            sb.Append(c);
        }
        return sb.ToString();
    }

    // ---- RPC ----

    void Procedure(byte[] m)
    {
        int p = BitConverter.ToInt32(m, 0);
        int nameLen = BitConverter.ToUInt16(m, p); p += 2;
        string proc = DropBrackets(Encoding.Unicode.GetString(m, p, nameLen * 2)).Trim(); p += nameLen * 2;
        p += 2; // option flags
        var names = new List<string>();
        var values = new List<string>();
        while (p < m.Length)
        {
            int nl = m[p++];
            string name = Encoding.Unicode.GetString(m, p, nl * 2).Trim().TrimStart('@').ToLowerInvariant(); p += nl * 2;
            p++; // status flags
            names.Add(name);
            values.Add(ReadValue(m, ref p));
        }
        var t = new Tokens();
        NpgsqlTransaction tx = null;
        try
        {
            tx = pg.BeginTransaction();
            // This stub turns a procedure call into select * from name("param" => $1, …), with
            // names lower-cased and stripped of @ and values sent as text of unknown type for
            // PostgreSQL to resolve. Output parameters are not sent back as SQL Server would.
            var sql = new StringBuilder("select * from " + proc + "(");
            for (int i = 0; i < names.Count; i++)
                sql.Append(i > 0 ? ", " : "").Append('"').Append(names[i]).Append("\" => $").Append(i + 1);
            sql.Append(')');
            using (var cmd = new NpgsqlCommand(sql.ToString(), pg, tx))
            {
                foreach (var v in values) cmd.Parameters.Add(new NpgsqlParameter { Value = (object)v ?? DBNull.Value, NpgsqlDbType = NpgsqlDbType.Unknown });
                var cursors = new List<string>();
                using (var reader = cmd.ExecuteReader())
                {
                    string kind = reader.GetDataTypeName(0);
                    if (reader.FieldCount == 1 && kind == "refcursor")
                        while (reader.Read()) cursors.Add(reader.GetString(0));
                    else if (!(reader.FieldCount == 1 && kind == "void"))
                        Result(t, reader, 0x01 | 0x10, 0xFF);
                }
                foreach (var c in cursors)
                {
                    using var fetch = new NpgsqlCommand("fetch all from \"" + c.Replace("\"", "\"\"") + "\"", pg, tx);
                    using var reader = fetch.ExecuteReader();
                    Result(t, reader, 0x01 | 0x10, 0xFF);
                }
            }
            tx.Commit();
            // The stub always sends return status 0, while SQL Server sends the procedure's RETURN
            // value.
            t.Byte(0x79); t.Int(0); // RETURNSTATUS
            t.Done(0x10, 0, t.Rows, 0xFE);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("procedure " + proc + " failed: " + Message(e));
            try { tx?.Rollback(); } catch { }
            t = new Tokens();
            // The stub reports every failure as error 50000 at severity 16 with PostgreSQL's
            // message, not the error number SQL Server would raise.
            t.Error(50000, 16, Message(e));
            t.Done(0x02, 0, 0, 0xFE);
        }
        Send(t);
    }

    static string ReadValue(byte[] m, ref int p)
    {
        byte type = m[p++];
        switch (type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: // INTN, BITN, FLTN, DATETIMN
            {
                p++; // max length
                int len = m[p++];
                if (len == 0) return null;
                var inv = System.Globalization.CultureInfo.InvariantCulture;
                string v = type switch
                {
                    0x26 => len switch { 1 => m[p].ToString(), 2 => BitConverter.ToInt16(m, p).ToString(), 4 => BitConverter.ToInt32(m, p).ToString(), _ => BitConverter.ToInt64(m, p).ToString() },
                    0x68 => m[p] != 0 ? "true" : "false",
                    0x6D => len == 4 ? BitConverter.ToSingle(m, p).ToString("R", inv) : BitConverter.ToDouble(m, p).ToString("R", inv),
                    _ => DateTimeValue(BitConverter.ToInt32(m, p), BitConverter.ToUInt32(m, p + 4)),
                };
                p += len;
                return v;
            }
            case 0x6A: case 0x6C: // DECIMALN, NUMERICN
            {
                p++; p++; int scale = m[p++];
                int len = m[p++];
                if (len == 0) return null;
                bool positive = m[p] == 1;
                var bytes = new byte[len - 1];
                Array.Copy(m, p + 1, bytes, 0, len - 1);
                p += len;
                var n = new BigInteger(bytes, isUnsigned: true);
                string s = n.ToString().PadLeft(scale + 1, '0');
                if (scale > 0) s = s.Insert(s.Length - scale, ".");
                return (positive ? "" : "-") + s;
            }
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: // BIGVARCHAR, BIGCHAR, NVARCHAR, NCHAR
            {
                int max = BitConverter.ToUInt16(m, p); p += 2;
                p += 5; // collation
                bool unicode = type >= 0xE7;
                byte[] data;
                if (max == 0xFFFF) data = ReadPlp(m, ref p);
                else
                {
                    int len = BitConverter.ToUInt16(m, p); p += 2;
                    if (len == 0xFFFF) return null;
                    data = new byte[len];
                    Array.Copy(m, p, data, 0, len);
                    p += len;
                }
                if (data == null) return null;
                return unicode ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data);
            }
            default:
                // Parameter types SQL Server accepts but this stub lacks end the whole session:
                // ReadValue runs before Procedure's try, so the exception reaches Run, which logs
                // it and closes the connection.
                throw new NotSupportedException("TDS parameter type 0x" + type.ToString("X2") + " is not supported by the stand-in");
        }
    }

    static byte[] ReadPlp(byte[] m, ref int p)
    {
        ulong total = BitConverter.ToUInt64(m, p); p += 8;
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        while (true)
        {
            int len = BitConverter.ToInt32(m, p); p += 4;
            if (len == 0) break;
            ms.Write(m, p, len);
            p += len;
        }
        return ms.ToArray();
    }

    static string DateTimeValue(int days, uint ticks)
    {
        var d = new DateTime(1900, 1, 1).AddDays(days).AddMilliseconds(Math.Round(ticks * 10 / 3.0));
        return d.ToString("yyyy-MM-dd HH:mm:ss.fff");
    }

    // ---- result sets ----

    enum Kind { Int, Decimal, Float, Bit, DateTime, Text }

    static void Result(Tokens t, NpgsqlDataReader reader, ushort doneStatus, byte doneToken)
    {
        int n = reader.FieldCount;
        var kinds = new Kind[n];
        var intLen = new int[n];
        for (int i = 0; i < n; i++)
        {
            switch (reader.GetDataTypeName(i))
            {
                case "smallint": case "integer": kinds[i] = Kind.Int; intLen[i] = 4; break;
                case "bigint": kinds[i] = Kind.Int; intLen[i] = 8; break;
                case "real": case "double precision": kinds[i] = Kind.Float; break;
                case "boolean": kinds[i] = Kind.Bit; break;
                case "date": case "timestamp without time zone": case "timestamp with time zone": kinds[i] = Kind.DateTime; break;
                default: kinds[i] = reader.GetDataTypeName(i).StartsWith("numeric") ? Kind.Decimal : Kind.Text; break;
            }
        }
        var rows = new List<object[]>();
        while (reader.Read())
        {
            var row = new object[n];
            for (int i = 0; i < n; i++)
                row[i] = reader.IsDBNull(i) ? null : kinds[i] == Kind.Text ? Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture) : reader.GetValue(i);
            rows.Add(row);
        }
        var scale = new int[n];
        var plp = new bool[n];
        var schema = reader.GetColumnSchema();
        for (int i = 0; i < n; i++)
        {
            if (kinds[i] == Kind.Decimal)
                scale[i] = schema[i].NumericScale ?? rows.Where(r => r[i] != null).Select(r => (decimal.GetBits((decimal)r[i])[3] >> 16) & 0xFF).DefaultIfEmpty(0).Max();
            if (kinds[i] == Kind.Text) plp[i] = rows.Any(r => r[i] != null && ((string)r[i]).Length > 4000);
        }
        t.Byte(0x81); t.UShort(n);
        for (int i = 0; i < n; i++)
        {
            t.Int(0); t.UShort(0x0001);
            switch (kinds[i])
            {
                case Kind.Int: t.Byte(0x26); t.Byte((byte)intLen[i]); break;
                // The stub declares every numeric column with precision 38 and a 17-byte length
                // whatever its PostgreSQL precision, while SQL Server reports the column's own
                // precision.
                case Kind.Decimal: t.Byte(0x6A); t.Byte(17); t.Byte(38); t.Byte((byte)scale[i]); break;
                case Kind.Float: t.Byte(0x6D); t.Byte(8); break;
                case Kind.Bit: t.Byte(0x68); t.Byte(1); break;
                case Kind.DateTime: t.Byte(0x6F); t.Byte(8); break;
                // The stub reports text and unmapped types all as nvarchar, nvarchar(max) when
                // some value in this result exceeds 4000 characters and nvarchar(4000) otherwise,
                // not as the column's declared type.
                default: t.Byte(0xE7); t.UShort(plp[i] ? 0xFFFF : 8000); t.Bytes(Collation); break;
            }
            t.BVarChar(reader.GetName(i));
        }
        foreach (var row in rows)
        {
            t.Byte(0xD1);
            for (int i = 0; i < n; i++)
            {
                object v = row[i];
                switch (kinds[i])
                {
                    case Kind.Int:
                        if (v == null) { t.Byte(0); break; }
                        t.Byte((byte)intLen[i]);
                        if (intLen[i] == 4) t.Int(Convert.ToInt32(v)); else t.Bytes(BitConverter.GetBytes(Convert.ToInt64(v)));
                        break;
                    case Kind.Decimal:
                        if (v == null) { t.Byte(0); break; }
                        var unscaled = BigInteger.Parse(Math.Abs(Math.Round((decimal)v, scale[i])).ToString("F" + scale[i], System.Globalization.CultureInfo.InvariantCulture).Replace(".", ""));
                        t.Byte(17); t.Byte((byte)((decimal)v < 0 ? 0 : 1));
                        var b = new byte[16];
                        var raw = unscaled.ToByteArray(isUnsigned: true);
                        Array.Copy(raw, b, Math.Min(16, raw.Length));
                        t.Bytes(b);
                        break;
                    case Kind.Float:
                        if (v == null) { t.Byte(0); break; }
                        t.Byte(8); t.Bytes(BitConverter.GetBytes(Convert.ToDouble(v)));
                        break;
                    case Kind.Bit:
                        if (v == null) { t.Byte(0); break; }
                        t.Byte(1); t.Byte((byte)((bool)v ? 1 : 0));
                        break;
                    case Kind.DateTime:
                        if (v == null) { t.Byte(0); break; }
                        var d = v is DateOnly o ? o.ToDateTime(TimeOnly.MinValue) : v is DateTimeOffset off ? off.DateTime : (DateTime)v;
                        int days = (d.Date - new DateTime(1900, 1, 1)).Days;
                        uint ticks = (uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3);
                        if (ticks >= 300u * 86400) { ticks = 0; days++; }
                        t.Byte(8); t.Int(days); t.Bytes(BitConverter.GetBytes(ticks));
                        break;
                    default:
                        var s = (string)v;
                        if (plp[i])
                        {
                            if (s == null) { t.Bytes(BitConverter.GetBytes(ulong.MaxValue)); break; }
                            var data = Encoding.Unicode.GetBytes(s);
                            t.Bytes(BitConverter.GetBytes((ulong)data.Length));
                            if (data.Length > 0) { t.Int(data.Length); t.Bytes(data); }
                            t.Int(0);
                        }
                        else if (s == null) t.UShort(0xFFFF);
                        else { var data = Encoding.Unicode.GetBytes(s); t.UShort(data.Length); t.Bytes(data); }
                        break;
                }
            }
        }
        t.Done(doneStatus, 0xC1, rows.Count, doneToken);
        t.Rows += rows.Count;
    }
}

class Tokens
{
    readonly MemoryStream ms = new MemoryStream();
    public long Rows; // rows returned so far
    public void Byte(byte b) => ms.WriteByte(b);
    public void Bytes(byte[] b) => ms.Write(b, 0, b.Length);
    public void UShort(int v) { ms.WriteByte((byte)v); ms.WriteByte((byte)(v >> 8)); }
    public void Int(int v) => Bytes(BitConverter.GetBytes(v));
    public void BVarChar(string s) { Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public byte[] ToArray() => ms.ToArray();

    public void Done(ushort status, ushort curCmd, long count, byte token = 0xFD)
    {
        Byte(token); UShort(status); UShort(curCmd); Bytes(BitConverter.GetBytes(count));
    }

    public void EnvChange(byte type, string newValue, string oldValue)
    {
        Byte(0xE3); UShort(1 + 1 + newValue.Length * 2 + 1 + oldValue.Length * 2);
        Byte(type); BVarChar(newValue); BVarChar(oldValue);
    }

    public void Error(int number, byte severity, string message)
    {
        var msg = Encoding.Unicode.GetBytes(message);
        var server = "stand-in";
        Byte(0xAA); UShort(4 + 1 + 1 + 2 + msg.Length + 1 + server.Length * 2 + 1 + 4);
        Int(number); Byte(1); Byte(severity);
        UShort(message.Length); Bytes(msg);
        BVarChar(server); Byte(0); Int(1);
    }
}
