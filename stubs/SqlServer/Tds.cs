// Part of the SQL Server stand-in (see Program.cs): one client connection, spoken in TDS 7.4.
// It answers PRELOGIN (no encryption), LOGIN7, SQL batches, RPC calls of sp_executesql and
// transaction requests, and hands the SQL to a Session.
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Text;

sealed class TdsConnection : IResultSink
{
    const int PacketSize = 4096;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    readonly NetworkStream stream;
    readonly Server server;
    readonly MemoryStream output = new MemoryStream();
    Session session;
    bool inProcedure, failed;
    long transactionId;

    public TdsConnection(TcpClient client, Server server)
    {
        stream = client.GetStream();
        this.server = server;
    }

    public void Run()
    {
        try
        {
            while (ReadMessage(out byte type, out byte status, out byte[] payload))
            {
                if ((status & 0x08) != 0)
                    session?.Reset();
                failed = false;
                switch (type)
                {
                    case 0x12: Prelogin(); break;
                    case 0x10: Login(payload); break;
                    case 0x01: Batch(payload); break;
                    case 0x03: Rpc(payload); break;
                    case 0x0E: Transaction(payload); break;
                    case 0x06: Done(0xFD, 0x20, -1); break;
                    default: return;
                }
                Send();
            }
        }
        catch (IOException) { }
        finally
        {
            session?.Dispose();
            stream.Dispose();
        }
    }

