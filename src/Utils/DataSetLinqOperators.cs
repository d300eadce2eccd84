using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace HivModellingTool.Utils
{
    /// <summary>
    /// LINQ-style extensions that turn a sequence of plain objects into a DataTable by way of
    /// ObjectShredder.
    /// </summary>
    public static class DataSetLinqOperators
    {
        /// <summary>
        /// Copy to a data table a generic list using a type
        /// </summary>
        /// <typeparam name="T">Type of plain objects in the list</typeparam>
        /// <param name="source">Source of the generic list</param>
        /// <param name="tableName">Name of the returned data</param>
        /// <returns>Data table with data from list</returns>
        public static DataTable CopyToDataTable<T>(
            this IEnumerable<T> source, string tableName)
        {
            // No existing table or load options are given, so the shredder decides the table shape
            // itself.
            return new ObjectShredder<T>().Shred(source, null, null, tableName);
        }

        /// <summary>
        /// Create a data table from a source list
        /// </summary>
        /// <typeparam name="T">Type of plain objects in the list</typeparam>
        /// <param name="source">Source of the generic list</param>
        /// <param name="table">Data table with pre-defined fields</param>
        /// <param name="options">Load options to shred operator</param>
        /// <param name="tableName">Name of the returned data</param>
        /// <returns>Data table with the data</returns>
        public static DataTable CopyToDataTable<T>(
            this IEnumerable<T> source, DataTable table,
            LoadOption? options, string tableName)
        {
            // The given table and load options are passed on unchanged to ObjectShredder, which
            // decides how rows are loaded into the table.
            return new ObjectShredder<T>().Shred(source, table, options, tableName);
        }
    }
}
