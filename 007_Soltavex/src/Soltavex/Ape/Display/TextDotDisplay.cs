/*
 * Draws a text dot over all other geometry in every viewport, filling and outlining it in one
 * color with black text. The default color is black.
 */
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;

namespace Soltavex.Ape.Display
{
    class TextDotDisplay : DisplayObject
    {
        public TextDot textDot { get; private set; }
        private Color color { get; set; } = System.Drawing.Color.Black;

        public TextDotDisplay(TextDot textDot)
        {
            this.textDot = textDot;
        }

        public TextDotDisplay(TextDot textDot, Color color)
        {
            this.textDot = textDot;
            this.color = color;
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            // These pushes are matched by pops after drawing.
            e.Display.PushDepthWriting(false);
            // With depth testing and writing both off, the dot is never hidden behind objects and
            // does not hide anything drawn after it.
            e.Display.PushDepthTesting(false);
            // Arguments are dot, fill color, text color and border color.
            e.Display.DrawDot(textDot, color, System.Drawing.Color.Black, color);
            // Pops run in reverse order of the pushes, so the display's earlier depth state is
            // restored.
            e.Display.PopDepthTesting();
            e.Display.PopDepthWriting();
        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            e.IncludeBoundingBox(textDot.GetBoundingBox(true));
        }
    }
}
