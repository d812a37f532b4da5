/*
 * Outcomes of checking an archive against its source file, each with a fixed numeric value.
 */
namespace Soltavex.Ape.Core.Elements.Hopper
{
    public enum ArchiveStatus
    {
        Invalid = 0,
        SourceFileNewer = 1,
        UpToDate = 2,
        FileNotFound = 3
    }
}
