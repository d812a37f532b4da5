/*
 * Kinds of hole, including None and Other.
 */
using Rhino.Geometry;

namespace ApeCommon.Elements.Features
{
    public enum HoleType
    {
        None,
        ClearanceHole,
        CountersunkHole,
        SteppedHole,

        Other
    }
}
