/*
 * Writes a table of strings to a file as delimited rows, one row per line. A field is quoted when
 * it contains a comma, the delimiter, a double quote or a line break. Any failure is printed to
 * the console and rethrown, so the method either returns true or throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Soltavex.CommonUtils
{
    public static class CsvExporter
    {
        public static bool ExportToCsv(List<List<string>> dataToWrite, string filePath, string delimiter = ",")
        {
            try
            {
                var csv = new StringBuilder();

                for (int i = 0; i < dataToWrite.Count; i++)
                {
                    var newLine = "";

                    for (int j = 0; j < dataToWrite[i].Count; j++)
                    {
                        var field = dataToWrite[i][j];
                        // A field such as He said "hi" is written as "He said ""hi""", with each
                        // embedded quote doubled.
                        if (field.Contains(",") || field.Contains(delimiter) || field.Contains("\"") || field.Contains("\n") || field.Contains("\r"))
                        {
                            field = "\"" + field.Replace("\"", "\"\"") + "\"";
                        }
                        // Every field, including the last one, is followed by the delimiter, so
                        // the row a, b is written as a,b, before the line break.
                        newLine = newLine + field + delimiter;
                    }
                    csv.AppendLine(newLine);
                }

                File.WriteAllText(filePath, csv.ToString());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw ex;
            }

            return true;
        }
    }
}
