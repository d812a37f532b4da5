/*
 * Exports a table of strings to a CSV file at FileName through CsvExporter, reporting success or
 * failure as a message instead of throwing.
 */
using Soltavex.Ape.CommonUtils;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Trigger
{
    public class ApeSparkCsvExport : ApeSparkFileExportBase
    {
        public string Delimiter { get; set; } = ",";
        public List<List<string>> Data { get; set; } = new List<List<string>>();
        public override string FileExtension => ".csv";

        public override string Execute()
        {
            string result = "";
            // A false return from CsvExporter produces the failure message; FileName is passed as
            // given, and FileExtension is not appended.
            if (!CsvExporter.ExportToCsv(this.Data, this.FileName, this.Delimiter, false))
            {
                result = "Failed to export " + this.FileName;
            }
            else
            {
                result = "Exported " + this.FileName;
            }

            return result;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
    }
}
