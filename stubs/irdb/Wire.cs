// Stand-in for the irdb server's wire format, which is not in this repository. A request is three
// strings: the operation and its two arguments. A reply is the error text, a name and a table.
using System.IO;

namespace irdb
{
    internal static class Wire
    {
        /// <summary>
        /// The column count (-1 for no table), the column names, the row count, then the values
        /// row by row.
        /// </summary>
        internal static void writeTable(BinaryWriter w, InMemoryTable t)
        {
            w.Write(t == null ? -1 : t.columns.Count);
            if (t == null)
                return;
            t.columns.ForEach(c => w.Write(c.name));
            w.Write(t.rowCount);
            for (int r = 0; r < t.rowCount; r++)
                t.columns.ForEach(c => writeValue(w, c.getValueObj(r)));
        }

        internal static InMemoryTable readTable(BinaryReader r)
        {
            var count = r.ReadInt32();
            if (count < 0)
                return null;
            var t = new InMemoryTable("result");
            for (int i = 0; i < count; i++)
                t.addColumn(r.ReadString());
            var rows = r.ReadInt32();
            var row = new object[count];
            for (int n = 0; n < rows; n++)
            {
                for (int i = 0; i < count; i++)
                    row[i] = readValue(r);
                t.addRow(row);
            }
            t.compileTable();
            return t;
        }

        /// <summary>
        /// A type tag, then the value: 0 NULL, 1 integer, 2 real, 3 text, 4 blob.
        /// </summary>
        private static void writeValue(BinaryWriter w, object v)
        {
            if (v is long l)
            {
                w.Write((byte)1);
                w.Write(l);
            }
            else if (v is double d)
            {
                w.Write((byte)2);
                w.Write(d);
            }
            else if (v is string s)
            {
                w.Write((byte)3);
                w.Write(s);
            }
            else if (v is byte[] b)
            {
                w.Write((byte)4);
                w.Write(b.Length);
                w.Write(b);
            }
            else
                w.Write((byte)0);
        }

        private static object readValue(BinaryReader r)
        {
            switch (r.ReadByte())
            {
                case 1:
                    return r.ReadInt64();
                case 2:
                    return r.ReadDouble();
                case 3:
                    return r.ReadString();
                case 4:
                    return r.ReadBytes(r.ReadInt32());
                default:
                    return null;
            }
        }
    }
}
