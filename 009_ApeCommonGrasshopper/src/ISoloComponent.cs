namespace ApeCommon.Grasshopper
{
    /// <summary>
    /// Marks a component of which a definition may hold only one (GHFileAnalysis reports a second
    /// one); written from its callers, which only test for it.
    /// </summary>
    public interface ISoloComponent
    {
    }
}
