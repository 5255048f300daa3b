// Stand-in for SQL Server (not the real server): the TDS encodings that System.Data.SqlClient sends
// and reads for stored-procedure calls and bulk copy. See shared/TDS-NOTES.md for the layouts.
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

/// <summary>Little-endian builder of a TDS message payload.</summary>
public sealed class TdsWriter
{
    readonly MemoryStream buffer = new MemoryStream();

    public void U8(int v) => buffer.WriteByte((byte)v);
    public void U16(int v) { U8(v); U8(v >> 8); }
    public void U32(long v) { U16((int)v); U16((int)(v >> 16)); }
    public void U64(long v) { U32(v); U32(v >> 32); }
    public void Bytes(byte[] b) => buffer.Write(b, 0, b.Length);
    public void BVarChar(string s) { U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public byte[] ToArray() => buffer.ToArray();

    /// <summary>DONE, DONEPROC or DONEINPROC: status, current command, row count.</summary>
    public void Done(int token, int status, int curcmd, long count) { U8(token); U16(status); U16(curcmd); U64(count); }

    /// <summary>ERROR token; class 11 and above reaches the client as SqlException.</summary>
    public void Error(int number, int cls, string message, string proc)
    {
        var body = new TdsWriter();
        body.U32(number); body.U8(1); body.U8(cls); body.UsVarChar(message);
        // The server name is fixed and the line number is always 1, whereas SQL Server reports its
        // own name and the line that failed.
        body.BVarChar("JalmeRiaStandIn"); body.BVarChar(proc ?? ""); body.U32(1);
        var b = body.ToArray();
        U8(0xAA); U16(b.Length); Bytes(b);
    }
}

/// <summary>Sequential reader over a received payload.</summary>
public sealed class TdsReader
{
    readonly byte[] data;
    public int Pos;

    public TdsReader(byte[] data, int pos = 0) { this.data = data; Pos = pos; }
    public bool AtEnd => Pos >= data.Length;
    public int U8() => data[Pos++];
    public int U16() { int v = data[Pos] | data[Pos + 1] << 8; Pos += 2; return v; }
    public uint U32() { uint v = BitConverter.ToUInt32(data, Pos); Pos += 4; return v; }
    public ulong U64() { ulong v = BitConverter.ToUInt64(data, Pos); Pos += 8; return v; }
    public byte[] Bytes(int n) { var b = new byte[n]; Array.Copy(data, Pos, b, 0, n); Pos += n; return b; }
    public string Unicode(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
    public string BVarChar() => Unicode(U8());
    public byte[] Slice(int from, int to) { var b = new byte[to - from]; Array.Copy(data, from, b, 0, b.Length); return b; }

    /// <summary>Skips the ALL_HEADERS block that starts SQL batch, RPC and transaction-manager payloads.</summary>
    public void SkipAllHeaders() { int start = Pos; Pos = start + (int)U32(); }
}

/// <summary>One TDS TYPE_INFO and the encoding of its values in both directions.</summary>
public sealed class TypeInfo
{
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    const int IntN = 0x26, BitN = 0x68, FltN = 0x6D, DecimalN = 0x6A, NumericN = 0x6C, DateTimN = 0x6F,
        DateTime2N = 0x2A, DateN = 0x28, NVarChar = 0xE7, NChar = 0xEF, BigVarChar = 0xA7, BigChar = 0xAF,
        BigVarBinary = 0xA5, BigBinary = 0xAD, Guid = 0x24;

    public int Type;
    public int MaxLen;
    public int Precision, Scale;

    bool Plp => MaxLen == 0xFFFF && (Type == NVarChar || Type == BigVarChar || Type == BigVarBinary);
    public bool IsText => Type == NVarChar || Type == NChar || Type == BigVarChar || Type == BigChar;

