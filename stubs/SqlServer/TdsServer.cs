// A plain stand-in of SQL Server for the project's tests: it speaks just enough TDS 7.4 on loopback
// and keeps each database as <name>.mdf (committed batches as text) and <name>_log.ldf (every batch run).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServerStandIn
{
    public class TdsServer : IDisposable
    {
        private const int PacketSize = 4096;
        private const string Id = @"(\[(?:[^\]]|\]\])*\]|[\w@#$]+)";
        private const string Lit = @"N?'((?:[^']|'')*)'";
        private const string Opt = @"\w+(?:\s*=\s*(?:N?'(?:[^']|'')*'|\w+)|\s+IMMEDIATE)?";
        private const string Opts = @"(?:\s+WITH\s+" + Opt + @"(?:\s*,\s*" + Opt + ")*)?";
        private static readonly Regex UseRx = Statement(@"USE\s+" + Id);
        private static readonly Regex FileRx = Statement(@"SELECT\s+physical_name\s+FROM\s+sys\.database_files\s+WHERE\s+type\s*=\s*([01])\b");
        private static readonly Regex BackupRx = Statement(@"BACKUP\s+DATABASE\s+" + Id + @"\s+TO\s+DISK\s*=\s*" + Lit + Opts);
        private static readonly Regex RestoreRx = Statement(@"RESTORE\s+DATABASE\s+" + Id + @"\s+FROM\s+DISK\s*=\s*" + Lit + Opts);
        private static readonly Regex SetRx = Statement(@"ALTER\s+DATABASE\s+" + Id + @"\s+SET\s+\w+" + Opts);
        private static readonly Regex DetachRx = Statement(@"EXEC(?:UTE)?\s+sp_detach_db\s+(?:@dbname\s*=\s*)?" + Lit);
        private static readonly Regex AttachRx = Statement(@"CREATE\s+DATABASE\s+" + Id + @"\s+ON\s*\(\s*FILENAME\s*=\s*" + Lit
            + @"\s*\)\s*,\s*\(\s*FILENAME\s*=\s*" + Lit + @"\s*\)\s*FOR\s+ATTACH\b");
        private static readonly Regex ResizeRx = Statement(@"(?s)BEGIN\s+TRY\b(?=(?:(?!END\s+CATCH).)*MODIFY\s+FILE)(.*?)\bEND\s+CATCH\b");
        private static readonly Regex ModifyRx = new Regex(@"ALTER\s+DATABASE\s+" + Id + @"\s+MODIFY\s+FILE\s*\(\s*NAME\s*=\s*" + Lit
            + @"\s*,\s*SIZE\s*=\s*(\d+)\s*KB\s*\)", RegexOptions.IgnoreCase);

        private readonly string _folder;
        private readonly Dictionary<string, string[]> _catalog = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Socket> _sockets = new List<Socket>();
        private TcpListener _listener;
        private int _port;
        private long _lastTransaction;

        public TdsServer(string dataFolder, int port)
        {
            _folder = Path.GetFullPath(dataFolder);
            _port = port;
        }

        public int Port => _listener == null ? _port : ((IPEndPoint)_listener.LocalEndpoint).Port;

        public void Start()
        {
            Directory.CreateDirectory(_folder);
            // Every .mdf file in the folder becomes a database at start, so detached files come
            // back attached after a restart; SQL Server keeps its list of databases in master
            // instead.
            foreach (var mdf in Directory.GetFiles(_folder, "*.mdf"))
            {
                var name = Path.GetFileNameWithoutExtension(mdf);
                _catalog[name] = new[] { mdf, Path.Combine(_folder, name + "_log.ldf") };
            }
            Create("master");
            _listener = new TcpListener(IPAddress.Loopback, _port);
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener?.Stop();
            lock (_sockets)
            {
                foreach (var socket in _sockets)
                {
                    socket.Dispose();
                }
                _sockets.Clear();
            }
        }

        private static Regex Statement(string pattern)
        {
            return new Regex(@"\G[\s;]*" + pattern + @"[\s;]*", RegexOptions.IgnoreCase);
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var socket = _listener.AcceptSocket();
                    lock (_sockets)
                    {
                        _sockets.Add(socket);
                    }
                    new Thread(() => Serve(socket)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        private void Serve(Socket socket)
        {
            var session = new Session();
            try
            {
                using (var stream = new NetworkStream(socket, true))
                {
                    byte packetId = 1;
                    while (Receive(stream, out var type, out var status, out var data))
                    {
                        var w = new BinaryWriter(new MemoryStream());
                        if ((status & 0x18) != 0)
                        {
                            Reset(session, (status & 0x08) != 0, w);
                        }
                        switch (type)
                        {
                            case 18:
                                w.Write(new byte[] { 0, 0, 16, 0, 6, 1, 0, 22, 0, 1, 4, 0, 23, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 2, 0 });
                                break;
                            case 16:
                                Login(session, data, w);
                                break;
                            case 1:
                                var headers = BitConverter.ToInt32(data, 0);
                                Batch(session, Encoding.Unicode.GetString(data, headers, data.Length - headers), w);
                                break;
                            case 14:
                                Transaction(session, BitConverter.ToUInt16(data, BitConverter.ToInt32(data, 0)), w);
                                break;
                            case 6:
                                Done(w, 0x20, 0);
                                break;
                            // Any other request type is answered with an error instead of being
                            // carried out as SQL Server would.
                            default:
                                Error(w, 50000, "This request type is not supported by the stand-in.");
                                break;
                        }
                        Send(stream, ((MemoryStream)w.BaseStream).ToArray(), ref packetId);
                    }
                }
            }
            catch (Exception)
            {
                // The client went away: its open transaction is simply dropped.
            }
            finally
            {
                lock (_sockets)
                {
                    _sockets.Remove(socket);
                }
            }
        }

        private static bool Receive(Stream stream, out byte type, out byte status, out byte[] data)
        {
            var header = new byte[8];
            var body = new MemoryStream();
            type = 0;
            status = 0;
            data = null;
            do
            {
                if (!Fill(stream, header))
                {
                    return false;
                }
                if (body.Length == 0)
                {
                    type = header[0];
                    status = header[1];
                }
                var chunk = new byte[(header[2] << 8 | header[3]) - 8];
                if (!Fill(stream, chunk))
                {
                    return false;
                }
                body.Write(chunk, 0, chunk.Length);
            }
            while ((header[1] & 1) == 0);
            data = body.ToArray();
            return true;
        }

        private static bool Fill(Stream stream, byte[] buffer)
        {
            try
            {
                stream.ReadExactly(buffer, 0, buffer.Length);
                return true;
            }
            catch (EndOfStreamException)
            {
                return false;
            }
        }

        private static void Send(Stream stream, byte[] data, ref byte packetId)
        {
            var offset = 0;
            do
            {
                var size = Math.Min(PacketSize - 8, data.Length - offset);
                var last = offset + size == data.Length;
                stream.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((size + 8) >> 8), (byte)(size + 8), 0, 55, packetId++, 0 });
                stream.Write(data, offset, size);
                offset += size;
            }
            while (offset < data.Length);
        }

        private void Login(Session session, byte[] data, BinaryWriter w)
        {
            // No user name or password is checked. A database named at login that does not exist
            // is created, where SQL Server would refuse the login.
            var db = Encoding.Unicode.GetString(data, BitConverter.ToUInt16(data, 68), BitConverter.ToUInt16(data, 70) * 2);
            session.LoginDb = session.Db = db.Length == 0 ? "master" : db;
            Create(session.Db);
            EnvChange(w, 1, session.Db, "master");
            Token(w, 0xE3, b => b.Write(new byte[] { 7, 5, 9, 4, 0xD0, 0, 0x34, 0 }));
            EnvChange(w, 4, PacketSize.ToString(), PacketSize.ToString());
            Token(w, 0xAD, b =>
            {
                b.Write(new byte[] { 1, 0x74, 0, 0, 4 });
                BVarChar(b, "SQL Server stand-in");
                b.Write(new byte[] { 16, 0, 0, 1 });
            });
            Done(w, 0, 0);
        }

        private void Reset(Session session, bool transactionToo, BinaryWriter w)
        {
            session.Db = session.LoginDb;
            if (transactionToo)
            {
                session.Pending = null;
            }
            Token(w, 0xE3, b => b.Write(new byte[] { 18, 0, 0 }));
        }

        private void Transaction(Session session, ushort request, BinaryWriter w)
        {
            if (request == 5)
            {
                session.Pending ??= new List<string[]>();
                session.Descriptor = Interlocked.Increment(ref _lastTransaction);
                Token(w, 0xE3, b =>
                {
                    b.Write(new byte[] { 8, 8 });
                    b.Write(session.Descriptor);
                    b.Write((byte)0);
                });
            }
            else if (request == 7 || request == 8)
            {
                if (session.Pending == null)
                {
                    Error(w, 3902, "The transaction request has no corresponding BEGIN TRANSACTION.");
                    return;
                }
                lock (_catalog)
                {
                    foreach (var pending in session.Pending)
                    {
                        if (request == 7 && _catalog.TryGetValue(pending[0], out var files))
                        {
                            Append(files[0], pending[1]);
                        }
                    }
                }
                session.Pending = null;
                Token(w, 0xE3, b =>
                {
                    b.Write(new byte[] { (byte)(request == 7 ? 9 : 10), 0, 8 });
                    b.Write(session.Descriptor);
                });
            }
            Done(w, 0, 0);
        }

        private void Batch(Session session, string sql, BinaryWriter w)
        {
            try
            {
                lock (_catalog)
                {
                    var pos = 0;
                    while (true)
                    {
                        Match m;
                        if ((m = UseRx.Match(sql, pos)).Success)
                        {
                            var db = Name(m, 1);
                            Files(db);
                            EnvChange(w, 1, db, session.Db);
                            session.Db = db;
                        }
                        else if ((m = FileRx.Match(sql, pos)).Success)
                        {
                            Scalar(w, Files(session.Db)[m.Groups[1].Value == "0" ? 0 : 1]);
                        }
                        else if ((m = BackupRx.Match(sql, pos)).Success)
                        {
                            // The backup file holds, for each of the data and log files, its
                            // length and its text up to the first zero byte, not SQL Server's
                            // backup format. Any WITH options are ignored, and the file is
                            // overwritten, where SQL Server by default appends another backup set.
                            Backup(Files(Name(m, 1)), Literal(m, 2));
                        }
                        else if ((m = RestoreRx.Match(sql, pos)).Success)
                        {
                            // WITH options such as REPLACE are matched and ignored. A database not
                            // yet known is restored to <name>.mdf and <name>_log.ldf in the data
                            // folder, and a known one is restored over its current files.
                            Restore(Name(m, 1), Literal(m, 2));
                        }
                        else if ((m = DetachRx.Match(sql, pos)).Success)
                        {
                            // Detaching only drops the name and leaves the files. It does not
                            // check whether other sessions use the database, which SQL Server
                            // would refuse.
                            Files(Literal(m, 1));
                            _catalog.Remove(Literal(m, 1));
                        }
                        else if ((m = AttachRx.Match(sql, pos)).Success)
                        {
                            Attach(Name(m, 1), Literal(m, 2), Literal(m, 3));
                        }
                        else if ((m = ResizeRx.Match(sql, pos)).Success)
                        {
                            // Of a TRY...CATCH block that holds MODIFY FILE, only the MODIFY FILE
                            // statements are applied, those inside CATCH included, and the rest is
                            // skipped. A file is never shrunk, and a file of an unknown database
                            // is passed over with no error, where SQL Server reports both.
                            Resize(m.Groups[1].Value);
                        }
                        else if (!(m = SetRx.Match(sql, pos)).Success)
                        {
                            break;
                        }
                        // A matched ALTER DATABASE ... SET comes straight here with no effect, so
                        // its option is never applied as SQL Server would apply it.
                        pos = m.Index + m.Length;
                    }
                    var rest = sql.Substring(pos);
                    // The rest of the batch is not run as SQL. It is only written to the log file
                    // and, outside a transaction, to the data file, and the batch still reports
                    // success whatever the text says.
                    if (rest.Trim().Length > 0)
                    {
                        var files = Files(session.Db);
                        Append(files[1], rest);
                        if (session.Pending != null)
                        {
                            session.Pending.Add(new[] { session.Db, rest });
                        }
                        else
                        {
                            Append(files[0], rest);
                        }
                    }
                }
                Done(w, 0x10, 0);
            }
            catch (Exception e)
            {
                Error(w, e.HResult > 0 ? e.HResult : 50000, e.Message);
            }
        }

        private void Create(string db)
        {
            lock (_catalog)
            {
                if (!_catalog.ContainsKey(db))
                {
                    var files = new[] { Path.Combine(_folder, db + ".mdf"), Path.Combine(_folder, db + "_log.ldf") };
                    foreach (var file in files)
                    {
                        new FileStream(file, FileMode.OpenOrCreate).Dispose();
                    }
                    _catalog[db] = files;
                }
            }
        }

        private string[] Files(string db)
        {
            if (!_catalog.TryGetValue(db, out var files))
            {
                throw new InvalidOperationException("Database '" + db + "' does not exist. Make sure that the name is entered correctly.") { HResult = 911 };
            }
            return files;
        }

        private void Attach(string db, string mdf, string ldf)
        {
            if (_catalog.ContainsKey(db))
            {
                throw new InvalidOperationException("Database '" + db + "' already exists. Choose a different database name.") { HResult = 1801 };
            }
            if (!File.Exists(mdf) || !File.Exists(ldf))
            {
                throw new FileNotFoundException("Unable to open the physical file \"" + (File.Exists(mdf) ? ldf : mdf) + "\".") { HResult = 5120 };
            }
            _catalog[db] = new[] { Path.GetFullPath(mdf), Path.GetFullPath(ldf) };
        }

        private void Resize(string body)
        {
            foreach (Match m in ModifyRx.Matches(body))
            {
                var db = Name(m, 1);
                if (_catalog.TryGetValue(db, out var files))
                {
                    // The logical file name picks the file only by whether it equals the database
                    // name. A name equal to it means the data file, and any other name means the
                    // log file, where SQL Server looks the name up among the database's files.
                    var index = Literal(m, 2).Equals(db, StringComparison.OrdinalIgnoreCase) ? 0 : 1;
                    using (var fs = new FileStream(files[index], FileMode.OpenOrCreate))
                    {
                        fs.SetLength(Math.Max(fs.Length, long.Parse(m.Groups[3].Value) * 1024));
                    }
                }
            }
        }

        private static void Backup(string[] files, string path)
        {
            using (var writer = new BinaryWriter(new FileStream(path, FileMode.Create)))
            {
                foreach (var file in files)
                {
                    using (var fs = new FileStream(file, FileMode.OpenOrCreate, FileAccess.Read))
                    {
                        var text = new byte[TextEnd(fs)];
                        fs.Position = 0;
                        fs.ReadExactly(text);
                        writer.Write(fs.Length);
                        writer.Write(text.Length);
                        writer.Write(text);
                    }
                }
            }
        }

        private void Restore(string db, string path)
        {
            if (!_catalog.TryGetValue(db, out var files))
            {
                files = _catalog[db] = new[] { Path.Combine(_folder, db + ".mdf"), Path.Combine(_folder, db + "_log.ldf") };
            }
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Cannot open backup device '" + path + "'. Operating system error 2.") { HResult = 3201 };
            }
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                foreach (var file in files)
                {
                    var length = reader.ReadInt64();
                    var text = reader.ReadBytes(reader.ReadInt32());
                    using (var fs = new FileStream(file, FileMode.Create))
                    {
                        fs.Write(text);
                        fs.SetLength(Math.Max(length, text.Length));
                    }
                }
            }
        }

        private static void Append(string file, string text)
        {
            using (var fs = new FileStream(file, FileMode.OpenOrCreate))
            {
                fs.Position = TextEnd(fs);
                fs.Write(Encoding.UTF8.GetBytes(text + "\n"));
            }
        }

        private static long TextEnd(FileStream fs)
        {
            var buffer = new byte[65536];
            long pos = 0;
            int n;
            fs.Position = 0;
            while ((n = fs.Read(buffer, 0, buffer.Length)) > 0)
            {
                var i = Array.IndexOf(buffer, (byte)0, 0, n);
                if (i >= 0)
                {
                    return pos + i;
                }
                pos += n;
            }
            return pos;
        }

        private static string Name(Match m, int group)
        {
            var id = m.Groups[group].Value;
            return id.StartsWith("[") ? id.Substring(1, id.Length - 2).Replace("]]", "]") : id;
        }

        private static string Literal(Match m, int group)
        {
            return m.Groups[group].Value.Replace("''", "'");
        }

        private static void Scalar(BinaryWriter w, string value)
        {
            w.Write(new byte[] { 0x81, 1, 0, 0, 0, 0, 0, 1, 0, 0xE7, 0x40, 0x1F, 9, 4, 0xD0, 0, 0x34 });
            BVarChar(w, "physical_name");
            w.Write((byte)0xD1);
            w.Write((ushort)(value.Length * 2));
            w.Write(Encoding.Unicode.GetBytes(value));
            Done(w, 0x11, 1);
        }

        private static void Done(BinaryWriter w, ushort status, long rows)
        {
            w.Write((byte)0xFD);
            w.Write(status);
            w.Write((ushort)0);
            w.Write(rows);
        }

        private static void Error(BinaryWriter w, int number, string message)
        {
            Token(w, 0xAA, b =>
            {
                b.Write(number);
                b.Write(new byte[] { 1, 16 });
                b.Write((ushort)message.Length);
                b.Write(Encoding.Unicode.GetBytes(message));
                BVarChar(b, "localhost");
                BVarChar(b, "");
                b.Write(1);
            });
            Done(w, 0x02, 0);
        }

        private static void EnvChange(BinaryWriter w, byte type, string newValue, string oldValue)
        {
            Token(w, 0xE3, b =>
            {
                b.Write(type);
                BVarChar(b, newValue);
                BVarChar(b, oldValue);
            });
        }

        private static void Token(BinaryWriter w, byte type, Action<BinaryWriter> body)
        {
            var buffer = new MemoryStream();
            body(new BinaryWriter(buffer));
            w.Write(type);
            w.Write((ushort)buffer.Length);
            w.Write(buffer.ToArray());
        }

        private static void BVarChar(BinaryWriter w, string value)
        {
            w.Write((byte)value.Length);
            w.Write(Encoding.Unicode.GetBytes(value));
        }

        private sealed class Session
        {
            public string LoginDb;
            public string Db;
            public long Descriptor;
            public List<string[]> Pending;
        }
    }
}
