// Stand-in for the irdb remote client, which is not in this repository: one connection to the
// server stand-in (Server.cs).
using System.Data.Common;
using System.IO;
using System.Net.Sockets;

namespace irdb
{
    public class IPClient
    {
        private TcpClient tcp;
        private BinaryReader reader;
        private BinaryWriter writer;

        /// <summary>
        /// Connects to the Server and Port of the connection string.
        /// </summary>
        internal IPClient(string connectionString)
        {
            var b = new DbConnectionStringBuilder { ConnectionString = connectionString };
            tcp = new TcpClient(b["Server"].ToString(), int.Parse(b["Port"].ToString()));
            reader = new BinaryReader(tcp.GetStream());
            writer = new BinaryWriter(new BufferedStream(tcp.GetStream()));
        }

        /// <summary>
        /// Sends a request and returns the server's error text, with the name and table it sent.
        /// </summary>
        internal string call(string op, string a, string b, out string name, out InMemoryTable table)
        {
            writer.Write(op);
            writer.Write(a);
            writer.Write(b);
            writer.Flush();
            var err = reader.ReadString();
            name = reader.ReadString();
            table = Wire.readTable(reader);
            return err;
        }

        /// <summary>
        /// The table that the server computed, or null with the server's error in err.
        /// </summary>
        public InMemoryTable execute(string database, string sql, out string err)
        {
            string name;
            InMemoryTable t;
            err = call("execute", database, sql, out name, out t);
            return t;
        }

        internal void close()
        {
            tcp.Close();
        }
    }
}
