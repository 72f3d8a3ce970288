using System;

namespace irdbTest
{
    using irdb;

    public class DecompileTest
    {
        public static void decompileAndCompile(string fileName)
        {
            InMemoryDatabase d = new InMemoryDatabase(fileName);
            var names = d.getTableNames();
            Timer decompile = new Timer("Decompiling");
            Timer compile = new Timer("Compiling");
            
            foreach (var name in names)
            {
                var tbl = d.getTable(name);
                decompile.start();
                var dTbl = InMemoryTable.decompileTable(tbl);
                decompile.stop();
                compile.start();
                // compileTable works on dTbl in place; any return value is ignored, and the
                // comparison below shows whether the round trip held.
                dTbl.compileTable();
                compile.stop();
                if (tbl.Compare(dTbl))
                {
                    Console.WriteLine("");
                    Console.WriteLine(name + " is the Same");
                }
                else
                {
                    Console.WriteLine("");
                    Console.WriteLine(name + " is different");
                    System.Environment.Exit(-1);
                }
            }
            decompile.displayTimings();
            compile.displayTimings();
            return;
        }

        public static void Run(string[] args)
        {
            // Exactly one argument is required: the database file.
            if (args.Length != 1)
            {
                Console.WriteLine("This subprogram takes one parameter. THe name of the irdb file to decompile and recompile to rest.");
                System.Environment.Exit(-2);
            }
            try
            {
                decompileAndCompile(args[0]);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                System.Environment.Exit(-2);
            }

            System.Environment.Exit(0);
        }
    }
}
