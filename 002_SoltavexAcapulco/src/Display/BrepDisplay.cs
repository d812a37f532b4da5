/*
 * Shades one Brep in one colour: the material is built once, PostDrawObjects draws with it on each
 * redraw, and CalculateBoundingBox adds the brep's box to the view bounds.
 */
using Rhino.Display;
using Rhino.Geometry;
using System.Drawing;

namespace Soltavex.Acapulco.Display
{
    /// <summary>
    /// Draws a Brep shaded in a single colour with the given transparency.
    /// </summary>
    class BrepDisplay : DisplayObject
    {
        private readonly Brep brep;
        private readonly DisplayMaterial material;

        public BrepDisplay(Brep brep, double transparency, Color color)
        {
            this.brep = brep;
            material = new DisplayMaterial(color, transparency);
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            e.Display.DrawBrepShaded(brep, material);
        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            // Passing true asks for an accurate box, so the view's clipping encloses the whole
            // shaded brep.
            e.IncludeBoundingBox(brep.GetBoundingBox(true));
        }
    }
}
