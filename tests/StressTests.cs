using System.IO;
using Xunit;

namespace irdbTest.Tests
{
    public class StressTests
    {
        /// <summary>
        /// Runs Stress against a server stand-in of its own, on a free port, and ends the server.
        /// </summary>
        static (int code, string output) stress(string source)
        {
            var port = Run.freePort();
            // Run.server returns only after the server prints its listening line, so Stress never
            // connects before the socket is open.
            using (var server = Run.server(port))
            {
                try
                {
                    return Run.program("Stress", "Server=127.0.0.1;Port=" + port + ";Database=" + Run.Sample, "4", "50", source);
                }
                finally
                {
                    // Kill sits in finally so that a failing run still ends the server, whose
                    // accept loop never returns by itself.
                    server.Kill();
                }
            }
        }

        /// <summary>
        /// A text file whose lines name files that each hold one of the queries.
        /// </summary>
        static string queryList(params string[] queries)
        {
            // Each call gets its own temporary directory. For two queries it holds 0.sql, 1.sql
            // and list.txt with those two paths, one per line.
            var dir = Directory.CreateTempSubdirectory().FullName;
            var list = Path.Combine(dir, "list.txt");
            for (int i = 0; i < queries.Length; i++)
            {
                File.WriteAllText(Path.Combine(dir, i + ".sql"), queries[i]);
                File.AppendAllText(list, Path.Combine(dir, i + ".sql") + "\n");
            }
            return list;
        }

        [Fact]
        public void stressRunsTheQueriesOfTheDatabaseFile()
        {
            var run = stress(Run.Sample);
            Assert.Equal(0, run.code);
            Assert.Contains("Test Succeeded", run.output);
            Assert.Contains("irdbTest: ", run.output);
        }

        [Fact]
        public void stressRunsTheQueriesOfAListOfFiles()
        {
            var run = stress(queryList("select * from orders", "select name from customers where balance is null"));
            Assert.Equal(0, run.code);
            Assert.Contains("Test Succeeded", run.output);
        }

        [Fact]
        public void stressFailsOnARejectedQuery()
        {
            var run = stress(queryList("select * from nosuchtable"));
            Assert.Equal(255, run.code);
            Assert.Contains("Error executing sql select * from nosuchtable", run.output);
            Assert.Contains("Test Failure", run.output);
        }

        [Fact]
        public void stressFailsWithoutAServer()
        {
            // No server is started, so nothing listens on the free port and the connection check
            // fails.
            var run = Run.program("Stress", "Server=127.0.0.1;Port=" + Run.freePort() + ";Database=" + Run.Sample, "4", "50", Run.Sample);
            Assert.Equal(255, run.code);
            Assert.Contains("Error validating connection", run.output);
            Assert.Contains("Test Failure", run.output);
        }

        [Fact]
        public void stressRejectsBadArguments()
        {
            // Three arguments instead of four; only the message is checked.
            Assert.Contains("Stress takes 4 parameters.", Run.program("Stress", "a", "b", "c").output);
            var threads = Run.program("Stress", "a", "x", "50", Run.Sample);
            Assert.Equal(255, threads.code);
            Assert.Contains("Arg 2 must be numeric.", threads.output);
        }
    }
}