    bool ReadMessage(out byte type, out byte status, out byte[] payload)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        type = status = 0;
        payload = null;
        do
        {
            if (!ReadExactly(header))
                return false;
            type = header[0];
            status = message.Length == 0 ? header[1] : (byte)(status | (header[1] & 1));
            var body = new byte[BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8];
            if (!ReadExactly(body))
                return false;
            message.Write(body);
        } while ((header[1] & 1) == 0);
        payload = message.ToArray();
        return true;
    }

    bool ReadExactly(byte[] buffer)
    {
        int read = 0;
        while (read < buffer.Length)
        {
            int n = stream.Read(buffer, read, buffer.Length - read);
            if (n == 0)
                return false;
            read += n;
        }
        return true;
    }

    void Send()
    {
        byte[] data = output.ToArray();
        output.SetLength(0);
        int offset = 0;
        do
        {
            int size = Math.Min(PacketSize - 8, data.Length - offset);
            var packet = new byte[size + 8];
            packet[0] = 0x04;
            packet[1] = (byte)(offset + size >= data.Length ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)packet.Length);
            packet[6] = 1;
            Array.Copy(data, offset, packet, 8, size);
            stream.Write(packet);
            offset += size;
        } while (offset < data.Length);
    }

    void Prelogin()
    {
        // VERSION, ENCRYPTION (2: not supported), INSTOPT, THREADID, MARS, then their data.
        byte[] options = { 0, 1, 2, 3, 4 };
        byte[][] data = { new byte[] { 16, 0, 0x10, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        int offset = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            output.WriteByte(options[i]);
            WriteUInt16BE(offset);
            WriteUInt16BE(data[i].Length);
            offset += data[i].Length;
        }
        output.WriteByte(0xFF);
        foreach (byte[] d in data)
            output.Write(d);
    }

    void Login(byte[] p)
    {
        string Field(int at) => Encoding.Unicode.GetString(p, BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(at)), BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(at + 2)) * 2);
        string user = Field(40);
        var password = p.AsSpan(BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(44)), BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(46)) * 2).ToArray();
        for (int i = 0; i < password.Length; i++)
        {
            // The protocol's password scrambling: XOR 0xA5, then swap the nibbles back.
            int b = password[i] ^ 0xA5;
            password[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
        }
        string database = Field(68).Trim();
        if (database.Length == 0)
            database = "master";
        if (!string.Equals(user, server.User, StringComparison.OrdinalIgnoreCase) || Encoding.Unicode.GetString(password) != server.Password)
        {
            Error(18456, 14, $"Login failed for user '{user}'.", 1);
            Done(0xFD, 0x02, -1);
            return;
        }
        string name = server.Find(database);
        if (name == null)
        {
            Error(4060, 11, $"Cannot open database \"{database}\" requested by the login. The login failed.", 1);
            Done(0xFD, 0x02, -1);
            return;
        }
        session = new Session(server, name);
        DatabaseChanged("master", name);
        EnvChange(7, new byte[] { 5 }.Concat(Collation).Append((byte)0).ToArray());
        var ack = new MemoryStream();
        ack.WriteByte(1);
        ack.Write(new byte[] { 0x74, 0, 0, 4 });
        ack.Write(BVarChar("Microsoft SQL Server"));
        ack.Write(new byte[] { 16, 0, 0, 0 });
        Token(0xAD, ack.ToArray());
        // Whatever packet size the client asks for in LOGIN7, this stub always reports 4096 and
        // ignores the request; a real SQL Server grants the requested size within its limits.
        EnvChange(4, BVarChar(PacketSize.ToString()).Concat(BVarChar(PacketSize.ToString())).ToArray());
        Done(0xFD, 0, -1);
    }

    static int SkipAllHeaders(byte[] p) => BinaryPrimitives.ReadInt32LittleEndian(p);

    void Batch(byte[] p)
    {
        int start = SkipAllHeaders(p);
        inProcedure = false;
        session.ExecuteBatch(Encoding.Unicode.GetString(p, start, p.Length - start), new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), this);
        Done(0xFD, failed ? 0x02 : 0, -1);
    }

    void Rpc(byte[] p)
    {
        var reader = new RpcReader(p, SkipAllHeaders(p));
        string procedure = reader.ProcedureName();
        reader.Skip(2);
        var values = new List<(string Name, object Value)>();
        while (!reader.AtEnd)
            values.Add(reader.Parameter());
        inProcedure = true;
        // Only sp_executesql is answered here, and any other numbered procedure reads as
        // "unknown"; a real SQL Server also runs sp_prepare, sp_execute, sp_prepexec and stored
        // procedures.
        if (procedure != "sp_executesql")
        {
            Error(2812, 16, $"Could not find stored procedure '{procedure}'.", 1);
        }
        else
        {
            var variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            // The parameter declaration string (the second value) is ignored, so undeclared or
            // mistyped parameters pass here; a real server rejects them.
            foreach (var (name, value) in values.Skip(2))
                variables[name] = value;
            session.ExecuteBatch((string)values[0].Value, variables, this);
        }
        var status = new byte[4];
        // The return status is always 0, and no RETURNVALUE tokens are sent, so output parameters
        // never come back, unlike a real server.
        Token(0x79, status, withLength: false);
        Done(0xFE, failed ? 0x02 : 0, -1);
    }

    void Transaction(byte[] p)
    {
        int request = BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(SkipAllHeaders(p)));
        byte[] descriptor = new byte[9];
        descriptor[0] = 8;
        switch (request)
        {
            case 5:
                session.Begin();
                BinaryPrimitives.WriteInt64LittleEndian(descriptor.AsSpan(1), ++transactionId);
                EnvChange(8, descriptor.Append((byte)0).ToArray());
                break;
            case 7:
            // Other transaction requests, such as save points or isolation changes, are answered
            // DONE without effect in this stub.
            case 8:
                session.End(request == 7);
                BinaryPrimitives.WriteInt64LittleEndian(descriptor.AsSpan(1), transactionId);
                EnvChange(request == 7 ? (byte)9 : (byte)10, new byte[] { 0 }.Concat(descriptor).ToArray());
                break;
        }
        Done(0xFD, 0, -1);
    }

    // IResultSink: what the session's statements give back.

    public void ResultSet(IList<ResultColumn> columns, IList<object[]> rows)
    {
        var meta = new MemoryStream();
        meta.Write(BitConverter.GetBytes((ushort)columns.Count));
        foreach (var column in columns)
        {
            meta.Write(new byte[] { 0, 0, 0, 0, 1, 0 });
            switch (column.Kind)
            {
                // Every integer column is sent as an 8-byte INTN whatever its declared width, so
                // clients read long where a real server would send int or smallint.
                case ColumnKind.Integer: meta.Write(new byte[] { 0x26, 8 }); break;
                case ColumnKind.Bit: meta.Write(new byte[] { 0x68, 1 }); break;
                case ColumnKind.Float: meta.Write(new byte[] { 0x6D, 8 }); break;
                default: meta.Write(new byte[] { 0xE7, 0xFF, 0xFF }); meta.Write(Collation); break;
            }
            meta.Write(BVarChar(column.Name.Length > 128 ? column.Name.Substring(0, 128) : column.Name));
        }
        Token(0x81, meta.ToArray(), withLength: false);
        foreach (object[] row in rows)
        {
            output.WriteByte(0xD1);
            for (int i = 0; i < columns.Count; i++)
                WriteValue(columns[i].Kind, row[i]);
        }
        Done(inProcedure ? 0xFF : 0xFD, 0x11, rows.Count);
    }

    void WriteValue(ColumnKind kind, object value)
    {
        if (kind == ColumnKind.Text)
        {
            if (value == null)
            {
                output.Write(BitConverter.GetBytes(ulong.MaxValue));
                return;
            }
            byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            output.Write(BitConverter.GetBytes((ulong)text.Length));
            if (text.Length > 0)
            {
                output.Write(BitConverter.GetBytes(text.Length));
                output.Write(text);
            }
            output.Write(new byte[4]);
            return;
        }
        if (value == null)
        {
            output.WriteByte(0);
            return;
        }
        switch (kind)
        {
            case ColumnKind.Integer: output.WriteByte(8); output.Write(BitConverter.GetBytes(Convert.ToInt64(value))); break;
            case ColumnKind.Bit: output.WriteByte(1); output.WriteByte(Convert.ToInt64(value) != 0 ? (byte)1 : (byte)0); break;
            default: output.WriteByte(8); output.Write(BitConverter.GetBytes(Convert.ToDouble(value))); break;
        }
    }

    public void RowsAffected(long count)
    {
        Done(inProcedure ? 0xFF : 0xFD, count >= 0 ? 0x11 : 0x01, count);
    }

    public void Error(int number, byte severity, string message, int line)
    {
        failed = true;
        var body = new MemoryStream();
        body.Write(BitConverter.GetBytes(number));
        body.WriteByte(1);
        body.WriteByte(severity);
        byte[] text = Encoding.Unicode.GetBytes(message);
        body.Write(BitConverter.GetBytes((ushort)message.Length));
        body.Write(text);
        body.Write(BVarChar("localhost"));
        body.Write(BVarChar(""));
        body.Write(BitConverter.GetBytes(line));
        Token(0xAA, body.ToArray());
    }

    public void DatabaseChanged(string from, string to)
    {
        EnvChange(1, BVarChar(to).Concat(BVarChar(from)).ToArray());
    }

    // Token writing.

    void Done(int token, int status, long count)
    {
        output.WriteByte((byte)token);
        output.Write(BitConverter.GetBytes((ushort)status));
        output.Write(new byte[2]);
        output.Write(BitConverter.GetBytes(Math.Max(count, 0)));
    }

    void EnvChange(byte type, byte[] values)
    {
        Token(0xE3, new[] { type }.Concat(values).ToArray());
    }

    void Token(byte token, byte[] body, bool withLength = true)
    {
        output.WriteByte(token);
        if (withLength)
            output.Write(BitConverter.GetBytes((ushort)body.Length));
        output.Write(body);
    }

    void WriteUInt16BE(int value)
    {
        output.WriteByte((byte)(value >> 8));
        output.WriteByte((byte)value);
    }

    static byte[] BVarChar(string s) => new[] { (byte)s.Length }.Concat(Encoding.Unicode.GetBytes(s)).ToArray();
}

