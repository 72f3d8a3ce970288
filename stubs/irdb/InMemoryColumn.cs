// Stand-in for the irdb database, which is not in this repository: one column of a table.
using System;
using System.Collections.Generic;

namespace irdb
{
    /// <summary>
    /// Decompiled, values holds one value a row. Compiled, values holds each distinct value once
    /// and index holds, a row, the position of its value.
    /// </summary>
    public class InMemoryColumn
    {
        internal string name;
        internal List<object> values = new List<object>();
        internal List<int> index;

        public int getRowCount()
        {
            return index == null ? values.Count : index.Count;
        }

        /// <summary>
        /// The row's value, null for NULL.
        /// </summary>
        public object getValueObj(int row)
        {
            return index == null ? values[row] : values[index[row]];
        }

        /// <summary>
        /// A new column with the same values, decompiled when asked, else in this column's form.
        /// </summary>
        internal InMemoryColumn copy(bool decompile)
        {
            var c = new InMemoryColumn { name = name };
            if (!decompile)
            {
                c.values.AddRange(values);
                c.index = index == null ? null : new List<int>(index);
            }
            else
            {
                for (int r = 0; r < getRowCount(); r++)
                    c.values.Add(getValueObj(r));
            }
            return c;
        }

        internal void compile()
        {
            if (index != null)
                return;
            var distinct = new List<object>();
            var positions = new Dictionary<object, int>();
            index = new List<int>();
            foreach (var v in values)
            {
                int pos;
                var key = v ?? DBNull.Value;
                if (!positions.TryGetValue(key, out pos))
                {
                    pos = distinct.Count;
                    positions[key] = pos;
                    distinct.Add(v);
                }
                index.Add(pos);
            }
            values = distinct;
        }
    }
}
