/*
 * Collects the indices of the faces meeting at a Brep vertex by walking each edge at that vertex
 * and gathering that edge's adjacent faces. Each index appears once, in the order it is first met.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Soltavex.RhinoUtils
{
    public static class BrepVertexExtension
    {
        public static List<int> GetAdjacentFaces(this BrepVertex vertex)
        {
            List<int> faceIndices = new List<int>();

            foreach (int edgeIndex in vertex.EdgeIndices())
            {
                foreach (int faceIndex in vertex.Brep.Edges[edgeIndex].AdjacentFaces())
                {
                    if (!faceIndices.Contains(faceIndex))
                        faceIndices.Add(faceIndex);
                }
            }

            return faceIndices;
        }
    }
}
