/*
 * Holds the tab and panel names the components register under.
 */
namespace Soltavex.Ape.Grasshopper.Blocks
{
    internal static class Settings
    {
        internal const string CATEGORY = "Adaptive Parts";
        internal const string SUBCATEGORY_DIMENSION = "Dimension";
    }
}
