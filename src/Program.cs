/*
 * Entry point that chooses a test subprogram from the first argument, matched without regard to
 * case, and passes it the remaining arguments.
 */
using System;
using System.Linq;

namespace irdbTest
{
    using irdb;

    class Program
    {
        static void Main(string[] args)
        {
            // With no arguments the usage text is printed and Main returns without setting an exit
            // code.
            if (args.Length == 0)
            {
                Console.WriteLine("This program is designed to help you test the InMemory Database.");
                Console.WriteLine("The first parameter should be the name of the test program, followed by the number of parameters it requires.");
                Console.WriteLine("Available Testing programs.");
                Console.WriteLine("Stress    - Run a series of queries to stress query execution.");
                Console.WriteLine("Decompile - Decompile a db, compile it and compare against original.");
                Console.WriteLine("Append    - Split each table at a fixed point, combine it and compare against original.");
            }
            else if (String.Compare(args[0], "Stress", true) == 0)
            {
                StressTest.Run(removeFirstArg(args));
            }
            else if (String.Compare(args[0], "Decompile", true) == 0)
            {
                DecompileTest.Run(removeFirstArg(args));
            }
            else if (string.Compare(args[0], "Append", true) == 0)
            {
                AppendTest.Run(removeFirstArg(args));
            }
            else 
            {
                // An unknown name only prints a message; no exit code is set.
                Console.WriteLine("Could not find subprogram "+args[0]);
            }
        }

        /// <summary>
        /// Returns a new array without the first element, for example ["Append","db","0.5"] becomes
        /// ["db","0.5"]; the caller's array is not changed.
        /// </summary>
        static string[] removeFirstArg(string[] args)
        {
            var args2 = args.ToList();
            args2.RemoveAt(0);
            return args2.ToArray();
        }
    }
}
