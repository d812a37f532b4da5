using Rhino.Geometry;
using System;

namespace Soltavex.Ape.RhinoUtils.Extensions
{
    public static class TranformExtension
    {
        /// <summary>
        /// Method returns the axis aligned scale factors of a <see cref="Transform"/>.
        /// </summary>
        /// <param name="xForm">This is the extended<see cref="Transform"/> class.</param>
        /// <param name="xScale">This is the scale in the X direction.</param>
        /// <param name="yScale">This is the scale in the Y direction.</param>
        /// <param name="zScale">This is the scale in the Z direction.</param>
        public static void GetScaleFactor(this Transform xForm, out double xScale, out double yScale, out double zScale)
        {
            xScale = new Vector3d(xForm.M00, xForm.M10, xForm.M20).Length;
            yScale = new Vector3d(xForm.M01, xForm.M11, xForm.M21).Length;
            zScale = new Vector3d(xForm.M02, xForm.M12, xForm.M22).Length;
        }
        /// <summary>
        /// Method returns a scaling <see cref="Transform"/>'s uniform scale factor, returning -1 if scale is not uniform
        /// </summary>
        /// <param name="xForm">This is the extended <see cref="Transform"/> class.</param>
        /// <param name="tolerance">This is the tolerance used for determining uniform scale.</param>
        public static double GetUniformScaleFactor(this Transform xForm, double tolerance)
        {
            // The number of decimal places is taken from the magnitude of the fractional part,
            // limited to the 0 to 15 range that Math.Round accepts. For example, 0.01 gives 2, so
            // values are rounded to 2 places.
            double placesFromTolerance = Math.Ceiling(-Math.Log10(tolerance - Math.Floor(tolerance)));
            int precisionFromTolerance = (int)Math.Max(0, Math.Min(15, placesFromTolerance));
            double xScale = Math.Round(new Vector3d(xForm.M00, xForm.M10, xForm.M20).Length, precisionFromTolerance);
            double yScale = Math.Round(new Vector3d(xForm.M01, xForm.M11, xForm.M21).Length, precisionFromTolerance);
            double zScale = Math.Round(new Vector3d(xForm.M02, xForm.M12, xForm.M22).Length, precisionFromTolerance);
            if (xScale == yScale && yScale == zScale)
            {
                return xScale;
            }
            return -1;
        }
        /// <summary>
        /// Method to get the inverse <see cref="Transform"/>.
        /// </summary>
        /// <param name="transform">Extended <see cref="Transform"/>.</param>
        /// <returns>
        /// Function returns the inverse <see cref="Transform"/> of the input if available.
        /// If the inverse is not available <see cref="Transform.Unset"/> is returned.
        /// </returns>
        public static Transform GetInverse(this Transform transform)
        {
            // An unset or singular transform returns Transform.Unset rather than throwing.
            if (transform.IsValid && transform.TryGetInverse(out var inverse))
                return inverse;
            return Transform.Unset;
        }
    }
}
