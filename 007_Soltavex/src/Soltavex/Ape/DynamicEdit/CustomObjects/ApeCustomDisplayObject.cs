/*
 * Defines one DisplayConduit subclass for each kind of geometry: point, circle, line, closed
 * polyline, curve, surface, box, Brep and mesh. Each stores one geometry value and draws it after
 * Rhino draws the document's objects, using shared default colors and sizes. CustomDisplaySwitcher
 * looks at a Rhino object's geometry, builds the matching conduit and enables it, so it starts
 * drawing in the viewports. Most conduits also report the bounding box of their geometry, so the
 * viewport takes the highlight into account when it sets its bounds. A caller keeps the returned
 * conduit and sets Enabled to false to stop it drawing.
 */
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;
using Rhino;
using Rhino.DocObjects;
using Rhino.Runtime;

namespace Soltavex.Ape.DynamicEdit.CustomObjects
{
    public class ApeCustomDisplayObject
    {
        /// <summary>
        /// Property initializers copy these defaults into each conduit when it is created, so
        /// changing one conduit later leaves the others alone. The fill and highlight colors share
        /// one RGB value.
        /// </summary>
        public static Color globalHightlightColor { get; } = Color.FromArgb(100, 149, 237);
        public static Color globalFillColor { get; } = Color.FromArgb(100, 149, 237);
        public static Color gripColor { get; } = Color.FromArgb(235, 64, 52);
        public static PointStyle globalPointtStyle { get; } = PointStyle.RoundSimple;
        public static float globalPointSize { get; } = 10.0f;
        public static int globalThickness { get; } = 8;
        /// <summary>
        /// Used as the default third argument of the surface, box and mesh draw calls.
        /// </summary>
        public static int globalWireDensity { get; } = 4;

        #region ApeCustomPoint

        public class CustomPointDisplay : DisplayConduit
        {
            public Point3d Point { get; set; }

            /// <summary>
            /// Unlike Color and pointSize, this property is static, so one assignment changes the
            /// style of every CustomPointDisplay at once.
            /// </summary>
            public static PointStyle pointStyle { get; set; } = globalPointtStyle;
            public Color Color { get; set; } = globalHightlightColor;
            public float pointSize { get; set; } = globalPointSize;


            /// <summary>
            /// CustomPointDisplay Constructor
            /// </summary>
            /// <param name="pt">Point3d to Draw</param>
            public CustomPointDisplay(Point3d pt) : base()
            {
                Point = pt;
            }

            /// <summary>
            /// Called on each redraw while the conduit is enabled. This conduit is the only one
            /// that adds nothing to the bounding box.
            /// </summary>
            protected override void PostDrawObjects(DrawEventArgs e)
            {
                e.Display.DrawPoint(Point, pointStyle, pointSize, Color);
            }
        }



        #endregion ApeCustomPoint
        #region ApeCustomCircle
        public class CustomCircleDisplay : DisplayConduit
        {
            public Circle Circle { get; set; }
            public Color Color { get; set; } = globalHightlightColor;

            public int Thickness { get; set; } = globalThickness;

            public CustomCircleDisplay(Circle circ)
            {
                Circle = circ;
            }

            protected override void PostDrawObjects(DrawEventArgs e)
            {

                e.Display.DrawCircle(Circle, Color, Thickness);
            }

            protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
            {
                // Adds the circle's extents, so the viewport includes the highlight when it
                // computes its bounds.
                e.IncludeBoundingBox(Circle.BoundingBox);
            }
        }
        #endregion
        #region ApeCustomLine
        public class CustomLineDisplay : DisplayConduit
        {
            public Line Line { get; set; }
            public Color Color { get; set; } = globalHightlightColor;

            public int Thickness { get; set; } = globalThickness;

            public CustomLineDisplay(Line line)
            {
                Line = line;
            }

            protected override void PostDrawObjects(DrawEventArgs e)
            {

                e.Display.DrawLine(Line, Color, Thickness);
            }

            protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
            {
                e.IncludeBoundingBox(Line.BoundingBox);
            }
        }
        #endregion
        #region ApeCustomRectangle
        public class CustomRectangleDisplay : DisplayConduit
        {
            /// <summary>
            /// CustomDisplaySwitcher sends any closed, planar polyline curve here, whatever its
            /// number of vertices.
            /// </summary>
            public Polyline Rectangle { get; set; }
            public Color Color { get; set; } = globalHightlightColor;

            public int Thickness { get; set; } = globalThickness;

            public CustomRectangleDisplay(Polyline rec)
            {
                Rectangle = rec;
            }

            protected override void PostDrawObjects(DrawEventArgs e)
            {
                // The true argument draws the polygon filled rather than as an outline.
                e.Display.DrawPolygon(Rectangle, Color, true);
            }

            protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
            {
                e.IncludeBoundingBox(Rectangle.BoundingBox);
            }
        }
        #endregion
        #region ApeCustomCurve
        public class CustomCurveDisplay : DisplayConduit
        {
            public Curve Curve { get; set; }

            public Color Color { get; set; } = globalHightlightColor;

            public int Thickness { get; set; } = globalThickness;

            public CustomCurveDisplay(Curve curve)
            {
                Curve = curve;
            }

