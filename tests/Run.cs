using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace irdbTest.Tests
{
    /// <summary>
    /// Runs the built program, or the server stand-in, in a process of its own, since the
    /// subprograms end theirs with Environment.Exit.
    /// </summary>
    static class Run
    {
        public static readonly string Sample = Path.Combine(System.AppContext.BaseDirectory, "sample.irdb");

        static Process start(string dll, params string[] args)
        {
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            info.ArgumentList.Add(Path.Combine(System.AppContext.BaseDirectory, dll));
            foreach (var a in args)
                info.ArgumentList.Add(a);
            return Process.Start(info);
        }

        /// <summary>
        /// The program's exit code and all that it printed.
        /// </summary>
        public static (int code, string output) program(params string[] args)
        {
            using (var p = start("irdbTest.dll", args))
            {
                var output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return (p.ExitCode, output);
            }
        }

        public static int freePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Starts the server stand-in on the port and returns once it listens.
        /// </summary>
        public static Process server(int port)
        {
            var p = start("irdb.dll", port.ToString());
            p.StandardOutput.ReadLine();
            return p;
        }
    }
}
