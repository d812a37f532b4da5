/*
 * Meshes a Brep with the given parameters and appends the resulting meshes into one mesh,
 * returning null when meshing yields nothing.
 */
using Rhino.Display;
using Rhino.Geometry;

namespace Soltavex.Ape.RhinoUtils.Utilities {
    public static class Meshes {
        public static Mesh GetfromBrep(Brep brep, MeshingParameters meshingParameters) {
            Mesh[] faceMeshes = Mesh.CreateFromBrep(brep, meshingParameters);
            if (faceMeshes != null && faceMeshes.Length != 0) {
                Mesh tot = new Mesh();
                foreach (Mesh mesh in faceMeshes) {
                    tot.Append(mesh);
                }
                return tot;
            }
            return null;
        }
    }
}
