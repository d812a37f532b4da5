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
                        var otherElement = dataToWrite[i][j];
                        if (otherElement.Contains(",") || otherElement.Contains(delimiter) || otherElement.Contains("\"") || otherElement.Contains("\n") || otherElement.Contains("\r"))
                        {
                            otherElement = "\"" + otherElement.Replace("\"", "\"\"") + "\"";
                        }
                        newLine = newLine + otherElement + delimiter;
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
