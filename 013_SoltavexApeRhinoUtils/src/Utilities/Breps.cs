using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Drawing;

namespace Soltavex.Ape.RhinoUtils.Utilities
{
  public static class Breps
  {
    /// <summary>
    /// This function gets the faces of the brep after a BooleanDifference has taken place.
    /// The faces that are found have exactly one edge for them that lies exactly on the face of the cutter brep.
    /// </summary>
    /// <param name="brepAfterBooleanDifference"></param>
    /// <param name="cutterBrepUsed"></param>
    /// <param name="tolerance"></param>
    /// <returns></returns>
    public static List<BrepFace> GetNewlyCreatedCutFaces(Brep brepAfterBooleanDifference, Brep cutterBrepUsed, double tolerance)
    {
      // A face is kept when every edge it has lies entirely on the cutter brep.
      var newFaces = new List<BrepFace>();
      
      // 1. For every face in the result
      foreach (var face in brepAfterBooleanDifference.Faces)
      {
        // Reset for every face, so an earlier face's match never carries over.
        var hasEdgeInPlaneOfOtherBrep = false;

        // 1.1 Get the adjacent edges of the test face
        var adjEdges = face.AdjacentEdges();

        // 1.2 for every adjacent edge of the face being tested
        foreach (var ai in adjEdges)
        {
          // AdjacentEdges returns indices into the brep's edge list, not the edges themselves.
          var edge = brepAfterBooleanDifference.Edges[ai];

          // 1.3. Find if sections of the edge intersect with the cutter brep
          Intersection.CurveBrep(edge, cutterBrepUsed, tolerance, out Curve[] crvs, out Point3d[] pts);

          // 1.4 if there are no intersections, break the loop for this face as there is nothing to be done.
          if (crvs.Length + pts.Length == 0)
          {
            // An edge that misses the cutter entirely stops the check for this face. The face is
            // then rejected even if an earlier edge matched.
            hasEdgeInPlaneOfOtherBrep = false;
            break;
          }

          // 1.5 Check if the lenght of the sections of the edge that lie on the cutting brep are the same as the whole edge.
          // if all the edge lies in the cutting brep, it means that the face has one of the planes of the cutting brep.
          double intersecetionCurveLength = 0;
          foreach (var intCrv in crvs)
          {
            intersecetionCurveLength += intCrv.GetLength();
          }
          // Lengths are compared within the given tolerance so that small differences from the
          // intersection are ignored.
          if (Math.Abs(edge.GetLength() - intersecetionCurveLength) <= tolerance)
          {
            hasEdgeInPlaneOfOtherBrep = true;
          }
          else
          {
            hasEdgeInPlaneOfOtherBrep = false;
            break;
          }
        }

        if (hasEdgeInPlaneOfOtherBrep)
        {
          newFaces.Add(face);
        }
      }
      return newFaces;
    }

    public static Brep CreateBoxCenterCornerHeight()
    {
      // This empty brep is returned when the user cancels any of the three prompts.
      var resultBrep = new Brep();
      var gp = new GetPoint();
      gp.PermitObjectSnap(true);
      gp.PermitTabMode(true);
      gp.SetCommandPrompt("Set center of box");
      gp.Get();
      if (gp.CommandResult() != Result.Success)
      {
        return resultBrep;
      }
      var boxCenter = gp.Point();
      // The base is always parallel to world XY, through the picked center.
      var plane = new Plane(boxCenter, Vector3d.ZAxis);

      // 2. Draw a rectangle dynamically to show the corner of the base
      gp = new GetPoint();
      gp.SetCommandPrompt("Set corner of base");
      gp.SetBasePoint(boxCenter, false);
      gp.PermitObjectSnap(false);
      gp.PermitTabMode(true);
      gp.DynamicDraw += (sender, e) =>
      {
        // This part is the dynamic drawing of the curve.
        Curves.DrawRectangleCenterCorner(sender, e, boxCenter);
      };
      gp.Get();
      if (gp.CommandResult() != Result.Success)
      {
        return resultBrep;
      }
      var rectCorner = gp.Point();
      // the Rectangle is not drawn with a Basepoint as Basepoints can only make the rectangle rotate, not stretch.
      var baseRectangle = Curves.RectangleCenterCorner(boxCenter, rectCorner);
      // Stays Box.Empty if the picked height was zero.
      var box = Box.Empty;

      // 3.1 Set the base point for drawing our rectangle.
      gp = new GetPoint();
      gp.SetCommandPrompt("Set height");
      gp.SetBasePoint(rectCorner, false);
      gp.PermitObjectSnap(false);
      gp.PermitTabMode(true);
      // Constrains the height pick to a vertical line through the corner, so only Z changes.
      var axisLine = new Line(rectCorner, plane.Normal + rectCorner);
      gp.Constrain(axisLine);
      gp.DynamicDraw += (sender, e) =>
      {
        // Each redraw overwrites box for the preview; the built box comes from the picked point.
        DrawBoxRectangleHeight(baseRectangle, e, out box);
      };
      gp.Get();

      if (gp.CommandResult() != Result.Success)
      {
        return resultBrep;
      }

      // 3.2 Choose a given box.
      var z = gp.Point().Z - baseRectangle.Plane.OriginZ;
      box = z != 0 ? new Box(Surface.CreateExtrusion(baseRectangle.ToNurbsCurve(), new Vector3d(0, 0, z)).GetBoundingBox(false)) : Box.Empty;
      if (box.IsValid)
      {
        return box.ToBrep();
      }

      return resultBrep;
    }

    public static void DrawBoxRectangleHeight(Rectangle3d baseRectangle, GetPointDrawEventArgs e, out Box resultBox)
    {
      resultBox = Box.Empty;

      // Draw the rectange
      e.Display.DrawCurve(baseRectangle.ToNurbsCurve(), Color.AliceBlue);

      // Calculate the height from the rectangle plane to the point
      var z = e.CurrentPoint.Z - baseRectangle.Plane.OriginZ;

      // If there is a height to set the dynamic curve, then calculate
      if (z != 0)
      {
        // Height is measured along world Z and may be negative, which extrudes downward.
        var extrusion = Surface.CreateExtrusion(baseRectangle.ToNurbsCurve(), new Vector3d(0, 0, z));
        var bounds = extrusion.GetBoundingBox(false);
        var box = new Box(bounds);
        e.Display.DrawBox(box, Color.AliceBlue);
        resultBox = box;
      }
    }
  }
}
