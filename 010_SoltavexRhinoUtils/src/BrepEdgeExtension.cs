/*
 * Reports an edge as reversed when the first trim listed for it is reversed, ignoring any further
 * trims.
 */
using Rhino.Geometry;

namespace Soltavex.RhinoUtils
{
    public static class BrepEdgeExtension
    {
        public static bool IsTrimReversed(this BrepEdge brepEdge)
        {
            int[] trimIndices = brepEdge.TrimIndices();
            if (brepEdge.Brep.Trims[trimIndices[0]].IsReversed())
                return true;

            return false;
        }
    }
}
