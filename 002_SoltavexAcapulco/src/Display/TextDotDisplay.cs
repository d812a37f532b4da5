/*
 * Draws one text dot in a chosen colour after the document objects. Depth testing and writing are
 * switched off so the dot shows over any geometry.
 */
using Rhino.Display;
using Rhino.Geometry;
using System.Drawing;

namespace Soltavex.Acapulco.Display
{
    /// <summary>
    /// use a text dot to display a row id. 
    /// overlay this in view to show the id's.
    /// </summary>
    class TextDotDisplay : DisplayObject
    {
        public TextDot textDot { get; private set; }

        Color color { get; set; } = Color.Black;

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
            // The pushes and pops are paired in reverse order, which restores the pipeline's depth
            // state for later drawing. The dot uses color for both fill and border, with black
            // text.
            e.Display.PushDepthWriting(false);
            e.Display.PushDepthTesting(false);
            e.Display.DrawDot(textDot, color, Color.Black, color);
            e.Display.PopDepthTesting();
            e.Display.PopDepthWriting();
        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            e.IncludeBoundingBox(textDot.GetBoundingBox(true));
        }
    }
}
