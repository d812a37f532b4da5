namespace ApeCommon.Elements
{
    /// <summary>
    /// Detail levels in increasing order; Unset means no level has been chosen.
    /// </summary>
    public enum LevelOfDetail
    {
        Unset,
        LOD100,
        LOD200,
        LOD300,
        LOD350,
        LOD400
    }
}
