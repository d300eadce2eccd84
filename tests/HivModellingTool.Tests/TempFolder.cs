using System;
using System.IO;

namespace HivModellingTool.Tests
{
    /// <summary>
    /// A fresh folder under the system temp path, deleted with its files on dispose.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "hivtool-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; private set; }

        /// <summary>Writes a file of the given lines and returns its full path.</summary>
        public string Write(string fileName, params string[] lines)
        {
            string file = System.IO.Path.Combine(Path, fileName);
            File.WriteAllLines(file, lines);
            return file;
        }

        /// <summary>Writes "Year,A,B" followed by one row a year, each category counting 10 and 20.</summary>
        public void WriteYears(string name, int firstYear, int lastYear)
        {
            var lines = new System.Collections.Generic.List<string> { "Year,A,B" };
            for (int year = firstYear; year <= lastYear; year++)
            {
                lines.Add(year + ",10,20");
            }
            Write(name + ".csv", lines.ToArray());
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
