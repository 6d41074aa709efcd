// Stand-in for SQL Server, for CommonFunc's tests on machines that cannot have one. It listens
// on 127.0.0.1, speaks the part of TDS 7.4 that Mono's System.Data.SqlClient uses for
// SqlServerDBHelper's calls, and hands every statement to SQLite (Mono.Data.Sqlite) over the
// database file named on its command line, so that SQLite does the real work.
//   mono SqlServerStandIn.exe <database file> <port>
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: SqlServerStandIn.exe <database file> <port>");
                Environment.Exit(2);
            }
            // Listens on the loopback address only, each connection on its own background thread;
            // SQL Server can also accept connections from other machines.
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[1]));
            listener.Start();
            Console.WriteLine("listening on 127.0.0.1:" + args[1]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Thread thread = new Thread(new TdsSession(client, args[0]).Run);
                thread.IsBackground = true;
                thread.Start();
            }
        }
    }

    /// <summary>
    /// What a result column holds: bigint, float, nvarchar or varbinary.
    /// </summary>
    enum Kind { Integer, Real, Text, Blob }

    /// <summary>
    /// One client connection, with its own SQLite connection.
    /// </summary>
    class TdsSession
    {
        // packet types
        const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, TransactionManager = 0x0E, Login7 = 0x10, PreLogin = 0x12;
        // tokens that end a statement, a batch and a procedure call
        const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        // DONE status bits, and the command number of a SELECT
        const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20, CurCmdSelect = 0xC1;
        // SQL_Latin1_General_CP1_CI_AS, the collation that the client writes its character parameters with
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        // SqlCommand puts these around a statement whose schema or key information it asks for.
        static readonly Regex SetOption = new Regex(@"\bSET\s+(FMTONLY|NO_BROWSETABLE)\s+(ON|OFF)\s*;?", RegexOptions.IgnoreCase);

        readonly TcpClient client;
        readonly NetworkStream stream;
        readonly SqliteConnection db;
        bool fmtOnly, browseTable;
        long transactionId;

        public TdsSession(TcpClient client, string databaseFile)
        {
            this.client = client;
            stream = client.GetStream();
            db = new SqliteConnection("Data Source=" + databaseFile + ";Default Timeout=30");
        }

        public void Run()
        {
            try
            {
                db.Open();
                byte type;
                byte[] message;
                while ((message = ReadMessage(out type)) != null)
                {
                    TdsWriter w = new TdsWriter();
                    try
                    {
                        switch (type)
                        {
                            case PreLogin: WritePreLogin(w); break;
                            case Login7: WriteLogin(message, w); break;
                            case SqlBatch: ExecuteBatch(message, w); break;
                            case Rpc: ExecuteRpc(message, w); break;
                            case TransactionManager: ExecuteTransaction(message, w); break;
                            // Each message runs to completion before the next is read, so an
                            // attention only gets its acknowledgement and nothing is cancelled;
                            // SQL Server stops the running request first.
                            case Attention: w.Done(Done, DoneAttention, 0, 0); break;
                            default: throw new NotSupportedException("TDS packet type 0x" + type.ToString("X2"));
                        }
                    }
                    catch (Exception e)
                    {
                        w = new TdsWriter();
                        w.Error(e.Message);
                        w.Done(Done, DoneError, 0, 0);
                    }
                    Send(w.ToArray());
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                db.Dispose();
                client.Close();
            }
        }

        /// <summary>
        /// The payload of the packets up to the one that ends the message, or null at the end of
        /// the stream. The reset bit of a pooled connection's first packet is ignored.
        /// </summary>
        byte[] ReadMessage(out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            while (true)
            {
                if (!ReadFully(header))
                {
                    return null;
                }
                type = header[0];
                byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(body))
                {
                    return null;
                }
                message.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0)
                {
                    return message.ToArray();
                }
            }
        }

        bool ReadFully(byte[] buffer)
        {
            int offset = 0;
            while (offset < buffer.Length)
            {
                int n = stream.Read(buffer, offset, buffer.Length - offset);
                if (n <= 0)
                {
                    return false;
                }
                offset += n;
            }
            return true;
        }

        void Send(byte[] payload)
        {
            // Replies are always cut into 4096-byte packets, whatever packet size the login asked
            // for; SQL Server uses the size agreed at login.
            const int packetSize = 4096;
            int offset = 0;
            byte packetId = 1;
            do
            {
                int n = Math.Min(packetSize - 8, payload.Length - offset);
                byte[] packet = new byte[n + 8];
                packet[0] = Reply;
                packet[1] = (byte)(offset + n == payload.Length ? 0x01 : 0x00);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                packet[5] = 51;
                packet[6] = packetId++;
                Buffer.BlockCopy(payload, offset, packet, 8, n);
                stream.Write(packet, 0, packet.Length);
                offset += n;
            }
            while (offset < payload.Length);
        }

        static void WritePreLogin(TdsWriter w)
        {
            // VERSION, ENCRYPTION (not supported, so the login comes in clear), INSTOPT, MARS (off)
            byte[] tokens = { 0x00, 0x01, 0x02, 0x04 };
            byte[][] values = { new byte[] { 12, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[] { 0 } };
            int offset = tokens.Length * 5 + 1;
            for (int i = 0; i < tokens.Length; i++)
            {
                w.Byte(tokens[i]);
                w.UShortBigEndian(offset);
                w.UShortBigEndian(values[i].Length);
                offset += values[i].Length;
            }
            w.Byte(0xFF);
            foreach (byte[] value in values)
            {
                w.Bytes(value);
            }
        }

        static void WriteLogin(byte[] login, TdsWriter w)
        {
            // LOGIN7 holds the database name's offset and length at bytes 68 and 70.
            int offset = BitConverter.ToUInt16(login, 68), length = BitConverter.ToUInt16(login, 70);
            // User name and password in LOGIN7 are never read, so every login is accepted, unlike
            // SQL Server, which checks them and refuses a wrong one.
            string database = length > 0 ? Encoding.Unicode.GetString(login, offset, length * 2) : "master";
            // The database named at login is only echoed back in this ENVCHANGE; every session
            // works on the one SQLite file from the command line, where SQL Server would switch to
            // that database or refuse it.
            w.EnvChange(1, TdsWriter.BVarChar(database), TdsWriter.BVarChar("master"));
            w.EnvChange(7, TdsWriter.BVarBinary(Collation), TdsWriter.BVarBinary(new byte[0]));
            // LOGINACK: SQL language, TDS 7.4, program name and version 12.0.2000
            TdsWriter ack = new TdsWriter();
            ack.Byte(1);
            ack.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            ack.Bytes(TdsWriter.BVarChar("SqlServerStandIn"));
            ack.Bytes(new byte[] { 12, 0, 0x07, 0xD0 });
            w.Token(0xAD, ack);
            w.Done(Done, 0, 0, 0);
        }

        void ExecuteBatch(byte[] message, TdsWriter w)
        {
            // The text follows ALL_HEADERS, whose first four bytes give its length.
            int start = BitConverter.ToInt32(message, 0);
            // The text reaches SQLite unchanged, so only SQL that SQLite understands runs; T-SQL
            // that SQLite lacks fails with SQLite's message, where SQL Server would run it.
            Execute(Encoding.Unicode.GetString(message, start, message.Length - start), new List<KeyValuePair<string, object>>(), w, Done);
            w.Done(Done, 0, 0, 0);
        }

        void ExecuteRpc(byte[] message, TdsWriter w)
        {
            TdsReader r = new TdsReader(message, BitConverter.ToInt32(message, 0));
            int nameLength = r.UShort();
            string procedure = nameLength == 0xFFFF ? "#" + r.UShort() : r.Unicode(nameLength);
            r.UShort();
            List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
            while (!r.End)
            {
                string name = r.Unicode(r.Byte());
                // Each parameter's status byte is skipped, so output parameters never come back,
                // unlike SQL Server, which returns them after the call.
                r.Byte();
                parameters.Add(new KeyValuePair<string, object>(name, r.Value()));
            }
            // sp_executesql (procedure 10) takes the statement, the parameters' declarations, and
            // then the parameters' values, which SQLite binds by name.
            if ((procedure == "#10" || procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) && parameters.Count > 0)
            {
                Execute(Convert.ToString(parameters[0].Value), parameters.Skip(2).ToList(), w, DoneInProc);
            }
            else
            {
                // Any procedure other than sp_executesql is reported as missing, even system
                // procedures that SQL Server has.
                w.Error("Could not find stored procedure '" + procedure + "'.");
                w.Done(DoneInProc, DoneMore | DoneError, 0, 0);
            }
            // RETURNSTATUS 0
            w.Byte(0x79);
            w.Int(0);
            w.Done(DoneProc, 0, 0, 0);
        }

        void ExecuteTransaction(byte[] message, TdsWriter w)
        {
            // Requests 5, 7 and 8 begin, commit and roll back; the transaction's descriptor goes
            // back to the client in an ENVCHANGE.
            int request = BitConverter.ToUInt16(message, BitConverter.ToInt32(message, 0));
            byte[] none = TdsWriter.BVarBinary(new byte[0]);
            switch (request)
            {
                case 5:
                    ExecuteSqlite("BEGIN");
                    transactionId++;
                    w.EnvChange(8, TdsWriter.BVarBinary(BitConverter.GetBytes(transactionId)), none);
                    break;
                case 7:
                    ExecuteSqlite("COMMIT");
                    w.EnvChange(9, none, TdsWriter.BVarBinary(BitConverter.GetBytes(transactionId)));
                    break;
                case 8:
                    ExecuteSqlite("ROLLBACK");
                    w.EnvChange(10, none, TdsWriter.BVarBinary(BitConverter.GetBytes(transactionId)));
                    break;
                default:
                    // Only begin, commit and roll back are served; any other transaction manager
                    // request, such as saving a transaction point, throws here, where SQL Server
                    // carries it out.
                    throw new NotSupportedException("transaction manager request " + request);
            }
            w.Done(Done, 0, 0, 0);
        }

        void ExecuteSqlite(string sql)
        {
            using (SqliteCommand cmd = new SqliteCommand(sql, db))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Keeps the SET FMTONLY and SET NO_BROWSETABLE options of the text, and hands the
        /// statements between them to SQLite with the options in force at that point.
        /// </summary>
        void Execute(string sql, List<KeyValuePair<string, object>> parameters, TdsWriter w, byte doneToken)
        {
            int position = 0;
            foreach (Match m in SetOption.Matches(sql))
            {
                ExecuteStatements(sql.Substring(position, m.Index - position), parameters, w, doneToken);
                bool on = m.Groups[2].Value.ToUpperInvariant() == "ON";
                if (m.Groups[1].Value.ToUpperInvariant() == "FMTONLY")
                {
                    fmtOnly = on;
                }
                else
                {
                    browseTable = on;
                }
                position = m.Index + m.Length;
            }
            ExecuteStatements(sql.Substring(position), parameters, w, doneToken);
        }

        void ExecuteStatements(string sql, List<KeyValuePair<string, object>> parameters, TdsWriter w, byte doneToken)
        {
            if (sql.Trim().Trim(';').Trim().Length == 0)
            {
                return;
            }
            try
            {
                using (SqliteCommand cmd = new SqliteCommand(sql, db))
                {
                    foreach (KeyValuePair<string, object> p in parameters)
                    {
                        cmd.Parameters.Add(new SqliteParameter(p.Key, p.Value));
                    }
                    CommandBehavior behavior = (fmtOnly ? CommandBehavior.SchemaOnly : CommandBehavior.Default) | (browseTable ? CommandBehavior.KeyInfo : CommandBehavior.Default);
                    using (SqliteDataReader reader = cmd.ExecuteReader(behavior))
                    {
                        bool changes = false;
                        do
                        {
                            if (reader.FieldCount == 0)
                            {
                                changes = true;
                            }
                            else
                            {
                                WriteResult(reader, w, doneToken);
                            }
                        }
                        while (reader.NextResult());
                        reader.Close();
                        // The rows that the statements without a result changed.
                        if (changes || reader.RecordsAffected > 0)
                        {
                            // All statements of one piece of text that return no result share one
                            // DONE with SQLite's total count, where SQL Server sends a DONE for
                            // each statement.
                            w.Done(doneToken, DoneMore | DoneCount, 0, reader.RecordsAffected);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                w.Error(e.Message.Replace(Environment.NewLine, " "));
                w.Done(doneToken, DoneMore | DoneError, 0, 0);
            }
        }

        static Kind KindOf(Type type)
        {
            if (type == typeof(byte[]))
            {
                return Kind.Blob;
            }
            if (type == typeof(long) || type == typeof(int) || type == typeof(short) || type == typeof(byte) || type == typeof(bool))
            {
                return Kind.Integer;
            }
            if (type == typeof(double) || type == typeof(float) || type == typeof(decimal))
            {
                return Kind.Real;
            }
            return Kind.Text;
        }

        /// <summary>
        /// One result: COLMETADATA typed from SQLite's values (from the declared types when there
        /// are none), in browse mode TABNAME and COLINFO, the rows unless FMTONLY is on, and DONE.
        /// </summary>
        void WriteResult(SqliteDataReader reader, TdsWriter w, byte doneToken)
        {
            int n = reader.FieldCount;
            DataTable schema = browseTable ? reader.GetSchemaTable() : null;
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] row = new object[n];
                for (int i = 0; i < n; i++)
                {
                    row[i] = reader.GetValue(i);
                    // A declared REAL or NUMERIC type comes back as Single or Decimal; SQLite holds a double.
                    if (row[i] is float || row[i] is decimal)
                    {
                        row[i] = reader.GetDouble(i);
                    }
                }
                rows.Add(row);
            }

            Kind[] kinds = new Kind[n];
            bool[] max = new bool[n];
            w.Byte(0x81);
            w.UShort(n);
            for (int i = 0; i < n; i++)
            {
                Kind? kind = null;
                foreach (object[] row in rows)
                {
                    if (row[i] is DBNull)
                    {
                        continue;
                    }
                    Kind k = KindOf(row[i].GetType());
                    if (kind == null || kind == k)
                    {
                        kind = k;
                    }
                    else
                    {
                        // integers and reals together are reals; any other mix is text
                        kind = (kind == Kind.Integer || kind == Kind.Real) && (k == Kind.Integer || k == Kind.Real) ? Kind.Real : Kind.Text;
                    }
                    max[i] |= row[i] is string && ((string)row[i]).Length > 4000 || row[i] is byte[] && ((byte[])row[i]).Length > 8000;
                }
                kinds[i] = kind ?? KindOf(reader.GetFieldType(i));
                w.Int(0);
                // nullable, and updatable (0x08), so that SqlCommandBuilder writes the column
                w.UShort(0x01 | 0x08);
                switch (kinds[i])
                {
                    // Every column is typed as bigint, float, nvarchar or varbinary and flagged
                    // nullable and updatable, whatever the table declares; SQL Server reports the
                    // declared type, such as int or datetime, and the column's real flags.
                    case Kind.Integer: w.Byte(0x26); w.Byte(8); break;
                    case Kind.Real: w.Byte(0x6D); w.Byte(8); break;
                    case Kind.Text: w.Byte(0xE7); w.UShort(max[i] ? 0xFFFF : 8000); w.Bytes(Collation); break;
                    default: w.Byte(0xA5); w.UShort(max[i] ? 0xFFFF : 8000); break;
                }
                w.Bytes(TdsWriter.BVarChar(reader.GetName(i)));
            }

            if (schema != null)
            {
                WriteBrowseInfo(reader, schema, w);
            }
            if (!fmtOnly)
            {
                foreach (object[] row in rows)
                {
                    w.Byte(0xD1);
                    for (int i = 0; i < n; i++)
                    {
                        w.Value(kinds[i], max[i], row[i]);
                    }
                }
            }
            w.Done(doneToken, DoneMore | DoneCount, CurCmdSelect, fmtOnly ? 0 : rows.Count);
        }

        /// <summary>
        /// TABNAME names the base tables and COLINFO ties each column to its table, base column
        /// and key flag, from SQLite's column metadata; SqlCommandBuilder builds its commands from them.
        /// </summary>
        static void WriteBrowseInfo(SqliteDataReader reader, DataTable schema, TdsWriter w)
        {
            List<string> tables = new List<string>();
            TdsWriter tableNames = new TdsWriter();
            TdsWriter columns = new TdsWriter();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                DataRow info = schema.Rows[i];
                string table = info["BaseTableName"] as string;
                string baseColumn = info["BaseColumnName"] as string;
                int tableNumber = 0;
                if (!string.IsNullOrEmpty(table))
                {
                    if (!tables.Contains(table))
                    {
                        tables.Add(table);
                        tableNames.Byte(1);
                        tableNames.UShort(table.Length);
                        tableNames.Bytes(Encoding.Unicode.GetBytes(table));
                    }
                    tableNumber = tables.IndexOf(table) + 1;
                }
                bool differentName = !string.IsNullOrEmpty(baseColumn) && baseColumn != reader.GetName(i);
                // status: 0x04 expression, 0x08 key, 0x20 a base column name follows
                columns.Byte(i + 1);
                columns.Byte(tableNumber);
                columns.Byte((tableNumber == 0 ? 0x04 : 0) | (true.Equals(info["IsKey"]) ? 0x08 : 0) | (differentName ? 0x20 : 0));
                if (differentName)
                {
                    columns.Bytes(TdsWriter.BVarChar(baseColumn));
                }
            }
            w.Token(0xA4, tableNames);
            w.Token(0xA5, columns);
        }
    }

    /// <summary>
    /// Writes TDS tokens, little-endian.
    /// </summary>
    class TdsWriter
    {
        readonly MemoryStream buffer = new MemoryStream();
        readonly BinaryWriter writer;

        public TdsWriter()
        {
            writer = new BinaryWriter(buffer);
        }

        public byte[] ToArray()
        {
            writer.Flush();
            return buffer.ToArray();
        }

        public void Byte(int value) { writer.Write((byte)value); }
        public void UShort(int value) { writer.Write((ushort)value); }
        public void Int(int value) { writer.Write(value); }
        public void Bytes(byte[] value) { writer.Write(value); }

        public void UShortBigEndian(int value)
        {
            writer.Write((byte)(value >> 8));
            writer.Write((byte)value);
        }

        /// <summary>
        /// A token whose body's length comes after it as two bytes.
        /// </summary>
        public void Token(byte token, TdsWriter body)
        {
            byte[] bytes = body.ToArray();
            Byte(token);
            UShort(bytes.Length);
            Bytes(bytes);
        }

        public static byte[] BVarChar(string value)
        {
            byte[] text = Encoding.Unicode.GetBytes(value);
            byte[] result = new byte[text.Length + 1];
            result[0] = (byte)value.Length;
            Buffer.BlockCopy(text, 0, result, 1, text.Length);
            return result;
        }

        public static byte[] BVarBinary(byte[] value)
        {
            byte[] result = new byte[value.Length + 1];
            result[0] = (byte)value.Length;
            Buffer.BlockCopy(value, 0, result, 1, value.Length);
            return result;
        }

        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            TdsWriter body = new TdsWriter();
            body.Byte(type);
            body.Bytes(newValue);
            body.Bytes(oldValue);
            Token(0xE3, body);
        }

        public void Done(byte token, ushort status, ushort curCmd, long rowCount)
        {
            Byte(token);
            writer.Write(status);
            writer.Write(curCmd);
            writer.Write(rowCount);
        }

        /// <summary>
        /// ERROR of class 16, for which the client raises SqlException.
        /// </summary>
        public void Error(string message)
        {
            TdsWriter body = new TdsWriter();
            body.Int(50000);
            body.Byte(1);
            body.Byte(16);
            body.UShort(message.Length);
            body.Bytes(Encoding.Unicode.GetBytes(message));
            body.Bytes(BVarChar("SqlServerStandIn"));
            body.Bytes(BVarChar(""));
            body.Int(1);
            Token(0xAA, body);
        }

        /// <summary>
        /// A row's value; the values of max columns are written as PLP chunks.
        /// </summary>
        public void Value(Kind kind, bool max, object value)
        {
            if (value is DBNull)
            {
                if (kind == Kind.Integer || kind == Kind.Real)
                {
                    Byte(0);
                }
                else if (max)
                {
                    writer.Write(ulong.MaxValue);
                }
                else
                {
                    UShort(0xFFFF);
                }
                return;
            }
            switch (kind)
            {
                case Kind.Integer:
                    Byte(8);
                    writer.Write(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                    return;
                case Kind.Real:
                    Byte(8);
                    writer.Write(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    return;
            }
            // A DateTime goes out as nvarchar text in the format below, not as a datetime, so a
            // client reading the column gets a string where SQL Server would give a DateTime.
            byte[] data = kind == Kind.Blob ? (byte[])value : Encoding.Unicode.GetBytes(value is DateTime
                ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture)
                : Convert.ToString(value, CultureInfo.InvariantCulture));
            if (max)
            {
                writer.Write((ulong)data.Length);
                if (data.Length > 0)
                {
                    writer.Write(data.Length);
                    Bytes(data);
                }
                writer.Write(0);
            }
            else
            {
                UShort(data.Length);
                Bytes(data);
            }
        }
    }

    /// <summary>
    /// Reads an RPC request's parameters.
    /// </summary>
    class TdsReader
    {
        readonly byte[] data;
        int position;

        public TdsReader(byte[] data, int position)
        {
            this.data = data;
            this.position = position;
        }

        public bool End
        {
            get { return position >= data.Length; }
        }

        public int Byte() { return data[position++]; }
        public int UShort() { position += 2; return BitConverter.ToUInt16(data, position - 2); }
        public int Int() { position += 4; return BitConverter.ToInt32(data, position - 4); }

        public byte[] Bytes(int count)
        {
            byte[] result = new byte[count];
            Buffer.BlockCopy(data, position, result, 0, count);
            position += count;
            return result;
        }

        public string Unicode(int chars)
        {
            return Encoding.Unicode.GetString(Bytes(chars * 2));
        }

        /// <summary>
        /// A parameter's TYPE_INFO and value, as a value that SQLite binds.
        /// </summary>
        public object Value()
        {
            int type = Byte();
            int length;
            switch (type)
            {
                case 0x26: // INTN
                    Byte();
                    length = Byte();
                    if (length == 0) return DBNull.Value;
                    byte[] integer = new byte[8];
                    Buffer.BlockCopy(Bytes(length), 0, integer, 0, length);
                    long number = BitConverter.ToInt64(integer, 0);
                    // TINYINT is unsigned; the wider ones are signed.
                    return length == 1 ? number : length == 2 ? (short)number : length == 4 ? (int)number : number;
                case 0x68: // BITN
                    Byte();
                    return Byte() == 0 ? (object)DBNull.Value : (long)Byte();
                case 0x6D: // FLTN
                    Byte();
                    length = Byte();
                    if (length == 0) return DBNull.Value;
                    return length == 4 ? BitConverter.ToSingle(Bytes(4), 0) : BitConverter.ToDouble(Bytes(8), 0);
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN
                    Byte();
                    Byte();
                    int scale = Byte();
                    length = Byte();
                    if (length == 0) return DBNull.Value;
                    bool positive = Byte() == 1;
                    byte[] magnitude = new byte[16];
                    Buffer.BlockCopy(Bytes(length - 1), 0, magnitude, 0, length - 1);
                    // DECIMAL and NUMERIC parameters are bound as double, so digits beyond a
                    // double's precision are lost, where SQL Server keeps the exact decimal.
                    return (double)new decimal(BitConverter.ToInt32(magnitude, 0), BitConverter.ToInt32(magnitude, 4), BitConverter.ToInt32(magnitude, 8), !positive, (byte)scale);
                case 0x6F: // DATETIMN: days since 1900 and three-hundredths of a second, or days and minutes
                    Byte();
                    length = Byte();
                    if (length == 0) return DBNull.Value;
                    if (length == 4) return new DateTime(1900, 1, 1).AddDays(UShort()).AddMinutes(UShort());
                    return new DateTime(1900, 1, 1).AddDays(Int()).AddMilliseconds((uint)Int() * 10 / 3.0);
                case 0x24: // GUIDN
                    Byte();
                    // A uniqueidentifier parameter is bound as its text form, not as a GUID as SQL
                    // Server stores it.
                    return Byte() == 0 ? (object)DBNull.Value : new Guid(Bytes(16)).ToString();
                case 0xE7: // NVARCHAR
                case 0xEF: // NCHAR
                case 0xA7: // VARCHAR
                case 0xAF: // CHAR
                case 0xA5: // VARBINARY
                case 0xAD: // BINARY
                    length = UShort();
                    if (type != 0xA5 && type != 0xAD) Bytes(5);
                    return Text(type, length == 0xFFFF ? Plp() : ShortLengthBytes());
                case 0x63: // NTEXT
                case 0x23: // TEXT
                case 0x22: // IMAGE
                    Int();
                    if (type != 0x22) Bytes(5);
                    length = Int();
                    return Text(type, length == -1 ? null : Bytes(length));
                default:
                    throw new NotSupportedException("TDS type 0x" + type.ToString("X2"));
            }
        }

        byte[] ShortLengthBytes()
        {
            int length = UShort();
            return length == 0xFFFF ? null : Bytes(length);
        }

        byte[] Plp()
        {
            long total = BitConverter.ToInt64(Bytes(8), 0);
            if (total == -1) return null;
            MemoryStream value = new MemoryStream();
            int chunk;
            while ((chunk = Int()) != 0)
            {
                value.Write(Bytes(chunk), 0, chunk);
            }
            return value.ToArray();
        }

        static object Text(int type, byte[] bytes)
        {
            if (bytes == null) return DBNull.Value;
            switch (type)
            {
                case 0xE7: case 0xEF: case 0x63: return Encoding.Unicode.GetString(bytes);
                case 0xA7: case 0xAF: case 0x23: return Encoding.GetEncoding(1252).GetString(bytes);
                default: return bytes;
            }
        }
    }
}
