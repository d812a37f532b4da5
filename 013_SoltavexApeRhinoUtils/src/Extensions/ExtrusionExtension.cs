using Rhino.Geometry;
using System.Linq;

namespace Soltavex.Ape.RhinoUtils.Extensions
{
    public static class ExtrusionExtension
    {
        /// <summary>
        /// Used to determine if an <see cref="Extrusion"/> is a box or not
        /// </summary>
        public static bool IsBox(this Extrusion extrusion, double tolerance)
        {
            return
                extrusion.IsSolid
                && extrusion.ToBrep().Faces.Count() == 6
                && !extrusion.IsMiteredAtEnd
                && !extrusion.IsMiteredAtStart
                && extrusion.ProfileCount == 1
                && extrusion.Profile3d(0, 0.5).IsRectangle(out var rectangle);
        }
    }
}
