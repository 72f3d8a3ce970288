using System;
using System.Diagnostics;

namespace irdbTest
{
    /// <summary>
    /// Adds up the time of every start/stop pair under one name.
    /// </summary>
    public class Timer
    {
        private string name;
        private Stopwatch watch = new Stopwatch();

        public Timer(string name)
        {
            this.name = name;
        }

        public void start()
        {
            watch.Start();
        }

        public void stop()
        {
            watch.Stop();
        }

        /// <summary>
        /// Prints the name and the total time of all the pairs so far.
        /// </summary>
        public void displayTimings()
        {
            Console.WriteLine(name + ": " + watch.Elapsed.TotalMilliseconds + " ms");
        }
    }
}
