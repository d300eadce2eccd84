using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace HivModellingTool.Utils
{
    /// <summary>
    /// Turns a sequence of plain objects into the rows of a DataTable, one column per public
    /// property of T, typed as the property.
    /// </summary>
    public class ObjectShredder<T>
    {
        private readonly PropertyInfo[] _properties;

        public ObjectShredder()
        {
            _properties = typeof(T).GetProperties();
        }

        /// <summary>
        /// Loads the objects into the given table, or into a new one named tableName when table is
        /// null. Columns the table lacks are added. Without load options rows are simply added.
        /// </summary>
        public DataTable Shred(IEnumerable<T> source, DataTable table, LoadOption? options, string tableName)
        {
            if (table == null)
            {
                table = new DataTable(tableName);
            }

            foreach (var property in _properties)
            {
                if (!table.Columns.Contains(property.Name))
                {
                    table.Columns.Add(property.Name, property.PropertyType);
                }
            }

            table.BeginLoadData();
            foreach (var item in source)
            {
                var values = new object[table.Columns.Count];
                foreach (var property in _properties)
                {
                    values[table.Columns[property.Name].Ordinal] = property.GetValue(item, null);
                }

                if (options.HasValue)
                {
                    table.LoadDataRow(values, options.Value);
                }
                else
                {
                    table.LoadDataRow(values, true);
                }
            }
            table.EndLoadData();

            return table;
        }
    }
}
