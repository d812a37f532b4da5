/*
 * Gives file-export sparks a target path and a required file extension.
 */
namespace Soltavex.Ape.Core.Elements.Trigger
{
    public abstract class ApeSparkFileExportBase : ApeSparkBase
    {
        public string FileName { get; set; } = string.Empty;
        public abstract string FileExtension { get; }
    }
}