/// <summary>Reads an RPC request's procedure name and its parameters with their TDS types.</summary>
sealed class RpcReader
{
    readonly byte[] p;
    int at;

    public RpcReader(byte[] payload, int start)
    {
        p = payload;
        at = start;
    }

    public bool AtEnd => at >= p.Length;

    public void Skip(int n) => at += n;

    byte Byte() => p[at++];

    int UInt16() { int v = BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(at)); at += 2; return v; }

    byte[] Bytes(int n) { var b = p.AsSpan(at, n).ToArray(); at += n; return b; }

    public string ProcedureName()
    {
        int length = UInt16();
        if (length == 0xFFFF)
            return UInt16() == 10 ? "sp_executesql" : "unknown";
        return Encoding.Unicode.GetString(Bytes(length * 2));
    }

    public (string, object) Parameter()
    {
        string name = Encoding.Unicode.GetString(Bytes(Byte() * 2));
        Byte();
        byte type = Byte();
        switch (type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6E: case 0x24:
            {
                Byte();
                int length = Byte();
                byte[] v = Bytes(length);
                if (length == 0) return (name, null);
                return (name, type switch
                {
                    0x26 => length switch { 1 => v[0], 2 => BitConverter.ToInt16(v), 4 => BitConverter.ToInt32(v), _ => BitConverter.ToInt64(v) },
                    0x68 => v[0] != 0,
                    0x6D => length == 4 ? BitConverter.ToSingle(v) : BitConverter.ToDouble(v),
                    0x6F => DateTime(v),
                    0x24 => new Guid(v).ToString(),
                    _ => (object)(length == 4 ? BitConverter.ToInt32(v) / 10000m : ((long)BitConverter.ToInt32(v) << 32 | BitConverter.ToUInt32(v, 4)) / 10000m),
                });
            }
            case 0x6A: case 0x6C:
            {
                Byte(); Byte();
                int scale = Byte();
                int length = Byte();
                if (length == 0) return (name, null);
                bool positive = Byte() == 1;
                byte[] magnitude = Bytes(length - 1);
                var value = (decimal)new System.Numerics.BigInteger(magnitude, isUnsigned: true) / (decimal)Math.Pow(10, scale);
                return (name, positive ? value : -value);
            }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
            {
                int max = UInt16();
                if (type != 0xA5 && type != 0xAD) Bytes(5);
                byte[] data = max == 0xFFFF ? Plp() : Sized();
                if (data == null) return (name, null);
                if (type == 0xA5 || type == 0xAD) return (name, data);
                return (name, type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data));
            }
            case 0x63: case 0x23:
            {
                at += 4; Bytes(5);
                int length = BitConverter.ToInt32(Bytes(4));
                if (length == -1) return (name, null);
                byte[] data = Bytes(length);
                return (name, type == 0x63 ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data));
            }
            default:
                throw new NotSupportedException($"Parameter type 0x{type:X2} of {name}");
        }
    }

    byte[] Sized()
    {
        int length = UInt16();
        return length == 0xFFFF ? null : Bytes(length);
    }

    byte[] Plp()
    {
        ulong total = BitConverter.ToUInt64(Bytes(8));
        if (total == ulong.MaxValue) return null;
        var data = new MemoryStream();
        for (int chunk; (chunk = BitConverter.ToInt32(Bytes(4))) != 0;)
            data.Write(Bytes(chunk));
        return data.ToArray();
    }

    static string DateTime(byte[] v)
    {
        var value = new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v)).AddMilliseconds(BitConverter.ToUInt32(v, 4) * 10 / 3.0);
        return value.ToString("yyyy-MM-dd HH:mm:ss.fff");
    }
}
