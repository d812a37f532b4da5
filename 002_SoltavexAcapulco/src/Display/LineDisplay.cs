/*
 * Draws a single line segment in a chosen colour and pixel thickness after the document objects.
 * It reports the line's box so the view does not clip it.
 */
using System.Drawing;

using Rhino;
using Rhino.Geometry;
using Rhino.Display;

using Soltavex.Operators;

namespace Soltavex.Acapulco.Display
{
    /// <summary>
    /// Displays a line with a specific color and thickness.
    /// </summary>
    public class LineDisplay : DisplayObject
    {

        public Line Line;
        /// <summary>
        /// Stays at default(Color) unless a colour-taking constructor sets it. The fields are
        /// public, so callers can change the line, colour or thickness between redraws.
        /// </summary>
        public Color Color;
        public int Thickness = 1;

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
