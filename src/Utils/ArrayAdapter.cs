using System;

namespace HivModellingTool.Utils
{
    /// <summary>
    /// Holds a two-dimensional array and the names of its columns, so that each array row can be
    /// shown as an ArrayRowAdapter in a data grid.
    /// </summary>
    public class ArrayAdapter
    {
        internal Array data;

        public ArrayAdapter(Array data, string[] columnNames)
        {
            this.data = data;
            ColumnNames = columnNames;
        }

        public string[] ColumnNames { get; private set; }
    }
}
