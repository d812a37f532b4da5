/*
 * Finds an edge shared by two distinct faces of one Brep by comparing their adjacent edge indices
 * pairwise. The first match is returned, or null when the faces share no edge.
 */
using System;
using Rhino.Geometry;
using Rhino.Geometry.Collections;

namespace Soltavex.RhinoUtils
{
    public static class BrepFaceExtension
    {
        public static BrepEdge GetCommonEdge(this BrepFace thisFace, BrepFace otherFace)
        {
            Brep parentBrep = thisFace.Brep;
            // Edge indices only mean something within one Brep, so faces from different Breps, or
            // one face passed twice, raise an exception.
            if (otherFace.Brep != parentBrep)
                throw new Exception("Faces should belong to same Brep");

            if (thisFace.FaceIndex == otherFace.FaceIndex)
                throw new Exception("Same faces used for comparison");

            BrepEdgeList edges = parentBrep.Edges;
            foreach (int thisEdgeIndex in thisFace.AdjacentEdges())
            {
                foreach (int otherEdgeIndex in otherFace.AdjacentEdges())
                {
                    if (thisEdgeIndex == otherEdgeIndex)
                        return edges[thisEdgeIndex];
                }
            }
            return null;
        }
    }
}
