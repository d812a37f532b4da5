/*
 * Draws a single line segment in every viewport, after the scene's objects are drawn, with a
 * chosen color and pixel thickness. The public fields can be changed at any time and take effect
 * on the next redraw.
 */
using Rhino.Display;
using Rhino.Geometry;
using System.Drawing;

namespace Soltavex.Ape.Display
{
    public class LineDisplay : DisplayObject
    {
        public Line Line;
        public Color Color;
        public int Thickness = 1;

        /// <summary>
        /// Leaves Line and Color at their struct defaults and Thickness at 1.
        /// </summary>
        public LineDisplay() { }

        public LineDisplay(Line line)
        {
            Line = line;
        }

        public LineDisplay(Line line, Color color)
        {
            Line = line;
            Color = color;
        }

        public LineDisplay(Line line, Color color, int thickness)
        {
            Line = line;
            Color = color;
            Thickness = thickness;
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            e.Display.DrawLine(Line, Color, Thickness);
        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            e.IncludeBoundingBox(Line.BoundingBox);
        }
    }
}
