// Stand-in for the irdb client pool, which is not in this repository. Safe from parallel threads.
using System;
using System.Collections.Concurrent;

namespace irdb
{
    public class IPClientPool
    {
        private ConcurrentDictionary<string, ConcurrentBag<IPClient>> idle = new ConcurrentDictionary<string, ConcurrentBag<IPClient>>();

        private ConcurrentBag<IPClient> idleFor(string connectionString)
        {
            return idle.GetOrAdd(connectionString, k => new ConcurrentBag<IPClient>());
        }

        /// <summary>
        /// An idle client for the connection string, or a newly connected one; null when it can't
        /// connect.
        /// </summary>
        public IPClient getConnInstance(string connectionString)
        {
            IPClient c;
            if (idleFor(connectionString).TryTake(out c))
                return c;
            try
            {
                return new IPClient(connectionString);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void returnConn(string connectionString, IPClient client)
        {
            idleFor(connectionString).Add(client);
        }

        /// <summary>
        /// Closes every idle client.
        /// </summary>
        public void closeAll()
        {
            foreach (var bag in idle.Values)
            {
                IPClient c;
                while (bag.TryTake(out c))
                    c.close();
            }
        }
    }
}
