// Stand-in for the irdb database server, which is not in this repository. It listens on
// 127.0.0.1 at the port that is its one argument, until it is ended, and serves each client on a
// thread of its own. See Wire.cs for what it reads and writes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace irdb
{
    public class Server
    {
        /// <summary>
        /// The loaded databases by the name the server gave them: the file's full path.
        /// </summary>
        private static Dictionary<string, InMemoryDatabase> databases = new Dictionary<string, InMemoryDatabase>();

        public static void Main(string[] args)
        {
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("Listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => serve(client)).Start();
            }
        }

        /// <summary>
        /// Answers the client's requests, "load" a file or "execute" SQL on a database, until it
        /// disconnects.
        /// </summary>
        private static void serve(TcpClient client)
        {
            using (client)
            {
                var reader = new BinaryReader(client.GetStream());
                var writer = new BinaryWriter(new BufferedStream(client.GetStream()));
                try
                {
                    while (true)
                    {
                        string op = reader.ReadString(), a = reader.ReadString(), b = reader.ReadString();
                        string err = "", name = "";
                        InMemoryTable t = null;
                        if (op == "load")
                            name = load(a, ref err);
                        else
                            t = execute(a, b, ref err);
                        writer.Write(err);
                        writer.Write(name);
                        Wire.writeTable(writer, t);
                        writer.Flush();
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static string load(string file, ref string err)
        {
            var name = Path.GetFullPath(file);
            lock (databases)
            {
                try
                {
                    if (!databases.ContainsKey(name))
                        databases[name] = new InMemoryDatabase(name);
                }
                catch (Exception e)
                {
                    err = e.Message;
                }
            }
            return name;
        }

        /// <summary>
        /// Runs the SQL on a loaded database. One SQLite connection is not safe across threads,
        /// so the calls on each database take turns.
        /// </summary>
        private static InMemoryTable execute(string database, string sql, ref string err)
        {
            InMemoryDatabase d;
            lock (databases)
                databases.TryGetValue(database, out d);
            if (d == null)
            {
                err = "Database " + database + " is not loaded.";
                return null;
            }
            string other = null;
            lock (d)
                return d.execute(sql, null, ref err, ref other);
        }
    }
}
