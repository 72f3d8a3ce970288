// Stand-in for the irdb database, which is not in this repository: a table, compiled or decompiled.
using System;
using System.Collections.Generic;
using System.Linq;

namespace irdb
{
    public class InMemoryTable
    {
        private string name;
        internal List<InMemoryColumn> columns = new List<InMemoryColumn>();

        internal InMemoryTable(string name)
        {
            this.name = name;
        }

        public int rowCount
        {
            get { return columns.Count == 0 ? 0 : columns[0].getRowCount(); }
        }

        public string getTableName()
        {
            return name;
        }

        public void setTableName(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// The column of that name, or null.
        /// </summary>
        public InMemoryColumn getColumn(string name)
        {
            return columns.Find(c => c.name == name);
        }

        internal void addColumn(string name)
        {
            columns.Add(new InMemoryColumn { name = name });
        }

        private bool sameColumns(InMemoryTable other)
        {
            return columns.Select(c => c.name).SequenceEqual(other.columns.Select(c => c.name));
        }

        /// <summary>
        /// Adds a row to a decompiled table; DBNull becomes null.
        /// </summary>
        internal void addRow(object[] row)
        {
            for (int i = 0; i < row.Length; i++)
                columns[i].values.Add(row[i] is DBNull ? null : row[i]);
        }

        private static InMemoryTable copy(InMemoryTable t, bool decompile)
        {
            var n = new InMemoryTable(t.name);
            n.columns = t.columns.Select(c => c.copy(decompile)).ToList();
            return n;
        }

        /// <summary>
        /// A new decompiled copy of the table.
        /// </summary>
        public static InMemoryTable decompileTable(InMemoryTable t)
        {
            return copy(t, true);
        }

        public static InMemoryTable Clone(InMemoryTable t)
        {
            return copy(t, false);
        }

        public void compileTable()
        {
            columns.ForEach(c => c.compile());
        }

        /// <summary>
        /// Adds the other table's rows to this decompiled table, then compiles it when asked.
        /// False with a message when this table is compiled or the column names differ.
        /// </summary>
        public bool appendTable(InMemoryTable other, bool compile, out string errMsg)
        {
            errMsg = "";
            if (columns.Exists(c => c.index != null))
                errMsg = "Table " + name + " is compiled and can't be appended to.";
            else if (!sameColumns(other))
                errMsg = "Table " + other.name + " has other columns than " + name + ".";
            if (errMsg.Length > 0)
                return false;
            var rows = other.rowCount;
            for (int i = 0; i < columns.Count; i++)
                for (int r = 0; r < rows; r++)
                    columns[i].values.Add(other.columns[i].getValueObj(r));
            if (compile)
                compileTable();
            return true;
        }

        /// <summary>
        /// True when the table names, the column names and every value, row by row, are the same,
        /// whatever the form.
        /// </summary>
        public bool Compare(InMemoryTable other)
        {
            if (name != other.name || !sameColumns(other) || rowCount != other.rowCount)
                return false;
            for (int i = 0; i < columns.Count; i++)
                for (int r = 0; r < rowCount; r++)
                {
                    object a = columns[i].getValueObj(r), b = other.columns[i].getValueObj(r);
                    if (!(a is byte[] x && b is byte[] y ? x.SequenceEqual(y) : Equals(a, b)))
                        return false;
                }
            return true;
        }

        /// <summary>
        /// Drops the table's data.
        /// </summary>
        public void shredTable()
        {
            columns.Clear();
        }
    }
}
