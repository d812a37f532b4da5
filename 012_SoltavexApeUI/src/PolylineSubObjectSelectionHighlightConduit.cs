/*
 * Draws a highlight on one polyline vertex and one segment in Rhino viewports, using a single
 * shared display conduit. Panels set HighlightedVertex and HighlightedSegment and toggle Enabled,
 * and on each draw pass the conduit paints whichever of the two is not Unset and adds it to the
 * scene bounds.
 */
using System;
using System.Linq;
using System.Drawing;
using Rhino.Geometry;
using Rhino.Display;

namespace Soltavex.Ape.UI
{
    internal class PolylineSubObjectSelectionHighlightConduit : DisplayConduit
    {
        #region Highlight display constants
        
        public static Color hightlightColor { get; } = Color.FromArgb(100, 149, 237);

        public static Color gripColor { get; } = Color.FromArgb(235, 64, 52);

        public static PointStyle pointStyle { get; } = PointStyle.RoundSimple;

        public static float pointGripSize { get; } = 8.0f;

        public static int curveThickness { get; } = 6;

        #endregion
        
        #region Getters and Setters
        /// <summary>
        /// Point3d.Unset means no vertex is drawn.
        /// </summary>
        internal Point3d HighlightedVertex { get; set; } = Point3d.Unset;
        
        /// <summary>
        /// Line.Unset means no segment is drawn.
        /// </summary>
        internal Line HighlightedSegment { get; set; } = Line.Unset;

        internal static PolylineSubObjectSelectionHighlightConduit Instance
        {
            get
            {
                return _lazy.Value;
            }
        }
        #endregion
        
        /// <summary>
        /// Lazy, in its default thread-safety mode, creates the instance only once, on first
        /// access.
        /// </summary>
        private static readonly Lazy<PolylineSubObjectSelectionHighlightConduit> _lazy =
            new Lazy<PolylineSubObjectSelectionHighlightConduit>(() => new PolylineSubObjectSelectionHighlightConduit());

        /// <summary>
        /// Protected, so outside code can reach the conduit only through Instance.
        /// </summary>
        protected PolylineSubObjectSelectionHighlightConduit()
        {
        }

        // Overriden drawing method
        protected override void PostDrawObjects(DrawEventArgs e)
        {
            // Drawn after the scene objects, so the highlight appears on top of the polyline.
            if (HighlightedVertex != Point3d.Unset)
            {
                e.Display.DrawPoint(HighlightedVertex, pointStyle, pointGripSize, gripColor);
            }

            if (HighlightedSegment != Line.Unset)
            {
                e.Display.DrawLine(HighlightedSegment, hightlightColor, curveThickness);
            }
        }

        // Overriden drawing bounding box calculation method
        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            // Adding the highlight to the scene bounds keeps it inside the view's clipping range.
            if (HighlightedVertex != Point3d.Unset)
            {
                e.BoundingBox.Union(HighlightedVertex);
            }

            if (HighlightedSegment != Line.Unset)
            {
                e.IncludeBoundingBox(HighlightedSegment.BoundingBox);
            }
        }
    }

}
