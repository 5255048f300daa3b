// Stand-in for SQL Server (not the real server). It listens on 127.0.0.1, speaks the part of TDS that
// System.Data.SqlClient uses for stored-procedure calls, transactions and SqlBulkCopy, and hands each
// call to MariaDB as a CALL of the procedure of the same name. Settings (environment variables):
// TDS_PORT (14330), MARIADB_HOST (127.0.0.1), MARIADB_PORT (3306).
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace SqlServerStandIn;

public static class Program
{
    public static void Main()
    {
        int port = int.Parse(Environment.GetEnvironmentVariable("TDS_PORT") ?? "14330");
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
        }
    }
}

/// <summary>One client connection, with its own MariaDB connection opened with the login's credentials.</summary>
public sealed class Session
{
    const int PacketSize = 4096;
    readonly TcpClient client;
    readonly NetworkStream stream;
    MySqlConnection db;
    MySqlTransaction tx;
    string database;
    long txDescriptor;
    string bulkTable;
    List<string> bulkColumns;

    public Session(TcpClient client) { this.client = client; stream = client.GetStream(); }

    public void Run()
    {
        try
        {
            while (ReadMessage(out int type, out int status, out byte[] payload))
            {
                // A reset-connection flag here only rolls back the open transaction and returns to
                // the login database; SQL Server's reset also clears session options and temporary
                // objects.
                if ((status & 0x08) != 0) Reset();
                switch (type)
                {
                    case 0x12: Send(PreLoginReply); break;
                    case 0x10: if (!Login(payload)) return; break;
                    case 0x03: Send(Rpc(payload)); break;
                    case 0x01: Send(Batch(payload)); break;
                    case 0x0E: Send(TransactionManager(payload)); break;
                    case 0x07: Send(BulkLoad(payload)); break;
                    case 0x06: var w = new TdsWriter(); w.Done(0xFD, 0x20, 0, 0); Send(w.ToArray()); break;
                }
            }
        }
        catch (IOException) { }
        catch (Exception ex) { Console.Error.WriteLine(ex); }
        finally
        {
            try { tx?.Rollback(); } catch (Exception) { }
            db?.Dispose();
            client.Dispose();
        }
    }

    static readonly byte[] PreLoginReply =
    {
        0x00, 0x00, 0x15, 0x00, 0x06, 0x01, 0x00, 0x1B, 0x00, 0x01, 0x02, 0x00, 0x1C, 0x00, 0x01,
        0x04, 0x00, 0x1D, 0x00, 0x01, 0xFF, 0x0B, 0x00, 0x08, 0x34, 0x00, 0x00, 0x02, 0x00, 0x00
    };

    bool ReadMessage(out int type, out int status, out byte[] payload)
    {
        type = status = 0;
        var body = new MemoryStream();
        var header = new byte[8];
        bool first = true;
        while (true)
        {
            if (!ReadExactly(header, 8)) { payload = null; return false; }
            if (first) { type = header[0]; status = header[1]; first = false; }
            var part = new byte[(header[2] << 8 | header[3]) - 8];
            if (!ReadExactly(part, part.Length)) { payload = null; return false; }
            body.Write(part);
            if ((header[1] & 0x01) != 0) break;
        }
        payload = body.ToArray();
        return true;
    }

    bool ReadExactly(byte[] buffer, int count)
    {
        for (int done = 0; done < count;)
        {
            int n = stream.Read(buffer, done, count - done);
            if (n == 0) return false;
            done += n;
        }
        return true;
    }

