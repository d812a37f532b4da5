/*
 * Declares an empty class with only a parameterless constructor.
 */
using Rhino.Geometry;


namespace Soltavex.RhinoUtils
{
    public class Meshes
    {
        public Meshes()
        {
        }
    }
}
