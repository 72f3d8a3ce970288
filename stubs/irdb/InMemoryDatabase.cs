// Stand-in for the irdb database, which is not in this repository: it keeps an SQLite file in memory.
using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace irdb
{
    /// <summary>
    /// A database file read into memory. Stored tables and query results come back compiled.
    /// </summary>
    public class InMemoryDatabase
    {
        private SqliteConnection conn = new SqliteConnection("Data Source=:memory:");

        /// <summary>
        /// Reads the file into memory. Throws when the file does not exist; never creates one.
        /// </summary>
        public InMemoryDatabase(string fileName)
        {
            var source = new SqliteConnectionStringBuilder { DataSource = fileName, Mode = SqliteOpenMode.ReadOnly, Pooling = false };
            conn.Open();
            using (var file = new SqliteConnection(source.ToString()))
            {
                file.Open();
                file.BackupDatabase(conn);
            }
        }

        public List<string> getTableNames()
        {
            var err = "";
            string other = null;
            var names = new List<string>();
            var t = execute("select name from sqlite_master where type = 'table'", null, ref err, ref other).getColumn("name");
            for (int i = 0; i < t.getRowCount(); i++)
                names.Add((string)t.getValueObj(i));
            return names;
        }

        /// <summary>
        /// The stored table, or null when there is none.
        /// </summary>
        public InMemoryTable getTable(string name)
        {
            if (!getTableNames().Contains(name))
                return null;
            var err = "";
            string other = null;
            var t = execute("select * from \"" + name.Replace("\"", "\"\"") + "\"", null, ref err, ref other);
            t.setTableName(name);
            return t;
        }

        /// <summary>
        /// Runs the SQL with its parameters by name (null for none). Returns the result, or null
        /// with SQLite's error in err. other is left as it is.
        /// </summary>
        public InMemoryTable execute(string sql, Dictionary<string, object> parameters, ref string err, ref string other)
        {
            try
            {
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    if (parameters != null)
                        foreach (var p in parameters)
                            cmd.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
                    using (var reader = cmd.ExecuteReader())
                    {
                        var t = new InMemoryTable("result");
                        for (int i = 0; i < reader.FieldCount; i++)
                            t.addColumn(reader.GetName(i));
                        var row = new object[reader.FieldCount];
                        while (reader.Read())
                        {
                            reader.GetValues(row);
                            t.addRow(row);
                        }
                        t.compileTable();
                        return t;
                    }
                }
            }
            catch (SqliteException e)
            {
                err = e.Message;
                return null;
            }
        }
    }
}
