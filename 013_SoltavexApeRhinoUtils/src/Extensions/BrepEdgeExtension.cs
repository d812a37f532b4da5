using Rhino.Geometry;

namespace Soltavex.Ape.RhinoUtils.Extensions
{
    public static class BrepEdgeExtension
    {
        /// <summary>
        /// Returns whether an edge is trimmed in the opposite direction
        /// </summary>
        /// <param name="brepEdge"> This parameter reperesnts the <see cref="BrepEdge"/> extended method.</param>
        public static bool IsTrimReversed(this BrepEdge brepEdge)
        {
            var trims = brepEdge.TrimIndices();
            if (brepEdge.Brep.Trims[trims[0]].IsReversed()) return true;
            return false;
        }
    }
}
