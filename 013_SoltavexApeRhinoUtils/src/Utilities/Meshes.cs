using Rhino.Display;
using Rhino.Geometry;

namespace Soltavex.Ape.RhinoUtils.Utilities {
    public static class Meshes {
        public static Mesh GetfromBrep(Brep brep, MeshingParameters meshingParameters) {
            // Joins all the per-face meshes into one. Returns null when meshing fails or yields
            // nothing.
            Mesh[] parametricTentBottom = Mesh.CreateFromBrep(brep, meshingParameters);
            if (parametricTentBottom != null && parametricTentBottom.Length != 0) {
                Mesh tot = new Mesh();
                foreach (Mesh mesh in parametricTentBottom) {
                    tot.Append(mesh);
                }
                return tot;
            }
            return null;
        }
    }
}