    /// <summary>The type sent for a column of this .NET type; text columns are NVARCHAR (maxChars, or max).</summary>
    public static TypeInfo For(Type t, int maxChars = -1, int precision = 38, int scale = 0)
    {
        if (t == typeof(int) || t == typeof(ushort)) return new TypeInfo { Type = IntN, MaxLen = 4 };
        if (t == typeof(long) || t == typeof(uint) || t == typeof(ulong)) return new TypeInfo { Type = IntN, MaxLen = 8 };
        if (t == typeof(short) || t == typeof(sbyte)) return new TypeInfo { Type = IntN, MaxLen = 2 };
        if (t == typeof(byte)) return new TypeInfo { Type = IntN, MaxLen = 1 };
        if (t == typeof(bool)) return new TypeInfo { Type = BitN, MaxLen = 1 };
        if (t == typeof(float)) return new TypeInfo { Type = FltN, MaxLen = 4 };
        if (t == typeof(double)) return new TypeInfo { Type = FltN, MaxLen = 8 };
        if (t == typeof(decimal))
            return new TypeInfo { Type = DecimalN, MaxLen = 17, Precision = Math.Clamp(precision, 1, 38), Scale = Math.Clamp(scale, 0, 38) };
        // Every date or date-time column is described as datetime2(7), even where the MariaDB
        // column is a plain date, unlike SQL Server, which sends each column's own type.
        if (t == typeof(DateTime)) return new TypeInfo { Type = DateTime2N, Scale = 7 };
        if (t == typeof(byte[])) return new TypeInfo { Type = BigVarBinary, MaxLen = 0xFFFF };
        // Any other .NET type, including Guid and TimeSpan, is described as NVARCHAR text, where
        // SQL Server would send uniqueidentifier or time.
        return new TypeInfo { Type = NVarChar, MaxLen = maxChars > 0 && maxChars <= 4000 ? maxChars * 2 : 0xFFFF };
    }

    public void Write(TdsWriter w)
    {
        w.U8(Type);
        switch (Type)
        {
            case IntN: case BitN: case FltN: case DateTimN: case Guid: w.U8(MaxLen); break;
            case DecimalN: case NumericN: w.U8(MaxLen); w.U8(Precision); w.U8(Scale); break;
            case DateTime2N: w.U8(Scale); break;
            case DateN: break;
            case BigVarBinary: case BigBinary: w.U16(MaxLen); break;
            default: w.U16(MaxLen); w.Bytes(Collation); break;
        }
    }

    public static TypeInfo Read(TdsReader r)
    {
        var ti = new TypeInfo { Type = r.U8() };
        switch (ti.Type)
        {
            case IntN: case BitN: case FltN: case DateTimN: case Guid: ti.MaxLen = r.U8(); break;
            case DecimalN: case NumericN: ti.MaxLen = r.U8(); ti.Precision = r.U8(); ti.Scale = r.U8(); break;
            case DateTime2N: ti.Scale = r.U8(); break;
            case DateN: break;
            case BigVarBinary: case BigBinary: ti.MaxLen = r.U16(); break;
            case NVarChar: case NChar: case BigVarChar: case BigChar: ti.MaxLen = r.U16(); r.Bytes(5); break;
            // Other types, such as money, time or datetimeoffset, throw here. When the call comes
            // from Rpc or BulkLoad, the exception escapes to Run, which logs it and closes the
            // connection; SQL Server accepts these types.
            default: throw new NotSupportedException($"TDS type 0x{ti.Type:X2} is not served by this stand-in");
        }
        return ti;
    }

