using Rhino.Geometry;
using System.Collections.Generic;

namespace Soltavex.Ape.RhinoUtils.Extensions
{
    public static class BrepVertexExtension
    {
        /// <summary>
        /// Returns available surfaces of given <see cref="BrepVertex"/>.
        /// </summary>
        /// <param name="vertex">This <see cref="BrepVertex"/>.</param>
        /// <returns>
        /// Returns a <see cref="List{T}"/>of face indices that contains the given <see cref="BrepVertex"/>.
        /// </returns>
        public static List<int> GetAdjacentFaces(this BrepVertex vertex)
        {
            var adjacentBrepFacesIndex = new List<int>();
            var adjacentEdgesIndices = vertex.EdgeIndices();
            foreach (var eIndex in adjacentEdgesIndices)
            {
                var faceIndices = vertex.Brep.Edges[eIndex].AdjacentFaces();
                foreach (var fIndex in faceIndices)
                {
                    // List.Contains makes this quadratic, which is acceptable for the handful of
                    // edges at a vertex.
                    if(!adjacentBrepFacesIndex.Contains(fIndex))
                        adjacentBrepFacesIndex.Add(fIndex);
                }
            }
            return adjacentBrepFacesIndex;
        }
    }
}
