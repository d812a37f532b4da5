/*
 * Builds rectangles from a center and a corner point, used as a live GetPoint preview, and
 * collects one joined edge curve per brep face.
 */
using System.Collections.Generic;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Soltavex.Ape.RhinoUtils.Utilities
{
  public static class Curves
  {
    public static void DrawRectangleCenterCorner(object sender, GetPointDrawEventArgs e, Point3d origin)
    {
      var rectangle = RectangleCenterCorner(origin, e.CurrentPoint);
      e.Display.DrawCurve(rectangle.ToNurbsCurve(), System.Drawing.Color.AliceBlue);
    }

    public static Rectangle3d RectangleCenterCorner(Point3d center, Point3d corner)
    {
      if (!center.IsValid || !corner.IsValid)
      {
        return Rectangle3d.Unset;
      }
      Rectangle3d rectangle;
      // Only X and Y of the corner count: center (0,0,5) and corner (3,-2,9) give width 6 and
      // height -4, so the intervals are [-3,3] and [2,-2] on a plane at Z 5.
      var width = (corner.X - center.X) * 2;
      var height = (corner.Y - center.Y) * 2;

      var plane = new Plane(center, Vector3d.ZAxis);
      var i1 = new Interval(-width / 2, width / 2);
      var i2 = new Interval(-height / 2, height / 2);
      rectangle = new Rectangle3d(plane, i1, i2);

      if (rectangle.IsValid)
      {
        return rectangle;
      }

      return Rectangle3d.Unset;
    }

    public static List<Curve> GetEdgesFromBox(Brep brepBox)
    {
      var edges = new List<Curve>();

      // for every face, convert it to a brep and get the edges
      for (int i = 0; i < brepBox.Faces.Count; i++)
      {
        var face = brepBox.Faces[i];
        var faceBrep = face.ToBrep();
        var exploded = faceBrep.DuplicateEdgeCurves(true);
        var joined = Curve.JoinCurves(new List<Curve>(exploded));
        edges.Add(joined[0]);
      }

      return edges;
    }
  }
}
