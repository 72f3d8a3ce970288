using System;
using System.Linq;
using irdb;

namespace irdbTest
{
    public class AppendTest
    {
        public static void splitAndAppend(string filename, double ratio)
        {
            InMemoryDatabase d = new InMemoryDatabase(filename);
            var names = d.getTableNames();
            Timer setup = new Timer("Setup");
            Timer append = new Timer("Append");

            foreach (var name in names)
            {
                var tbl = d.getTable(name);
                var rows = tbl.rowCount;
                // The split point is truncated toward zero: 10 rows at ratio 0.5 gives 5, and 10
                // rows at 0.33 gives 3.
                var rowNo = (int)(rows * ratio);

                Console.WriteLine("Testing Table " + name);

                setup.start();
                var err = "";
                string other = null;
                var tbl1 = d.execute("select * from [" + name + "] limit " + rowNo, null,ref err,ref other);
                if (tbl1 == null)
                {
                    Console.WriteLine(err);
                    System.Environment.Exit(-3);
                    break;
                }
                var tbl3 = InMemoryTable.Clone(tbl1);
                tbl1 = InMemoryTable.decompileTable(tbl1);
                // If limit rowNo,rows is read as offset then count, this returns the rows after
                // the head, for example rows 5 to 9 of 10, because a count of rows always covers
                // what is left.
                var tbl2 = d.execute("select * from [" + name + "] limit " + rowNo + "," + rows, null, ref err, ref other);
                if (tbl2 == null)
                {
                    Console.WriteLine(err);
                    System.Environment.Exit(-3);
                    break;
                }
                setup.stop();
                var errMsg = "";
                append.start();
                var res = tbl1.appendTable(tbl2, true, out errMsg);
                append.stop();
                // The result gets the source table's name before it is compared with that table.
                tbl1.setTableName(tbl.getTableName());
                if (res == false)
                {
                    Console.WriteLine(errMsg);
                    System.Environment.Exit(-3);
                    return;
                }
                if (tbl.Compare(tbl1))
                {
                    Console.WriteLine("");
                    Console.WriteLine(name + " is the Same. T1");
                }
                else
                {
                    Console.WriteLine("");
                    Console.WriteLine(name + " is different. T1");
                    System.Environment.Exit(-3);
                }
                // The first result is shredded and dropped before the second pass, so only one
                // reassembled copy exists at a time.
                tbl1.shredTable();
                tbl1 = null;
                tbl3 = InMemoryTable.decompileTable(tbl3);
                tbl2 = InMemoryTable.decompileTable(tbl2);
                append.start();
                var res1 = tbl3.appendTable(tbl2, true, out errMsg);
                append.stop();
                tbl3.setTableName(tbl.getTableName());
                if (res1 == false)
                {
                    Console.WriteLine(errMsg);
                    System.Environment.Exit(-3);
                    return;
                }
                if (tbl.Compare(tbl3))
                {
                    Console.WriteLine("");
                    Console.WriteLine(name + " is the Same. T2");
                }
                else
                {
                    Console.WriteLine("");
                    Console.WriteLine(name + " is different. T2");
                    System.Environment.Exit(-3);
                }
                // The timings are printed once per table, after both passes, and show the totals
                // so far.
                setup.displayTimings();
                append.displayTimings();
            }
            return;
        }


        /// <summary>
        /// Reads and checks the file name and the split ratio, then runs the test. Bad arguments
        /// and any exception end the process with -2, and success ends it with 0.
        /// </summary>
        public static void Run(string[] args)
        {
            double ratio = 0.5;
            if (args.Length != 2)
            {
                Console.WriteLine("This subprogram takes 2 parameter.");
                Console.WriteLine("The 1st parameter is the name of the "+DBConfig.DatabaseFileDesc+" file to Split and then combine.");
                Console.WriteLine("The 2nd parameter is the ratio to split it. A number between 0 and 1.");
                System.Environment.Exit(-2);
            }
            // double.TryParse uses the current culture, so the decimal separator depends on the
            // machine's settings.
            var flag = double.TryParse(args[1], out ratio);
            if (flag == false)
            {
                Console.WriteLine("Could not parse " + args[1] + " as a ratio");
                System.Environment.Exit(-2);
            }
            // Both ends are accepted: ratio 0 gives an empty head, and ratio 1 gives an empty
            // tail.
            if (ratio < 0 || ratio > 1)
            {
                Console.WriteLine("Ratio needs to be between 0 and 1");
                System.Environment.Exit(-2);                
            }
            try
            {
                splitAndAppend(args[0], ratio);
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
