/*
 * Declares the exception that ExcelApi.ExportData throws in place of an IOException while writing
 * a workbook, and a set of static helpers. GetBuildTimestamp uses RetrieveLinkerTimestamp to read
 * the linker timestamp from the PE header of the assembly file on disk, then formats it with
 * ConvertDateToString. GetDistinctValueFromColumn reduces a DataTable column to its one shared
 * value. GetLibraryVersion passes straight through to LibraryManager.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using HivModellingTool.Properties;
namespace HivModellingTool.Utils
{
    /// <summary>
    /// This exception will be throw at the moment that there is a try to write an
    /// Excel file that is opened (and locked) from a different application.
    /// </summary>
    [Serializable]
    public class ExcelTemplLockedException : Exception
    {
        /// <summary>
        /// constructor
        /// </summary>
        public ExcelTemplLockedException()
        {
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="message"></param>
        public ExcelTemplLockedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public ExcelTemplLockedException(string format, params object[] args)
            : base(string.Format(format, args))
        {
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public ExcelTemplLockedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="format"></param>
        /// <param name="innerException"></param>
        /// <param name="args"></param>
        public ExcelTemplLockedException(string format, Exception innerException, params object[] args)
            : base(string.Format(format, args), innerException)
        {
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected ExcelTemplLockedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }

    public static class GenericUtils
    {
        /// <summary>
        /// The '/' and ':' in this custom format are replaced by the current culture's date and
        /// time separators, so the text can differ between machines. HH gives a 24-hour clock, so
        /// 2:05:09 PM becomes 14:05:09.
        /// </summary>
        public static string ConvertDateToString(DateTime value)
        {
            return value.ToString("yyyy/MM/dd HH:mm:ss");
        }

        public static string GetBuildTimestamp()
        {
            return GenericUtils.ConvertDateToString(RetrieveLinkerTimestamp());
        }

        public static string GetLibraryVersion()
        {
            return LibraryManager.GetVersion();
        }

        /// <summary>
        /// Returns a value only when every row holds the same one. Rows "A","A","A" give "A", while
        /// "A","B" give "", and so does a table with no rows, since it has zero distinct values.
        /// Values are compared as strings, so DBNull counts as "". An unknown column name makes the
        /// row indexer throw.
        /// </summary>
        public static string GetDistinctValueFromColumn(ref DataTable dataTable, string columnName)
        {
            var valueList = new List<string>();

            foreach (DataRow row in dataTable.Rows)
            {
                valueList.Add(row[columnName].ToString());
            }

            var distValues = valueList.Distinct().ToArray();

            var distValue = "";
            if(distValues.Length == 1)
                distValue = distValues[0];

            return distValue;

        }

        /// <summary>
        /// Reads the first 2048 bytes of the calling assembly's file and follows the PE format. The
        /// 32-bit value at offset 60 of the DOS header gives where the PE header starts. The linker
        /// time stamp sits 8 bytes past that point, after the 4-byte signature and the Machine and
        /// NumberOfSections fields.
        /// </summary>
        private static DateTime RetrieveLinkerTimestamp()
        {
            string filePath = System.Reflection.Assembly.GetCallingAssembly().Location;
            const int c_PeHeaderOffset = 60;
            const int c_LinkerTimestampOffset = 8;
            byte[] b = new byte[2048];
            System.IO.Stream s = null;

            try
            {
                s = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                s.Read(b, 0, 2048);
            }
            finally
            {
                if (s != null)
                {
                    s.Close();
                }
            }

            int i = BitConverter.ToInt32(b, c_PeHeaderOffset);
            int secondsSince1970 = BitConverter.ToInt32(b, i + c_LinkerTimestampOffset);
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The stamp counts seconds since the Unix epoch in UTC, so it is added to that origin
            // and then shifted to the machine's local time zone.
            dt = dt.AddSeconds(secondsSince1970);
            dt = dt.ToLocalTime();
            return dt;
        }

    }

}
