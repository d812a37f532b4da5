/*
 * Draws one Brep shaded in the viewport after objects are drawn, with a color and transparency
 * fixed at construction. It reports the Brep's bounding box so the view includes the shape, and
 * ReplaceBrep swaps the shape while keeping the enabled state.
 */
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;

namespace AdaptiveProfiles.Commands
{
    public class BrepConduit : DisplayConduit
    {
        private Brep brep;
        private Color Color;
        private double transparency;
        public BrepConduit(Brep brep, Color color)
        {
            this.brep = brep;
            this.Color = color;

            // A color whose Name equals this string is swapped for the same fixed RGB value that
            // ProfilePreviewGenerator passes in; transparency stays 0 unless the three-argument
            // constructor sets it.
            if (Color.Name == "ff000000")
            {
                Color = Color.FromArgb(82, 178, 191);
            }
        }

        public BrepConduit(Brep brep, Color color, double transparency) : this(brep, color)
        {
            this.transparency = transparency;
        }
        public void ReplaceBrep(Brep brep)
        {
            // Toggling Enabled off and back makes the conduit draw the new brep, and restoring the
            // saved state keeps a disabled conduit off.
            var currstate = Enabled;
            Enabled = false;
            this.brep = brep;
            Enabled = currstate;
        }
        protected override void PostDrawObjects(DrawEventArgs e)
        {
            e.Display.DrawBrepShaded(brep, new DisplayMaterial(Color,transparency));
        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            e.IncludeBoundingBox(brep.GetBoundingBox(true));
        }
    }
}
