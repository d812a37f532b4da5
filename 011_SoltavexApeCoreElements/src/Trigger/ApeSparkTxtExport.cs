/*
 * Writes Data as text to the path in FileName, returning a status message rather than throwing.
 */
using Serilog;
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Trigger
{
    public class ApeSparkTxtExport : ApeSparkFileExportBase
    {
        public string Data { get; set; } = string.Empty;
        public override string FileExtension => ".txt";

        public override string Execute()
        {
            string message = "";

            try
            {
                // WriteAllText creates or overwrites the file; any exception, such as from a
                // missing folder or an empty FileName, is logged and becomes the failure message,
                // and FileExtension is not appended.
                File.WriteAllText(this.FileName, this.Data);
                message = "Exported " + this.FileName;
            }
            catch (Exception e)
            {
                message = "Failed to export " + this.FileName;
                Log.Error(e.Message);
            }

            return message;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
    }
}
