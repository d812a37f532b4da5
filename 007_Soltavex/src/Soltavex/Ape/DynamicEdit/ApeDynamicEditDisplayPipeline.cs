/*
 * Holds the fixed highlight and grip colors, point style and sizes used in dynamic editing, and
 * builds a Rhino CustomDisplay that highlights a point or curve object in the highlight color.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Display;
using System.Drawing;
using Rhino.Geometry;
using Soltavex.Ape.DynamicEdit.CustomObjects;

namespace Soltavex.Ape.DynamicEdit
{
    public class ApeDynamicEditDisplayPipeline
    {
        /// <summary>
        /// The Default APE colors and wire density for Dynamic editing
        /// </summary>
        public static class dynedProperties
        {
            public static Color hightlightColor { get; } = Color.FromArgb(100, 149, 237);
            public static Color gripColor { get; } = Color.FromArgb(235, 64, 52);
            public static PointStyle pointStyle { get; } = PointStyle.RoundSimple;
            public static float pointGripSize { get; } = 8.0f;
            public static int curveThickness { get; } = 6;

            /// <summary>
            /// Returns an enabled CustomDisplay. A point is added with curveThickness as its size
            /// and a curve with curveThickness as its line width. Any other geometry gives an empty
            /// display that is still enabled. The highlight stays on screen until the caller
            /// disables or disposes the display.
            /// </summary>
            public static CustomDisplay CustomDisplaySwitcher(RhinoObject rhinoObject)
            {
                CustomDisplay display = new CustomDisplay(false);
                // Point
                if (rhinoObject.Geometry is Rhino.Geometry.Point point)
                {
                    display.AddPoint(point.Location, hightlightColor, pointStyle, curveThickness);

                }
                // Curve
                else if (rhinoObject.Geometry is Curve curve)
                {
                    display.AddCurve(curve, hightlightColor, curveThickness);

                }
                display.Enabled = true;
                return display;
            }

           

        }

    }
}