            protected override void PostDrawObjects(DrawEventArgs e)
            {
                // Drawing stops once the curve has been disposed, so a conduit that outlives its
                // curve draws nothing and makes no calls on the disposed object.
                if (Curve.Disposed)
                    return;

                e.Display.DrawCurve(Curve, Color, Thickness);

            }

            protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
            {
                // Uses the same disposed check as drawing; a disposed curve adds no bounding box.
                if (!Curve.Disposed)
                    e.IncludeBoundingBox(Curve.GetBoundingBox(false));
            }
        }
        #endregion

        #region ApeCustomSurface
        public class CustomSurfaceDisplay : DisplayConduit
        {
            public Surface Surface { get; set; }
            public Color Color { get; set; } = globalHightlightColor;
            public int wireDensity { get; set; } = globalWireDensity;


            public CustomSurfaceDisplay(Surface Surf)
            {
                Surface = Surf;
            }

            protected override void PostDrawObjects(DrawEventArgs e)
            {
                e.Display.DrawSurface(Surface, Color, wireDensity);
            }

            protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
            {
                e.IncludeBoundingBox(Surface.GetBoundingBox(false));
            }
        }
        #endregion
        #region ApeCustomBox
        public class CustomBoxDisplay : DisplayConduit
        {
            public Box Box { get; set; }
            public Color Color { get; set; } = globalHightlightColor;
            public int wireDensity { get; set; } = globalWireDensity;


            public CustomBoxDisplay(Box box)
            {
                Box = box;
            }

            protected override void PostDrawObjects(DrawEventArgs e)
            {
                e.Display.DrawBox(Box, Color, wireDensity);
            }

            protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
            {
                e.IncludeBoundingBox(Box.BoundingBox);
            }
        }
        #endregion
        #region ApeCustomBrep
        public class CustomBrepDisplay : DisplayConduit
        {
            public Brep Brep { get; set; }
            public Color Color { get; set; } = globalHightlightColor;
            public int wireDensity { get; set; } = globalWireDensity;


            public CustomBrepDisplay(Brep inputBrep)
            {
                Brep = inputBrep;
            }


            protected override void PostDrawObjects(DrawEventArgs e)
            {
                // Shaded with a material in the highlight color and a transparency of 0.0. Both
                // drawing and the bounding box are skipped once the Brep has been disposed.
                if (!Brep.Disposed)
                    e.Display.DrawBrepShaded(Brep, new DisplayMaterial(Color, 0.0));
            }

            protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
            {
                if (!Brep.Disposed)
                    e.IncludeBoundingBox(Brep.GetBoundingBox(false));
            }
        }
        #endregion
        #region ApeCustomMesh
        public class CustomMeshDisplay : DisplayConduit
        {
            public Mesh Mesh { get; set; }
            public Color Color { get; set; } = globalHightlightColor;
            public int wireDensity { get; set; } = globalWireDensity;

            public CustomMeshDisplay(Mesh mesh)
            {
                Mesh = mesh;
            }

            protected override void PostDrawObjects(DrawEventArgs e)
            {
                // Draws only the mesh wires, in the highlight color, with wireDensity as the third
                // argument.
                e.Display.DrawMeshWires(Mesh, Color, wireDensity);
            }

            protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
            {
                e.IncludeBoundingBox(Mesh.GetBoundingBox(false));
            }
        }
        #endregion



        #region statics
        /// <summary>
        /// The type tests run one after another with no early return, so a later match replaces a
        /// conduit that an earlier test created. Only the final conduit gets enabled. If no test
        /// matches, for example for a text dot, the method returns null and nothing is enabled.
        /// </summary>
        public static DisplayConduit CustomDisplaySwitcher(RhinoObject rhinoObject)
        {
            DisplayConduit display = null;
            // Point
            if (rhinoObject.Geometry is Rhino.Geometry.Point point)
            {
                display = new CustomPointDisplay(point.Location);
            }
            // Circle
            if (rhinoObject.Geometry is ArcCurve c && c.IsCircle())
            {
                c.TryGetCircle(out Circle circle);
                display = new CustomCircleDisplay(circle);
            }
            if (rhinoObject.Geometry is Curve curve)
            {
                // Line
                if (curve.IsLinear())
                {
                    // A linear curve is reduced to the straight segment between its start and end
                    // points.
                    display = new CustomLineDisplay(new Line(curve.PointAtStart, curve.PointAtEnd));
                }
                // Rectangle
                else if (curve.IsClosed && curve.IsPlanar() && curve.IsPolyline())
                {
                    curve.TryGetPolyline(out Polyline poly);
                    display = new CustomRectangleDisplay(poly);
                }
                // Curve
                else
                {
                    display = new CustomCurveDisplay(curve);
                }
            }
            // Surface
            if (rhinoObject.Geometry is Surface surface)
            {
                display = new CustomSurfaceDisplay(surface);
            }
            // Brep
            if (rhinoObject.Geometry is Brep brep)
            {
                display = new CustomBrepDisplay(brep);
            }
            else if (rhinoObject.Geometry is Mesh mesh)
            {
                display = new CustomMeshDisplay(mesh);
            }
            // Enabling the conduit registers it with Rhino's display pipeline, so it draws in
            // every viewport until it is disabled.
            if (display != null)
                display.Enabled = true;
            return display;
        }
        #endregion
    }
}
