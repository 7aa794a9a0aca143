// Stand-in for SQL Server, which can't be had here: a small TDS 7.4 server for Mono's SqlClient that
// runs each statement on a SQLite database through Mono.Data.Sqlite. It knows only what
// Return_medicine.aspx sends: pre-login, login, SQL batches, sp_executesql with string and int
// parameters, result rows (every column as nvarchar), row counts and errors.
// Usage: mono TdsServer.exe PORT DATABASE_FILE
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;

class TdsServer
{
    static SqliteConnection db;

    static void Main(string[] args)
    {
        db = new SqliteConnection("Data Source=" + args[1]);
        db.Open();
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            try
            {
                int type;
                byte[] message;
                while ((message = ReadMessage(stream, out type)) != null)
                {
                    MemoryStream reply = new MemoryStream();
                    // Only these four message types are answered. Any other type ends the
                    // connection, where SQL Server would answer it.
                    if (type == 0x12) PreLogin(reply);
                    else if (type == 0x10) Login(reply);
                    else if (type == 0x01) Batch(reply, message);
                    else if (type == 0x03) Rpc(reply, message);
                    else return;
                    WriteMessage(stream, reply.ToArray());
                }
            }
            catch (IOException) { }
        }
    }

    // A message is one or more packets; the last has bit 0x01 in its status.
    static byte[] ReadMessage(Stream stream, out int type)
    {
        MemoryStream data = new MemoryStream();
        type = 0;
        while (true)
        {
            byte[] header = ReadExactly(stream, 8);
            if (header == null) return null;
            type = header[0];
            int length = (header[2] << 8) | header[3];
            byte[] body = ReadExactly(stream, length - 8);
            if (body == null) return null;
            data.Write(body, 0, body.Length);
            if ((header[1] & 0x01) != 0) return data.ToArray();
        }
    }

    static byte[] ReadExactly(Stream stream, int count)
    {
        byte[] buffer = new byte[count];
        for (int read = 0, n; read < count; read += n)
            if ((n = stream.Read(buffer, read, count - read)) == 0) return null;
        return buffer;
    }

    static void WriteMessage(Stream stream, byte[] data)
    {
        int offset = 0, packet = 1;
        do
        {
            int size = Math.Min(4096 - 8, data.Length - offset);
            bool last = offset + size == data.Length;
            int length = size + 8;
            stream.Write(new byte[] { 0x04, (byte)(last ? 0x01 : 0x00), (byte)(length >> 8), (byte)length, 0, 0, (byte)packet++, 0 }, 0, 8);
            stream.Write(data, offset, size);
            offset += size;
        } while (offset < data.Length);
    }

    static void PreLogin(MemoryStream reply)
    {
        // VERSION at offset 11 (6 bytes), ENCRYPTION at offset 17 (1 byte: not supported), terminator.
        reply.Write(new byte[] { 0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 0x02 }, 0, 18);
    }

    static void Login(MemoryStream reply)
    {
        // The login message is never read, so any user name and password is accepted, unlike SQL
        // Server, which checks them.
        reply.Write(new byte[] { 0xE3, 0x08, 0x00, 0x07, 0x05, 0x09, 0x04, 0xD0, 0x00, 0x34, 0x00 }, 0, 11);
        BinaryWriter w = new BinaryWriter(reply);
        w.Write((byte)0xAD);
        w.Write((ushort)(1 + 4 + 1 + 2 * "TdsServer".Length + 4));
        w.Write(new byte[] { 0x01, 0x74, 0x00, 0x00, 0x04 });
        BVarChar(w, "TdsServer");
        w.Write(new byte[] { 1, 0, 0, 0 });
        Done(w, 0x00, 0, 0);
    }

    static int AllHeadersLength(byte[] message)
    {
        return BitConverter.ToInt32(message, 0);
    }

    // A SQL batch: the statement text alone, with no parameters.
    static void Batch(MemoryStream reply, byte[] message)
    {
        int start = AllHeadersLength(message);
        Execute(reply, Encoding.Unicode.GetString(message, start, message.Length - start), new Dictionary<string, object>());
    }

    // sp_executesql: the statement, its declarations, then the named parameters.
    static void Rpc(MemoryStream reply, byte[] message)
    {
        BinaryReader r = new BinaryReader(new MemoryStream(message));
        r.ReadBytes(AllHeadersLength(message));
        // The procedure name or ID is skipped unread, so every RPC runs as sp_executesql, unlike
        // SQL Server, which runs the procedure the request names.
        r.ReadBytes(4 + 2);
        string statement = null;
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        for (int i = 0; r.BaseStream.Position < message.Length; i++)
        {
            string name = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
            r.ReadByte();
            object value;
            byte type = r.ReadByte();
            if (type == 0xE7)
            {
                r.ReadBytes(2 + 5);
                ushort length = r.ReadUInt16();
                value = length == 0xFFFF ? (object)DBNull.Value : Encoding.Unicode.GetString(r.ReadBytes(length));
            }
            else if (type == 0x26)
            {
                r.ReadByte();
                byte length = r.ReadByte();
                value = length == 0 ? (object)DBNull.Value : length == 4 ? (object)r.ReadInt32() : r.ReadInt64();
            }
            else throw new NotSupportedException("parameter type 0x" + type.ToString("x2"));
            // The second parameter, the declarations, is dropped without being checked against the
            // values given.
            if (i == 0) statement = (string)value;
            else if (i > 1) parameters[name] = value;
        }
        Execute(reply, statement, parameters);
    }

    static void Execute(MemoryStream reply, string statement, Dictionary<string, object> parameters)
    {
        BinaryWriter w = new BinaryWriter(reply);
        lock (db)
        {
            try
            {
                using (SqliteCommand cmd = new SqliteCommand(statement, db))
                {
                    foreach (KeyValuePair<string, object> p in parameters)
                        cmd.Parameters.Add(new SqliteParameter(p.Key, p.Value));
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.FieldCount == 0)
                        {
                            Done(w, 0x10, 0x00, reader.RecordsAffected);
                            return;
                        }
                        w.Write((byte)0x81);
                        w.Write((ushort)reader.FieldCount);
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            w.Write(new byte[] { 0, 0, 0, 0, 0x01, 0x00, 0xE7, 0x40, 0x1F, 0x09, 0x04, 0xD0, 0x00, 0x34 });
                            BVarChar(w, reader.GetName(i));
                        }
                        long rows = 0;
                        for (; reader.Read(); rows++)
                        {
                            w.Write((byte)0xD1);
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                object value = reader.GetValue(i);
                                if (value is DBNull)
                                {
                                    w.Write((ushort)0xFFFF);
                                    continue;
                                }
                                byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                                w.Write((ushort)text.Length);
                                w.Write(text);
                            }
                        }
                        // Only the first result set is sent, where SQL Server would return every
                        // result set the statement produces.
                        Done(w, 0x10, 0xC1, rows);
                    }
                }
            }
            catch (Exception e)
            {
                reply.SetLength(0);
                byte[] text = Encoding.Unicode.GetBytes(e.Message);
                w.Write((byte)0xAA);
                w.Write((ushort)(4 + 1 + 1 + 2 + text.Length + 1 + 2 * "TdsServer".Length + 1 + 4));
                // Every failure gets this same number, state and class, whereas SQL Server reports
                // each error with its own number.
                w.Write(50000);
                w.Write((byte)1);
                w.Write((byte)16);
                w.Write((ushort)(text.Length / 2));
                w.Write(text);
                BVarChar(w, "TdsServer");
                w.Write((byte)0);
                w.Write(0);
                Done(w, 0x02, 0, 0);
            }
        }
    }

    static void BVarChar(BinaryWriter w, string s)
    {
        w.Write((byte)s.Length);
        w.Write(Encoding.Unicode.GetBytes(s));
    }

    static void Done(BinaryWriter w, ushort status, ushort command, long rows)
    {
        w.Write((byte)0xFD);
        w.Write(status);
        w.Write(command);
        w.Write(rows);
    }
}
