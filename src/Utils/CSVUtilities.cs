/*
 * Reads delimited text files into DataTables and writes DataTables back out, guessing the list and
 * decimal separators when reading. LoadDataTableFromCSVFile opens the file once.
 * DetectListSeparator scans the first row one character at a time, and DetectDecimalSeparator
 * reads the next line from the same reader. The loader then rewinds to the start and parses the
 * header and rows. Columns named Version and Timestamp are dropped or kept as text, and every
 * other column is parsed as double. SaveDataTableToCSV writes the same shape and can append
 * Version and Timestamp columns that repeat one value on every row.
 */
namespace HivModellingTool.Utils
{
    using HivModellingTool.Properties;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    public static class CSVUtilities
    {
        /// <summary>
        /// Receives a readable message when loading fails; LoadDataTableFromCSVFile calls it only
        /// from its catch blocks, so at most once per load.
        /// </summary>
        public delegate void ErrorHandler(string errorMessage);

        /// <summary>
        /// Creates a new datatable from a CSV File.
        /// </summary>
        /// <param name="csvFileName">Full path name of the CSV file</param>
        /// <returns> DataTable </returns>
        public static DataTable LoadDataTableFromCSVFile(string csvFileName, ErrorHandler errorHandler = null, bool skipVersionTimeStampCols = true)
        {
            // Failures inside the try never escape. Each is reported through errorHandler, if one
            // is given, and the table is returned with its columns and the rows completed before
            // the failure. With no handler, nothing reports the failure.
            DataTable dataTable = new DataTable();
            // Only the name without its folder goes into the error messages.
            string fileName = Path.GetFileName(csvFileName);

            try
            {
                // FileShare.ReadWrite lets the file open even while another process holds it open
                // for writing.
                using (FileStream fileStream = new FileStream(csvFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader reader = new StreamReader(fileStream))
                {                    
                    // Candidates are in priority order: when counts are equal, the detectors
                    // return the earlier one.
                    var candiateListSeparators = new List<char> { ',', ';', '\t', '|', ' ' };
                    var candiateDecimalSeparators = new List<char> { '.', ',', ';' };
                    // Consumes the first line from the reader, so DetectDecimalSeparator, sharing
                    // the reader, examines the line after it, which is the first data row.
                    var listSeparator = DetectListSeparator(reader, 1, candiateListSeparators);
                    if (listSeparator == '\0')
                        listSeparator = Settings.Default.ListSeparator.ToCharArray()[0];

                    // One character cannot be both separators; e.g. once ';' is found, only '.'
                    // and ',' remain as decimal candidates.
                    candiateDecimalSeparators.RemoveAll(item => item == listSeparator);
                    var decimalSeparator = DetectDecimalSeparator(reader, 1, listSeparator, candiateDecimalSeparators);
                    if (decimalSeparator == '\0')
                        decimalSeparator = Settings.Default.DecimalSeparator.ToCharArray()[0];

                    // Both detectors advanced the reader, so the stream is rewound and the
                    // reader's buffer is dropped. Without DiscardBufferedData, the reader would go
                    // on returning text it had already buffered from the old position.
                    fileStream.Position = 0;
                    reader.DiscardBufferedData();

                    // Blank lines before the header are skipped, since a blank line splits into a
                    // single empty item. On an empty file ReadLine returns null and Split throws,
                    // which the last catch reports.
                    string[] headers = reader.ReadLine().Split(listSeparator);
                    while (headers.Length == 1 && string.IsNullOrWhiteSpace(headers[0]) && !reader.EndOfStream)
                        headers = reader.ReadLine().Split(listSeparator);

                    // Field positions of the Version and Timestamp headers, or -1 when absent; the
                    // row loop uses them to skip those fields.
                    int versionIndex = -1;
                    int timeStampIndex = -1;
                    for (int i = 0; i < headers.Length; i++)
                    {
                        // Names are trimmed, so " Year " becomes "Year". The Version and Timestamp
                        // comparisons are case-sensitive.
                        var header = headers[i].Trim();
                        if (header.Equals("Version"))
                        {
                            versionIndex = i;
                            if (!skipVersionTimeStampCols)
                                dataTable.Columns.Add(header, typeof(string));
                        }
                        else if (header.Equals("Timestamp"))
                        {
                            timeStampIndex = i;
                            if (!skipVersionTimeStampCols)
                                dataTable.Columns.Add(header, typeof(string));
                        }
                        else
                            dataTable.Columns.Add(header, typeof(double));
                    }

                    // Only the decimal separator is changed from the culture-independent defaults
                    // that the constructor sets.
                    var nfi = new NumberFormatInfo
                    {
                        NumberDecimalSeparator = decimalSeparator.ToString()
                    };

                    while (!reader.EndOfStream)
                    {
                        // A row with fewer fields than headers throws IndexOutOfRangeException at
                        // rows[i]; fields beyond the header count are ignored.
                        string[] rows = reader.ReadLine().Split(listSeparator);

                        DataRow dataRow = dataTable.NewRow();
                        // Skipped Version and Timestamp fields have no column, so the table's
                        // column index runs behind the field index after them.
                        int columnIndex = 0;
                        for (int i = 0; i < headers.Length; i++)
                        {
                            if ((!i.Equals(timeStampIndex) && !i.Equals(versionIndex)) || !skipVersionTimeStampCols)
                            {
                                var rowVal = rows[i];
                                // Empty or whitespace fields become "0": this parses as 0.0 in
                                // number columns and stays the text "0" in a kept Version or
                                // Timestamp column.
                                if (string.IsNullOrWhiteSpace(rowVal))
                                    rowVal = "0";

                                // The column type set from the header decides parsing. E.g. "12,5"
                                // with ',' as decimal separator becomes 12.5, while non-numeric
                                // text throws FormatException.
                                var typeCode = Type.GetTypeCode(dataTable.Columns[columnIndex].DataType);
                                if (typeCode == TypeCode.Double)
                                    dataRow[columnIndex] = Convert.ToDouble(rowVal, nfi);
                                else
                                    dataRow[columnIndex] = rowVal;
                                columnIndex++;
                            }
                        }
                        // A row is added only after all its fields are set, so a row that fails
                        // partway is left out of the returned table.
                        dataTable.Rows.Add(dataRow);
                    }
                }
            }
            catch (IndexOutOfRangeException)
            {
                if (errorHandler != null)
                {
                    errorHandler($"File {fileName} contains at least one row with a different number of items than the number of columns headers. File read incomplete.");
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                if (errorHandler != null)
                {
                    errorHandler($"File {fileName} contains at least one non-numeric value. File read incomplete.");
                }
            }
            catch (Exception e)
            {
                if (errorHandler != null)
                {
                    errorHandler($"An error occured while reading file {fileName}.{e.Message} File read incomplete.");
                }
            }

            // Returned on success and failure alike; callers can tell that reading failed only
            // through errorHandler.
            return dataTable;
        }

        /// <summary>
        /// Writes a datatable to a CSV file.
        /// </summary>
        /// <param name="dtDataTable"> The datatable to write to CSV</param>
        /// <param name="csvFileName">Full path name of the CSV file</param>
        /// <param name="listSeparator"> List separator to use </param>
        /// <param name="decimalSeparator"> Decimal separator to use </param>
        public static void SaveDataTableToCSV(this DataTable dtDataTable, string csvFileName, string listSeparator = ",", string decimalSeparator = ".", string versionString = "", string timeStamp = "")
        {
            // A missing target folder is created, along with any missing parent folders.
            var folderName = Path.GetDirectoryName(csvFileName);
            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }

            // Version and Timestamp are written only when both strings are non-empty; giving just
            // one adds nothing.
            bool hasVersions = !versionString.Equals("") && !timeStamp.Equals("");

            // The false argument overwrites an existing file instead of appending to it.
            StreamWriter writer = new StreamWriter(csvFileName, false);
            for (int i = 0; i < dtDataTable.Columns.Count; i++)
            {
                writer.Write(dtDataTable.Columns[i].ColumnName);
                if (i < dtDataTable.Columns.Count - 1)
                {
                    writer.Write(listSeparator);
                }
            }
            // Version and Timestamp come after the table's own columns, under the same names the
            // loader drops by default.
            if (hasVersions)
            {
                writer.Write(listSeparator + "Version");
                writer.Write(listSeparator + "Timestamp");
            }
            writer.Write(writer.NewLine);

            // Numbers use the given decimal separator; e.g. 12.5 with "," is written as 12,5.
            var nfi = new NumberFormatInfo
            {
                NumberDecimalSeparator = decimalSeparator
            };

            foreach (DataRow dr in dtDataTable.Rows)
            {
                for (int i = 0; i < dtDataTable.Columns.Count; i++)
                {
                    // DBNull cells write nothing, leaving an empty field that the loader reads
                    // back as 0.
                    if (!Convert.IsDBNull(dr[i]))
                    {
                        string value = Convert.ToString(dr[i], nfi);
                        // A value holding the list separator is wrapped in double quotes; e.g.
                        // with "," as both separators, 12.5 becomes "12,5" in quotes.
                        if (value.Contains(listSeparator))
                            value = string.Format("\"{0}\"", value);

                        writer.Write(value);
                    }
                    if (i < dtDataTable.Columns.Count - 1)
                    {
                        writer.Write(listSeparator);
                    }
                }
                // The same version and timestamp strings are repeated on every row.
                if (hasVersions)
                {
                    writer.Write(listSeparator + versionString);
                    writer.Write(listSeparator + timeStamp);
                }
                writer.Write(writer.NewLine);
            }
            writer.Close();
        }

        /// <summary>
        /// Detects the list separator from a CSV file, based on the number of rows given for detection.
        /// Returns '\0' (null char) if character could not be found.
        /// </summary>
        /// <param name="reader"> StreamReader constructed using the CSV file.</param>
        /// <param name="rowCount"> Number of rows to examine in the CSV file.</param>
        /// <returns></returns>
        private static char DetectListSeparator(StreamReader reader, int rowCount, IList<char> candiateSeparators)
        {
            // One counter per candidate, in the same order as candiateSeparators.
            IList<int> candidateCounts = new int[candiateSeparators.Count];
            int rowsRead = 0;
            // isQuoted marks being inside a quoted field. firstChar marks the start of a field,
            // the only place where an opening quote counts.
            bool isQuoted = false;
            bool firstChar = true;
            while (rowsRead < rowCount && !reader.EndOfStream)
            {
                // Reads one character at a time so that quotes, escaped quotes and newlines inside
                // quotes can be tracked. Stops after rowCount unquoted newlines or at the end of
                // the stream.
                var character = reader.Read();
                if (character == -1)
                {
                    rowsRead = rowCount;
                    continue;
                }

                // A newline inside quotes belongs to the field and does not end the row; it falls
                // through and clears firstChar.
                if (character == '\n')
                {
                    if (!isQuoted)
                    {
                        rowsRead++;
                        firstChar = true;
                        continue;
                    }
                }
                else if (character == '"')
                {
                    if (isQuoted)
                    {
                        // Inside quotes, a doubled quote is an escaped quote and both characters
                        // are consumed; a single quote closes the field.
                        if (reader.Peek() != character) isQuoted = false;
                        else reader.Read(); //Escaped quote
                    }
                    else if (firstChar)
                        isQuoted = true;
                }
                else if (!isQuoted)
                {
                    int index;
                    // Only candidates outside quotes are counted, and each one starts a new field.
                    if ((index = candiateSeparators.IndexOf((char)character)) != -1)
                    {
                        candidateCounts[index]++;
                        firstChar = true;
                        continue;
                    }
                }

                firstChar = false;
            }

            // Column names may hold spaces, so a space counts only when no other candidate is
            // found.
            int spaceIndex = candiateSeparators.IndexOf(' ');
            // E.g. the header "Year,Men who have sex" counts ',' once and ' ' three times. The
            // space count is zeroed, so ',' wins.
            if (spaceIndex != -1 && candidateCounts.Where((count, i) => i != spaceIndex).Any(count => count > 0))
                candidateCounts[spaceIndex] = 0;

            // Ties go to the earliest candidate: the header "A;B,C" counts ',' and ';' once each
            // and returns ','.
            int maxCount = candidateCounts.Max();
            int maxIndex = -1;
            for (int i = 0; i < candidateCounts.Count; i++)
            {
                if (candidateCounts[i] == maxCount)
                {
                    maxIndex = i;
                    break;
                }
            }

            if (maxIndex != -1)
                return candiateSeparators[maxIndex];
            return '\0';
        }

        /// <summary>
        /// Detects the decimal separator from a CSV file, based on the number of rows given for detection
        /// Number of rows examined should be usually lesser than those examined for detecting the list separator,
        /// since the task here involves reading the rows to detect the list separator and then testing all the rows
        /// again for the exact decimal separator.
        /// Returns '\0' (null char) if character could not be found.
        /// </summary>
        /// <param name="reader"> StreamReader constructed using the CSV file.</param>
        /// <param name="rowCount"> Number of rows to examine in the CSV file.</param>
        /// <returns></returns>
        private static char DetectDecimalSeparator(StreamReader reader, int rowCount, char listSeparator, IList<char> candiateSeparators)
        {
            // Counts, for each candidate, the fields in which that candidate appears exactly once.
            IList<int> candidateCounts = new int[candiateSeparators.Count];

            var candidateSeparatorsAsStrings = candiateSeparators.Select(c => c.ToString()).ToList();

            int rowsRead = 0;
            while (rowsRead < rowCount && !reader.EndOfStream)
            {
                // Reads whole lines from wherever the reader stands, so in the loader this is the
                // line after the header.
                var row = reader.ReadLine().Split(listSeparator);
                foreach (string rowItemAsString in row)
                {
                    for (int j = 0; j < candidateSeparatorsAsStrings.Count; j++)
                    {
                        var candidateSeparatorAsString = candidateSeparatorsAsStrings[j];
                        // Occurrences are counted by the length lost on removal. "3,25" without
                        // ',' is one shorter, so it has one occurrence and counts. "1,000,5" has
                        // two and does not count.
                        var countA = rowItemAsString.Length - rowItemAsString.Replace(candidateSeparatorAsString, string.Empty).Length;
                        var singleOccurenceCondition = countA == 1;

                        if (singleOccurenceCondition)
                        {
                            candidateCounts[j]++;
                        }
                    }
                }
                rowsRead++;
            }

            // E.g. the row "1990;12,5;3,25" with ';' as list separator counts ',' in two fields
            // and '.' in none, so ',' is returned. Ties go to the earlier candidate.
            int maxCount = candidateCounts.Max();
            int maxIndex = -1;
            for (int i = 0; i < candidateCounts.Count; i++)
            {
                if (candidateCounts[i] == maxCount)
                {
                    maxIndex = i;
                    break;
                }
            }

            if (maxIndex != -1)
                return candiateSeparators[maxIndex];
            return '\0';
        }
    }
}
