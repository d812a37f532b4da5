/*
 * Meshes a Brep and appends the resulting meshes into one Mesh, returning null when
 * Mesh.CreateFromBrep returns null.
 */
using Rhino.Geometry;

namespace Soltavex.RhinoUtils
{
    public static class BrepExtension
    {
        public static Mesh GetMesh(this Brep brep, MeshingParameters meshingParameters)
        {
            Mesh mesh = new Mesh();

            //Mesh From Brep
            var meshes = Mesh.CreateFromBrep(brep, meshingParameters);
            if (meshes == null)
                return null;

            foreach (var m in meshes)
                mesh.Append(m);

            return mesh;
        }
    }
}
