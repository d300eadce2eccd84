using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace HivModellingTool.Utils
{
    /// <summary>
    /// Turns a sequence of plain objects into the rows of a DataTable, one column per public
    /// property or field of T, typed as the member (a nullable member gets its underlying type).
    /// </summary>
    public class ObjectShredder<T>
    {
        private readonly MemberInfo[] _members;

        public ObjectShredder()
        {
            var type = typeof(T);
            _members = type.GetProperties().Cast<MemberInfo>().Concat(type.GetFields()).ToArray();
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

            foreach (var member in _members)
            {
                if (!table.Columns.Contains(member.Name))
                {
                    var memberType = member is PropertyInfo ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType;
                    table.Columns.Add(member.Name, Nullable.GetUnderlyingType(memberType) ?? memberType);
                }
            }

            table.BeginLoadData();
            foreach (var item in source)
            {
                var values = new object[table.Columns.Count];
                foreach (var member in _members)
                {
                    var value = member is PropertyInfo ? ((PropertyInfo)member).GetValue(item, null) : ((FieldInfo)member).GetValue(item);
                    values[table.Columns[member.Name].Ordinal] = value ?? DBNull.Value;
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
