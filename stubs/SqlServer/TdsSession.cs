// Stand-in for SQL Server: one client's TDS session (MS-TDS 7.4, no encryption), each request
// handed on to the session's own PostgreSQL connection (Npgsql).
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
    /// <summary>
    ///     Serves one TDS client: PRELOGIN, LOGIN7, SQL batches, RPC (procedures and sp_executesql), attention.
    /// </summary>
    internal class TdsSession
    {
        private const byte ColMetadata = 0x81, Row = 0xD1, Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        private const byte EnvChange = 0xE3, LoginAck = 0xAD, Error = 0xAA, ReturnStatus = 0x79;
        private const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;
        private const ushort CmdSelect = 0xC1, CmdUpdate = 0xC5, CmdExecute = 0xE0;
        private const int GenericError = 50000;
        /// <summary>SQL_Latin1_General_CP1_CI_AS, sent with every string column.</summary>
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly DateTime DateTimeBase = new DateTime(1900, 1, 1);
        private static readonly Regex UseStatement =
            new Regex(@"^\s*use\s+(?:\[([^\]]+)\]|""([^""]+)""|([^\s;]+))\s*;?\s*$", RegexOptions.IgnoreCase);

        private readonly TcpClient _client;
        private readonly NetworkStream _stream;
        private readonly string _pgHost;
        private readonly int _pgPort;
        private NpgsqlConnection _pg;
        private string _user, _password, _loginDatabase, _database;
        private int _packetSize = 4096;
        private byte _packetId;

        public TdsSession(TcpClient client, string pgHost, int pgPort)
        {
            _client = client;
            _stream = client.GetStream();
            _pgHost = pgHost;
            _pgPort = pgPort;
        }

        public void Run()
        {
            try
            {
                byte type, status;
                byte[] message;
                while ((message = ReadMessage(out type, out status)) != null)
                {
                    switch (type)
                    {
                        // Unlike SQL Server, which can encrypt the login or the whole connection
                        // with TLS, this stub never encrypts, so a client that insists on
                        // encryption cannot connect.
                        case 0x12: // PRELOGIN: VERSION, ENCRYPTION (2 = not supported), INSTOPT (0 = ok), MARS (off)
                            Send(new MemoryStream(new byte[]
                            {
                                0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF,
                                12, 0, 0x0F, 0xA0, 0, 0, 2, 0, 0
                            }));
                            break;
                        case 0x10:
                            if (!Login(message)) return;
                            break;
                        case 0x01:
                            ResetIfAsked(status);
                            Batch(message);
                            break;
                        case 0x03:
                            ResetIfAsked(status);
                            Rpc(message);
                            break;
                        // Unlike SQL Server, nothing is cancelled here: the DONE with the
                        // attention flag only acknowledges the request.
                        case 0x06: // attention: every request is answered in full before the next is read
                            Send(Tokens(w => WriteDone(w, Done, DoneAttn, 0, 0)));
                            break;
                        // Message types that SQL Server accepts, such as bulk load and transaction
                        // manager requests, get only this error here.
                        default:
                            Send(Tokens(w =>
                            {
                                WriteError(w, GenericError, 16, "Unsupported TDS message type 0x" + type.ToString("X2"));
                                WriteDone(w, Done, DoneError, 0, 0);
                            }));
                            break;
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
            }
            finally
            {
                if (_pg != null) _pg.Dispose();
                _client.Close();
            }
        }

        /// <summary>
        /// Only the SQL login's name and password are read, and PostgreSQL checks them, so it must
        /// know the same user and password; SQL Server also accepts integrated Windows
        /// authentication, which this stub does not handle.
        /// </summary>
        private bool Login(byte[] m)
        {
            _user = LoginString(m, 40);
            int offset = BitConverter.ToUInt16(m, 44);
            byte[] password = new byte[BitConverter.ToUInt16(m, 46) * 2];
            for (int i = 0; i < password.Length; i++)
            {
                int b = m[offset + i] ^ 0xA5;
                password[i] = (byte)((b << 4) | (b >> 4));
            }
            _password = Encoding.Unicode.GetString(password);
            string database = LoginString(m, 68);
            // An empty database gives master here, whereas SQL Server opens the login's default
            // database, which need not be master.
            if (database.Length == 0) database = "master";
            try
            {
                _pg = Open(database);
            }
            catch (Exception ex)
            {
                PostgresException pgEx = ex as PostgresException;
                Send(Tokens(w =>
                {
                    WriteError(w, pgEx != null && pgEx.SqlState == "3D000" ? 4060 : 18456, 14, MessageOf(ex));
                    WriteDone(w, Done, DoneError, 0, 0);
                }));
                return false;
            }
            _loginDatabase = _database = database;
            int packetSize = Math.Max(512, Math.Min(32767, BitConverter.ToInt32(m, 8)));
            Send(Tokens(w =>
            {
                WriteEnvChange(w, 1, database, "master");
                w.Write(EnvChange);
                w.Write((ushort)8);
                w.Write((byte)7);
                w.Write((byte)5);
                w.Write(Collation);
                w.Write((byte)0);
                WriteEnvChange(w, 2, "us_english", "");
                byte[] program = Encoding.Unicode.GetBytes("SQL Server stand-in");
                w.Write(LoginAck);
                w.Write((ushort)(10 + program.Length));
                w.Write((byte)1);
                w.Write(new byte[] { 0x74, 0, 0, 4 });
                w.Write((byte)(program.Length / 2));
                w.Write(program);
                w.Write(new byte[] { 12, 0, 0x0F, 0xA0 });
                WriteEnvChange(w, 4, packetSize.ToString(CultureInfo.InvariantCulture), _packetSize.ToString(CultureInfo.InvariantCulture));
                WriteDone(w, Done, 0, 0, 0);
            }));
            _packetSize = packetSize;
            return true;
        }

        /// <summary>Opens a PostgreSQL connection as the login's user; `master` is PostgreSQL's `postgres`.</summary>
        private NpgsqlConnection Open(string database)
        {
            NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder
            {
                Host = _pgHost,
                Port = _pgPort,
                Username = _user,
                Password = _password,
                Database = database.Equals("master", StringComparison.OrdinalIgnoreCase) ? "postgres" : database.ToLowerInvariant(),
                Pooling = false
            };
            NpgsqlConnection connection = new NpgsqlConnection(builder.ConnectionString);
            try
            {
                connection.Open();
            }
            catch
            {
                connection.Dispose();
                throw;
            }
            return connection;
        }

        private void SwitchTo(string database)
        {
            NpgsqlConnection connection = Open(database);
            _pg.Dispose();
            _pg = connection;
            _database = database;
        }

        /// <summary>A pooled client's reset flag returns the session to its login database.</summary>
        private void ResetIfAsked(byte status)
        {
            // Bits 0x08 and 0x10 of the status are the two reset flags; unlike SQL Server, whose
            // reset also drops temporary tables, SET options and other session state, this stub
            // only switches back to the login database.
            if ((status & 0x18) != 0 && _database != _loginDatabase)
            {
                SwitchTo(_loginDatabase);
            }
        }

        private void Batch(byte[] m)
        {
            int headers = BitConverter.ToInt32(m, 0);
            string sql = Encoding.Unicode.GetString(m, headers, m.Length - headers);
            // Only a batch that is nothing but one USE statement switches the database; SQL Server
            // also honours USE among other statements of a batch, but here such a batch goes to
            // PostgreSQL unchanged.
            Match use = UseStatement.Match(sql);
            if (!use.Success)
            {
                Execute(sql, new List<NpgsqlParameter>(), false, false);
                return;
            }
            string database = use.Groups[1].Success ? use.Groups[1].Value : use.Groups[2].Success ? use.Groups[2].Value : use.Groups[3].Value;
            Send(Tokens(w =>
            {
                try
                {
                    string old = _database;
                    SwitchTo(database);
                    WriteEnvChange(w, 1, database, old);
                    WriteDone(w, Done, 0, 0, 0);
                }
                catch (Exception ex)
                {
                    WriteError(w, 911, 16, MessageOf(ex));
                    WriteDone(w, Done, DoneError, 0, 0);
                }
            }));
        }

        private void Rpc(byte[] m)
        {
            BinaryReader b = new BinaryReader(new MemoryStream(m));
            b.BaseStream.Position = b.ReadInt32();
            ushort nameLength = b.ReadUInt16();
            // Of the numbered system procedures that SQL Server knows (sp_prepare, sp_prepexec,
            // sp_cursor and others), only 10, sp_executesql, is recognised; any other id becomes a
            // name that the later function call cannot run.
            string name = nameLength == 0xFFFF
                ? (b.ReadUInt16() == 10 ? "sp_executesql" : "unsupported procedure id")
                : Encoding.Unicode.GetString(b.ReadBytes(nameLength * 2));
            b.ReadUInt16(); // option flags
            List<NpgsqlParameter> parameters = new List<NpgsqlParameter>();
            try
            {
                // A byte 0x80/0xFF would start a further batched RPC: only the first is served.
                while (b.BaseStream.Position < m.Length && m[b.BaseStream.Position] < 0x80)
                {
                    // SQL Server compares names without trailing blanks: "@EventId " names @EventId.
                    string parameterName = Encoding.Unicode.GetString(b.ReadBytes(b.ReadByte() * 2)).TrimStart('@').TrimEnd();
                    b.ReadByte(); // status flags: output parameters get no value back
                    NpgsqlParameter parameter = ReadValue(b);
                    parameter.ParameterName = parameterName;
                    parameters.Add(parameter);
                }
            }
            catch (NotSupportedException ex)
            {
                Send(Tokens(w =>
                {
                    WriteError(w, GenericError, 16, ex.Message);
                    WriteDone(w, DoneProc, DoneError, 0, 0);
                }));
                return;
            }

            if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                // @stmt, @params (the declarations), then the values named as in the statement.
                string statement = parameters.Count > 0 ? parameters[0].Value as string : null;
                // The @params declarations are dropped, so each value's type comes from the
                // statement and from ReadValue, not from the declared T-SQL types as in SQL
                // Server.
                Execute(statement ?? "", parameters.GetRange(Math.Min(2, parameters.Count), Math.Max(0, parameters.Count - 2)), true, false);
                return;
            }

            // mst_sp_Foo @A, @BarBaz  ->  SELECT * FROM dbo.mst_sp_foo("a" => @p0, "barbaz" => @p1)
            string function = name.Replace("[", "").Replace("]", "").ToLowerInvariant();
            if (function.IndexOf('.') < 0) function = "dbo." + function;
            StringBuilder sql = new StringBuilder("SELECT * FROM ").Append(function).Append('(');
            for (int i = 0; i < parameters.Count; i++)
            {
                if (i > 0) sql.Append(", ");
                sql.Append('"').Append(parameters[i].ParameterName.ToLowerInvariant()).Append("\" => @p").Append(i);
                parameters[i].ParameterName = "p" + i;
            }
            Execute(sql.Append(')').ToString(), parameters, true, true);
        }

        /// <summary>
        ///     Runs SQL on PostgreSQL and answers its result sets, the rows that INSERT/UPDATE/DELETE changed,
        ///     and errors. A procedure's single `rowcount` column is answered as a row count, not a result set.
        /// </summary>
        private void Execute(string sql, List<NpgsqlParameter> parameters, bool rpc, bool procedure)
        {
            byte done = rpc ? DoneInProc : Done;
            ushort final = 0;
            MemoryStream tokens = Tokens(w =>
            {
                try
                {
                    using (NpgsqlCommand command = new NpgsqlCommand(sql, _pg))
                    {
                        command.CommandTimeout = 0; // the client keeps its own timeout
                        foreach (NpgsqlParameter parameter in parameters) command.Parameters.Add(parameter);
                        using (NpgsqlDataReader reader = command.ExecuteReader())
                        {
                            do
                            {
                                if (reader.FieldCount == 0) continue;
                                bool rowCount = procedure && reader.FieldCount == 1 && reader.GetName(0).Equals("rowcount", StringComparison.OrdinalIgnoreCase);
                                if (rowCount || (procedure && reader.FieldCount == 1 && reader.GetDataTypeName(0) == "void"))
                                {
                                    long count = 0;
                                    while (reader.Read())
                                    {
                                        if (rowCount && !reader.IsDBNull(0)) count += Convert.ToInt64(reader.GetValue(0));
                                    }
                                    if (rowCount) WriteDone(w, done, DoneMore | DoneCount, CmdUpdate, count);
                                    continue;
                                }
                                WriteResultSet(w, reader, done);
                            }
                            while (reader.NextResult());

                            long changed = -1;
                            foreach (NpgsqlStatement statement in reader.Statements)
                            {
                                if (statement.StatementType == StatementType.Insert || statement.StatementType == StatementType.Update ||
                                    statement.StatementType == StatementType.Delete)
                                {
                                    // The changed rows of all INSERT, UPDATE and DELETE statements
                                    // go out as one summed count after every result set, whereas
                                    // SQL Server sends a DONE with each statement's own count as
                                    // that statement finishes; for example, two updates of 2 and 3
                                    // rows are answered as one count of 5.
                                    changed = Math.Max(changed, 0) + (long)statement.Rows;
                                }
                            }
                            if (changed >= 0) WriteDone(w, done, DoneMore | DoneCount, CmdUpdate, changed);
                        }
                    }
                }
                catch (Exception ex) when (!(ex is IOException))
                {
                    WriteError(w, GenericError, 16, MessageOf(ex));
                    final = DoneError;
                }
                if (rpc)
                {
                    // The return status is always 0 and output parameters get no RETURNVALUE
                    // token, whereas SQL Server sends the procedure's RETURN value and its output
                    // parameters.
                    w.Write(ReturnStatus);
                    w.Write(0);
                    WriteDone(w, DoneProc, final, CmdExecute, 0);
                }
                else
                {
                    WriteDone(w, Done, final, 0, 0);
                }
            });
            Send(tokens);
        }

        private static void WriteResultSet(BinaryWriter w, NpgsqlDataReader reader, byte done)
        {
            int columns = reader.FieldCount;
            Type[] types = new Type[columns];
            w.Write(ColMetadata);
            w.Write((ushort)columns);
            for (int i = 0; i < columns; i++)
            {
                // Columns go out with fewer types than SQL Server uses: decimals always as
                // decimal(38,10), strings and bytes always as nvarchar(max) and varbinary(max),
                // any DateTime column as datetime, and any other type as its text.
                Type type = types[i] = reader.GetDataTypeName(i) == "void" ? typeof(string) : reader.GetFieldType(i);
                w.Write(0); // user type
                w.Write((ushort)1); // nullable
                if (type == typeof(Guid)) w.Write(new byte[] { 0x24, 16 });
                else if (type == typeof(bool)) w.Write(new byte[] { 0x68, 1 });
                else if (type == typeof(short)) w.Write(new byte[] { 0x26, 2 });
                else if (type == typeof(int)) w.Write(new byte[] { 0x26, 4 });
                else if (type == typeof(long)) w.Write(new byte[] { 0x26, 8 });
                else if (type == typeof(float)) w.Write(new byte[] { 0x6D, 4 });
                else if (type == typeof(double)) w.Write(new byte[] { 0x6D, 8 });
                else if (type == typeof(decimal)) w.Write(new byte[] { 0x6A, 17, 38, 10 });
                else if (type == typeof(DateTime)) w.Write(new byte[] { 0x6F, 8 });
                else if (type == typeof(byte[])) w.Write(new byte[] { 0xA5, 0xFF, 0xFF });
                else
                {
                    types[i] = typeof(string);
                    w.Write(new byte[] { 0xE7, 0xFF, 0xFF });
                    w.Write(Collation);
                }
                string name = reader.GetName(i);
                if (name.Length > 128) name = name.Substring(0, 128);
                w.Write((byte)name.Length);
                w.Write(Encoding.Unicode.GetBytes(name));
            }
            long rows = 0;
            while (reader.Read())
            {
                w.Write(Row);
                for (int i = 0; i < columns; i++)
                {
                    WriteValue(w, types[i], reader.IsDBNull(i) ? null : reader.GetValue(i));
                }
                rows++;
            }
            WriteDone(w, done, DoneMore | DoneCount, CmdSelect, rows);
        }

        private static void WriteValue(BinaryWriter w, Type type, object value)
        {
            if (type == typeof(string) || type == typeof(byte[]))
            {
                if (value == null)
                {
                    w.Write(ulong.MaxValue); // PLP NULL
                    return;
                }
                byte[] data = value as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                w.Write((ulong)data.Length);
                if (data.Length > 0)
                {
                    w.Write(data.Length);
                    w.Write(data);
                }
                w.Write(0); // PLP terminator
                return;
            }
            if (value == null)
            {
                w.Write((byte)0);
                return;
            }
            if (type == typeof(Guid))
            {
                w.Write((byte)16);
                w.Write(((Guid)value).ToByteArray());
            }
            else if (type == typeof(bool))
            {
                w.Write((byte)1);
                w.Write((bool)value ? (byte)1 : (byte)0);
            }
            else if (type == typeof(short))
            {
                w.Write((byte)2);
                w.Write((short)value);
            }
            else if (type == typeof(int))
            {
                w.Write((byte)4);
                w.Write((int)value);
            }
            else if (type == typeof(long))
            {
                w.Write((byte)8);
                w.Write((long)value);
            }
            else if (type == typeof(float))
            {
                w.Write((byte)4);
                w.Write((float)value);
            }
            else if (type == typeof(double))
            {
                w.Write((byte)8);
                w.Write((double)value);
            }
            else if (type == typeof(decimal))
            {
                SqlDecimal d = SqlDecimal.ConvertToPrecScale(new SqlDecimal((decimal)value), 38, 10);
                w.Write((byte)17);
                w.Write(d.IsPositive ? (byte)1 : (byte)0);
                foreach (int part in d.Data) w.Write(part);
            }
            else
            {
                // datetime: days since 1900-01-01 and 1/300 seconds since midnight
                DateTime time = (DateTime)value;
                int days = (time.Date - DateTimeBase).Days;
                int ticks = (int)(time.TimeOfDay.Ticks / (double)TimeSpan.TicksPerMillisecond * 0.3 + 0.5);
                if (ticks >= 300 * 86400)
                {
                    days++;
                    ticks = 0;
                }
                w.Write((byte)8);
                w.Write(days);
                w.Write(ticks);
            }
        }

        /// <summary>
        ///     Reads one RPC parameter's TYPE_INFO and value. A NULL string goes untyped, so PostgreSQL takes
        ///     the type of its place (SqlClient sends a NULL without a type of its own as nvarchar).
        /// </summary>
        private static NpgsqlParameter ReadValue(BinaryReader b)
        {
            byte tdsType = b.ReadByte();
            NpgsqlDbType type;
            object value = DBNull.Value;
            int length;
            byte[] data = null;
            switch (tdsType)
            {
                case 0x26: // INTN
                    length = b.ReadByte();
                    type = length == 8 ? NpgsqlDbType.Bigint : length == 4 ? NpgsqlDbType.Integer : NpgsqlDbType.Smallint;
                    length = b.ReadByte();
                    if (length == 1) value = (short)b.ReadByte();
                    else if (length == 2) value = b.ReadInt16();
                    else if (length == 4) value = b.ReadInt32();
                    else if (length == 8) value = b.ReadInt64();
                    break;
                case 0x68: // BITN
                    b.ReadByte();
                    type = NpgsqlDbType.Boolean;
                    if (b.ReadByte() == 1) value = b.ReadByte() != 0;
                    break;
                case 0x24: // GUIDN
                    b.ReadByte();
                    type = NpgsqlDbType.Uuid;
                    if (b.ReadByte() == 16) value = new Guid(b.ReadBytes(16));
                    break;
                case 0x6D: // FLTN
                    b.ReadByte();
                    type = NpgsqlDbType.Double;
                    length = b.ReadByte();
                    if (length == 4) value = (double)b.ReadSingle();
                    else if (length == 8) value = b.ReadDouble();
                    break;
                case 0x6F: // DATETIMN: datetime or smalldatetime
                    b.ReadByte();
                    type = NpgsqlDbType.Timestamp;
                    length = b.ReadByte();
                    if (length == 4) value = DateTimeBase.AddDays(b.ReadUInt16()).AddMinutes(b.ReadUInt16());
                    else if (length == 8) value = DateTimeBase.AddDays(b.ReadInt32()).AddMilliseconds((long)(b.ReadUInt32() / 0.3 + 0.5));
                    break;
                case 0x2A: // DATETIME2: time in 10^-scale seconds, then days since 0001-01-01
                {
                    int scale = b.ReadByte();
                    type = NpgsqlDbType.Timestamp;
                    length = b.ReadByte();
                    if (length > 0)
                    {
                        long time = ReadUnsigned(b, length - 3);
                        for (int i = scale; i < 7; i++) time *= 10;
                        value = new DateTime(0).AddDays(ReadUnsigned(b, 3)).AddTicks(time);
                    }
                    break;
                }
                case 0x28: // DATEN
                    type = NpgsqlDbType.Date;
                    if (b.ReadByte() == 3) value = new DateTime(0).AddDays(ReadUnsigned(b, 3));
                    break;
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN
                {
                    b.ReadBytes(2); // length, precision
                    byte scale = b.ReadByte();
                    type = NpgsqlDbType.Numeric;
                    length = b.ReadByte();
                    if (length > 0)
                    {
                        bool positive = b.ReadByte() == 1;
                        byte[] magnitude = new byte[16];
                        Array.Copy(b.ReadBytes(length - 1), magnitude, length - 1);
                        value = new SqlDecimal(38, scale, positive, BitConverter.ToInt32(magnitude, 0), BitConverter.ToInt32(magnitude, 4),
                            BitConverter.ToInt32(magnitude, 8), BitConverter.ToInt32(magnitude, 12)).Value;
                    }
                    break;
                }
                case 0x6E: // MONEYN
                    b.ReadByte();
                    type = NpgsqlDbType.Numeric;
                    length = b.ReadByte();
                    if (length == 4) value = b.ReadInt32() / 10000m;
                    else if (length == 8) value = (((long)b.ReadInt32() << 32) | b.ReadUInt32()) / 10000m;
                    break;
                case 0xE7: // NVARCHAR
                case 0xEF: // NCHAR
                case 0xA7: // VARCHAR
                case 0xAF: // CHAR
                case 0xA5: // VARBINARY
                case 0xAD: // BINARY
                {
                    ushort max = b.ReadUInt16();
                    bool binary = tdsType == 0xA5 || tdsType == 0xAD;
                    if (!binary) b.ReadBytes(5); // collation
                    type = binary ? NpgsqlDbType.Bytea : NpgsqlDbType.Text;
                    if (max == 0xFFFF)
                    {
                        data = ReadPlp(b);
                    }
                    else
                    {
                        length = b.ReadUInt16();
                        if (length != 0xFFFF) data = b.ReadBytes(length);
                    }
                    break;
                }
                case 0x63: // NTEXT
                case 0x23: // TEXT
                case 0x22: // IMAGE
                    b.ReadInt32(); // max length
                    if (tdsType != 0x22) b.ReadBytes(5);
                    type = tdsType == 0x22 ? NpgsqlDbType.Bytea : NpgsqlDbType.Text;
                    length = b.ReadInt32();
                    if (length >= 0) data = b.ReadBytes(length);
                    break;
                default:
                    throw new NotSupportedException("Parameter type 0x" + tdsType.ToString("X2") + " is not supported");
            }
            if (data != null)
            {
                bool unicode = tdsType == 0xE7 || tdsType == 0xEF || tdsType == 0x63;
                // Single-byte strings are read as ISO-8859-1 whatever collation came with them,
                // whereas SQL Server decodes them with the code page of their collation; for the
                // Latin1 collations that code page is 1252, which differs from ISO-8859-1 in bytes
                // 0x80 to 0x9F.
                value = type == NpgsqlDbType.Bytea ? data
                    : (object)(unicode ? Encoding.Unicode : Encoding.GetEncoding(28591)).GetString(data);
            }
            NpgsqlParameter parameter = new NpgsqlParameter { Value = value };
            if (value != DBNull.Value || type != NpgsqlDbType.Text) parameter.NpgsqlDbType = type;
            return parameter;
        }

        private static long ReadUnsigned(BinaryReader b, int bytes)
        {
            long value = 0;
            for (int i = 0; i < bytes; i++) value |= (long)b.ReadByte() << (8 * i);
            return value;
        }

        private static byte[] ReadPlp(BinaryReader b)
        {
            if (b.ReadUInt64() == ulong.MaxValue) return null;
            MemoryStream data = new MemoryStream();
            for (int chunk = b.ReadInt32(); chunk > 0; chunk = b.ReadInt32())
            {
                data.Write(b.ReadBytes(chunk), 0, chunk);
            }
            return data.ToArray();
        }

        private static string LoginString(byte[] m, int position)
        {
            return Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, position), BitConverter.ToUInt16(m, position + 2) * 2);
        }

        private static string MessageOf(Exception ex)
        {
            PostgresException pgEx = ex as PostgresException;
            return pgEx != null ? pgEx.MessageText : ex.Message;
        }

        private static MemoryStream Tokens(Action<BinaryWriter> write)
        {
            MemoryStream stream = new MemoryStream();
            write(new BinaryWriter(stream));
            return stream;
        }

        private static void WriteDone(BinaryWriter w, byte token, ushort status, ushort command, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(count);
        }

        private static void WriteEnvChange(BinaryWriter w, byte type, string newValue, string oldValue)
        {
            w.Write(EnvChange);
            w.Write((ushort)(3 + 2 * (newValue.Length + oldValue.Length)));
            w.Write(type);
            w.Write((byte)newValue.Length);
            w.Write(Encoding.Unicode.GetBytes(newValue));
            w.Write((byte)oldValue.Length);
            w.Write(Encoding.Unicode.GetBytes(oldValue));
        }

        private static void WriteError(BinaryWriter w, int number, byte severity, string message)
        {
            if (message.Length > 4000) message = message.Substring(0, 4000);
            const string server = "127.0.0.1";
            w.Write(Error);
            w.Write((ushort)(4 + 1 + 1 + 2 + 2 * message.Length + 1 + 2 * server.Length + 1 + 4));
            w.Write(number);
            w.Write((byte)1); // state
            w.Write(severity);
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            w.Write((byte)server.Length);
            w.Write(Encoding.Unicode.GetBytes(server));
            w.Write((byte)0); // procedure name
            w.Write(1); // line number
        }

        /// <summary>Reads one message, joining its packets; null when the client has gone.</summary>
        private byte[] ReadMessage(out byte type, out byte status)
        {
            MemoryStream body = new MemoryStream();
            byte[] header = new byte[8];
            type = status = 0;
            for (bool first = true; ; first = false)
            {
                if (!ReadFully(header)) return null;
                if (first)
                {
                    type = header[0];
                    status = header[1];
                }
                byte[] data = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(data)) return null;
                body.Write(data, 0, data.Length);
                if ((header[1] & 1) != 0) return body.ToArray();
            }
        }

        private bool ReadFully(byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
            {
                n = _stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0) return false;
            }
            return true;
        }

        /// <summary>Sends a reply (message type 4) in packets of the agreed size.</summary>
        private void Send(MemoryStream tokens)
        {
            byte[] data = tokens.ToArray();
            MemoryStream packets = new MemoryStream();
            int offset = 0;
            do
            {
                int n = Math.Min(_packetSize - 8, data.Length - offset);
                bool last = offset + n == data.Length;
                // Every packet of every session carries the same SPID, whereas SQL Server puts
                // each session's own process id there.
                packets.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0x33, ++_packetId, 0 }, 0, 8);
                packets.Write(data, offset, n);
                offset += n;
            }
            while (offset < data.Length);
            packets.WriteTo(_stream);
        }
    }
}