    /// <summary>Sends one tabular-result message, split into packets of the negotiated size.</summary>
    void Send(byte[] payload)
    {
        int id = 1;
        for (int off = 0; ; id++)
        {
            // Packets are cut at 4096 bytes whatever packet size the login asked for, and the
            // login reply announces no packet-size change, whereas SQL Server uses the negotiated
            // size.
            int n = Math.Min(PacketSize - 8, payload.Length - off);
            bool last = off + n >= payload.Length;
            int len = n + 8;
            stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)(len >> 8), (byte)len, 0, 0x34, (byte)id, 0 });
            stream.Write(payload, off, n);
            off += n;
            if (last) break;
        }
    }

    void Reset()
    {
        try { tx?.Rollback(); } catch (Exception) { }
        tx = null;
        if (db != null && db.Database != database) db.ChangeDatabase(database);
    }

    static string Field(byte[] p, int at)
    {
        int off = p[at] | p[at + 1] << 8, len = p[at + 2] | p[at + 3] << 8;
        return System.Text.Encoding.Unicode.GetString(p, off, len * 2);
    }

    bool Login(byte[] p)
    {
        // Credentials are checked by MariaDB, not against SQL Server logins: the login's user,
        // decoded password and database are used to open the MariaDB connection.
        string user = Field(p, 40), db0 = Field(p, 68);
        int pwOff = p[44] | p[45] << 8, pwLen = p[46] | p[47] << 8;
        var pw = new byte[pwLen * 2];
        for (int i = 0; i < pw.Length; i++)
        {
            int b = p[pwOff + i] ^ 0xA5;
            pw[i] = (byte)((b << 4 | b >> 4) & 0xFF);
        }
        var w = new TdsWriter();
        try
        {
            var csb = new MySqlConnectionStringBuilder
            {
                Server = Environment.GetEnvironmentVariable("MARIADB_HOST") ?? "127.0.0.1",
                Port = uint.Parse(Environment.GetEnvironmentVariable("MARIADB_PORT") ?? "3306"),
                UserID = user, Password = System.Text.Encoding.Unicode.GetString(pw), Database = db0,
                AllowUserVariables = true, Pooling = false, ConvertZeroDateTime = true
            };
            db = new MySqlConnection(csb.ConnectionString);
            db.Open();
            database = db.Database;
        }
        catch (MySqlException)
        {
            w.Error(18456, 14, $"Login failed for user '{user}'.", "");
            w.Done(0xFD, 0x02, 0, 0);
            Send(w.ToArray());
            return false;
        }
        w.U8(0xE3); w.U16(8); w.U8(7); w.U8(5); w.Bytes(TypeInfo.Collation); w.U8(0);
        var env = new TdsWriter();
        env.U8(1); env.BVarChar(database); env.BVarChar("master");
        var e = env.ToArray();
        w.U8(0xE3); w.U16(e.Length); w.Bytes(e);
        const string prog = "Microsoft SQL Server";
        w.U8(0xAD); w.U16(1 + 4 + 1 + prog.Length * 2 + 4); w.U8(1); w.Bytes(new byte[] { 0x74, 0, 0, 0x04 });
        w.BVarChar(prog); w.Bytes(new byte[] { 0x0B, 0x00, 0x08, 0x34 });
        w.Done(0xFD, 0, 0, 0);
        Send(w.ToArray());
        return true;
    }

    MySqlCommand Command(string sql) => new MySqlCommand(sql, db, tx);

    sealed class RpcParam { public string Name; public bool ByRef; public byte[] RawType; public TypeInfo Type; public object Value; }

    byte[] Rpc(byte[] payload)
    {
        var r = new TdsReader(payload);
        r.SkipAllHeaders();
        var w = new TdsWriter();
        int nameLen = r.U16();
        // Calls that identify a system procedure by number instead of by name, as SqlClient does
        // for parameterised text commands, get error 2812 here; SQL Server runs them.
        if (nameLen == 0xFFFF)
        {
            w.Error(2812, 16, "Only stored procedures by name are served by this stand-in.", "");
            w.Done(0xFE, 0x02, 0xE0, 0);
            return w.ToArray();
        }
        string proc = r.Unicode(nameLen).Split('.').Last().Trim('[', ']');
        r.U16();
        var sent = new List<RpcParam>();
        while (!r.AtEnd)
        {
            var p = new RpcParam { Name = r.BVarChar() };
            p.ByRef = (r.U8() & 0x01) != 0;
            int start = r.Pos;
            p.Type = TypeInfo.Read(r);
            p.RawType = r.Slice(start, r.Pos);
            p.Value = p.Type.ReadValue(r);
            sent.Add(p);
        }
        try
        {
            Call(proc, sent, w);
        }
        catch (CallError ce)
        {
            w.Error(ce.Number, 16, ce.Message, proc);
            w.Done(0xFE, 0x02, 0xE0, 0);
        }
        catch (MySqlException ex)
        {
            // MariaDB errors reach SqlException with their number plus 100000, and a SIGNAL
            // (MariaDB 1644) arrives as 50000, so the numbers differ from what SQL Server gives
            // for the same failure.
            w.Error(ex.Number == 1644 ? 50000 : 100000 + ex.Number, 16, ex.Message, proc);
            w.Done(0xFE, 0x02, 0xE0, 0);
        }
        return w.ToArray();
    }

    sealed class CallError : Exception { public int Number; public CallError(int n, string m) : base(m) { Number = n; } }

    void Call(string proc, List<RpcParam> sent, TdsWriter w)
    {
        var exists = Command("SELECT COUNT(*) FROM information_schema.ROUTINES WHERE ROUTINE_SCHEMA = DATABASE() AND ROUTINE_NAME = @p AND ROUTINE_TYPE = 'PROCEDURE'");
        exists.Parameters.AddWithValue("@p", proc);
        if (Convert.ToInt64(exists.ExecuteScalar()) == 0)
            throw new CallError(2812, $"Could not find stored procedure '{proc}'.");
        var declared = new List<(string Name, string Mode)>();
        var q = Command("SELECT PARAMETER_NAME, PARAMETER_MODE FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = DATABASE() AND SPECIFIC_NAME = @p AND ROUTINE_TYPE = 'PROCEDURE' ORDER BY ORDINAL_POSITION");
        q.Parameters.AddWithValue("@p", proc);
        using (var rd = q.ExecuteReader())
            while (rd.Read()) declared.Add((rd.GetString(0), rd.GetString(1)));
        foreach (var p in sent)
            if (!declared.Any(d => string.Equals("@" + d.Name, p.Name, StringComparison.OrdinalIgnoreCase)))
                throw new CallError(8145, $"{p.Name} is not a parameter for procedure {proc}.");

        var call = Command("");
        var args = new List<string>();
        var outs = new List<(int Index, RpcParam Param)>();
        for (int i = 0; i < declared.Count; i++)
        {
            var p = sent.FirstOrDefault(s => string.Equals(s.Name, "@" + declared[i].Name, StringComparison.OrdinalIgnoreCase));
            // A declared parameter that the client did not send is passed as NULL, whereas SQL
            // Server uses the parameter's default or fails with error 201.
            object value = p?.Value ?? DBNull.Value;
            if (declared[i].Mode == "IN")
            {
                args.Add("@p" + i);
                call.Parameters.AddWithValue("@p" + i, value);
                continue;
            }
            var set = Command($"SET @_out{i} = @v");
            set.Parameters.AddWithValue("@v", declared[i].Mode == "OUT" ? DBNull.Value : value);
            set.ExecuteNonQuery();
            args.Add("@_out" + i);
            if (p != null && p.ByRef) outs.Add((i, p));
        }
        call.CommandText = $"CALL `{proc.Replace("`", "``")}`({string.Join(", ", args)})";
        long affected;
        using (var rd = call.ExecuteReader())
        {
            do
            {
                if (rd.FieldCount > 0) WriteResultSet(w, rd, 0xFF);
            } while (rd.NextResult());
            affected = rd.RecordsAffected;
        }
        if (affected > 0) w.Done(0xFF, 0x11, 0xC3, affected);
        // The return status is always 0, unlike SQL Server, which passes the procedure's RETURN
        // value.
        w.U8(0x79); w.U32(0);
        if (outs.Count > 0)
        {
            using var rd = Command("SELECT " + string.Join(", ", outs.Select(o => "@_out" + o.Index))).ExecuteReader();
            rd.Read();
            for (int k = 0; k < outs.Count; k++)
            {
                var p = outs[k].Param;
                object v = rd.GetValue(k);
                if (v is byte[] b && p.Type.IsText) v = System.Text.Encoding.UTF8.GetString(b);
                w.U8(0xAC); w.U16(outs[k].Index); w.BVarChar(p.Name); w.U8(1); w.U32(0); w.U16(0);
                w.Bytes(p.RawType);
                p.Type.WriteValue(w, v);
            }
        }
        w.Done(0xFE, 0, 0xE0, 0);
    }

    /// <summary>COLMETADATA, the rows, and the DONE of one result set; every column is flagged nullable.</summary>
    static void WriteResultSet(TdsWriter w, MySqlDataReader rd, int doneToken)
    {
        var schema = rd.GetColumnSchema();
        var types = WriteColumns(w, schema, false);
        long rows = 0;
        while (rd.Read())
        {
            w.U8(0xD1);
            for (int i = 0; i < types.Length; i++) types[i].WriteValue(w, rd.GetValue(i));
            rows++;
        }
        w.Done(doneToken, 0x11, 0xC1, rows);
    }

    static TypeInfo[] WriteColumns(TdsWriter w, IReadOnlyList<System.Data.Common.DbColumn> schema, bool sized)
    {
        var types = new TypeInfo[schema.Count];
        w.U8(0x81); w.U16(schema.Count);
        for (int i = 0; i < schema.Count; i++)
        {
            var c = schema[i];
            types[i] = TypeInfo.For(c.DataType ?? typeof(string), sized ? c.ColumnSize ?? -1 : -1, c.NumericPrecision ?? 38, c.NumericScale ?? 0);
            w.U32(0); w.U16(c.IsAutoIncrement == true ? 0x11 : 0x01);
            types[i].Write(w);
            w.BVarChar(c.ColumnName);
        }
        return types;
    }

    static string TableName(string name) => name.Split('.').Last().Trim('[', ']');

    /// <summary>The only SQL batches served are the two that SqlBulkCopy sends.</summary>
    byte[] Batch(byte[] payload)
    {
        var r = new TdsReader(payload);
        r.SkipAllHeaders();
        string sql = r.Unicode((payload.Length - r.Pos) / 2);
        var w = new TdsWriter();
        var meta = Regex.Match(sql, @"SET FMTONLY ON select \* from (.+?) SET FMTONLY OFF", RegexOptions.IgnoreCase);
        var insert = Regex.Match(sql, @"^\s*insert bulk (\S+) \((.*)\)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        try
        {
            if (meta.Success)
            {
                w.U8(0x81); w.U16(1); w.U32(0); w.U16(1); TypeInfo.For(typeof(int)).Write(w); w.U8(0);
                w.U8(0xD1); TypeInfo.For(typeof(int)).WriteValue(w, tx == null ? 0 : 1);
                w.Done(0xFD, 0x11, 0xC1, 1);
                string table = TableName(meta.Groups[1].Value);
                using var rd = Command($"SELECT * FROM `{table.Replace("`", "``")}` LIMIT 0").ExecuteReader();
                var schema = rd.GetColumnSchema();
                var types = WriteColumns(w, schema, true);
                w.Done(0xFD, 0x01, 0xC1, 0);
                var nvarchar = TypeInfo.For(typeof(string), 128);
                var binary5 = new TypeInfo { Type = 0xA5, MaxLen = 5 };
                w.U8(0x81); w.U16(4);
                foreach (var (name, type) in new[] { ("colid", TypeInfo.For(typeof(int))), ("name", nvarchar), ("tds_collation_100", binary5), ("collation_name", nvarchar) })
                {
                    w.U32(0); w.U16(1); type.Write(w); w.BVarChar(name);
                }
                for (int i = 0; i < schema.Count; i++)
                {
                    w.U8(0xD1);
                    TypeInfo.For(typeof(int)).WriteValue(w, i + 1);
                    nvarchar.WriteValue(w, schema[i].ColumnName);
                    binary5.WriteValue(w, types[i].IsText ? TypeInfo.Collation : null);
                    // Every text column reports the same collation, whereas SQL Server reports
                    // each column's own.
                    nvarchar.WriteValue(w, types[i].IsText ? "SQL_Latin1_General_CP1_CI_AS" : null);
                }
                w.Done(0xFF, 0x11, 0xC1, schema.Count);
                w.U8(0x79); w.U32(0);
                w.Done(0xFE, 0, 0xE0, 0);
            }
            else if (insert.Success)
            {
                bulkTable = TableName(insert.Groups[1].Value);
                bulkColumns = Regex.Matches(insert.Groups[2].Value, @"\[((?:[^\]]|\]\])+)\]\s+\w").Select(m => m.Groups[1].Value.Replace("]]", "]")).ToList();
                w.Done(0xFD, 0, 0, 0);
            }
            else
            {
                // Any batch other than the two bulk-copy ones is refused with error 50000; SQL
                // Server would run it.
                w.Error(50000, 16, "Only stored procedures are served by this stand-in.", "");
                w.Done(0xFD, 0x02, 0, 0);
            }
        }
        catch (MySqlException ex)
        {
            w.Error(100000 + ex.Number, 16, ex.Message, "");
            w.Done(0xFD, 0x02, 0, 0);
        }
        return w.ToArray();
    }

    /// <summary>The rows of a BULK LOAD message, inserted into the table named by the preceding 'insert bulk'.</summary>
    byte[] BulkLoad(byte[] payload)
    {
        var r = new TdsReader(payload);
        var w = new TdsWriter();
        r.U8();
        var types = new TypeInfo[r.U16()];
        for (int i = 0; i < types.Length; i++)
        {
            r.U32(); r.U16();
            types[i] = TypeInfo.Read(r);
            r.BVarChar();
        }
        string Quote(string n) => "`" + n.Replace("`", "``") + "`";
        var insert = Command($"INSERT INTO {Quote(bulkTable)} ({string.Join(", ", bulkColumns.Select(Quote))}) VALUES ({string.Join(", ", types.Select((t, i) => "@p" + i))})");
        long rows = 0;
        try
        {
            while (r.U8() == 0xD1)
            {
                insert.Parameters.Clear();
                for (int i = 0; i < types.Length; i++) insert.Parameters.AddWithValue("@p" + i, types[i].ReadValue(r));
                insert.ExecuteNonQuery();
                rows++;
            }
            w.Done(0xFD, 0x10, 0, rows);
        }
        catch (MySqlException ex)
        {
            w.Error(100000 + ex.Number, 16, ex.Message, "");
            w.Done(0xFD, 0x02, 0, 0);
        }
        return w.ToArray();
    }

    byte[] TransactionManager(byte[] payload)
    {
        var r = new TdsReader(payload);
        r.SkipAllHeaders();
        int request = r.U16();
        var w = new TdsWriter();
        w.U8(0xE3); w.U16(11);
        // The isolation level and name in a begin request are ignored, and any request other than
        // begin or commit rolls the whole transaction back, so a save-point request also ends it,
        // unlike SQL Server.
        if (request == 5)
        {
            tx = db.BeginTransaction();
            txDescriptor++;
            w.U8(8); w.U8(8); w.U64(txDescriptor); w.U8(0);
        }
        else
        {
            if (request == 7) tx?.Commit(); else tx?.Rollback();
            tx = null;
            w.U8(request == 7 ? 9 : 10); w.U8(0); w.U8(8); w.U64(txDescriptor);
        }
        w.Done(0xFD, 0, 0, 0);
        return w.ToArray();
    }
}
