using Rhino;
using Rhino.Display;
using Rhino.Geometry;

using System.Drawing;

namespace Soltavex.Acapulco.Display
{
    /// <summary>
    /// displays a vector with an specific color and thickness.
    /// likely not displaying fully visable.
    /// 
    /// May be in the wrong location, 
    /// dependent on the anchor loc in the plane
    /// which is the origin.
    /// </summary>
    class VectorDisplay : DisplayObject
    {
        public Vector3d Vector;
        public Point3d Anchor;

        public Color Color;
        public int Thickness = 1;

        /// <summary>
        /// Leaves a zero vector and the empty color.
        /// </summary>
        public VectorDisplay() { }

        public VectorDisplay(Vector3d vector, Point3d anchor)
        {
            Vector = vector;
            Anchor = anchor;
            Color = Color.Black;
        }

        public VectorDisplay(Vector3d vector, Point3d anchor, Color color, int thickness)
        {

            Vector = vector;
            Anchor = anchor;
            Color = color;
            Thickness = thickness;
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            // The arrow starts at Anchor and points along Vector.
            e.Display.DrawDirectionArrow(Anchor, Vector, Color);
        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            // Adds no box for the arrow.
            base.CalculateBoundingBox(e);
        }
    }
}
