namespace ApeCommon.Grasshopper
{
    /// <summary>
    /// Marks a component whose deletion changes the status the output component reports (the
    /// output component solves again); written from its callers, which only implement it and test
    /// for it.
    /// </summary>
    public interface IStatusAwareObject
    {
    }
}
