using Rhino.Geometry;

namespace Soltavex.Ape.RhinoUtils.Extensions
{
    public static class BrepExtension
    {
        /// <summary>
        /// Returns a mesh of a <see cref="Brep"/> given meshing parameters.
        /// </summary>
        /// <param name="brep">Extended <see cref="Brep"/>.</param>
        /// <param name="meshingParameters">The <see cref="MeshingParameters"/>.</param>
        /// <returns>
        /// A mesh of a <see cref="Brep"/> with the given meshing parameters.
        /// </returns>
        public static Mesh GetMesh(this Brep brep, MeshingParameters meshingParameters)
        {
            var mesh = new Mesh();
            var faceMeshes = Mesh.CreateFromBrep(brep, meshingParameters);
            if (faceMeshes == null)
                return null;
            foreach (var fMesh in faceMeshes)
            {
                mesh.Append(fMesh);
            }
            return mesh; 
        }
    }
}
