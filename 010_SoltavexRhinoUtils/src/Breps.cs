/*
 * Picks out the faces of a boolean-difference result that came from the cutter, and drives an
 * interactive three-pick box. Face detection intersects each face edge with the cutter Brep and
 * compares the overlap length with the edge length. Box creation asks for a center, a base corner
 * and a height. The preview handler of the height step computes the box that is finally returned.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Commands;
using System.Drawing;

namespace Soltavex.RhinoUtils
{
    public static class Breps
    {
        #region MethodsCutting

        /// <summary>
        /// Gets a list of Newly Created Faces from a CutterBrep
        /// should be run on the brepAfterBooleanDifference
        /// </summary>
        public static List<BrepFace> GetNewlyCreatedCutFaces(Brep brepAfterBooleanDifference, Brep cutterBrepUsed, double tolerance)
        {
            var newFaces = new List<BrepFace>();
            // A face qualifies only when every adjacent edge lies along the cutter. A face with no
            // adjacent edges never qualifies, because isNewFace starts false.
            foreach (var face in brepAfterBooleanDifference.Faces)
            {
                bool isNewFace = false;
                foreach (var edgeIndex in face.AdjacentEdges())
                {
                    var edgeCurve = brepAfterBooleanDifference.Edges[edgeIndex];
                    Intersection.CurveBrep(edgeCurve, cutterBrepUsed, tolerance, out Curve[] outCurves, out Point3d[] outPoints);

                    // An edge that misses the cutter entirely cannot come from the cut, so the
                    // face is rejected at once.
                    if (outCurves.Length + outPoints.Length == 0)
                    {
                        isNewFace = false;
                        break;
                    }

                    // Lengths of overlap curves are summed per edge and compared within the
                    // tolerance.
                    double lengths = 0;

                    // Example: an edge of length 10 overlapped by cutter curves of lengths 4 and 6
                    // sums to 10 and matches. An edge touching the cutter only at a point sums to
                    // 0 and fails, unless its own length is within tolerance.
                    foreach (Curve c in outCurves)
                        lengths += c.GetLength();

                    // isNewFace is set true when an edge matches, and reset on any edge that
                    // touches the cutter without matching it.
                    if (Math.Abs(edgeCurve.GetLength() - lengths) <= tolerance)
                        isNewFace = true;
                    else
                    {
                        isNewFace = false;
                        break;
                    }

                }

                if (isNewFace)
                    newFaces.Add(face);
            }

            return newFaces;
        }

        #endregion

        #region CreatingNew


        #region CenterCornerHeight
        public static Brep CreateBoxCenterCornerHeight()
        {
            Brep returnBrep = new Brep();

            GetPoint boxCenterPoint = new GetPoint();
            boxCenterPoint.PermitObjectSnap(true);
            boxCenterPoint.PermitTabMode(true);
            boxCenterPoint.SetCommandPrompt("Set center of box");
            boxCenterPoint.Get();

            // Cancelling or failing any of the three picks returns an empty Brep, not null.
            if (boxCenterPoint.CommandResult() != Result.Success)
                return returnBrep;

            Point3d boxCenter = boxCenterPoint.Point();
            // The base is always built in a world-Z plane through the picked center.
            Plane currentPlane = new Plane(boxCenter, Vector3d.ZAxis);

            GetPoint secondPoint = new GetPoint();
            secondPoint.SetCommandPrompt("Set corner of base");
            secondPoint.SetBasePoint(boxCenter, false);
            secondPoint.PermitObjectSnap(false);
            secondPoint.PermitTabMode(true);
            // The preview rectangle is mirrored about the center, so the cursor is always one of
            // its corners.
            secondPoint.DynamicDraw += (sender, e) => Curves.DrawRectangleCenterCorner(sender,e,boxCenter);
            secondPoint.Get();

            if (secondPoint.CommandResult() != Result.Success)
                return returnBrep;

            Point3d secondPointResult = secondPoint.Point();

            var baseRectangle = Curves.RectangleCenterCorner(boxCenter, secondPointResult);
            Box box = Box.Empty;
            GetPoint heightPointGet = new GetPoint();
            heightPointGet.SetCommandPrompt("Set height");
            heightPointGet.SetBasePoint(secondPointResult, false);
            heightPointGet.PermitObjectSnap(false);
            heightPointGet.PermitTabMode(true);

            // Constraining the pick to a line through the base corner along world Z means only the
            // cursor's height changes.
            Line orthoLine = new Line(secondPointResult, currentPlane.Normal + secondPointResult);
            heightPointGet.Constrain(orthoLine);
            // The lambda overwrites the captured box on every redraw, so after Get returns it
            // holds the last preview, and that preview becomes the result.
            heightPointGet.DynamicDraw += (sender, e) => DrawBoxRectangleHeight(baseRectangle, e, out box);



            heightPointGet.Get();

            if (heightPointGet.CommandResult() != Result.Success)
                return returnBrep;

            // box is still Box.Empty, which is not valid, if no preview was drawn or the last one
            // had zero height, and then the empty Brep is returned.
            if (box.IsValid)
                return box.ToBrep();

            return returnBrep;
        }

        /// <summary>
        /// Draws the base rectangle and, for a nonzero height, the box extruded from it, and hands
        /// that box back through resultBox.
        /// </summary>
        public static void DrawBoxRectangleHeight(Rectangle3d baseRectangle, GetPointDrawEventArgs e, out Box resultBox)
        {

            resultBox = Box.Empty;

            e.Display.DrawCurve(baseRectangle.ToNurbsCurve(), Color.AliceBlue);

            // Draw
            double height = e.CurrentPoint.Z - baseRectangle.Plane.OriginZ; // This works since the same Z dir

            // Zero height leaves resultBox empty. Example: a base plane at Z 5 and the cursor at Z
            // 2 give height -3, so the box spans Z 2 to 5.
            if (height != 0)
            {
                var extrusionBox = Surface.CreateExtrusion(baseRectangle.ToNurbsCurve(), new Vector3d(0, 0, height));
                // The box comes from the extrusion's world-aligned bounding box, not from the
                // surface itself.
                var extrusionBoundingBox = extrusionBox.GetBoundingBox(false);
                Box customizedBox = new Box(extrusionBoundingBox);
                e.Display.DrawBox(customizedBox, Color.AliceBlue);
                resultBox = customizedBox;
            }
        }
        #endregion
        #endregion

    }
}
