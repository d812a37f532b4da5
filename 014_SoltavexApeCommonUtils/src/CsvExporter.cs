/*
 * Builds CSV text from rows of string fields and can write that text to a file. CreateCsv doubles
 * each embedded quote, then wraps a field in quotes when it holds the delimiter, a quote, CR or
 * LF, or when escapeAll is set. ExportToCsv writes the result and reports any failure through the
 * log and a false return instead of throwing.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Soltavex.Ape.CommonUtils
{
    public static class CsvExporter
    {
        public static string CreateCsv(List<List<string>> dataToWrite, string delimiter = ",", bool escapeAll=false)
        {
            var sb = new StringBuilder();
            for (var index = 0; index < dataToWrite.Count; index++)
            {
                var line = new StringBuilder();
                // Every field is followed by the delimiter, and the extra delimiter at the end is
                // cut off after the loop.
                for (var i = 0; i < dataToWrite[index].Count; i++)
                {
                    string field = dataToWrite[index][i];
                    StringBuilder sbField = new StringBuilder(field);
                    // Quotes are doubled before the field is wrapped, so He said "hi" becomes "He
                    // said ""hi""".
                    if (field.Contains("\""))
                    {
                        sbField.Replace("\"", "\"\"");
                    }
                    // The tests read the original field rather than sbField, so doubling the
                    // quotes does not change this decision.
                    if (escapeAll || field.Contains(delimiter) || field.Contains("\"") || field.Contains("\n") || field.Contains("\r"))
                    {
                        sbField.Insert(0, "\"");
                        sbField.Append("\"");
                    }
                    line.Append(sbField);
                    line.Append(delimiter);
                }
                // Cuts the trailing delimiter, so a row ["a","b"] goes from a,b, to a,b. For a row
                // with no fields, line is empty and the negative start index makes Remove throw.
                line.Remove(line.Length - delimiter.Length, delimiter.Length);
                // AppendLine ends each row with Environment.NewLine, so the line endings follow
                // the platform.
                sb.AppendLine(line.ToString());
            }
            return sb.ToString();
        }
        public static bool ExportToCsv(List<List<string>> dataToWrite, string filePath, string delimiter = ",", bool escapeAll=false)
        {
            try
            {
                // CreateCsv runs inside the try. A null field, which throws at field.Contains, is
                // therefore logged and returned as false.
                File.WriteAllText(filePath, CreateCsv(dataToWrite, delimiter, escapeAll));
            }
            catch (Exception error)
            {
                Log.Error("Failed to export csv: " + error.Message);
                return false;
            }
            return true;
        }
    }
}