    public void WriteValue(TdsWriter w, object value)
    {
        if (value == null || value is DBNull)
        {
            if (Plp) w.U64(-1);
            else if (Type == NVarChar || Type == NChar || Type == BigVarChar || Type == BigChar || Type == BigVarBinary || Type == BigBinary) w.U16(0xFFFF);
            else w.U8(0);
            return;
        }
        switch (Type)
        {
            case IntN:
                long l = Convert.ToInt64(value);
                w.U8(MaxLen);
                if (MaxLen == 1) w.U8((int)l); else if (MaxLen == 2) w.U16((int)l); else if (MaxLen == 4) w.U32(l); else w.U64(l);
                break;
            case BitN: w.U8(1); w.U8(Convert.ToBoolean(value) ? 1 : 0); break;
            case FltN:
                w.U8(MaxLen);
                w.Bytes(MaxLen == 4 ? BitConverter.GetBytes(Convert.ToSingle(value)) : BitConverter.GetBytes(Convert.ToDouble(value)));
                break;
            case DecimalN: case NumericN:
                decimal d = Math.Round(Convert.ToDecimal(value), Scale);
                decimal factor = 1;
                for (int i = 0; i < Scale; i++) factor *= 10;
                var magnitude = new BigInteger(Math.Abs(d) * factor);
                var mag = new byte[16];
                var raw = magnitude.ToByteArray();
                Array.Copy(raw, mag, Math.Min(raw.Length, 16));
                // The value is always sent in the 17-byte form, whatever the precision, whereas
                // SQL Server uses 5, 9, 13 or 17 bytes according to the precision.
                w.U8(17); w.U8(d < 0 ? 0 : 1); w.Bytes(mag);
                break;
            case DateTime2N:
                var dt = Convert.ToDateTime(value);
                int timeLen = Scale <= 2 ? 3 : Scale <= 4 ? 4 : 5;
                long units = dt.TimeOfDay.Ticks / (long)Math.Pow(10, 7 - Scale);
                w.U8(timeLen + 3);
                for (int i = 0; i < timeLen; i++) w.U8((int)(units >> (8 * i)));
                int days = (int)(dt.Date - DateTime.MinValue).TotalDays;
                w.U8(days); w.U8(days >> 8); w.U8(days >> 16);
                break;
            case DateTimN:
                var dtn = Convert.ToDateTime(value);
                w.U8(8); w.U32((int)(dtn.Date - new DateTime(1900, 1, 1)).TotalDays); w.U32((long)(dtn.TimeOfDay.TotalMilliseconds * 0.3));
                break;
            default:
                byte[] bytes = value as byte[] ?? (Type == BigVarChar || Type == BigChar
                    ? Encoding.Latin1.GetBytes(Convert.ToString(value)) : Encoding.Unicode.GetBytes(Convert.ToString(value)));
                if (Plp)
                {
                    w.U64(bytes.Length);
                    if (bytes.Length > 0) { w.U32(bytes.Length); w.Bytes(bytes); }
                    w.U32(0);
                }
                else { w.U16(bytes.Length); w.Bytes(bytes); }
                break;
        }
    }

    public object ReadValue(TdsReader r)
    {
        if (Plp)
        {
            if (r.U64() == ulong.MaxValue) return DBNull.Value;
            var ms = new MemoryStream();
            for (uint n = r.U32(); n != 0; n = r.U32()) ms.Write(r.Bytes((int)n));
            return Decode(ms.ToArray());
        }
        switch (Type)
        {
            case NVarChar: case NChar: case BigVarChar: case BigChar: case BigVarBinary: case BigBinary:
                int n16 = r.U16();
                return n16 == 0xFFFF ? DBNull.Value : Decode(r.Bytes(n16));
        }
        int len = r.U8();
        if (len == 0) return DBNull.Value;
        switch (Type)
        {
            case IntN:
                return len == 1 ? (object)(byte)r.U8() : len == 2 ? (short)r.U16() : len == 4 ? (int)r.U32() : (long)r.U64();
            case BitN: return r.U8() != 0;
            case FltN: return len == 4 ? (object)BitConverter.ToSingle(r.Bytes(4)) : BitConverter.ToDouble(r.Bytes(8));
            case DecimalN: case NumericN:
                bool positive = r.U8() == 1;
                var mag = new BigInteger(r.Bytes(len - 1), isUnsigned: true);
                decimal d = (decimal)mag / (decimal)BigInteger.Pow(10, Scale);
                return positive ? d : -d;
            case DateTimN:
                if (len == 4) return new DateTime(1900, 1, 1).AddDays(r.U16()).AddMinutes(r.U16());
                return new DateTime(1900, 1, 1).AddDays((int)r.U32()).AddMilliseconds(r.U32() / 0.3);
            case Guid: return new Guid(r.Bytes(16));
        }
        long ticks = 0;
        int timeBytes = Type == DateN ? 0 : len - 3;
        for (int i = 0; i < timeBytes; i++) ticks |= (long)r.U8() << (8 * i);
        int days = r.U8() | r.U8() << 8 | r.U8() << 16;
        var date = DateTime.MinValue.AddDays(days);
        return Type == DateN ? date : date.AddTicks(ticks * (long)Math.Pow(10, 7 - Scale));
    }

    object Decode(byte[] b) => Type == BigVarBinary || Type == BigBinary ? b
        : Type == BigVarChar || Type == BigChar ? Encoding.Latin1.GetString(b) : Encoding.Unicode.GetString(b);
}
