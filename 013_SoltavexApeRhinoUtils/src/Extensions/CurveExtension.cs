using Rhino.Geometry;
using System;

namespace Soltavex.Ape.RhinoUtils.Extensions
{
    public static class CurveExtension
    {
        /// <summary>
        /// Returns whether a given <see cref="Polyline"/> is a rectangle.
        /// </summary>
        /// <param name="polyline">Extended <see cref="Polyline"/>.</param>
        /// <param name="rectangle">The <see cref="Rectangle3d"/> of type <see cref="Polyline"/>.</param>
        /// <returns>
        /// Returns true or false
        /// If false, the returned <see cref="Rectangle3d"/> will be <see cref="Rectangle3d.Unset"/>.
        /// </returns>
        public static bool IsRectangle(this Polyline polyline, out Rectangle3d rectangle)
        {
            rectangle = Rectangle3d.CreateFromPolyline(polyline, out var length, out var area);
            return (Math.Round(length + area) != 0) ? false : true;
        }
        /// <summary>
        /// Returns whether a given <see cref="Curve"/> is a rectangle.
        /// </summary>
        /// <param name="curve">Extended <see cref="Curve"/>.</param>
        /// <param name="rectangle">The <see cref="Rectangle3d"/> of type <see cref="Rectangle3d"/>.</param>
        /// <returns>
        /// Returns true or false
        /// If false, the returned <see cref="Rectangle3d"/> will be <see cref="Rectangle3d.Unset"/>.
        /// </returns>
        public static bool IsRectangle(this Curve curve, out Rectangle3d rectangle)
        {
            // Set before the early return so callers always receive a defined value, even for
            // curves that are not polylines.
            rectangle = Rectangle3d.Unset;
            if(!curve.TryGetPolyline(out var polyline))
                return false;
            return polyline.IsRectangle(out rectangle);
        }
    }
}
