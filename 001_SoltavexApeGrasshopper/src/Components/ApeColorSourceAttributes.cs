/*
 * Draws and handles a color-source parameter on the Grasshopper canvas as a capsule. The capsule
 * shows the owner's selected ObjectColorSource name between a left and a right triangle arrow.
 * Layout sizes the text box from the longest enum name and places an arrow hit box on each side of
 * it. The union of the three boxes becomes the overall Bounds. Left clicks inside an arrow box
 * call PreviousSource or NextSource on the owner. Render and the mouse handlers read the
 * rectangles that Layout stores, so Layout must have run before they are used.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Soltavex.Ape.Grasshopper.CustomData;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Rhino.DocObjects;

namespace Soltavex.Ape.Grasshopper.Components
{
    public class ApeColorSourceAttributes : GH_Attributes<ColorSourceParam>
    {
        /// <summary>
        /// The arrow drawing uses this height, while CreateLayout sets the box height from its own
        /// literal 22. Keeping both at 22 keeps the triangles vertically inside the capsule.
        /// </summary>
        private float BoundHeight { get; set; } = 22;
        private float ArrowLength { get; set; } = 12;
        /// <summary>
        /// With the defaults, each triangle's base runs from 6 to 16 units below the box top and
        /// its tip sits at 11.
        /// </summary>
        private float ArrowDistanceFromTopAndBottomEdges { get; set; } = 6;
        /// <summary>
        /// Widens each arrow hit box by 5 units. It also cancels `ArrowDistanceFromText` on the
        /// right side, so the right box starts at 5 - 5 = 0 units past the text.
        /// </summary>
        private float SideAdjustment { get; set; } = 5;
        private float ArrowDistanceFromText { get; set; } = 5;
        private RectangleF LeftArrowBounds { get; set; }
        private RectangleF RightArrowBounds { get; set; }
        private RectangleF ColorSourceBounds { get; set; }
        public override bool HasInputGrip => true;
        public override bool HasOutputGrip => true;
        public override bool AllowMessageBalloon => false;

        public ApeColorSourceAttributes(ColorSourceParam owner) : base(owner)
        {
        }

        /// <summary>
        /// Only a left click inside an arrow box is consumed. Any other click falls through to the
        /// base handler so selecting and dragging still work.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (LeftArrowBounds.Contains(e.CanvasLocation))
                {
                    Owner.PreviousSource();
                    return GH_ObjectResponse.Handled;
                }
                else if (RightArrowBounds.Contains(e.CanvasLocation))
                {
                    Owner.NextSource();
                    return GH_ObjectResponse.Handled;
                }
            }

            return base.RespondToMouseDown(sender, e);
        }

        /// <summary>
        /// Double-clicks anywhere on the capsule are swallowed so the base double-click handling
        /// never runs for it.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (Bounds.Contains(e.CanvasLocation))
                return GH_ObjectResponse.Handled;
            return base.RespondToMouseDoubleClick(sender, e);
        }

        /// <summary>
        /// Returns the longest enum name, keeping the first one found on ties. Indexing element 0
        /// requires the enum to have at least one value.
        /// </summary>
        private string LongestColorSourceString()
        {
            List<ObjectColorSource> colorSources = Enum.GetValues(typeof(ObjectColorSource)).Cast<ObjectColorSource>().ToList();
            string colorSourceLongestString = colorSources[0].ToString();
            foreach(ObjectColorSource colorSource in colorSources)
            {
                if (colorSource.ToString().Length > colorSourceLongestString.Length)
                    colorSourceLongestString = colorSource.ToString();
            }
            return colorSourceLongestString;
        }

        protected override void Layout()
        {
            CreateLayout();
        }

        private void CreateLayout()
        {
            // Only the position of this first rectangle is used: ColorSourceBounds replaces its
            // width with the measured text width, and Bounds is then reassigned.
            int boundWidth = LongestColorSourceString().Length + 22;
            int boundHeight = 22;
            Bounds = new RectangleF(Pivot.X, Pivot.Y, boundWidth, boundHeight);
            // The width comes from the longest possible name, so the capsule does not resize when
            // the selected source changes.
            ColorSourceBounds = new RectangleF(Bounds.X, Bounds.Y, GH_FontServer.StringWidth(LongestColorSourceString(), GH_FontServer.StandardAdjusted), boundHeight);
            Bounds = ColorSourceBounds;
            // With the defaults the right box starts at the text's right edge (5 - 5 = 0) and is
            // 12 + 5 = 17 units wide.
            RightArrowBounds = new RectangleF(Bounds.Right + (ArrowDistanceFromText - SideAdjustment), Bounds.Y, ArrowLength + SideAdjustment, Bounds.Height);
            // With the defaults the left arrow starts 12 + 5 = 17 units left of the text. Its
            // extra width of 5 is taken up by the drawing offset in DrawLeftArrow.
            LeftArrowBounds = new RectangleF(Bounds.Left - ArrowLength - ArrowDistanceFromText, Bounds.Y, ArrowLength + SideAdjustment, Bounds.Height);
            // Bounds ends up covering both arrows and the text. The capsule is drawn over it and
            // double-clicks are tested against it.
            Bounds = RectangleF.Union(LeftArrowBounds, Bounds);
            Bounds = RectangleF.Union(Bounds, RightArrowBounds);
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            ObjectColorSource currentColorSource = Owner.SelectedSource;
            if (channel == GH_CanvasChannel.Wires)
            {
                // On the wire channel only the incoming wires are drawn, using the owner's sources
                // and wire display setting. The method then returns before any object drawing.
                RenderIncomingWires(canvas.Painter, Owner.Sources, Owner.WireDisplay);
                return;
            }

            if (channel == GH_CanvasChannel.Objects)
            {
                GH_Capsule outputsCapsule = GH_Capsule.CreateCapsule(Bounds, GH_Palette.Normal);
                outputsCapsule.AddOutputGrip(OutputGrip.Y);
                outputsCapsule.Render(canvas.Graphics, Selected, Owner.Locked, Owner.Hidden);
                // The capsule holds GDI resources, so it is disposed right after rendering.
                outputsCapsule.Dispose();

                // When zoomed far out, only the blank capsule is drawn; the text and arrows appear
                // only while ZoomFadeLow is above zero.
                if (GH_Canvas.ZoomFadeLow > 0)
                {
                    graphics.DrawString(currentColorSource.ToString(), GH_FontServer.StandardAdjusted, Brushes.Black, ColorSourceBounds, GH_TextRenderingConstants.CenterCenter);
                    DrawRightArrow(canvas, graphics, RightArrowBounds, Color.Black);
                    DrawLeftArrow(canvas, graphics, LeftArrowBounds, Color.Black);
                }
            }
        }

        private void DrawRightArrow(GH_Canvas canvas, Graphics graphics, RectangleF bounds, Color color)
        {
            // The points come from RightArrowBounds, not the `bounds` argument. With the defaults
            // the base is at x from y+6 to y+16 and the tip at (x+12, y+11).
            float arrowX = RightArrowBounds.X;
            float arrowY = RightArrowBounds.Y;
            PointF[] arrowPath = new PointF[3]
            {
                new PointF(arrowX, arrowY + ArrowDistanceFromTopAndBottomEdges),
                new PointF(arrowX, arrowY + BoundHeight - ArrowDistanceFromTopAndBottomEdges),
                new PointF(arrowX + ArrowLength, arrowY + BoundHeight / 2f)
            };
            // The gradient fill is skipped at medium zoom-out, but the outline below is always
            // drawn.
            if (GH_Canvas.ZoomFadeMedium > 0)
            {
                LinearGradientBrush linearGradientBrush = new LinearGradientBrush(arrowPath[0], arrowPath[2], Color.Gray, Color.Black);
                graphics.FillPolygon(linearGradientBrush, arrowPath);
                linearGradientBrush.Dispose();
            }
            Pen pen = new Pen(color, 1f);
            pen.LineJoin = LineJoin.Round;
            graphics.DrawPolygon(pen, arrowPath);
        }

        private void DrawLeftArrow(GH_Canvas canvas, Graphics graphics, RectangleF bounds, Color color)
        {
            // Shifting by SideAdjustment places the tip 5 units inside the left box and the base
            // at 5 + 12 = 17, which is the text's left edge.
            float arrowX = LeftArrowBounds.X + SideAdjustment;
            float arrowY = LeftArrowBounds.Y;
            PointF[] arrowPath = new PointF[3]
            {
                new PointF(arrowX, arrowY + BoundHeight / 2f),
                new PointF(arrowX + ArrowLength, arrowY + ArrowDistanceFromTopAndBottomEdges),
                new PointF(arrowX + ArrowLength, arrowY + BoundHeight - ArrowDistanceFromTopAndBottomEdges)
            };
            if (GH_Canvas.ZoomFadeMedium > 0)
            {
                // The gradient runs from the top base corner toward the tip, mirroring the right
                // arrow.
                LinearGradientBrush linearGradientBrush = new LinearGradientBrush(arrowPath[1], arrowPath[0], Color.Gray, Color.Black);
                graphics.FillPolygon(linearGradientBrush, arrowPath);
                linearGradientBrush.Dispose();
            }
            Pen pen = new Pen(color, 1f);
            pen.LineJoin = LineJoin.Round;
            graphics.DrawPolygon(pen, arrowPath);
        }
    }
}
