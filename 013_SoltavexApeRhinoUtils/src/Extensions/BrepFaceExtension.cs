using Rhino.Geometry;
using System;

namespace Soltavex.Ape.RhinoUtils.Extensions
{
    public static class BrepFaceExtension
    {
        /// <summary>
        /// Returns common <see cref="BrepEdge"/> between two <see cref="BrepFace"/>s.
        /// </summary>
        /// <param name="thisFace">This <see cref="BrepFace"/> to compare.</param>
        /// <param name="otherFace">Other <see cref="BrepFace"/> to get common edge with.</param>
        /// <returns>
        /// Returns a <see cref="BrepEdge"/> between input <see cref="BrepFace"/>s.
        /// </returns>
        public static BrepEdge GetCommonEdge(this BrepFace thisFace, BrepFace otherFace)
        {
            var brep = thisFace.Brep;
            if (otherFace.Brep != brep)
            {
                throw new Exception("Faces should belong to same Brep");
            }
            if (thisFace.FaceIndex == otherFace.FaceIndex)
            {
                throw new Exception("Same faces used for comparison");
            }
            var edges = brep.Edges;
            foreach (var tEdgeIndex in thisFace.AdjacentEdges())
            {
                foreach (var oEdgeIndex in otherFace.AdjacentEdges())
                {
                    if (tEdgeIndex == oEdgeIndex)
                        return edges[tEdgeIndex];
                }
            }
            return null;
        }
    }
}
