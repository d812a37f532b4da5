namespace ApeCommon.Elements
{
    /// <summary>
    /// Detail levels in increasing order; Unset means no level has been chosen.
    /// None, Blank, Full and Maximum are the levels that profile members are made with.
    /// </summary>
    public enum LevelOfDetail
    {
        Unset,
        LOD100,
        LOD200,
        LOD300,
        LOD350,
        LOD400,
        None,
        Blank,
        Full,
        Maximum
    }
}
