/*
 * Builds a set of display conduits that mark a block instance's insertion plane: a
 * half-transparent rectangle, red and green X and Y axis lines, and labelled dots past their ends.
 * Every size scales with the block's bounding box diagonal. The conduits are only created and
 * returned, not enabled, so the caller decides when they appear.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System.Collections.Generic;
using System.Drawing;

namespace Soltavex.Ape.Display
{
    public static class ShowBlockPlane
    {
        public static List<DisplayObject> CreateBlockPlaneDisplay(Rhino.DocObjects.InstanceObject selectedBlock)
        {
            List<DisplayObject> ret = new List<DisplayObject>();
            if (selectedBlock == null)
            {
                // A null block yields an empty list rather than an exception.
                return ret;
            }

            var SizePercentage = .10;
            var AspectRatio = .6666666666666666666666666666; // it`s 2/3 
            // Sizes scale with the block: a diagonal of 30 gives Size 3 and HorizontalSize 2.
            var boundingBox = selectedBlock.Geometry.GetBoundingBox(false);
            var BBDiagonal = boundingBox.Diagonal.Length;
            var Size = BBDiagonal * SizePercentage;
            var HorizontalSize = BBDiagonal * SizePercentage * AspectRatio;

            // World XY moved by the instance transform becomes the block's own insertion plane.
            var OriginalPlane = new Plane(Plane.WorldXY);
            OriginalPlane.Transform(selectedBlock.InstanceXform);
            var XInterval = new Interval(0, Size);
            var YInterval = new Interval(0, HorizontalSize);

            var OriginalSurface = new PlaneSurface(OriginalPlane, XInterval, YInterval);

            var SurfaceDisplay = new SurfaceDisplay(OriginalSurface, Color.White, .5);
            ret.Add(SurfaceDisplay);

            // Each axis line is 30% of Size longer than its rectangle side: 3.9 and 2.9 for the
            // example above.
            var XAxis = new Line(OriginalPlane.Origin, OriginalPlane.XAxis, Size + (0.3 * Size));
            var YAxis = new Line(OriginalPlane.Origin, OriginalPlane.YAxis, HorizontalSize + (0.3 * Size));

            var darkRedLineDisplay = new LineDisplay(XAxis, Color.DarkRed, 2);
            var darkGreenLineDisplay = new LineDisplay(YAxis, Color.ForestGreen, 2);

            ret.Add(darkRedLineDisplay);
            ret.Add(darkGreenLineDisplay);

            // Direction is the full line vector, not a unit vector, so the offset grows with the
            // axis: 0.15 × 3.9 puts the X dot 0.585 past the X line end.
            var dotX = new TextDot("X", XAxis.To + (XAxis.Direction * 0.15));
            var dotY = new TextDot("Y", YAxis.To + (YAxis.Direction * (0.15 / AspectRatio)));

            DisplayObject dotXAxisDisplay = new TextDotDisplay(dotX, Color.DarkRed);
            DisplayObject dotYAxisDisplay = new TextDotDisplay(dotY, Color.ForestGreen);

            ret.Add(dotXAxisDisplay);
            ret.Add(dotYAxisDisplay);

            return ret;
        }
    }
}
