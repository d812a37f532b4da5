/*
 * Expander arrow that is drawn across the whole control with no border, hover effect or offset,
 * where the checked state means expanded.
 */
using System;
using System.Linq;
using System.Reflection;
using Eto.Drawing;
using Eto.Forms;

namespace Soltavex.Ape.UI
{
    internal class EtoExpanderIcon : EtoDrawableIconToggleButton
    {
        public bool CanExpand { get; set; }

        public EtoExpanderIcon(bool canExpand)
        {
            DrawBorder = false;
            DrawHoverEffect = false;
            ImageOffset = 0f;
            HoverColor = BackgroundColor;

            CanExpand = canExpand;

            if (CanExpand == false)
                return;

            // Checked starts true, so the initial Image must already be the expanded arrow;
            // Checked swaps in the other two images.
            Image = GetEmbeddedImage("etoIcons_ExpanderExpanded.png");
            CheckedImage = GetEmbeddedImage("etoIcons_ExpanderExpanded.png");
            UncheckedImage = GetEmbeddedImage("etoIcons_ExpanderCollapsed.png");
        }

        private static Bitmap GetEmbeddedImage(string name)
        {
            // Single throws unless exactly one manifest resource name ends with the given name.
            return Bitmap.FromResource(Assembly.GetExecutingAssembly().GetManifestResourceNames().Single(str => str.EndsWith(name)));
        }
    }
}
