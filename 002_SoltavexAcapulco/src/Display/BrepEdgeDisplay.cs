/*
 * Draws the wireframe edges of one brep in a fixed colour as a viewport conduit. It also adds the
 * brep's bounding box so the view keeps those wires inside its clipping range.
 */
using Rhino.Display;
using Rhino.Geometry;
using System.Drawing;


namespace Soltavex.Acapulco.Display
{
    /// <summary>
    /// Displays edges of brep.
    /// </summary>
    class BrepEdgeDisplay : DisplayObject
    {

        Brep brep { get; set; }

        Color color { get; set; } = Color.Black;

        public BrepEdgeDisplay(Brep brep)
        {
            this.brep = brep;
            color = Color.Black;
        }

        public BrepEdgeDisplay(Brep brep, Color color)
        {
            this.brep = brep;
            this.color = color;
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            // Drawn after the document objects, so the wires are depth-tested against them.
            e.Display.DrawBrepWires(brep, color);
        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            e.IncludeBoundingBox(brep.GetBoundingBox(true));
        }
    }
}
