/*
 * Draws a brep shaded in every viewport as a Rhino display conduit, using one color and
 * transparency set at construction. The brep can be swapped later, and its bounding box is
 * reported so the view does not clip it.
 */
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using System.Drawing;

namespace Soltavex.Ape.Display
{
    class BrepDisplay : DisplayObject
    {
        private Brep brep;
        private Color Color;
        private double transparency;

        public BrepDisplay(Brep brep, Color color)
        {
            this.brep = brep;
            Color = color;
            // A color whose Name equals this string is replaced by gray, so only that exact named
            // value is affected.
            if (Color.Name == "ff000000")
                Color = Color.Gray;
        }

        public BrepDisplay(Brep brep, Color color, double transparency)
            : this(brep, color)
        {
            // The two-argument constructor leaves transparency at its default of 0.
            this.transparency = transparency;
        }

        public void ReplaceBrep(Brep brep)
        {
            // The conduit is disabled while the field is swapped and then set back to its earlier
            // Enabled state, so a hidden display stays hidden.
            bool enabled = Enabled;
            Enabled = false;
            this.brep = brep;
            Enabled = enabled;
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            e.Display.DrawBrepShaded(this.brep, new DisplayMaterial(Color, transparency));
        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            // Passing true asks for an accurate box rather than a fast, loose one.
            e.IncludeBoundingBox(brep.GetBoundingBox(true));
        }
    }
}
