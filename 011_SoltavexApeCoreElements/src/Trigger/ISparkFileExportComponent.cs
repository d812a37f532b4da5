/*
 * Spark component with a settable file path and a read-only filter string.
 */
namespace Soltavex.Ape.Core.Elements.Trigger
{
    public interface ISparkFileExportComponent : ISparkComponent
    {
        string FilePath { get; set; }
        string Filter { get; }
    }
}
