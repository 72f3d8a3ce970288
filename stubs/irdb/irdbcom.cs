// Stand-in for the irdb remote connection, which is not in this repository: it asks the server
// stand-in (Server.cs) to load a database file.
using System;
using System.Data.Common;

namespace irdb
{
    public class irdbcom
    {
        private bool suppress;
        private DbConnectionStringBuilder settings;
        private IPClient client;
        private string database;

        /// <summary>
        /// From now on a failed call returns false instead of throwing.
        /// </summary>
        public void suppressExceptions()
        {
            suppress = true;
        }

        /// <summary>
        /// Connects to the Server and Port of the connection string.
        /// </summary>
        public bool remoteConnect(string connectionString)
        {
            try
            {
                settings = new DbConnectionStringBuilder { ConnectionString = connectionString };
                client = new IPClient(connectionString);
                return true;
            }
            catch (Exception) when (suppress)
            {
                return false;
            }
        }

        /// <summary>
        /// Asks the server to load the connection string's Database file; false with the reason
        /// when it can't.
        /// </summary>
        public bool remoteLoad(out string errmsg)
        {
            try
            {
                InMemoryTable t;
                errmsg = client.call("load", settings["Database"].ToString(), "", out database, out t);
                if (errmsg.Length > 0)
                    throw new Exception(errmsg);
                return true;
            }
            catch (Exception e) when (suppress)
            {
                errmsg = e.Message;
                return false;
            }
        }

        public void remoteDisconnect()
        {
            client.close();
        }

        /// <summary>
        /// The name that the server gave the loaded database.
        /// </summary>
        public string getRemoteDatabase()
        {
            return database;
        }
    }
}
