/*
 * Stress-tests a database server by running randomly chosen queries in parallel. Run reads the SQL
 * from one of two sources, picked by file extension: the "query" column of a "queries" table in a
 * database file, or a text file whose lines name files of SQL. performTest first connects once to
 * load the remote database, then runs the requested number of queries through a shared client
 * pool, with at most the given number of threads. Results are reported through
 * Environment.ExitCode and a message, not by ending the process.
 */
namespace irdbTest
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;

    using irdb;

    public class StressTest
    {
        public static void Run(string[] args)
        {
            // Failures here set ExitCode and return, so the code takes effect only when Main
            // returns.
            if (args.Length != 4)
            {
                Console.WriteLine(DBConfig.TestProg + " Stress takes 4 parameters. ");
                Console.WriteLine("Param 1 is the " + DBConfig.DatabaseFileDesc + " connection string to connect to. ");
                Console.WriteLine("Param 2 is the number of threads to use to connect.");
                Console.WriteLine("Param 3 is the number of queries to execute.");
                Console.WriteLine("Param 4 is a file containing a list of files, that contain the sql statements to execute.");
                Environment.ExitCode = -1;
                return;
            }
            var connStr = args[0];
            var noThreads = 0;
            var flag = int.TryParse(args[1], out noThreads);
            if (flag == false)
            {
                Console.WriteLine("Arg 2 must be numeric.");
                Environment.ExitCode = -1;
                return;
            }
            var noQueries = 0;
            flag = int.TryParse(args[2], out noQueries);
            var queries = new List<string>();
            if (flag == false)
            {
                Console.WriteLine("Arg 3 must be numeric.");
                Environment.ExitCode = -1;
                return;
            }
            string file = args[3];
            string line;
            // Right (StringExtensions) is used to check the file extension without regard to case.
            if (String.Compare(file.Right(DBConfig.FileExt.Length), DBConfig.FileExt, true) == 0)
            {
                Console.WriteLine("Using an InMemoryDatabase datasource for the queries.");
                try
                {
                    var d = new InMemoryDatabase(file);
                    if (d == null)
                    {
                        Console.WriteLine("Could not file containing database of queries " + file);
                        Environment.ExitCode = -1;
                        return;
                    }
                    var t = d.getTable("queries");
                    if (t == null)
                    {
                        Console.WriteLine("Could not find table \"queries\" in InMemoryDatabase source.");
                        Environment.ExitCode = -1;
                        return;
                    }
                    var c = t.getColumn("query");
                    if (c == null)
                    {
                        Console.WriteLine("Could not find column \"query\" in table \"queries\" in InMemoryDatabase source.");
                        Environment.ExitCode = -1;
                        return;
                    }
                    // Null cells are skipped, and each remaining value is cast to string.
                    for (int i = 0; i < c.getRowCount(); i++)
                    {
                        var x = c.getValueObj(i);
                        if (x != null)
                            queries.Add((string)x);
                    }
                }
                catch (Exception)
                {
                    Console.WriteLine("Error reading file, containing database of queries " + file);
                    Environment.ExitCode = -1;
                    return;
                }
            }
            else
            {
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(file);
                }
                catch (Exception)
                {
                    Console.WriteLine("Error opening file " + file);
                    Environment.ExitCode = -1;
                    return;
                }
                try
                {
                    // Each non-blank trimmed line is a path, and the whole file at that path is
                    // one query. Empty files are skipped, and an exception on any listed file
                    // aborts the whole run.
                    while ((line = sr.ReadLine()) != null)
                    {
                        line = line.Trim();
                        if (line.Length > 0)
                        {
                            var query = File.ReadAllText(line);
                            if (query.Length > 0)
                            {
                                queries.Add(query);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    Console.WriteLine("Error reading from file " + file);
                    Environment.ExitCode = -1;
                    return;
                }
                finally
                {
                    // This also runs on the error return above, so the list file is closed on
                    // every path after it opens.
                    sr.Close();
                }
            }
            // An empty list must be rejected here, because performTest indexes it with
            // rnd.Next(queries.Count).
            if (queries.Count == 0)
            {
                Console.WriteLine("No queries found in " + file);
                Environment.ExitCode = -1;
                return;
            }
            // Time everything.
            Timer all = new Timer(DBConfig.TestProg);
            all.start();
            flag = performTest(connStr, noThreads, noQueries, queries);
            all.stop();
            if (flag == true)
            {
                Console.WriteLine("Test Succeeded");
                all.displayTimings();
                Environment.ExitCode = 0;
            }
            else
            {
                Console.WriteLine("Test Failure");
                Environment.ExitCode = -1;
            }
        }

        public static bool performTest(string connectionString, int noThreads, int noQueries, List<string> queries)
        {
            // A separate client with exceptions suppressed checks the connection and loads the
            // database, and is disconnected before the parallel phase. The database value read
            // after that is passed to every pooled execute.
            irdbcom c = new irdbcom();
            c.suppressExceptions();
            bool flag = c.remoteConnect(connectionString);
            if (flag == false)
            {
                Console.WriteLine("Error validating connection");
                return false;
            }
            string errmsg = "";
            flag = c.remoteLoad(out errmsg);
            c.remoteDisconnect();
            if (flag == false)
            {
                Console.WriteLine("Could not Load database file");
                return false;
            }
            var database = c.getRemoteDatabase();
            var errorFound = 0;
            long rowCount = 0;
            ParallelOptions opt = new ParallelOptions();
            // In .NET, a value of 0 or less than -1 makes this setter throw
            // ArgumentOutOfRangeException, while -1 means no limit.
            opt.MaxDegreeOfParallelism = noThreads;
            IPClientPool pool = new IPClientPool();
            // Iterations run for kk from 0 up to noQueries minus one; if noQueries is 0 or
            // negative, nothing runs and the test reports success.
            Parallel.For(0, noQueries, opt, kk =>
                {
                    // Test error has ocurred.
                    if (errorFound > 0)
                        return;
                        // Create a random object.
                    Random rnd = new Random();
                    // queries.Count must be above zero, which Run makes sure of. If it is 0, Next
                    // always returns 0 and indexing the list throws.
                    int qNo = rnd.Next(queries.Count);
                    var sql = queries[qNo];
                    // Pooled clients are looked up by connection string, and one is handed back
                    // only after its query succeeds.
                    IPClient c1 = pool.getConnInstance(connectionString);
                    if (c1 == null)
                    {
                        Console.WriteLine("Error connecting to database server");
                        Interlocked.Add(ref errorFound, 1);
                        return;
                    }
                    var err = "";
                    var t = c1.execute(database, sql, out err);
                    // An iteration counts as failed if it gets no table or a non-empty error
                    // message.
                    if (t == null || err.Length > 0)
                    {
                        Console.WriteLine("Error executing sql " + sql);
                        Interlocked.Add(ref errorFound, 1);
                        return;
                    }
                    // Each result's row count is added to the shared total atomically, because
                    // iterations run on several threads.
                    Interlocked.Add(ref rowCount, t.rowCount);
                    pool.returnConn(connectionString, c1);
                    return;
                });
            // closeAll runs only after Parallel.For has returned, so no iteration is still using a
            // pooled client.
            pool.closeAll();
            if (errorFound > 0)
                return false;
            return true;
        }
    }
}
